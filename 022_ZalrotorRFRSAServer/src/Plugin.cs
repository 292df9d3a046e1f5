/*
 * Binds one analysis to an optional save target and fresh temporary archives for source and
 * measurement state, then releases them all on disposal. Both constructors funnel into Initialize,
 * so every instance starts with index zero, no sources and the pending flag cleared.
 */
namespace Zalrotor.RF.RSA.Server
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    public class Plugin : IDisposable
    {
        public IAnalysisInternal Analysis;
        public ISaveTarget InternalState;
        public int IndexInAnalysisType;
        public IAcquisitionSourceInternal[] Sources;
        internal SourcesPluginTempArchive SourcesState;
        internal MeasurementsPluginTempArchive MeasurementsState;
        internal bool PendingCreationComplete;

        public Plugin(IAnalysisInternal analysis, IAnalysisParameters parameters)
        {
            ISaveTarget saveTarget = null;

            // Any parameters that are not a Cell, including null, leave the save target null,
            // which Dispose then skips.
            if (parameters is Cell)
            {
                // create a save target from the Cell passed in.
                saveTarget = new CellSaveTargetAdaptor((Cell)parameters);
            }

            Initialize(analysis, saveTarget);
        }

        public Plugin(IAnalysisInternal analysis, ISaveTarget saveTarget)
        {
            Initialize(analysis, saveTarget);
        }

        public void Dispose()
        {
            // Each non-null member is disposed in turn; Analysis and InternalState are cast to
            // IDisposable, so they must implement it or the cast throws.
            if (Analysis != null)
            {
                ((IDisposable)Analysis).Dispose();
            }

            if (InternalState != null)
            {
                ((IDisposable)InternalState).Dispose();
            }

            if (SourcesState != null)
            {
                SourcesState.Dispose();
            }

            if (MeasurementsState != null)
            {
                MeasurementsState.Dispose();
            }
        }

        public void AnalysisCreationComplete()
        {
            Analysis.CreationComplete();
            // Cleared only after CreationComplete returns, so an exception there leaves the flag
            // unchanged.
            PendingCreationComplete = false;
        }

        private void Initialize(IAnalysisInternal analysis, ISaveTarget saveTarget)
        {
            Analysis = analysis;
            InternalState = saveTarget;

            IndexInAnalysisType = 0;

            Sources = null;
            SourcesState = new SourcesPluginTempArchive();
            MeasurementsState = new MeasurementsPluginTempArchive();

            PendingCreationComplete = false;
        }
    }
}
