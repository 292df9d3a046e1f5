#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

#endregion

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A strongly-typed collection class.
    /// </summary>
    [Serializable()]
    public class RSAArray<T> :
        IEnumerable<T>
    {

        /// <summary>
        /// Capacity used when none is given, when Capacity is set to zero, and as the first growth
        /// step from an empty buffer.
        /// </summary>
        private const int _defaultCapacity = 16;
        private T[] _array;
        private int _count;
        /// <summary>
        /// Bumped by every mutation; enumerators capture it and throw once it no longer matches.
        /// </summary>
        private int _version;
        private enum Tag
        {
            Default,
        }
        private RSAArray(Tag tag)
        {
        }
        /// <summary>Initializes a new instance of the RSAArray class that is empty and has the default initial capacity.</summary>
        public RSAArray()
        {
            _array = new T[_defaultCapacity];
        }
        /// <summary>Initializes a new instance of the RSAArray class that is empty and has the specified initial capacity.</summary>
        /// <param name="capacity">The number of elements that the new array can initially store.</param>
        public RSAArray(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException("capacity", capacity, "Argument cannot be negative.");
            }
            _array = new T[capacity];
        }
        /// <summary>Initializes a new instance of the RSAArray class that contains elements copied from the specified collection.</summary>
        /// <param name="collection">The RSAArray whose elements are copied to the new array.</param>
        public RSAArray(RSAArray<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Sized to the source count so AddRange copies straight in without growing; an empty
            // source yields a zero-length buffer that first grows to 16.
            _array = new T[collection.Count];
            AddRange(collection);
        }
        /// <summary>Initializes a new instance of the RSAArray class that contains elements copied from the specified Array.</summary>
        /// <param name="array">The Array whose elements are copied to the new array.</param>
        public RSAArray(T[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            _array = new T[array.Length];
            AddRange(array);
        }

        /// <summary>Gets the list of elements contained in the RSAArray. This is the internal array and should not be modified.</summary>
        /// <value>The list of elements contained in the RSAArray.</value>
        public virtual T[] InnerArray
        {
            get
            {
                return _array;
            }
        }
        /// <summary>Gets or sets the number of elements that the RSAArray can contain.</summary>
        /// <value>The number of elements that the RSAArray can contain.</value>
        public virtual int Capacity
        {
            get
            {
                return _array.Length;
            }
            set
            {
                if (value == _array.Length)
                {
                    return;
                }
                // Shrinking below Count would drop live elements, so it is rejected; equal is
                // allowed, which is what TrimToSize relies on.
                if (value < _count)
                {
                    throw new ArgumentOutOfRangeException("Capacity", value, "Value cannot be less than Count.");
                }
                // Zero is not honoured literally: it resets to a fresh 16-slot buffer, so
                // TrimToSize on an empty array leaves capacity 16.
                if (value == 0)
                {
                    _array = new T[_defaultCapacity];
                }
                else
                {
                    Array.Resize<T>(ref _array, value);
                }
            }
        }
        /// <summary>Gets or sets the number of elements actually contained in the RSAArray.</summary>
        /// <value>The number of elements actually contained in the RSAArray.</value>
        public virtual int Count
        {
            get
            {
                return _count;
            }
            // Growing Count exposes whatever the slots already hold (default values or data left
            // past the old Count); shrinking it leaves the old elements in the buffer.
            set
            {
                if (value > _array.Length)
                {
                    EnsureCapacity(value);
                }
                _version++;
                _count = value;
            }
        }
        /// <summary>Gets a value indicating whether the RSAArray has a fixed size.</summary>
        /// <value>true if the RSAArray has a fixed size; otherwise, false.</value>
        public virtual bool IsFixedSize
        {
            get
            {
                return false;
            }
        }
        /// <summary>Gets a value indicating whether the RSAArray is read-only.</summary>
        /// <value>true if the RSAArray is read-only; otherwise, false.</value>
        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
        /// <summary>Gets a value indicating whether access to the RSAArray is synchronized (thread-safe).</summary>
        /// <value>true if access to the RSAArray is synchronized (thread-safe); otherwise, false.</value>
        public virtual bool IsSynchronized
        {
            get
            {
                return false;
            }
        }
        /// <summary>Gets a value indicating whether all the elements of the RSAArray are unique.</summary>
        /// <value>true if all the elements of the RSAArray are unique; otherwise, false.</value>
        public virtual bool IsUnique
        {
            get
            {
                return false;
            }
        }

        /// <summary>Gets or sets the element at the specified index.</summary>
        /// <value>The element at the specified index.</value>
        /// <param name="index">The zero-based index of the element.</param>
        public virtual T this[int index]
        {
            get
            {
                // Only the upper bound is checked here; a negative index falls through to the
                // array access, which throws its own exception.
                if (index >= _count)
                {
                    throw new IndexOutOfRangeException("index >= count");
                }
                return _array[index];
            }
            set
            {
                if (index >= _count)
                {
                    throw new IndexOutOfRangeException("index >= count");
                }
                _version++;
                _array[index] = value;
            }
        }
        /// <summary>Gets an object that can be used to synchronize access to the RSAArray.</summary>
        /// <value>An object that can be used to synchronize access to the RSAArray.</value>
        public virtual object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>Searches the RSAArray for a specific element using the binary search algorithm.</summary>
        /// <returns>The zero-based index of the specified value in the RSAArray, if				value is found. If value is not found, the return value is the negative of				the one's complement of the index of the next element that is larger				than value, or the one's complement of Count, if there is no larger element.</returns>
        /// <param name="value">The Object to locate in the RSAArray.</param>
        public virtual int BinarySearch(T value)
        {
            int num;
            // Searches only the first Count slots, so unused capacity never affects the result;
            // the contents must already be sorted for the index to mean anything.
            num = Array.BinarySearch<T>(_array, 0, _count, value);
            return num;
        }

        /// <summary>Removes all elements from the RSAArray.</summary>
        public virtual void Clear()
        {
            if (_count == 0)
            {
                return;
            }
            _version++;
            // Clears the used slots so reference elements can be collected, not just logically
            // dropped.
            Array.Clear(_array, 0, _count);
            _count = 0;
        }

        /// <summary>Creates a shallow copy of the RSAArray.</summary>
        /// <returns>A shallow copy of the RSAArray.</returns>
        public virtual object Clone()
        {
            // The copy's capacity equals Count rather than the source capacity; elements are
            // copied by reference for reference types.
            RSAArray<T> res = new RSAArray<T>(_count);
            Array.Copy(_array, 0, res._array, 0, _count);
            res._count = _count;
            // The version is carried over, but enumerators are bound to one instance, so this does
            // not let them cross between copies.
            res._version = _version;
            return res;
        }

        /// <summary>Determines whether a specified value is in the RSAArray.</summary>
        /// <returns>true if value is found in the RSAArray; otherwise,			false.</returns>
        /// <param name="value">The Object to locate in the RSAArray .</param>
        public bool Contains(T value)
        {
            return (IndexOf(value) >= 0);
        }

        /// <summary>Copies the elements of the specified RSAArray to the end of the current RSAArray.</summary>
        /// <param name="collection">The RSAArray whose elements should be copied to the end of the current RSAArray.</param>
        public virtual void CopyFrom(RSAArray<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Despite the summary, every CopyFrom overload replaces the contents from index 0
            // rather than appending; an empty source empties this array without bumping the
            // version.
            if (collection.Count == 0)
            {
                _count = 0;
                return;
            }
            if (collection.Count > _array.Length)
            {
                EnsureCapacity(collection.Count);
            }
            _version++;
            Array.Copy(collection.InnerArray, 0, _array, 0, collection.Count);
            _count = collection.Count;
        }

        /// <summary>Copies the elements of the specified RSAArray to the end of the current RSAArray.</summary>
        /// <param name="collection">The RSAArray whose elements should be copied to the end of the current RSAArray.</param>
        /// <param name="length">The number of elements to copy to the end of the current RSAArray.</param>
        public virtual void CopyFrom(RSAArray<T> collection, int length)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Only the upper bound is checked; a negative length reaches Array.Copy, which rejects
            // it.
            if (length > collection.Count)
            {
                throw new ArgumentException("length is greater than collection.Count");
            }
            if (length == 0)
            {
                _count = 0;
                return;
            }
            if (length > _array.Length)
            {
                EnsureCapacity(length);
            }
            _version++;
            Array.Copy(collection.InnerArray, 0, _array, 0, length);
            _count = length;
        }

        /// <summary>Copies the elements of the specified ArrayList to the end of the current RSAArray.</summary>
        /// <param name="collection">The ArrayList whose elements should be copied to the end of the current RSAArray.</param>
        public virtual void CopyFrom(List<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (collection.Count == 0)
            {
                _count = 0;
                return;
            }
            if (collection.Count > _array.Length)
            {
                EnsureCapacity(collection.Count);
            }
            _version++;
            // List.CopyTo writes from index 0 of the target; capacity was grown above so the list
            // always fits.
            collection.CopyTo(_array);
            _count = collection.Count;
        }

        /// <summary>Copies the elements of the specified List to the end of the current RSAArray.</summary>
        /// <param name="collection">The List whose elements should be copied to the end of the current RSAArray.</param>
        /// <param name="length">The number of elements to copy to the end of the current RSAArray.</param>
        public virtual void CopyFrom(List<T> collection, int length)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (length > collection.Count)
            {
                throw new ArgumentException("length is greater than collection.Count");
            }
            if (length == 0)
            {
                _count = 0;
                return;
            }
            if (length > _array.Length)
            {
                EnsureCapacity(length);
            }
            _version++;
            collection.CopyTo(0, _array, 0, length);
            _count = length;
        }

        /// <summary>Copies the elements of the specified Array to the end of the current RSAArray.</summary>
        /// <param name="collection">The Array whose elements should be copied to the end of the current RSAArray.</param>
        public virtual void CopyFrom(T[] collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (collection.Length == 0)
            {
                _count = 0;
                return;
            }
            if (collection.Length > _array.Length)
            {
                EnsureCapacity(collection.Length);
            }
            _version++;
            Array.Copy(collection, 0, _array, 0, collection.Length);
            _count = collection.Length;
        }

        /// <summary>Copies the entire RSAArray to a compatible one-dimensional Array, starting at the beginning of the target array.</summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from RSAArray. The Array must have zero-based indexing.</param>
        public virtual void CopyTo(T[] array)
        {
            // Validates that the whole Count fits from arrayIndex onward before any element is
            // written.
            CheckTargetArray(array, 0);
            Array.Copy(_array, array, _count);
        }

        /// <summary>Copies the entire RSAArray to a compatible one-dimensional Array, starting at the specified index of the target array.</summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from RSAArray. The Array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in value at which copying begins.</param>
        public virtual void CopyTo(T[] array, int arrayIndex)
        {
            CheckTargetArray(array, arrayIndex);
            Array.Copy(_array, 0, array, arrayIndex, _count);
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator<T>(this);
        }

        System.Collections.Generic.IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new Enumerator<T>(this);
        }

        /// <summary>Searches for the specified Object and returns the zero-based index of the first occurrence within the entire RSAArray.</summary>
        /// <returns>The zero-based index of the first occurrence of value within the entire RSAArray, if found; otherwise, -1.</returns>
        /// <param name="value">The Object to locate in the RSAArray. The value can be null.</param>
        public virtual int IndexOf(T value)
        {
            // Limits the search to the live range so stale slots past Count never produce a match.
            return Array.IndexOf<T>(_array, value, 0, _count);
        }

        /// <summary>Reverses the order of the elements in the entire RSAArray.</summary>
        public virtual void Reverse()
        {
            if (_count <= 1)
            {
                return;
            }
            _version++;
            Array.Reverse(_array, 0, _count);
        }

        /// <summary>Reverses the order of the elements in the specified range.</summary>
        /// <param name="index">The zero-based RSAArray index at which to begin reversing.</param>
        /// <param name="count">The number of elements in the RSAArray to reverse.</param>
        public virtual void Reverse(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument cannot be negative.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", count, "Argument cannot be negative.");
            }
            // For example, index 3 with count 4 needs Count of at least 7.
            if ((index + count) > _count)
            {
                throw new ArgumentException("Arguments denote invalid range of elements.");
            }
            // A range of zero or one element is already in its final order, so the version is left
            // unchanged and live enumerators stay valid.
            if ((count <= 1) || (_count <= 1))
            {
                return;
            }
            _version++;
            Array.Reverse(_array, index, count);
        }

        /// <summary>Sorts the elements in the entire RSAArray.</summary>
        public virtual void Sort()
        {
            if (_count <= 1)
            {
                return;
            }
            _version++;
            Array.Sort<T>(_array, 0, _count);
        }

        /// <summary>Sorts the elements in the entire RSAArray using the specified IComparer.</summary>
        /// <param name="comparer">The IComparer implementation to use when comparing elements.

        ///             -or-

        ///             null to use the IComparable implementation of each element.</param>
        public virtual void Sort(System.Collections.IComparer comparer)
        {
            if (_count <= 1)
            {
                return;
            }
            _version++;
            Array.Sort(_array, 0, _count, comparer);
        }

        /// <summary>Sorts the elements in a range of elements in RSAArray using the specified IComparer.</summary>
        /// <param name="index">The zero-based RSAArray index at which the range sort begins.</param>
        /// <param name="count">The number of elements in the RSAArray to sort.</param>
        /// <param name="comparer">The IComparer implementation to use when comparing elements.

        ///             -or-

        ///             null to use the IComparable implementation of each element.</param>
        public virtual void Sort(int index, int count, System.Collections.IComparer comparer)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument cannot be negative.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", count, "Argument cannot be negative.");
            }
            if ((index + count) > _count)
            {
                throw new ArgumentException("Arguments denote invalid range of elements.");
            }
            // Ranges too short to reorder return early without invalidating enumerators.
            if ((count <= 1) || (_count <= 1))
            {
                return;
            }
            _version++;
            Array.Sort(_array, index, count, comparer);
        }

        /// <summary>Copies the elements of the RSAArray to a new Array.</summary>
        /// <returns>An Array containing copies of the elements of the RSAArray.</returns>
        public virtual T[] ToArray()
        {
            T[] res = new T[_count];
            Array.Copy(_array, res, _count);
            return res;
        }

        /// <summary>Sets the capacity to the actual number of elements in the RSAArray.</summary>
        public virtual void TrimToSize()
        {
            Capacity = _count;
        }

        private void AddRange(RSAArray<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (collection.Count == 0)
            {
                return;
            }
            // Appends at the current Count, unlike CopyFrom, which overwrites from index 0.
            if ((_count + collection.Count) > _array.Length)
            {
                EnsureCapacity(_count + collection.Count);
            }
            _version++;
            Array.Copy(collection.InnerArray, 0, _array, _count, collection.Count);
            _count += collection.Count;
        }
        private void AddRange(T[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (array.Length == 0)
            {
                return;
            }
            if ((_count + array.Length) > _array.Length)
            {
                EnsureCapacity(_count + array.Length);
            }
            _version++;
            Array.Copy(array, 0, _array, _count, array.Length);
            _count += array.Length;
        }

        private void CheckEnumIndex(int index)
        {
            if ((index < 0) || (index >= _count))
            {
                throw new InvalidOperationException("Enumerator is not on a collection element.");
            }
        }
        private void CheckEnumVersion(int version)
        {
            if (version != _version)
            {
                throw new InvalidOperationException("Enumerator invalidated by modification to collection.");
            }
        }
        private void CheckTargetArray(Array array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (array.Rank > 1)
            {
                throw new ArgumentException("Argument cannot be multidimensional.", "array");
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "Argument cannot be negative.");
            }
            // An index equal to the target length is accepted here; the size check below rejects
            // it whenever there is anything to copy.
            if (arrayIndex > array.Length)
            {
                throw new ArgumentException("Argument must be less than array length.", "arrayIndex");
            }
            if (_count > (array.Length - arrayIndex))
            {
                throw new ArgumentException("Argument section must be large enough for collection.", "array");
            }
        }

        private void EnsureCapacity(int minimum)
        {
            // Doubles the buffer, or starts at 16 when empty, unless the request is larger; for
            // example a 16-slot buffer needing 40 grows straight to 40 rather than 32.
            int val = (_array.Length == 0) ? _defaultCapacity : (_array.Length * 2);
            if (val < minimum)
            {
                val = minimum;
            }
            Capacity = val;
        }

        /// <summary>
        /// Fails fast: any mutation after creation makes MoveNext, Reset and Current throw.
        /// </summary>
        private sealed class Enumerator<T1> :
            IEnumerator<T1>
        {
            private readonly RSAArray<T1> _collection;
            private readonly int _version;
            private int _index;
            internal Enumerator(RSAArray<T1> collection)
            {
                _collection = collection;
                _version = collection._version;
                _index = -1;
            }

            public T1 Current
            {
                get
                {
                    // Before the first MoveNext or after the end, the index is outside 0..Count-1
                    // and reading Current throws.
                    _collection.CheckEnumIndex(_index);
                    _collection.CheckEnumVersion(_version);
                    return _collection[_index];
                }
            }

            public bool MoveNext()
            {
                _collection.CheckEnumVersion(_version);
                // The index is advanced even past the end, so Current keeps throwing until Reset.
                return (++_index < _collection.Count);
            }

            public void Reset()
            {
                _collection.CheckEnumVersion(_version);
                _index = -1;
            }

            public void Dispose()
            {
                ; 
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }
        }
    }
}
