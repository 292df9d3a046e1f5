/*
 * Groups result cells in the instrument state database under a name with a "_results" suffix. The
 * constructor stores the analysis and its parameters, then sets the save-subset membership and
 * builds children and dependencies inside one implicit transaction. Invalidate walks the children
 * and invalidates results and nested collections within one transaction. The save and restore
 * overrides narrow which children take part when the trace or limits subsets are requested.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using System.Collections.Generic;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class ResultCellsBase : CompositeCell, IResultCollection
    {
        public ResultCellsBase(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name + "_results")
        {
            // Runs before Initialize so that CreateChildren and CreateDependencies can already use
            // Analysis and AnalysisParameters.
            SetAnalysis(analysis);
            Initialize();
        }

        public virtual void Invalidate()
        {
            using(ISDB.BeginImplicitTransaction())
            {
                // A child that implements both interfaces is invalidated only as an IResult;
                // children that implement neither are skipped.
                foreach(Cell c in this)
                {
                    IResult result = c as IResult;
                    if(result != null)
                        result.Invalidate();
                    else
                    {
                        IResultCollection collection = c as IResultCollection;
                        if(collection != null)
                            collection.Invalidate();
                    }
                }
            }
        }

        protected override bool ChildShouldPersist(Cell child, SaveSubset saveWhat)
        {
            // A trace save keeps only the active waveform trace; with none active, no
            // child is saved.
            if(((saveWhat & SaveSubset.SelectedTrace) & SaveSubset.SelectedTrace) != 0)
            {
                return child == SelectedTrace;
            }

            // Checked after the trace rule, so when both flags are set the trace rule decides.
            // Only the result whose ResultInformation.Id matches the saved limit's Id is kept. If
            // SaveParameter is not a ResultLimitInformation, error 117 is fired and nothing is
            // saved.
            if(((saveWhat & SaveSubset.LimitsResults) & SaveSubset.LimitsResults) != 0)
            {
                bool shouldPersist = false;

                ResultLimitInformation limitInfo = ISDB.System.SaveParameter as ResultLimitInformation;
                if(limitInfo == null)
                    new Error(117).Fire(null);
                else
                {
                    IResult result = child as IResult;
                    if(result != null && result.ResultInformation != null)
                        shouldPersist = (result.ResultInformation.Id == limitInfo.Id);
                }

                return (shouldPersist);
            }

            return base.ChildShouldPersist(child, saveWhat);
        }

        protected override Zalrotor.RF.RSA.Server.Cell FindChildForRestore(string cellType, string cellName, SaveSubset restoreWhat)
        {
            if(((restoreWhat & SaveSubset.SelectedTrace) & SaveSubset.SelectedTrace) != 0)
            {
                // A trace restore always targets the active trace, whatever the saved
                // name; it may be null.
                return SelectedTrace;
            }

            return base.FindChildForRestore(cellType, cellName, restoreWhat);
        }

        protected virtual void SetAnalysis(IAnalysis analysis)
        {
            m_analysis = analysis;

            // A null analysis leaves the stored parameters unchanged. Parameters that are not
            // ILancerAnalysisParameters become null.
            if(analysis != null)
                m_systemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
        }

        protected ILancerAnalysisParameters AnalysisParameters
        {
            get { return m_systemParameters; }
        }

        protected virtual void Initialize()
        {
            //make all children inherit restore subset logic
            ChildrenInheritSaveSubsetMembership = true;

            //we are on in these save subsets
            SaveSubsetMembership = SaveSubset.Configuration | StateArea.Measurements
                | SaveSubset.Markers;

            using(ISDB.BeginImplicitTransaction())
            {
                CreateChildren();
                CreateDependencies();
            }
        }

        /// <summary>
        /// Returns the first child, in m_children enumeration order, that is a waveform result
        /// whose Active parameter is true, or null if there is none.
        /// </summary>
        protected virtual Cell SelectedTrace
        {
            get
            {
                Cell returnValue = null;
                foreach(KeyValuePair<string, Cell> childCell in m_children)
                {
                    IWaveformResult result = childCell.Value as IWaveformResult;
                    if(result != null && result.Parameters.Active.Value == true)
                    {
                        returnValue = childCell.Value;
                        break;
                    }
                }
                return (returnValue);
            }
        }

        protected IAnalysis Analysis
        {
            get { return m_analysis; }
        }

        private ILancerAnalysisParameters m_systemParameters;
        private IAnalysis m_analysis;
    }
}
