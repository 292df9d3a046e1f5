/*
 * Describes a phase-noise acquisition path that reports its type as "PhaseNoise". Its offset and
 * dynamic-range options can be set but not read back.
 */
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    public class PhaseNoiseSignalPath : RFSignalPath, IPhaseNoiseSignalPath
    {
        double offset;
        bool optimizeDynamicRange;

        public PhaseNoiseSignalPath(IAcqSource parent)
            : base(parent)
        {
        }

        public override string Type
        {
            get { return "PhaseNoise"; }
        }

        public double Offset
        {
            set { offset = value; }
        }

        public bool OptimizeDynamicRange
        {
            set { optimizeDynamicRange = value; }
        }

        public PhaseNoiseTuningRequirement[] TuningRequirements
        {
            get { return null; }
        }

        /// <summary>
        /// Half of the parent's acquisition bandwidth, so a 40 MHz bandwidth gives a 20 MHz carrier
        /// search span.
        /// </summary>
        public double CarrierSearchBandwidth
        {
            get { return ParentSource.AcqControl.Bandwidth / 2; }
        }
    }
}
