/*
 * Search outcome types. A SearchResult ties a result limit source to the contexts where it
 * matched. A SearchContext records one match span with its name, begin and end values, timestamps
 * and an annotation. Results order by measurement name then source name, and contexts order by
 * begin timestamp.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.RSA.Server
{
    [Serializable]
    public class SearchResult : ISearchResult, IComparable<ISearchResult>
    {
        private ResultLimitInformation m_source;
        private List<ISearchContext> m_contexts;
        private int m_id;
        /// <summary>
        /// Shared across all instances; each new SearchResult takes the current value and
        /// increments it, so results built in one process get 0, 1, 2 and so on.
        /// </summary>
        private static int s_nextId;

        public SearchResult(ResultLimitInformation source)
        {
            m_source = source;
            m_contexts = new List<ISearchContext>();

            m_id = s_nextId++;
        }

        public void AddContext(ISearchContext context)
        {
            m_contexts.Add(context);
        }

        public ISearchContext[] Matches
        {
            // ToArray returns a new array on each call, so contexts added later do not appear in
            // an array already taken.
            get { return m_contexts.ToArray(); }
        }
        public ResultLimitInformation Source
        {
            get { return m_source; }
        }
        public int Identifier 
        {
            get{ return m_id; }
        }

        /// <summary>
        /// Compares measurement names first and falls back to the source Name only when they are
        /// equal. Identifier and the matches are not compared, so results with equal names sort as
        /// equal. other must not be null.
        /// </summary>
        public int CompareTo(ISearchResult other)
        {                        
            int result = 0;

            int cm = string.Compare(this.Source.MeasurementName, other.Source.MeasurementName);
            if (cm != 0)
            {
                result = cm;
            }
            else
            {
                result = string.Compare(this.Source.Name, other.Source.Name);
            }
                    

            return result;
        }
    }

    [Serializable]
    public class SearchContext : ISearchContext, System.IComparable<ISearchContext>
    {
        private string m_name;
        private double m_begin;
        private double m_end;
        private TimeStamp m_beginTs;
        private TimeStamp m_endTs;
        /// <summary>
        /// Initialize overwrites this initializer. The shorter constructor passes String.Empty,
        /// while a null annotation passed to the longer one stays null.
        /// </summary>
        private String m_annotation = string.Empty;

        public SearchContext(string name, double begin, double end, TimeStamp beginTimestamp, TimeStamp endTimestamp,
            string annotation)
        {
            Initialize(name, begin, end, beginTimestamp, endTimestamp, annotation);
        }

        public SearchContext(string name, double begin, double end, TimeStamp beginTimestamp, TimeStamp endTimestamp) :
            this(name, begin, end, beginTimestamp, endTimestamp, String.Empty)
        {
            
        }

        #region ISearchContext Interfaces
        public String Name
        {
            get { return m_name; }
        }
        public double Begin
        {
            get { return m_begin; }
        }
        public double End
        {
            get { return m_end; }
        }
        public TimeStamp BeginTimestamp
        {
            get { return m_beginTs; }
        }
        public TimeStamp EndTimestamp
        {
            get { return m_endTs; }
        }
        public String Annotation
        {
            get { return m_annotation; }
        }
        #endregion
        /// <summary>
        /// base.ToString gives the type name, not the context's fields.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
        #region IComparable<ISearchContext> Members
        /// <summary>
        /// Orders by BeginTimestamp alone, using TimeStamp's comparison operators; contexts with
        /// equal begin timestamps compare as 0 whatever their end or name.
        /// </summary>
        public int CompareTo(ISearchContext other)
        {
            if (this.BeginTimestamp < other.BeginTimestamp)
            {
                return -1;
            }
            else if (this.BeginTimestamp > other.BeginTimestamp)
            {
                return 1;
            }
            return 0;
        }
        #endregion
        #region Initializer
        private void Initialize(string name, double begin, double end,
                            TimeStamp beginTimestamp, TimeStamp endTimestamp,
                            string annotation)
        {
            m_name = name;
            m_begin = begin;
            m_end = end;
            m_beginTs = beginTimestamp;
            m_endTs = endTimestamp;
            m_annotation = annotation;
        }
        #endregion
    }
}
