/*
 * Defines the per-trace settings for a magnitude-versus-time trace: a multi-trace function and a
 * detection mode, each an enum cell added under the base trace cells. Their defaults depend on the
 * trace slot the instance was created for, so the slots start out with different processing of the
 * same signal. The settings description cell is made dependent on the function cell. Its text
 * switches from the base text to the function's name once that processing has completed.
 */
using System;
using System.Diagnostics;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class MagnitudeVsTimeTraceParametersCells : ProcessedTraceCells, ISignalVsTimeTraceParameters
    {
        private EnumCell<TraceProcessing> m_multiTraceProcessing;
        private EnumCell<TraceDetection> m_detection;

        /************************************
         * constructor(s)
         */
        public MagnitudeVsTimeTraceParametersCells(Zalrotor.RF.RSA.Server.InstrumentStateDatabase db,
                    string name,
            string description,
            Zalrotor.RF.RSA.Shared.TraceSelection trace,
                    string saveExtension,
                    string recallExtension,
            bool defaultActive,
            bool defaultEnabled)
                : base(db, name, description, trace, saveExtension, recallExtension, defaultActive, defaultEnabled)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Default function by slot: Trace1 has no processing, Trace2 a max hold, and any other
            // slot a min hold.
            TraceProcessing mtpDefault;
            if (Trace == TraceSelection.Trace1)
            {
                mtpDefault = TraceProcessing.None;
            }
            else if (Trace == TraceSelection.Trace2)
            {
                mtpDefault = TraceProcessing.MaxHold;
            }
            else
            {
                mtpDefault = TraceProcessing.MinHold;
            }

            m_multiTraceProcessing = new EnumCell<TraceProcessing>(ISDB, "multiTrace", mtpDefault, mtpDefault);
            // Range limits the selectable functions to these four, which include every slot's
            // default.
            m_multiTraceProcessing.Range = new TraceProcessing[] { TraceProcessing.MinHold, TraceProcessing.MaxHold, TraceProcessing.Average, TraceProcessing.None };
            m_multiTraceProcessing.SetDisplayAttributes("Function");
            AddChild(m_multiTraceProcessing);

            // Trace1 and the Trace2 max hold use positive detection, the other slots' min hold
            // negative detection.
            TraceDetection detectionDefault;
            if (Trace == TraceSelection.Trace1)
            {
                detectionDefault = TraceDetection.PositivePeak;
            }
            else if (Trace == TraceSelection.Trace2)
            {
                detectionDefault = TraceDetection.PositivePeak;
            }
            else
            {
                detectionDefault = TraceDetection.NegativePeak;
            }

            m_detection = new EnumCell<TraceDetection>(ISDB, "detection", detectionDefault, detectionDefault);
            // Detection is limited to negative peak, sample and positive peak, so each slot's
            // default is a member of its own range.
            m_detection.Range = new TraceDetection[] { TraceDetection.NegativePeak, TraceDetection.Sample, TraceDetection.PositivePeak };
            m_detection.SetDisplayAttributes("Detection");
            AddChild(m_detection);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Makes the settings description recompute when the function changes, because
            // GetDerivedSettingsDescription reads its value.
            SettingsDescriptionCell.MakeDependentOn(m_multiTraceProcessing);
        }

        protected override string GetDerivedSettingsDescription()
        {
            string ret = base.GetDerivedSettingsDescription();

            // The function name is shown only when the trace is not recalled from a file and that processing
            // has finished; otherwise the base text stays.
            if ((TraceContent.Value != TraceDataSource.File) && TraceProcessingCompleted(m_multiTraceProcessing.Value))
            {
                ret = AttributedEnum.ToString(m_multiTraceProcessing.Value);
            }

            return ret;
        }

        /// <summary>
        /// Both properties return the cells themselves and are null before CreateChildren.
        /// </summary>
        public IEnumParameter<TraceProcessing> MultiTraceProcessing
        {
            get
            {
                return m_multiTraceProcessing;
            }
        }

        public IEnumParameter<TraceDetection> Detection
        {
            get
            {
                return m_detection;
            }
        }
    }
}
