using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
    /// <summary>
    /// Information about a datasource needed by the RTL library
    /// </summary>
    public class InternalDataSourceInfo
    {
        public IDataSource DataSource;
        public IDataSourceInformation DataSourceInformation;
        public bool DataReadyFired;

        public int CurrentRecordSetId;
        public int CurrentRecordId;

        IRecordSetCollection RecordSets;

        int m_startRSID;
        int m_endRSID;

        internal bool Active;

        // True when a datasource is initially registered, or reset is called
        internal bool DoSettingsVersionCheck;

        internal ISourceSettings ParentSettings;

        // Only set for acquired datasources
        internal IAcquisitionSourceInternal ParentAcqSource;

        // Used to track reanalysis progress
        int m_reanalysisCount;
        ReanalysisSelection m_reanalyseWhat;

        /// <summary>
        /// Constructor takes the datasource that it will array info about
        /// </summary>
        /// <param name="dataSource">IDataSource to gather info about</param>
        public InternalDataSourceInfo( IDataSource dataSource, IRecordSetCollection recordSets, ISourceSettings sourceSettings )
        {
            DataSource = dataSource;
            RecordSets = recordSets;
            DataSourceInformation = dataSource.Info;

            DataReadyFired = false;

            // -1 marks that no record set or record has been seen yet; GetLatestRecordsetId treats
            // a negative ID as unset.
            CurrentRecordSetId = -1;
            CurrentRecordId = -1;

            // -1 makes the reanalysis start and end resolve lazily from the record sets.
            m_startRSID = -1;
            m_endRSID = -1;

            // Sets active state to data source's initial state
            Active = dataSource.Active;

            DoSettingsVersionCheck = false;

            ParentSettings = sourceSettings;

            ParentAcqSource = dataSource.ParentSource as IAcquisitionSourceInternal;
        }

        /// <summary>
        /// Sets current information.
        /// </summary>
        /// <param name="recordSetId"></param>
        /// <param name="recordId"></param>
        public void SetCurrentInformation( int recordSetId, int recordId )
        {
            CurrentRecordSetId = recordSetId;
            CurrentRecordId = recordId;
        }

        /// <summary>
        /// Sets the IDs which specify the range for reanalysis.
        /// </summary>
        /// <param name="startRecordsetId"></param>
        /// <param name="endRecordsetId"></param>
        public void SetReanalysisInformation( int startRecordsetId, int endRecordsetId )
        {
            // A negative end means "use the latest": the current record set if set, else the
            // collection's last one.
            if ( endRecordsetId < 0 )
            {
                m_endRSID = GetLatestRecordsetId(true);
            }
            else
            {
                m_endRSID = endRecordsetId;
            }
            m_startRSID = startRecordsetId;
        }

        /// <summary>
        /// The recordset currently being analyzed.
        /// </summary>
        public IRecordSet CurrentReanalysisRecordSet
        {
            get { return RecordSets.GetRecordSet(CurrentReanalysisRecordSetId); }
        }

        /// <summary>
        /// Returns true when reanalysis is done.
        /// </summary>
        public bool ReanalysisComplete
        {
            get { return CurrentReanalysisRecordSetId >= EndReanalyzeRecordSetId; }
        }

        /// <summary>
        /// Advances current count to the next index.  
        /// 
        /// Call ResetReanalysis() before calling this.
        /// </summary>
        /// <returns>True when no more record sets to analyze with the current settings; false otherwise.</returns>
        public bool AdvanceReanalysis()
        {
            // Progress is pushed to the data source on every step so its ReanalysisCount follows
            // the count here.
            m_reanalysisCount++;
            DataSource.ReanalysisCount = ReanalysisProgressCount;
            return ReanalysisComplete;
        }

        /// <summary>
        /// Resets the count with which which to keep track of bit and spectrum reanalysis.  
        /// 
        /// Call this whenever anything changes, i.e. whenever ForceReanalysis() happens.
        /// </summary>
        public void ResetReanalysis(ReanalysisSelection which)
        {
            m_reanalysisCount = 0;
            // The range is only reset when the selection kind changes; a repeat reset with the
            // same kind keeps the previous start and end.
            if( which != m_reanalyseWhat )
            {
                m_reanalyseWhat = which;

                // Esure that the range is set
                SetReanalysisInformation( -1, this.CurrentRecordSetId );
            }
            DataSource.ReanalysisCount = ReanalysisProgressCount;
        }

        /// <summary>
        /// Fills information about the status of the record being analyzed.
        /// </summary>
        /// <param name="firstOfAnalysis"></param>
        /// <param name="lastOfAnalysis"></param>
        public void GetRecordStatus(bool reanalysis, out bool firstOfAnalysis, out bool lastOfAnalysis)
        {
            // Both flags default to true, so a missing record set or record is reported as both
            // first and last.
            firstOfAnalysis = lastOfAnalysis = true;

            if( reanalysis == true )
            {
                // Progress of -1 (single record set range) also counts as the first record.
                firstOfAnalysis = ( ReanalysisProgressCount <= 0 );
                lastOfAnalysis = ReanalysisComplete;
            }
            else
            {
                IRecordSet rs = RecordSets.GetRecordSet(CurrentRecordSetId);
                IRecord rec;
                if ( rs != null )
                {
                    rec = rs.GetRecord( CurrentRecordId );
                    if( rec != null)
                    {
                        // A record is first only when it is record 0 and either has no fast frame
                        // ID (negative) or is frame 0 of its fast frame.
                        firstOfAnalysis = ( rec.ID == 0 )  && ( rec.FastFrameRecordID <= 0 );
                        // A negative FastFrameRecordID means the record is not part of a fast
                        // frame, so it counts as that frame's last record.
                        bool fastFrameLastRecord = (rec.FastFrameRecordID < 0) || ( rec.FastFrameRecordID == ( rec.NumberRecordsInFastFrame - 1 ) );
                        lastOfAnalysis = ( ( rec.ID == ( rs.NumRecords - 1 ) )  && fastFrameLastRecord );
                    }

                }
            }
        }

        /// <summary>
        /// Returns the current recordset ID when re-analyzing.
        /// </summary>
        private int CurrentReanalysisRecordSetId
        {
            // Reanalysis walks record set IDs upward from the start, one per AdvanceReanalysis
            // call; e.g. start 7 after three advances gives 7 + 3 = 10.
            get { return (StartReanalyzeRecordSetId + m_reanalysisCount ); }
        }

        /// <summary>
        /// Returns the ID of the first record set to reanalyze.
        /// </summary>
        private int StartReanalyzeRecordSetId
        {
            get 
            {
                // A negative start is filled in lazily here and kept, so later calls do not
                // recompute it until SetReanalysisInformation stores a new value.
                if( m_startRSID < 0 )
                {
                    switch( m_reanalyseWhat )
                    {
                        case ReanalysisSelection.ComputeSelectedDataSource:
                            m_startRSID = GetEarliestRecordsetId();
                            break;
                        case ReanalysisSelection.SingleMeasurement:
                            m_startRSID = this.EndReanalyzeRecordSetId;
                            break;
                    }
                }
                return m_startRSID;
            }
        }

        /// <summary>
        /// Returns the ID of the last record set to reanalyze.
        /// </summary>
        private int EndReanalyzeRecordSetId
        {
            get 
            {
                // For ComputeSelectedDataSource the end is recomputed on every read from the last
                // record set, so the range grows as new record sets arrive; SingleMeasurement
                // keeps the first value it resolves.
                switch( m_reanalyseWhat )
                {
                    case ReanalysisSelection.ComputeSelectedDataSource:
                        m_endRSID = GetLatestRecordsetId( false );
                        break;
                    case ReanalysisSelection.SingleMeasurement:
                        if ( m_endRSID < 0 )
                        {
                            m_endRSID = GetLatestRecordsetId( true );
                        }
                        break;
                }
                return m_endRSID;
            }
        }

        /// <summary>
        /// Gets the latest recordset ID from the RecordSets collection.
        /// </summary>
        /// <param name="useCurrentId"></param>
        /// <returns></returns>
        private int GetLatestRecordsetId( bool useCurrentId )
        {
            int id = -1;
            if ( useCurrentId == true )
            {
                id = CurrentRecordSetId;
            }
            // A negative current ID, or useCurrentId false, falls back to the collection's last
            // record set.
            if ( id < 0 )
            {
                id = RecordSets.LastRecordSet;
            }

            IRecordSet rs = RecordSets.GetRecordSet( id );
            // A record set with no records is skipped by stepping back one ID; only one step is
            // taken, so the result can still name an empty or missing set, or be -1.
            if ( rs != null && rs.NumRecords == 0 )
            {
                // The record set at this index has 0 records... 
                id--; 
            }

            return id;
        }

        /// <summary>
        /// Gets the earliest recordset ID in the RecordSets collection with
        /// the same fast frame ID as the latest recordset ID.
        /// </summary>
        /// <returns></returns>
        private int GetEarliestRecordsetId()
        {
            // The search starts at the reanalysis end and moves back while earlier record sets
            // share the first record's FastFrameID; e.g. sets 8, 9 and 10 with the same ID give 8.
            int latestId = EndReanalyzeRecordSetId;
            int checkId = latestId;
            int fastFrameId;
            int checkFastFrameId = -1;
            IRecordSet rs = RecordSets.GetRecordSet( checkId );
            if ( rs != null && rs.NumRecords > 0 )
            {
                checkFastFrameId = rs.GetRecord( 0 ).FastFrameID;
            }
            // A negative FastFrameID, or an empty or missing end set, leaves the start equal to
            // the end.
            if ( checkFastFrameId >= 0 )
            {
                for ( int i = checkId - 1; i >= 0; i-- )
                {
                    fastFrameId = -1;
                    rs = RecordSets.GetRecordSet( i );
                    // A missing record set stops the search at the set after it.
                    if ( rs == null )
                    {
                        break;
                    }
                    if ( rs.NumRecords > 0 )
                    {
                        fastFrameId = rs.GetRecord( 0 ).FastFrameID;
                    }
                    if( fastFrameId != checkFastFrameId )
                    {
                        break;
                    }
                    latestId--;
                }
            }
            return latestId;
        }

        private int ReanalysisProgressCount
        {
            get 
            {
                // With start 5 and end 5 the range holds one record set, so progress reports -1
                // instead of a count; ranges of two or more report the number of sets done so far.
                int denominator = EndReanalyzeRecordSetId - StartReanalyzeRecordSetId + 1;
                if ( denominator > 1 )
                {
                    return m_reanalysisCount;
                }
                else
                {
                    return -1;
                }
            }
        }
    }
}
