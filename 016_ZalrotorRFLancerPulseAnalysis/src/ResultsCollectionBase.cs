using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PulseAnalysis;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    // SingleResultStatus
    // -------------------------------------------------------------------------
    public enum SinglePulseResultStatus
    {
        /// <summary>
        /// Zero is the default, so a freshly created status means nothing has been measured yet.
        /// </summary>
        SINGLEPULSE_NO_STATUS = 0,
        SINGLEPULSE_NOT_MEASUREABLE,
        /// <summary>
        /// Collections must not start in this state, because it asserts a result was actually
        /// computed.
        /// </summary>
        SINGLEPULSE_NO_ERROR //This should be used to indicate that a valid result was computed, so that the ResultsCollection won't be initialized to this
    }

    // StatisticsType
    // -------------------------------------------------------------------------
    [Serializable]
    public enum StatisticsType 
    {
        /// <summary>
        /// None asks for the value without statistics applied; the others combine results across
        /// pulses.
        /// </summary>
        None,
        Avg,
        Min,
        Max,
    }

}  // namespace zalrotor.rf.lancer.pulseanalysis
