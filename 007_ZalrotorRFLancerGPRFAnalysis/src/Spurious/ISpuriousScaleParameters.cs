/*
 * Defines the spurious display axes. The frequency axis has start, stop and auto-scale settings,
 * and separate linear and logarithmic axis windows that sit next to the LogFrequencyDisplay flag.
 * The vertical axis has top, bottom, dB per division, scale, auto and reset settings, and its own
 * window.
 */
using Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public interface ISpuriousScaleParameters
    {
        INumericParameter FrequencyStart { get; }
        INumericParameter FrequencyStop { get; }
        IBooleanParameter FrequencyAutoScale { get; }
        IAxisWindow LinFrequencyDisplayAxisWindow { get; }
        IAxisWindow LogFrequencyDisplayAxisWindow { get; }
        IBooleanParameter LogFrequencyDisplay { get; }
        IBooleanParameter VerticalAutoScale { get; }
        IBooleanParameter VerticalResetScale { get; }
        INumericParameter TopOfGraph { get; }
        INumericParameter BottomOfGraph { get; }
        INumericParameter dBPerDiv { get; }
        INumericParameter VerticalScale { get; }
        IAxisWindow VerticalAxisWindow { get; }
    }
}
