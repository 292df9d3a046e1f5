using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The pulse trace. Its Y units follow the analysis power units (dynamic units) until a
    /// result type with units of its own (hertz, degrees) fixes them; SetDynamicUnits returns to
    /// the power units.
    /// </summary>
    public class PulseTraceWaveformCell : PowerWaveformCell
    {
        private bool m_dynamicUnits = true;

        public PulseTraceWaveformCell(IEnumParameter<AnalysisPowerUnits> analysisPowerUnits, InstrumentStateDatabase db,
            string name, IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace,
            ResultLimitInformation resultInfo)
            : base(analysisPowerUnits, db, name, initialValue, xDomain, trace, resultInfo)
        {
        }

        /// <summary>
        /// Fixes the Y units; power unit changes no longer reach the trace.
        /// </summary>
        public void SetNonDynamicUnits(UnitsType yUnits)
        {
            m_dynamicUnits = false;
            SetYUnits(yUnits);
        }

        /// <summary>
        /// The Y units follow the analysis power units again.
        /// </summary>
        public void SetDynamicUnits()
        {
            m_dynamicUnits = true;
            updateVerticalUnits();
        }

        protected override void updateVerticalUnits()
        {
            if (m_dynamicUnits)
            {
                base.updateVerticalUnits();
            }
        }
    }
}
