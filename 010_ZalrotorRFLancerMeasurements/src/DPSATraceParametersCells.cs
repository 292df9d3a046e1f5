/*
 * Defines parameter cells for two kinds of processed trace: signal-versus-time traces and the DPSA
 * max, min and average traces. Each class builds on ProcessedTraceCells and rewrites the inherited
 * settings description once multi-trace processing has produced a finished result. The
 * signal-versus-time class creates and registers its own processing and detection cells in
 * CreateChildren. The DPSA class is handed its processing cell by its constructor.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Backs ISignalVsTimeTraceParameters with two enum cells, one for multi-trace processing and
    /// one for detection, that live in the instrument state database.
    /// </summary>
    public class SignalVsTimeTraceParameterCells : Lancer.PluginsShared.ProcessedTraceCells, ISignalVsTimeTraceParameters
    {
        private RSA.Server.EnumCell<Lancer.PluginsShared.TraceProcessing> m_multiTraceProcessing;
        private RSA.Server.EnumCell<Lancer.PluginsShared.TraceDetection> m_detection;

        public SignalVsTimeTraceParameterCells(RSA.Server.InstrumentStateDatabase db, string name, string description, TraceSelection trace, string saveExtension, string recallExtension, bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, saveExtension, recallExtension, defaultActive, defaultEnabled)
        {

        }

        /// <summary>
        /// Base children are created first, so the inherited cells and ISDB are ready before the
        /// two cells below are added as children of this trace.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Both value arguments are None, and the Range on the next line limits the allowed
            // choices to four processing modes.
            m_multiTraceProcessing = new RSA.Server.EnumCell<Lancer.PluginsShared.TraceProcessing>(ISDB, "multiTrace",
                Lancer.PluginsShared.TraceProcessing.None, Lancer.PluginsShared.TraceProcessing.None);
            m_multiTraceProcessing.Range = new Lancer.PluginsShared.TraceProcessing[] { Lancer.PluginsShared.TraceProcessing.None, Lancer.PluginsShared.TraceProcessing.Average, Lancer.PluginsShared.TraceProcessing.fcAverageRepetitive, Lancer.PluginsShared.TraceProcessing.Hold };
            m_multiTraceProcessing.SetDisplayAttributes("Function");
            AddChild(m_multiTraceProcessing);

            m_detection = new RSA.Server.EnumCell<Lancer.PluginsShared.TraceDetection>(ISDB, "detection",
                Lancer.PluginsShared.TraceDetection.PositivePeak, Lancer.PluginsShared.TraceDetection.PositivePeak);
            // Detection is limited to Average, Sample and PositivePeak, and both value arguments
            // are PositivePeak.
            m_detection.Range = new Lancer.PluginsShared.TraceDetection[] { Lancer.PluginsShared.TraceDetection.Average, Lancer.PluginsShared.TraceDetection.Sample, Lancer.PluginsShared.TraceDetection.PositivePeak};
            m_detection.SetDisplayAttributes("Detection");
            AddChild(m_detection);
        }

        /// <summary>
        /// Makes the settings description depend on the processing cell, the one value that
        /// GetDerivedSettingsDescription reads beyond the base.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            SettingsDescriptionCell.MakeDependentOn(m_multiTraceProcessing);
        }

        /// <summary>
        /// Keeps the base text unless the trace shows something other than the current acquisition
        /// and processing has completed. In that case the whole text becomes the processing value's
        /// display name, for example the name of Average.
        /// </summary>
        protected override string GetDerivedSettingsDescription()
        {
            string result = base.GetDerivedSettingsDescription();
            if ((TraceContent.Value != TraceDataSource.CurrentAcquisition) &&
                (TraceProcessingCompleted(m_multiTraceProcessing.Value)))
            {
                result = AttributedEnum.ToString(m_multiTraceProcessing.Value);
            }
            return result;
        }

        #region ISignalVsTimeTraceParameters Members
        public IEnumParameter<Lancer.PluginsShared.TraceProcessing> MultiTraceProcessing
        {
            get { return m_multiTraceProcessing; }
        }

        public IEnumParameter<Lancer.PluginsShared.TraceDetection> Detection
        {
            get { return m_detection; }
        }
        #endregion
    }

    /// <summary>
    /// Unlike the signal-versus-time class, this class receives its processing cell from the caller
    /// and adds no child for it. The argument must be non-null, because CreateDependencies and
    /// GetDerivedSettingsDescription dereference it.
    /// </summary>
    public class DPSATraceParametersCells :  Lancer.PluginsShared.ProcessedTraceCells, IDPSATraceParameters
    {
        private RSA.Server.EnumCell<Lancer.PluginsShared.TraceProcessing> m_traceProcessing;

        public DPSATraceParametersCells(RSA.Server.InstrumentStateDatabase db, string name, string description, TraceSelection trace, bool defaultActive, bool defaultEnabled, RSA.Server.EnumCell<Lancer.PluginsShared.TraceProcessing> traceProcessingCell)
            : base(db, name, description, trace, DPSAResultCells.TraceFileExtension, DPSAResultCells.TraceFileExtension, defaultActive, defaultEnabled)
        {
            m_traceProcessing = traceProcessingCell;
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            SettingsDescriptionCell.MakeDependentOn(m_traceProcessing);
        }

        protected override string GetDerivedSettingsDescription()
        {
            string result = base.GetDerivedSettingsDescription();
            // Replaces the description only for stored or processed content whose processing has
            // completed. Otherwise the base description is returned unchanged.
            if ((TraceContent.Value != TraceDataSource.CurrentAcquisition) &&
                (TraceProcessingCompleted(m_traceProcessing.Value)))
            {
                // A prefix is chosen from the trace slot: Trace1 gives "+Pk ", Trace2 gives "-Pk
                // ", Trace3 gives "Avg ", and any other slot gives none. For example, Trace2
                // becomes "-Pk " followed by the processing name.
                if (Trace == TraceSelection.Trace1)
                {
                    result = "+Pk ";
                }
                else if (Trace == TraceSelection.Trace2)
                {
                    result = "-Pk ";
                }
                else if (Trace == TraceSelection.Trace3)
                {
                    result = "Avg ";
                }
                else
                {
                    result = "";
                }

                result += AttributedEnum.ToString(m_traceProcessing.Value);
            }
            return result;
        }

#region IDPSATraceParameters Members

        public IEnumParameter<Lancer.PluginsShared.TraceProcessing> MultiTraceProcessing
        {
            get { return m_traceProcessing; }
        }
#endregion
    }
}
