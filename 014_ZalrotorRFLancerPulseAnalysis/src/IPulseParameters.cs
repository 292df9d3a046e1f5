using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// An interface for measurement parameters that are shared by all pulse analysis measurements.
    /// </summary>
    public interface IPulseParameters : IDefaultable
    {
        /// <summary>
        /// Specifies the amplitude level relative to the pulse top that defines the threshold(s) used to find and measure pulses.
        /// </summary>
        INumericParameter PowerThreshold { get; }
        /// <summary>
        /// Specifies the time below the rising edge of the pulse, above which a pulse edge cannot be qualified 
        /// as a rising edge and below which after the falling edge a pulse edge cannot be qualified.
        /// </summary>
        INumericParameter TimeThreshold { get; }

        /// <summary>
        /// A parameter defining the filtering method used to filter a pulse prior to measurement
        /// </summary>
        IEnumParameter<PulseMeasurementFilter> MeasurementFilter{ get; }
        /// <summary>
        /// Defines the bandwidth of incoming IQ data acquisitions.
        /// </summary>
        INumericParameter MeasurementBW { get; }
        /// <summary>
        /// A parameter defining the bandwidth of the pulse measurement filter 
        /// </summary>
        INumericParameter MeasurementFilterBW { get; }

        /// <summary>
        /// Sets if a maximum number of pulses is used for measurement results.
        /// </summary>
        IBooleanParameter EnableMaxNumberOfPulses{ get; }
        /// <summary>
        /// Sets the maximum number of pulses to be used in measurements.
        /// </summary>
        INumericParameter MaxNumberOfPulses { get; }

        /// <summary>
        /// Selects the type of frequency offset.
        /// </summary>
        IEnumParameter<PulseFrequencyOffsetType> FrequencyOffsetType{ get; }
        /// <summary>
        /// Sets the frequency offset to either manual or auto
        /// </summary>
        IReadOnlyBooleanSetting FrequencyOffsetAuto { get; }
        /// <summary>
        /// Value used as the frequency offset when the offset is not automatic.
        /// </summary>
        INumericParameter ManualFrequencyOffset { get; }
        /// <summary>
        /// Allows setting for manual or auto selection of frequency offset used in all frequency and phase
        /// pulse measurements
        /// </summary>
        INumericParameter FrequencyError { get; }

        /// <summary>
        /// Specifies what type of pulse modulation is being measured. Unmodulated pulses, simple phase modulation,
        /// frequency chirping and BPSK.
        /// </summary>
        IEnumParameter<PulseSignalType> SignalType { get; }
        /// <summary>
        /// Specifies how signal power level transitions are measured. Parameter is named 'Reference level:'. Options for 
        /// average, top or bottom levels.
        /// </summary>
        IEnumParameter<PulseFiftyPercentLevel> FiftyPercentLevel { get; }
        /// <summary>
        /// Allows separation of rising and falling edge pulse measurements. When set to 'comparison', pulses
        /// will be classified by rising and falling edge types as measurements are made.
        /// </summary>
        IEnumParameter<PulseRiseFall> RiseFall { get; }
        /// <summary>
        /// Specifies where on an unmodulated pulse in the graph view to look for signal analysis. Divides into
        /// even units locations between 0 and 1 where 0 is the beginning of the pulse and 1 is the end.
        /// </summary>
        INumericParameter PhaseMeasurementLocation { get; }
        /// <summary>
        /// Specifies the portion of a pulse top, as a percentage, between amplitude threshold levels to use for 
        /// examining for frequency error. Locations not used are outside two threshold levels just below the rise time,
        /// and two above the fall. Parameter is named 'Ripple Analysis Location'.
        /// </summary>
        INumericParameter RipplePortionOfPulseTop { get; }
        /// <summary>
        /// Determines the algorithm used for rise and fall time measurements.
        /// </summary>
        IEnumParameter<PulsePointLocationMethod> PointLocationMethod { get; }

        /// <summary>
        /// The type of results being displayed.
        /// </summary>
        IEnumParameter<PulseResultType> ResultType { get;  }

        /// <summary>
        /// Sets the pulse number used in the ZoomIn results (FFT) and Statistics results (Trend). 
        /// It is a 1 based value and the character range is from "1" to the maximum number of pulses available.
        /// </summary>
        INumericParameter PulseNumber { get;  }

        /// <summary>
        /// Sets the zero based pulse number used in the ZoomIn results (FFT) and Statistics results (Trend). 
        /// </summary>
        INumericParameter ZeroBasedPulseNumber { get; }
        /// <summary>
        /// Specifies the bandwidth used in linear chirp Power Trend measurements.
        /// </summary>
        INumericParameter ChirpBandwidth { get;  }
        
        //Time filter parameters
        /// <summary>
        /// Sets whether the Freq & Phase Measurement time parameters are auto-computed or user-set.
        /// </summary>
        IBooleanParameter AutoFreqPhaseMeasurementTime { get; }
        /// <summary>
        /// Start time relative to t=0 used for Freq & Phase measurements.
        /// </summary>
        INumericParameter FreqPhaseMeasurementTimeStart { get; }
        /// <summary>
        /// Stop time relative to t=0 used for Freq & Phase measurements.
        /// </summary>
        INumericParameter FreqPhaseMeasurementTimeStop { get; }
    }
}
