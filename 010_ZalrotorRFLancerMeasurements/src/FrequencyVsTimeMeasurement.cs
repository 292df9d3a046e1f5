/*
 * Computes frequency versus time: the inherited DSPL measurement object turns each analysis window
 * into an instantaneous-frequency array, and the vertical scale limit follows the RF source's span
 * range. AddSource subscribes OnSpanRangeChanged to the span's RangeChanged notification, and
 * Dispose releases that subscription helper after the base has been disposed.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.Measurements
{
    internal class FrequencyVsTimeMeasurement : SignalVsTimeMeasurement
    {
        public FrequencyVsTimeMeasurement(IRSASystem system)
            : base(system, new FrequencyVsTimeInformation())
        {
        }

        protected override void ProcessResult(double sampleRate, FloatArray resultArray, IQArray data, int start, int length, AcquisitionTimeSpan timeSpan)
        {
            // The sample rate is narrowed to float for the DSPL call; start and length pick the
            // analysis window inside data.
            m_dsplMeas.Frequency(resultArray, data, (float)sampleRate, start, length);
        }

        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            // Setup Frequency Span change notification
            m_rfSettings = sourceSettings as IRFInputSourceSettings;
            m_freqInfo = m_measurement as FrequencyVsTimeInformation;
            m_freqParamCells = m_paramCells as FrequencyVsTimeParameterCells;
            // The subscription is made only if all three casts succeed. If any of them is null,
            // OnSpanRangeChanged is never wired for this source.
            if (m_rfSettings != null && m_freqInfo != null && m_freqParamCells != null)
            {
                helper.Add(m_rfSettings.Span, "RangeChanged", OnSpanRangeChanged, true);
                helper.Initialize();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            helper.Dispose();
        }

        void OnSpanRangeChanged(object sender, EventArgs e)
        {
            if ((m_rfSettings != null) && (m_freqInfo != null))
            {
                double low, high;
                m_rfSettings.Span.GetRange(out low, out high);
                // Worked cases: an upper span bound of 150e6 gives a limit of 120e6, and one of
                // 250e6 gives 250e6.
                double upperLimit = 120e6;
                if (high > 200e6)
                {
                    //if the actual span is greater than the maximum span, don't modify the vertical scaling
                    upperLimit = high;
                }
                m_freqInfo.SetMaxVerticalScale(upperLimit);
                // The parameter cell ranges are reset only after the new maximum has been stored.
                m_freqParamCells.ResetVerticalRanges();
            }
        }

        private IRFInputSourceSettings m_rfSettings;
        private FrequencyVsTimeInformation m_freqInfo;
        private FrequencyVsTimeParameterCells m_freqParamCells;
        
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
    }
}
