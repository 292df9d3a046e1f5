/*
 * Describes display scaling for the OBW graph: horizontal frequency offset, scale, auto, reset and
 * zoom flags with an axis window, and vertical auto and reset flags, top and bottom, dB per
 * division, scale and axis window.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// Contains the OBW scale parameters.
    /// </summary>
    public interface IOBWScaleParameters
    {
        INumericParameter FrequencyOffset { get; }
        INumericParameterEx FrequencyScale { get; }
        IBooleanParameter FrequencyAutoScale { get; }
        IBooleanParameter FrequencyResetScale { get; }
        IBooleanParameter FrequencyZoomed { get; }
        IAxisWindow HorizontalAxisWindow { get; }
        IBooleanParameter VerticalAutoScale { get; }
        IBooleanParameter VerticalResetScale { get; }
        INumericParameter TopOfGraph { get; }
        INumericParameter BottomOfGraph { get; }
        INumericParameter dBPerDiv { get; }
        INumericParameter VerticalScale { get; }
        IAxisWindow VerticalAxisWindow { get; }
    }
}
