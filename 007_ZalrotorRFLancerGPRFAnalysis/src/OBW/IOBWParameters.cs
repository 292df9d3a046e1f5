using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// OBW settings. PercentPower drives the OBW result and xDBLevel drives the x dB bandwidth.
    /// SelectedBWResult picks which of the two is shown.
    /// </summary>
    public interface IOBWParameters : IDefaultable
    {
        /// <summary>
        /// Gets the percent power of the total power measured.
        /// </summary>
        INumericParameter PercentPower { get; }

        /// <summary>
        /// Gets the amplitude difference from peak of occupied power.
        /// </summary>
        INumericParameter xDBLevel { get; }

        /// <summary>
        /// Gets the result of selected bandwidth (OBW or xdBBW).
        /// </summary>
        IEnumParameter<WhichBandwidthResult> SelectedBWResult { get; }

        /// <summary>
        /// Gets the measurement bandwidth to be used for the OBW calculation.
        /// </summary>
        INumericParameter MeasurementBandwidth { get; }

        /// <summary>
        /// Gets the OBW measurement span.
        /// </summary>
        INumericParameter Span { get; }

        /// <summary>
        /// Gets the resolution bandwidth used when acquiring OBW data.
        /// </summary>
        INumericParameter RBW { get; }

        /// <summary>
        /// Gets if the video bandwidth that will be used for the analysis should be enabled.
        /// </summary>
        IBooleanParameter VideoBandwidthEnable { get; }

        /// <summary>
        /// Gets the VideoBandwidth to use when acquiring spectrum.
        /// </summary>
        INumericParameter VideoBandwidth { get; }

        /// <summary>
        /// Gets the flag of the occupied bandwidth parameters should use max hold spectral data or not.
        /// </summary>
        IBooleanParameter MaxHoldSpectralData { get; }

        /// <summary>
        /// Gets the flag of the occupied bandwidth parameters should use average results or not.
        /// </summary>
        IBooleanParameter AverageResults { get; }

        /// <summary>
        /// Gets the count for the average calculation.
        /// </summary>
        INumericParameter AverageCount { get; }

        /// <summary>
        /// Gets the OBW scale settings.
        /// </summary>
        IOBWScaleParameters Scale { get; }

        /// <summary>
        /// Gets the graph parameters.
        /// </summary>
        IGraphParameters Graph { get; }

        /// <summary>
        /// Gets the trace parameters of OBW paramters.
        /// </summary>
        ITraceParametersCollection Traces { get; }

        /// <summary>
        /// Gets the power units (dBm, W, V, etc.)
        /// </summary>
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        /// <summary>
        /// Gets the measurment frequency.
        /// </summary>
        INumericParameter MeasurementFrequency { get; }

        /// <summary>
        /// Gets the measurment frequency stepsize.
        /// </summary>
        INumericParameter MeasurementFrequencyStepsize { get; }

        /// <summary>
        /// Resets averaging.
        /// </summary>
        IBooleanParameter Reset { get; }

        /// <summary>
        /// Text that describes the state of averaging.
        /// </summary>
        IStringParameter AverageText { get; }
    }

    /// <summary>
    /// Contains the OBW bandwidth result.
    /// </summary>
    public interface IBWResult
    {
        /// <summary>
        /// Gets the calculated bandwidth. The bandwidth units are supplied in the description.
        /// </summary>
        IScalarResult Bandwidth { get; }

        /// <summary>
        /// Gets the calculated reference power value.
        /// </summary>
        IScalarResult ReferencePower { get; }

        /// <summary>
        /// Gets the left frequency used to measure bandwidth.
        /// </summary>
        IScalarResult LeftFrequency { get; }

        /// <summary>
        /// Gets the right frequency used to measure bandwidth.
        /// </summary>
        IScalarResult RightFrequency { get; }

        /// <summary>
        /// Gets the left absolute amplitude measured.
        /// </summary>
        IScalarResult LeftLevelAbsolute { get; }

        /// <summary>
        /// Gets the right absolute amplitude measured.
        /// </summary>
        IScalarResult RightLevelAbsolute { get; }

        /// <summary>
        /// Gets the left relative amplitude measured.
        /// </summary>
        IScalarResult LeftLevelRelative { get; }

        /// <summary>
        /// Gets the right relative amplitude measured.
        /// </summary>
        IScalarResult RightLevelRelative { get; }
    }    
}
