/*
 * Describes an ACPR acquisition path built on RFSignalPath. It reports its type as "ACPR" and
 * accepts four write-only options, which are kept in private fields.
 */
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    public class ACPRSignalPath : RFSignalPath, IACPRSignalPath
    {
        bool useNoiseCorrection;
        bool acquireNoise;
        bool optimizeDynamicRange;
        bool needsWidebandAcq;

        public ACPRSignalPath(IAcqSource parent)
            : base(parent)
        {
        }

        public override string Type
        {
            get { return "ACPR"; }
        }

        /// <summary>
        /// Each option setter only stores the value, and no getter exposes it.
        /// </summary>
        public bool UseNoiseCorrection
        {
            set { useNoiseCorrection = value; }
        }

        public bool ConfigureToAcquireNoise
        {
            set { acquireNoise = value; }
        }

        public bool OptimizeDynamicRange
        {
            set { optimizeDynamicRange = value; }
        }

        public bool NeedsWidebandAcq
        {
            set { needsWidebandAcq = value; }
        }
    }
}
