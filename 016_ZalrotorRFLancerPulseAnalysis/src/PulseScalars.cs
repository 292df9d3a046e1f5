using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
/**
    PulseScalars
    structure to store all pulse scalars from a provided pulse

    Reference 10PS123, "pulse train analysis and data storage detailed design", External design document
*/
    [Serializable]
    public struct PulseScalars
    {
        /// <summary>
        /// Each field holds one per-pulse measurement with its own status, so one pulse can have
        /// some values valid and others not.
        /// </summary>
        public PulseScalarValue OnAmplitude;        // Volts or Watts (probably watts)
        public PulseScalarValue PeakAmplitude;      // Volts or Watts (probably watts)
        public PulseScalarValue AverageTXAmplitude; // Volts or Watts
        /// <summary>
        /// DutyCycle and DutyCyclePct hold the same value in two scales; for example 0.4 and 40.0.
        /// </summary>
        public PulseScalarValue DutyCycle;          // Ratio, <= 1.0
        public PulseScalarValue DutyCyclePct;       // Percent, <= 100.0
        public PulseScalarValue PulseWidthTime;     // Seconds
        public PulseScalarValue RepetitionRate;     // Hz
        public PulseScalarValue RepetitionInt;      // Seconds 
        public PulseScalarValue RiseTime;           // Seconds 
        public PulseScalarValue FallTime;           // Seconds 
        /// <summary>
        /// TopRippleV and TopRippleW keep ripple in both unit systems so either can be returned
        /// without converting again.
        /// </summary>
        public PulseScalarValue TopRippleV;         // Volts or Watts
        public PulseScalarValue TopRippleW;         // Volts or Watts
        public PulseScalarValue Droop;
        public PulseScalarValue PulseToPulseCarrierPhase;          // Radians
        public PulseScalarValue PulseToPulseCarrierFreq;          // Hertz
        public PulseScalarValue RMSFreqErr;         // Hertz
        public PulseScalarValue PkFreqErr;          // Hertz
        public PulseScalarValue RMSPhaseErr;        // Radians
        public PulseScalarValue PkPhaseErr;         // Radians
        public PulseScalarValue FreqDeviation;      // Hertz
        public PulseScalarValue PhaseDeviation;     // Radians
        public PulseScalarValue Time;               // Seconds
    };


    // Declare some Enums
    // ---------------------------------
    [Serializable]
    public enum PulseValueStatus
    {
        /// <summary>
        /// Incomplete is the default value, so a pulse starts out incomplete until analysis data
        /// arrives.
        /// </summary>
        Incomplete,     // Haven't received analysis data for the pulse
        Valid,          // Pulse data can be used for calc
        /// <summary>
        /// Only Valid pulses feed statistics; Invalid pulses are also left out of plotting.
        /// </summary>
        Invalid,        // Pulse passed but was determined to be invalid, can't use it for calcs
        // Other names that callers use for the values above.
        INVALID = Invalid,
    };
 
    [Serializable]
    public enum PulseVectors
    {
        FreqDeviation,						//Waveform for frequency deviation
        PhaseDeviation,						//Waveform for phase deviation
        FreqError,							//Waveform for frequency error
        PhaseError,							//Waveform for phase error
        Envelope,
        Phase = PhaseDeviation,
    };

    public enum PulseIntensityMode
    {
        /// <summary>
        /// Intensity scaling choices: linear amplitude, squared amplitude for power, or
        /// logarithmic.
        /// </summary>
        LINEAR,
        SQUARE,
        LOG,
        Voltage = LINEAR,
        Power = SQUARE,
    };

}
