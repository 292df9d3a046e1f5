/*
 * Gathers the settings that drive the general purpose digital demodulation. They cover modulation
 * and coding, the sync word, filters, burst detection, frequency error handling, the time axis and
 * analysis length, and the trace settings. Most members are parameter objects a view can watch;
 * the last two are plain integers.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// The digital demod analysis settings that its measurements and views share.
   /// </summary>
   public interface IGPDigitalDemodParameters
   {
      IEnumParameter<GPPointsPerSymbol> PointsPerSymbol { get; }
      IEnumParameter<GPModulationType> ModulationType { get; }
      IEnumParameter<GPSymbolCoding> SymbolCoding { get; }
      IArrayParameter<short> SyncWord { get; }
      IBooleanParameter SyncWordEntry { get; }
      INumericParameter ChannelizationFilterBandwidth { get; }
      IBooleanParameter EnableChannelFilterBandwidth { get; }
      IEnumParameter<GPFilterType> MeasurementFilter { get; }
      IEnumParameter<GPFilterType> ReferenceFilter { get; }
      INumericParameter FilterParameter { get; }
      INumericParameter BurstThreshold { get; }
      IEnumParameter<GPBurstMode> BurstMode { get; }
      /// <summary>
      /// Only the Manual value is shown as Manual by the readout label; every other value reads as
      /// Auto.
      /// </summary>
      IEnumParameter<GPFrequencyErrorType> FrequencyErrorType { get; }
      INumericParameter ManualFrequencyError { get; }
      INumericParameter FrequencyError { get; }
      IEnumParameter<GPEVMNormalization> EVMNormalization { get; }
      IBooleanParameter EnableTraceAveraging { get; }
      /// <summary>
      /// These are the preset names the standard settings dialog lists, in this order, and from
      /// which the user picks.
      /// </summary>
      IArrayParameter<string> WirelessStandards { get; }
      IEnumParameter<GPSymbolReadout> SymbolReadout { get; }
      INumericParameter TimeScale { get; }
      INumericParameter TimeOffset { get; }
      IBooleanParameter ResetTimeScale { get; }
      IBooleanParameter SwapIQ { get; }
      INumericParameter SymbolRate { get; }
      IEnumParameter<AnalysisTimeUnits> TimeUnits { get; }
      INumericParameter AnalysisLengthRequested { get; }
      INumericParameter AnalysisLengthActual { get; }
      IProcessedTraceParameters TraceParameters { get; }
      IAxisWindow TimeAxisWindow { get; }
      /// <summary>
      /// These are plain integers, not parameters, so they carry no change notification of their
      /// own.
      /// </summary>
      int BitsPerSymbol { get; }
      int DigitsPerSymbol { get; }
   }
}
