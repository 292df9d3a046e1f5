using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Sent by a data source when a record or a record set is ready: which source, under which
    /// settings version, which record set and record, why, and the record's lengths, trigger
    /// position and time stamp.
    /// </summary>
    [Serializable]
    public class SrcDataReadyEventArgs : EventArgs
    {
        #region Data Members
        private IDataSource m_dataSource;
        private int m_settingsVersion;
        private int m_recordSetId;
        private int m_recordId;
        private DataReadyReason m_reason;
        private double m_recordLength;
        private double m_preAcquisitionLength;
        private double m_postAcquisitionLength;
        private decimal m_triggerPosition;
        private TimeStamp m_timeStamp;
        #endregion

        #region Public Methods
        /// <summary>
        /// A record ID of -1 (with zero lengths) means the event carries no record.
        /// </summary>
        public SrcDataReadyEventArgs(IDataSource dataSource, int settingsVersion, int recordSetId, int recordId,
            DataReadyReason reason, double recordLength, double preAcquisitionLength, double postAcquisitionLength,
            decimal triggerPosition, TimeStamp timeStamp)
        {
            m_dataSource = dataSource;
            m_settingsVersion = settingsVersion;
            m_recordSetId = recordSetId;
            m_recordId = recordId;
            m_reason = reason;
            m_recordLength = recordLength;
            m_preAcquisitionLength = preAcquisitionLength;
            m_postAcquisitionLength = postAcquisitionLength;
            m_triggerPosition = triggerPosition;
            m_timeStamp = timeStamp;
        }
        #endregion

        #region Properties
        public IDataSource DataSource
        {
            get { return m_dataSource; }
        }

        public int SettingsVersion
        {
            get { return m_settingsVersion; }
        }

        public int RecordSetId
        {
            get { return m_recordSetId; }
        }

        public int RecordId
        {
            get { return m_recordId; }
        }

        public DataReadyReason ReasonForEvent
        {
            get { return m_reason; }
        }

        public double RecordLength
        {
            get { return m_recordLength; }
        }

        public double PreAcquisitionLength
        {
            get { return m_preAcquisitionLength; }
        }

        public double PostAcquisitionLength
        {
            get { return m_postAcquisitionLength; }
        }

        public decimal TriggerPosition
        {
            get { return m_triggerPosition; }
        }

        public TimeStamp TimeStamp
        {
            get { return m_timeStamp; }
        }
        #endregion
    }
}
