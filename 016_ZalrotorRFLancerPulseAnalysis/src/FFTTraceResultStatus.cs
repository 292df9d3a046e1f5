using System;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    // Enumerations
    // -------------------------------------------------------------------------
    [Serializable]
    public enum FFTTraceResultStatus
    {
        OK,                 ///< valid FFT trace results
        InvalidResult,      ///< the result is invalid
        /// <summary>
        /// Only OK means the trace and its x start and length can be used; the other values carry
        /// no trace.
        /// </summary>
        NotEnoughPulses,    ///< not enough pulses to do the math
        // Other names that callers use for the values above.
        NotValid = InvalidResult,
        Failed = NotEnoughPulses,
    };

}
