using System;
using System.Collections.Generic;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    //A simple collection used when the need is to store unique items
    public class Set<T>
    {
        //Automatically resizes itself when new items are inserted
        List<T> list;

        //Create an empty set
        public Set()
        {
            // Uniqueness is checked with a linear search, so each Add is O(n).
            list = new List<T>();
        }

        //creates a set with a given initial capacity
        public Set(int i)
        {
            list = new List<T>(i); 
        }

        //insert the item only if it does not already exist
        public void Add(T item)
        {
            // Uses the default equality of T; adding a duplicate is ignored.
            if (!list.Contains(item))
                list.Add(item);
        }

        //sortable interface
        public void Sort()
        {
            // Uses the default comparer; this throws if T cannot be compared.
            list.Sort();
        }

        //convert to array
        public T[] ToArray()
        {
            return list.ToArray();
        }

        //returns the number of unique elements in the set
        public int Count
        {
            get
            {
                return list.Count;
            }
        }
    }
}
