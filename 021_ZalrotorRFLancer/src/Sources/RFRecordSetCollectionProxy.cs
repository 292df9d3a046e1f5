using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Proxy for an IRecordSetCollection recordset collection.
    /// </summary>
    public class RFRecordSetCollectionProxy : IRecordSetCollection
    {
        /// <summary>
        /// Constructor for an RFRecordSetCollectionProxy object.
        /// </summary>
        /// <param name="manager"></param>
        public RFRecordSetCollectionProxy(RFInputSourceProxyManager manager)
        {
            // Until Initialize is called, the record-set collection is null, and the count and
            // reanalysis members would throw.
            m_manager = manager;
        }

        /// <summary>
        /// RF proxy accessor.
        /// </summary>
        public RFInputSourceProxy RFProxy
        {
            get
            {
                return m_proxy;
            }
        }

        /// <summary>
        /// Source record sets accessor.
        /// </summary>
        public IRecordSetCollection SourceRecordSets
        {
            get
            {
                return m_recordSets;
            }
        }

        /// <summary>
        /// RF instance number.
        /// </summary>
        public int RFDataSourceInstance
        {
            get
            {
                return m_instanceNumber;
            }
        }

        /// <summary>
        /// Copy source reanalysis record set into this repackaging.
        /// </summary>
        /// <param name="endRecordSetId"></param>
        public void SetReanalysisRecordSetInformation(int endRecordSetId)
        {
            m_reanalysisRecordSetId = endRecordSetId;
        }

        /// <summary>
        /// Reanalysis record accessor.
        /// </summary>
        /// <returns></returns>
        public IRecord GetReanalysisRecord()
        {
            IRecord record = null;

            // The id defaults to 0 until SetReanalysisRecordSetInformation is called. If the set
            // is missing, this returns null rather than throwing.
            IRecordSet recordSet = m_recordSets.GetRecordSet(m_reanalysisRecordSetId);

            if (recordSet != null)
            {
                // Only the first record of the reanalysis set is returned.
                record = recordSet.GetRecord(0);
            }

            return record;
        }

        #region IRecordSetCollection Members

        /// <summary>
        /// Initialize RFRecordSetCollectionProxy
        /// </summary>
        /// <param name="recordSets"></param>
        /// <param name="rfDataSourceInstanceNumber"></param>
        /// <param name="proxy"></param>
        public void Initialize(IRecordSetCollection recordSets, int rfDataSourceInstanceNumber,
            RFInputSourceProxy proxy)
        {
            // Not using custom initializers
            // but keeping reference to the source IRecordSetCollection

            m_recordSets = recordSets;
            m_instanceNumber = rfDataSourceInstanceNumber;
            m_proxy = proxy;
        }

        /// <summary>
        /// Export is not supported; always returns false.
        /// </summary>
        public bool Export(string fileName, int startRecordSetNumber,
            int endRecordSetNumber)
        {
            return false;
        }

        /// <summary>
        /// Restore is not supported; always returns false.
        /// </summary>
        public bool Restore(string fileName)
        {
            return false;
        }

        /// <summary>
        /// Number of record sets accessor.
        /// </summary>
        public int NumRecordSets
        {
            get
            {
                return m_recordSets.NumRecordSets;
            }
        }

        /// <summary>
        /// First record set accessor.
        /// </summary>
        public int FirstRecordSet
        {
            get
            {
                return m_recordSets.FirstRecordSet;
            }
        }

        /// <summary>
        /// Last record set accessor.
        /// </summary>
        public int LastRecordSet
        {
            get
            {
                return m_recordSets.LastRecordSet;
            }
        }

        /// <summary>
        /// Single record set accessor.
        /// </summary>
        /// <param name="recordSetNumber"></param>
        /// <returns></returns>
        public IRecordSet GetRecordSet(int recordSetNumber)
        {
            // Passing this proxy lets the manager tie the returned set to this wrapper and its
            // instance number.
            return m_manager.GetRecordSet(this, recordSetNumber);
        }

        /// <summary>
        /// Latest record set accessor.
        /// </summary>
        /// <returns></returns>
        public IRecordSet GetLatestRecordSet()
        {
            // This depends on LastRecordSet of the wrapped collection, so it follows the source's
            // numbering.
            return m_manager.GetRecordSet(this, LastRecordSet);
        }
        
        /// <summary>
        /// Save is not supported; always returns false.
        /// </summary>
        public bool Save(string fileName, int startRecordSetNumber,
            int endRecordSetNumber)
        {
            return false;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        private RFInputSourceProxy m_proxy;
        private RFInputSourceProxyManager m_manager;

        /// <summary>
        /// Original IRecordSetCollection object.
        /// </summary>
        private IRecordSetCollection m_recordSets;
        
        private int m_instanceNumber; ///< Instance 
        private int m_reanalysisRecordSetId;
    }
}
