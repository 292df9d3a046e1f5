using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Wrapper for rsa6100 iq.dat header
    /// </summary>
    public class IQDataHeader
    {
        /// <summary>
        /// NumSamples excludes the pre and post samples counted next to it.
        /// </summary>
        public int NumSamples;
        public int PreAcqSamples;
        public int PostAcqSamples;
        public double Attenuation;
        public double CenterFrequency;
        public bool DitherOn;
        public bool Preamp;
        public double ReferenceLevel;
        public double Span;
        public double SamplingFrequency;
        public double AcquisitionBandwidth;
        public double MaxBoardSamplingFrequency;
        public double MaxBoardSpan;
        /// <summary>
        /// Defaults to 1.0 so unscaled data passes through unchanged.
        /// </summary>
        public double ScalingFactor = 1.0;
        public IStatusCondition[] StatusConditions;
        /// <summary>
        /// A fraction from 0 to 1, unlike the 0 to 100 percent of TriggerPositionPercent.
        /// </summary>
        public decimal TriggerPosition;  // 0-1
        //////////////////////////////////////////
        // FastFrame stuff
        // PCS2017.2
        public int FastFrameID = 1;       // not a scalar type, identifies fast-frame group
        /// <summary>
        /// Defaults of 1, 1 and 0 describe an ordinary single record as a one-frame group.
        /// </summary>
        public int NumRecordsInFastFrame = 1; // number of fast frame groups
        public int FastFrameRecordID = 0;       // Not a scalar type, identifies hardware buffer number in fast frame group
        /// <summary>
        /// True by default for a live capture.
        /// </summary>
        public bool RealTime = true;  // PCS2017.2 
    }
}
