/*
 * Holds five on/off settings for what to do when a search finds matches and carries them out in
 * PerformActions. The settings are child boolean cells named beep, stop, saveData, saveTrace and
 * savePic. The analysis identifier given at construction selects the analysis whose run flag is
 * read and cleared, and under which data, traces and screen snapshots are saved. The settings are
 * exposed as IBooleanParameter, so callers can change them.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class SearchActionsCell : CompositeCell, ISearchActions
    {
        private Identifier m_analysisId;
        private IAnalysisParameters m_systemParameters;

        private BooleanCell m_beep;
        private BooleanCell m_stop;
        private BooleanCell m_saveData;
        private BooleanCell m_saveTrace;
        private BooleanCell m_savePicture;

        /// <summary>
        /// m_analysisId is set before CreateChildren runs, so the identifier is already in place
        /// when the children are built.
        /// </summary>
        public SearchActionsCell(InstrumentStateDatabase db, string name, Identifier analysisId)
            :base(db, name)
        {
            m_analysisId = analysisId;
            CreateChildren();
        }

        public override void CreateChildren()
        {
            // base.CreateChildren runs before the five flag cells are added.
            base.CreateChildren();

            m_beep = new BooleanCell(ISDB, "beep", false, false);
            AddChild(m_beep);
            m_stop = new BooleanCell(ISDB, "stop", false, false);
            AddChild(m_stop);
            m_saveData = new BooleanCell(ISDB, "saveData", false, false);
            AddChild(m_saveData);
            m_saveTrace = new BooleanCell(ISDB, "saveTrace", false, false);
            AddChild(m_saveTrace);
            m_savePicture = new BooleanCell(ISDB, "savePic", false, false);
            AddChild(m_savePicture);
        }

        #region ISearchActions Interfaces
        public void PerformActions(ISearchResult[] matches)
        {
            // Nothing happens unless at least one result has a non-empty Matches array; a null
            // array, or results whose Matches are all null or empty, do nothing.
            bool anyMatches = false;
            if (matches != null)
            {
                foreach (ISearchResult result in matches)
                {
                    if (result.Matches != null && result.Matches.Length > 0)
                    {
                        anyMatches = true;
                        break;
                    }
                }
            }

            if (anyMatches)
            {
                bool saveData, saveTrace, savePicture, beep, stop;
                // All five flags are read inside one implicit transaction so they form one
                // consistent snapshot; the actions then run outside it.
                using (this.ISDB.BeginImplicitTransaction())
                {
                    saveData = m_saveData.Value;
                    saveTrace = m_saveTrace.Value;
                    savePicture = m_savePicture.Value;
                    beep = m_beep.Value;
                    stop = m_stop.Value;
                }

                // Order matters here. The three save actions act only while the analysis Run value
                // is true, and stop runs last. With every flag set, all three saves therefore
                // happen before Run is set to false.
                if (saveData)
                {
                    SaveDataAction(matches);
                }

                if (saveTrace)
                {
                    SaveTraceAction(matches);
                }

                if (savePicture)
                {
                    SavePictureAction(matches);
                }

                if (beep)
                {
                    BeepAction(matches);
                }

                if (stop)
                {
                    StopAction(matches);
                }
            }
        }

        public IBooleanParameter Beep
        {
            get { return m_beep; }
        }

        public IBooleanParameter Stop
        {
            get { return m_stop; }
        }

        public IBooleanParameter SaveData
        {
            get { return m_saveData; }
        }

        public IBooleanParameter SaveTrace
        {
            get { return m_saveTrace; }
        }

        public IBooleanParameter SavePicture
        {
            get { return m_savePicture; }
        }
        #endregion

        #region Actions
        private void BeepAction(ISearchResult[] matches)
        {
            Console.Beep();
        }

        private void StopAction(ISearchResult[] matches)
        {
            // Clearing Run ends the analysis run, and every save action in this class then does
            // nothing until Run is set again.
            this.SystemParameters.Run.Value = false;
        }

        private void SaveDataAction(ISearchResult[] matches)
        {
            if (this.SystemParameters.Run.Value)
            {
                FileNames.DefaultSaveAction = SaveAction.SaveAcquisitionData;
                // DefaultSaveAction is shared state on FileNames, set by each save action before
                // its filename is generated; it stays at the value of the last action that ran.
                string filename = FileNames.GenerateSaveFilename(m_analysisId);
                // Saves in the internal data format with an empty source range array.
                RSASystem.System.SaveData(filename, true, DataFormat.Internal, m_analysisId, new SourceRecordsetRange[0]);
            }
        }

        private void SaveTraceAction(ISearchResult[] matches)
        {
            if (this.SystemParameters.Run.Value)
            {
                FileNames.DefaultSaveAction = SaveAction.SaveTrace;
                // Only trace results with a non-empty match list are saved, one file per such
                // result, named from the analysis and that result's measurement id.
                foreach (ISearchResult result in matches)
                {
                    if (result.Source.TypeOfResult == ResultType.Trace && result.Matches != null && result.Matches.Length != 0)
                    {
                        String saveName = FileNames.GenerateSaveFilename(m_analysisId, result.Source.MeasurementId);
                        // SaveParameter is shared system state, so it is set to this result's
                        // source just before each Save.
                        RSASystem.System.SaveParameter = result.Source;
                        RSASystem.System.Save(saveName, SaveSubset.MeasurementTrace, m_analysisId);
                    }
                }
            }
        }

        private void SavePictureAction(ISearchResult[] matches)
        {
            if (this.SystemParameters.Run.Value)
            {
                FileNames.DefaultSaveAction = SaveAction.ExportScreenDump;
                string filename = FileNames.GenerateSaveFilename(m_analysisId);
                // Saves the last screen snapshot under a name generated for this analysis.
                RSASystem.System.Save(filename, SaveSubset.LastScreenSnapshot, m_analysisId);
            }
        }
        #endregion

        #region IAnalysisParameter

        /// <summary>
        /// Looked up on first use from the system's analysis instance for m_analysisId and then
        /// cached, so later calls reuse the same parameters object.
        /// </summary>
        private IAnalysisParameters SystemParameters
        {
            get
            {
                if (m_systemParameters == null)
                {
                    IAnalysis a = RSA.Shared.RSASystem.System.Analyses.GetAnalysisInstance(m_analysisId);
                    m_systemParameters = a.SystemParameters;
                }

                return m_systemParameters;
            }
        }
        #endregion

    }
}
