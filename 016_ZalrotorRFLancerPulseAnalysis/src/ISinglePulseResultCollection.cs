using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PulseAnalysis;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{

    // ISinglePulseResultCollection what a consumer of single pulse result needs to get to
    // -------------------------------------------------------------------------
    public interface ISinglePulseResultCollection
    {
        // properties
        // ---------------
        // way to get the number of pulses in the collection
        // NOTE: this index is NOT the pulse index stored in PulseDetails
        int Count { get; }
        
        // methods
        // ----------------

        // Returns a single result from single pulse stuff
        IScalarResult GetResult(PulseResultType resultType, int pulseIndex);

        // Return pulse details. If the pulseIndex is out of range, or analysis is not complete for
        // the requested pulse, then the Nullable structure is set to NULL
        Nullable<PulseDetails> GetDetails(int pulseIndex);

        // Return the waveform for a single pulse given pulseIndex. Resultant waveform always
        // get converted to Watts, because if the receiver changed State, everything is
        // in Watts. Returns PulseValueStatus status, which tells whether this pulse within
        // pulse train passed pulse analysis criteria, and therefore waveform is "Valid" - should
        // be used for calculations, or "Incomplete" - haven't received analysis data for this
        // pulse yet, or "Invalid" - this pulse didn't pass criteria and shouldn't be used for
        // calculations or plotting.
        // NOTE: this index is NOT the pulse index stored in PulseDetails
        PulseValueStatus GetIntensityWaveform(PulseResultType resultType, int pulseIndex, ExplicitXWaveform waveform);
        // returns the maximum pulse width found from the array of results
        double MaxPulseWidth { get; }

        // returns the maximum Repetition Interval found from the array of results
        double MaxRepetitionInterval { get; }
		
		// true if the pulse-pulse phase measurement for the pulse is invalid
        bool PulsePulsePhaseInvalid(PulseResultType resultType, int pulseIndex);

        // Gap for Long, Short calculations
        double PulseMargin { get; }
    }

}  // namespace zalrotor.rf.lancer.pulseanalysis
