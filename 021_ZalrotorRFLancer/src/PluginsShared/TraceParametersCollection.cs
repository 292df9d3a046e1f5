using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class TraceParametersCollection : Cell, ITraceParametersCollection
    {
        TraceCells[] m_traceCells;

        public TraceParametersCollection(InstrumentStateDatabase db, TraceCells[] traceCells)
            : base(db, "TraceParametersCollection")
        {
            m_traceCells = traceCells;
            // The collection itself is not saved; each TraceCells saves itself.
            Savable = false;
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // so that when fields in the trace cells change, we do enforcement.
            bool onePickChecked = false;

            foreach (TraceCells tc in m_traceCells)
            {
                // Depending on each Active cell makes Update run whenever any trace's selection
                // changes.
                MakeDependentOn(tc.Active);

                if (!onePickChecked && tc.Active.Value)
                {
                    onePickChecked = true;
                }
            }

            // molest UI settings if needed but keep everything self-consistent along the way.

            // if there's no UI setting yet, pick one arbitrarily. this is only effective at startup.
            if (!onePickChecked && m_traceCells.Length > 0)
            {
                // When no trace is active, the first trace is selected so that exactly one is
                // selected.
                m_traceCells[0].Active.Value = true;
            }
        }

        /// <summary>
        /// Force exclusive choice among active traces.
        /// </summary>
        public override void Update()
        {
            base.Update();

            IBooleanParameter chosen = null;

            foreach (TraceCells tc in m_traceCells)
            {
                // Only a trace newly set to true counts. Traces that were already active do not
                // override a new choice; the first match in array order wins.
                if (ISDB.ParameterChangeReasonIncludes(tc.Active, ChangeReason.Changed) && tc.Active.Value)
                {
                    // just chose one
                    chosen = tc.Active;
                    break;
                }
            }

            if (chosen != null)
            {
                // disable all other active traces.
                foreach (TraceCells tc in m_traceCells)
                {
                    if (chosen != tc.Active)
                    {
                        // SetInactive bypasses the cell's refusal of false, which is what keeps
                        // the selection exclusive.
                        tc.SetInactive();
                    }
                }
            }
        }

        public ITraceParameters[] Traces
        {
            get { return m_traceCells; }
        }
    }
}
