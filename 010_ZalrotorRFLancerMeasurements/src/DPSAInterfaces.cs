using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
#region Enumerations

    /// <summary>
    /// Enumerated type representing the method used to control the dot persistence
    /// of the trace display.
    /// </summary>
    [Serializable]
    public enum DotPersistenceType
    {
        Variable,
        Infinite
    }

#endregion

#region DPSA Interfaces


    /// <summary>
    /// This is the primary DPSA measurement interface for a user
    /// </summary>
    public interface IDPSAMeasurement : IMeasurement, IDisposable
    {
        IDPSAParameters Parameters { get; }
        IDPSAResults Results { get; }

    }

    /// <summary>
    /// This interface provides access to the DPSA user parameters.
    /// </summary>
    public interface IDPSAParameters : IDefaultable
    {
        INumericParameter ReferenceLevel { get; }
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }
        IBooleanParameter VerticalAutoScale { get; }
        IBooleanParameter VerticalResetScale { get; }
        INumericParameter TopOfGraph { get; }
        INumericParameter BottomOfGraph { get; }
        INumericParameter dBPerDiv { get; }
        INumericParameter VertScale { get; }
        IAxisWindow VerticalAxisWindow { get; }
        INumericParameter StartFrequency { get; }
        INumericParameter StopFrequency { get; }
        INumericParameter CenterFrequency { get; }
        INumericParameterEx Span { get; }
        INumericParameter FrequencyOffset { get; }
        INumericParameterEx FrequencyScale { get; }
        IBooleanParameter FrequencyAutoScale { get; }
        IBooleanParameter FrequencyResetScale { get; }
        IBooleanParameter FrequencyZoomed { get; }
        IAxisWindow HorizontalAxisWindow { get; }
        IAxisWindow FrequencyAxisWindow { get; }
        INumericParameter StepSize { get; }
        IBooleanParameter MaxRealtimeSpan { get; }
        INumericParameterEx ResolutionBandwidth { get; }
        IEnumParameter<SignalPathSelection> SignalPath { get; }
        IDPSATraces Traces { get; }
        IGraphParameters Graph { get; }
        ITraceParametersCollection GenericTraces { get; }
        IAudioDemodParameters AudioDemod { get; }
    }

    /// <summary>
    /// This interface provides access to the DPSA result queries.
    /// </summary>
    public interface IDPSAResults
    {
        /// <summary>
        /// DPSAMatrix is the persistence bitmap, and the four waveform results are the derived line
        /// traces.
        /// </summary>
        IDPSABitmapResult DPSAMatrix { get; }
        IWaveformResult MaxTrace { get; }
        IWaveformResult MinTrace { get; }
        IWaveformResult AvgTrace { get; }
        IWaveformResult MathTrace { get; }
    }

    /// <summary>
    /// Interface encapsulating access to the traces available
    /// in DPSA measurements.
    /// </summary>
    public interface IDPSATraces
    {
        /// <summary>
        /// The bitmap trace is separate from the max, min and average traces, and the math trace
        /// has its own parameter type.
        /// </summary>
        IDPSABitmapParameters BitmapTrace { get; }
        IDPSATraceParameters MaxTrace { get; }
        IDPSATraceParameters MinTrace { get; }
        IDPSATraceParameters AvgTrace { get; }
        IMathTraceParameters MathTrace { get; }
    }

    /// <summary>
    /// Interface encapsulating access to the dpsa bitmap trace
    /// settings.
    /// </summary>
    public interface IDPSABitmapParameters : IProcessedTraceParameters
    {
        /// <summary>
        /// ColorMin and ColorMax bound the color scale of the bitmap.
        /// </summary>
        INumericParameter ColorMin { get; }
        INumericParameter ColorMax { get; }
        IBooleanParameter DotPersistenceEnable { get; }
        IEnumParameter<DotPersistenceType> DotPersistence { get; }
        INumericParameter VariableDotPersistence { get; }
        INumericParameter Intensity { get; }
    }

    /// <summary>
    /// Interface encapsulating access to the DPSA maximum, minimum,
    /// and average traces.
    /// </summary>
    public interface IDPSATraceParameters : IProcessedTraceParameters
    {
        IEnumParameter<Lancer.PluginsShared.TraceProcessing> MultiTraceProcessing { get; }
    }

    /// <summary>
    /// Interface encapsulating access to the dpsa bitmap trace results.
    /// </summary>
    public interface IDPSABitmapResult : ITwoDMatrixResult
    {
        /// <summary>
        /// Stores a bitmap together with the axis settings in force when it was acquired, so later
        /// reads of the frequency and amplitude properties describe that bitmap.
        /// </summary>
        void SetBitmapValue(ushort[] data,
            AcquisitionTimeSpan timeSpan,
            double start,
            double stop,
            double top,
            double dbPerDiv,
            AnalysisPowerUnits units,
            uint waveformsPerFrame);

        double StartFrequency { get; }
        double StopFrequency { get; }
        double TopOfGraph { get; }
        double BottomOfGraph { get; }
        /// <summary>
        /// These are the units the stored bitmap was built in, which may differ from the current
        /// PowerUnits setting.
        /// </summary>
        AnalysisPowerUnits StoredBitmapPowerUnits { get; }

        /// <summary>
        /// Counts from the bitmap data are scaled by this factor for density.
        /// </summary>
        uint DensityNormalizationFactor { get; }
    }

#endregion

}
