using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Frequency axis readouts and entries under the spectrum plot: the center, span and display
    /// range of the spectrum measurement (FrequencyHorizontalControl).
    /// </summary>
    public class SpectrumFrequencyAxisControl : FrequencyHorizontalControl
    {
        public SpectrumFrequencyAxisControl()
            : base()
        {
        }

        public ISpectrumAnalyzerParameters Parameters
        {
            set
            {
                SetParameters(value.CenterFrequency, value.FrequencyOffset, value.Span,
                    value.FrequencyScale, value.FrequencyZoomed);
            }
        }
    }
}
