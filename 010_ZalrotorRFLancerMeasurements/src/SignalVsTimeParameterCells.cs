/*
 * Holds the parameter cells for a signal-vs-time measurement: the graph cells, the vertical scale
 * and position cells, and a decimation factor. The vertical ranges, units and trace file extension
 * come from the measurement information object. That object is stored before Initialize runs, and
 * Initialize does base work only when it is present. CreateChildren builds the cells, and
 * CreateDependencies connects the vertical cells to the generic traces and registers the
 * parameters whose changes count as settings changes. Resetting, restoring and making defaults
 * current all finish by forcing or cancelling auto scale.
 */
using System;
using System.Diagnostics;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements {
    public class SignalVsTimeParameterCells : ParameterCellsBase, ISignalVsTimeParameters {
        protected VerticalCells m_verticalCells;

        private GraphCells m_graphCells;
        /// <summary>
        /// Supplies the vertical limits, units and trace file extension that the cells are built
        /// from.
        /// </summary>
        private ISignalVsTimeMeasurementInformation m_measurement;
        private NumericCell m_decimationFactor;

        internal SignalVsTimeParameterCells(InstrumentStateDatabase db, String name, IAnalysis analysis,
                              ISignalVsTimeMeasurementInformation measurement)
            : base(db, name, analysis) {
            m_measurement = measurement;
            // The measurement is assigned before this call because Initialize skips base
            // initialization when it is null.
            Initialize();
        }

        public IGraphParameters Graph { get { return m_graphCells; } }

        public virtual INumericParameter BottomOfGraph { get { return m_verticalCells.BottomOfGraphCell; } }

        public virtual INumericParameter TopOfGraph { get { return m_verticalCells.TopOfGraphCell; } }

        public virtual INumericParameter VerticalScale { get { return m_verticalCells.ScaleCell; } }

        public virtual INumericParameter VerticalOffset { get { return m_verticalCells.OffsetCell; } }

        public virtual IBooleanParameter VerticalAutoScale { get { return m_verticalCells.AutoScaleCell; } }

        public virtual IAxisWindow VerticalAxisWindow { get { return m_verticalCells.VerticalAxisWindow; } }

        /// <summary>
        /// This cell comes from the factory's shared signal-vs-time cells, so all instances expose
        /// one cell.
        /// </summary>
        public virtual IEnumParameter<MaxTracePoints> MaximumTracePoints {
            get { return MeasurementsFactory.SignalVTimeParamCells.MaxTracePointsCell; }
        }

        public virtual IReadOnlyNumericSetting DecimationFactor { get { return m_decimationFactor; } }

        /// <summary>
        /// Both return null in this class, and CreateDependencies reads GenericTraces.Traces, so a
        /// derived class that reaches CreateDependencies must override GenericTraces.
        /// </summary>
        public virtual ISignalVsTimeTraceParameters TraceParams { get { return null; } }
        public virtual ITraceParametersCollection GenericTraces { get { return null; } }

        protected override void Initialize() {
            // The assert fires only in debug builds. In other builds a null measurement skips base
            // initialization and leaves the cells uncreated.
            Debug.Assert(m_measurement != null);
            if (m_measurement != null) {
                base.Initialize();
            }
        }
        public override void CreateChildren() {
            base.CreateChildren();
            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);
            // Ranges are centred on the offset, so half the scale is subtracted. For example
            // offset 0..100 and scale 10..200 give a lower bound of 0 - 100 = -100. The top can
            // reach the highest offset plus half the largest scale, 100 + 100 = 200.
            m_verticalCells = new VerticalCells(ISDB,
                                                m_measurement.MinVerticalOffset
                                                - m_measurement.MaxVerticalScale / 2,
                                                m_measurement.MaxVerticalOffset
                                                - m_measurement.MinVerticalScale / 2,
                                                m_measurement.MinVerticalScale,
                                                m_measurement.MaxVerticalScale,
                                                m_measurement.MinVerticalOffset
                                                - m_measurement.MaxVerticalScale / 2,
                                                m_measurement.MaxVerticalOffset
                                                + m_measurement.MaxVerticalScale / 2,
                                                m_measurement.MinVerticalOffset,
                                                m_measurement.MaxVerticalOffset,
                                                m_measurement.VerticalUnits,
                                                OffsetMode.Value /* for drag points*/, int.MaxValue);
            AddChild(m_verticalCells);
            // Integer mode keeps the factor whole. The cell is read-only through DecimationFactor
            // but exposed as a full parameter through DecimationFactorParameter.
            m_decimationFactor = new NumericCell(ISDB, "decFactor", 1, 1);
            m_decimationFactor.IntegerMode = true;
            m_decimationFactor.SetDisplayAttributes("Decimation factor");
            AddChild(m_decimationFactor);
        }
        public override void CreateDependencies() {
            base.CreateDependencies();
            // Hands the vertical cells the generic trace collection as their result parameters.
            m_verticalCells.ResultParameters = GenericTraces.Traces;
            // Changes to the analysis start reference and to the measurement bandwidth are
            // reported as settings changes for this measurement.
            AddParameterForSettingsChange(AnalysisParameters.AnalysisTiming.StartReference);
            AddParameterForSettingsChange(AnalysisParameters.MeasurementBandwidth);
            // This setting affects the range of adjustments for vertical scale and position,
            // which must be redone when this setting changes.
            // So must register with parameters themselves, not the generic PowerVerticalScaleControl.
            AddParameterForSettingsChange(MeasurementsFactory.SignalVTimeParamCells.MaxTracePointsCell);
        }

        public override string SaveTraceFileExtension { get { return m_measurement.SaveTraceFileExtension; } }
        /// <summary>
        /// Recall uses the save extension as well, so the files this measurement saves are the ones
        /// offered for recall.
        /// </summary>
        public override string RecallTraceFileExtension { get { return m_measurement.SaveTraceFileExtension; } }

        public override void ResetToDefaults() {
            base.ResetToDefaults();

            using (ITransaction transaction = ISDB.BeginImplicitTransaction()) {
                // Constraint resolution is suspended inside the implicit transaction, so each
                // default assigned below is not resolved against the others one at a time.
                ISDB.SuspendConstraintResolution = true;
                (AnalysisParameters.MeasurementBandwidth as Cell).MakeDefaultCurrent();
                (AnalysisParameters.MeasurementFrequencyStepSize as Cell).MakeDefaultCurrent();

                // Always available when MeasInterval is not Free Run
                AnalysisParameters.ResetTimeScale.Value = true;

                // The shared cells' Defaultable flag is saved and put back around
                // MakeDefaultCurrent, so resetting this measurement leaves the flag as it was.
                bool savedDefaultableValue = MeasurementsFactory.SignalVTimeParamCells.Defaultable;
                MeasurementsFactory.SignalVTimeParamCells.MakeDefaultCurrent();
                MeasurementsFactory.SignalVTimeParamCells.Defaultable = savedDefaultableValue;
            }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat) {
            base.Restore(archive, restoreWhat);
            // The restored vertical settings are then handled by RestoreAutoScale, which keeps
            // them when a setup is being restored.
            RestoreAutoScale();
        }

        public override void MakeDefaultCurrent() {
            base.MakeDefaultCurrent();
            RestoreAutoScale();
        }

        #region Cell access
        #region Results
        public virtual SignalVsTimeResultCells ResultCells {
            set {
                // Wraps the single result trace in a one-element array for the vertical cells.
                SetResults(new IWaveformResult[1] {value.ResultTrace});
            }
        }
        #endregion
        #endregion Cell Access

        public INumericParameter DecimationFactorParameter { get { return m_decimationFactor; } }

        protected virtual void SetResults(IWaveformResult[] results) {
            m_verticalCells.Results = results;
        }
        protected ISignalVsTimeMeasurementInformation MeasurementInfo { get { return m_measurement; } }
        #region Miscellaneous
        /// <summary>
        /// Outside a setup restore, this turns on the time scale reset and vertical auto scale so
        /// the display refits. During a restore, it removes any pending auto scale instead of
        /// forcing it.
        /// </summary>
        private void RestoreAutoScale() {
            if (!RestoringSetup) {
                AnalysisParameters.ResetTimeScale.Value = true;
                m_verticalCells.AutoScaleCell.Value = true;
            } else {
                m_verticalCells.RemovePendingAutoscale();
            }
        }
        #endregion
    }
}
