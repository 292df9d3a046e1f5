/*
 * Holds the settings that describe a table through the ITableInformation interface: a
 * relative-value flag, a segment-limit flag, a column count, point and segment bounds, and up to
 * three value descriptors. Every property is a plain read-write wrapper over its own private
 * field, with no checks or links between them. A caller fills the object in with setters after
 * construction, and readers get back exactly what was last set.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
	public class TableEditor_ITableInformation : ITableInformation
	{
        #region Class Variables

        private bool m_supportRelative;
        private bool m_limitSegments;
        private int m_numberColumns;
        private int m_maxNumberPoints;
        private int m_minNumberPoints;
        private int m_maxNumberSegments;
        private IValueInformation m_val1Information;
        private IValueInformation m_val2Information;
        private IValueInformation m_val3Information;

        #endregion

        #region Public Constructors
        /// <summary>
        /// Sets nothing, so until the setters run, the flags read false, the counts read 0 and the
        /// three value descriptors read null.
        /// </summary>
        public TableEditor_ITableInformation()
        {
        }

        #endregion

        #region Destructors

        ~TableEditor_ITableInformation()
        {
		}

        #endregion

        #region Public interface

        
        public bool SupportRelative
        {
            get
            {
                return m_supportRelative;
            }
            set
            {
                m_supportRelative = value;
            }
        }

        /// <summary>
        /// Stored separately from MaxNumberSegments; this class never uses one to limit the other.
        /// </summary>
        public bool LimitSegments
        {
            get
            {
                return m_limitSegments;
            }
            set
            {
                m_limitSegments = value;
            }
        }


        public int NumberColumns
        {
            get
            {
                return m_numberColumns;
            }
            set
            {
                m_numberColumns = value;
            }
        }

        /// <summary>
        /// MinNumberPoints and MaxNumberPoints are stored as given, with no ordering check between
        /// them, so any rule about the bounds rests with whoever reads them.
        /// </summary>
        public int MaxNumberPoints
        {
            get
            {
                return m_maxNumberPoints;
            }
            set
            {
                m_maxNumberPoints = value;
            }
        }

        public int MinNumberPoints
        {
            get
            {
                return m_minNumberPoints;
            }
            set
            {
                m_minNumberPoints = value;
            }
        }
        
        
        public int MaxNumberSegments
        {
            get
            {
                return m_maxNumberSegments;
            }
            set
            {
                m_maxNumberSegments = value;
            }
        }

        /// <summary>
        /// Val1Information, Val2Information and Val3Information each keep the reference the caller
        /// passed in, and null is accepted.
        /// </summary>
        public IValueInformation Val1Information
        {
            get
            {
                return m_val1Information;
            }
            set
            {
                m_val1Information = value;
            }
        }

        public IValueInformation Val2Information
        {
            get
            {
                return m_val2Information;
            }
            set
            {
                m_val2Information = value;
            }
        }

        public IValueInformation Val3Information
        {
            get
            {
                return m_val3Information;
            }
            set
            {
                m_val3Information = value;
            }
        }
        #endregion
    }
}
