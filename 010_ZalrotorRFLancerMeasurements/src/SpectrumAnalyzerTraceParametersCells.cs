/*
 * Defines the settings of one spectrum trace as child cells in the instrument state database: a
 * multi-trace processing function and a detector, each limited to a fixed set of choices.
 * CreateChildren picks their defaults from which trace this is. CreateDependencies ties the
 * settings description to the processing cell, and GetDerivedSettingsDescription replaces the base
 * text with the function name once processing has completed and the trace is not loaded from file.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Settings of one spectrum trace (Trace1 to Trace3): its multi-trace function and its
    /// detector, the CISPR detectors included.
    /// </summary>
    public class SpectrumAnalyzerTraceParametersCells : ProcessedTraceCells, ISpectrumAnalyzerTraceParameters
    {
        private EnumCell<TraceProcessing> m_multiTraceProcessing;
        private EnumCell<TraceDetection> m_detection;

        /// <summary>
        /// Both file-extension arguments of the base class get the spectrum traces' shared
        /// extension.
        /// </summary>
        public SpectrumAnalyzerTraceParametersCells(InstrumentStateDatabase db, string name, string description,
            TraceSelection trace, bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, SpectrumAnalyzerTracesCells.TraceFileExtension,
                SpectrumAnalyzerTracesCells.TraceFileExtension, defaultActive, defaultEnabled)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Trace1 shows the live spectrum with +peak detection, Trace2 its max hold and Trace3
            // its min hold with -peak detection.
            TraceProcessing mtpDefault = TraceProcessing.None;
            // Any trace value other than Trace2 or Trace3 keeps these two defaults.
            TraceDetection detectionDefault = TraceDetection.PositivePeak;
            if (Trace == TraceSelection.Trace2)
            {
                mtpDefault = TraceProcessing.MaxHold;
            }
            else if (Trace == TraceSelection.Trace3)
            {
                mtpDefault = TraceProcessing.MinHold;
                detectionDefault = TraceDetection.NegativePeak;
            }

            // Both value arguments take the trace-specific choice, so Trace3, for example, gets
            // MinHold for both.
            m_multiTraceProcessing = new EnumCell<TraceProcessing>(ISDB, "multiTrace", mtpDefault, mtpDefault);
            // Range limits the selectable functions, and every default chosen above is inside it.
            m_multiTraceProcessing.Range = new TraceProcessing[] { TraceProcessing.None, TraceProcessing.Average, TraceProcessing.MaxHold, TraceProcessing.MinHold };
            m_multiTraceProcessing.SetDisplayAttributes("Function");
            AddChild(m_multiTraceProcessing);

            m_detection = new EnumCell<TraceDetection>(ISDB, "detection", detectionDefault, detectionDefault);
            // The three CISPR detectors sit in the same list as the ordinary ones, so any of the
            // three traces can be switched to one.
            m_detection.Range = new TraceDetection[] { TraceDetection.PositivePeak, TraceDetection.Average, TraceDetection.NegativePeak,
                TraceDetection.PositiveAndNegativePeak, TraceDetection.CISPRPk, TraceDetection.CISPRAvg, TraceDetection.CISPRQuasiPeak };
            m_detection.SetDisplayAttributes("Detection");
            AddChild(m_detection);
        }

        public override void CreateDependencies()
        {
            // The base dependencies are created first, then the processing cell is added on top of
            // them.
            base.CreateDependencies();

            // The settings description shows the processing function.
            SettingsDescriptionCell.MakeDependentOn(m_multiTraceProcessing);
        }

        protected override string GetDerivedSettingsDescription()
        {
            string ret = base.GetDerivedSettingsDescription();

            // For example, Trace2 on live data with MaxHold shows the MaxHold name once
            // TraceProcessingCompleted returns true. While it returns false, or when the data
            // comes from a file, the base text is kept.
            if ((TraceContent.Value != TraceDataSource.File) && TraceProcessingCompleted(m_multiTraceProcessing.Value))
            {
                ret = AttributedEnum.ToString(m_multiTraceProcessing.Value);
            }

            return ret;
        }

        /// <summary>
        /// Exposes the same cell through the interface type, so edits through it change this
        /// trace's setting.
        /// </summary>
        public IEnumParameter<TraceProcessing> MultiTraceProcessing
        {
            get { return m_multiTraceProcessing; }
        }

        public IEnumParameter<TraceDetection> Detection
        {
            get { return m_detection; }
        }
    }
}
