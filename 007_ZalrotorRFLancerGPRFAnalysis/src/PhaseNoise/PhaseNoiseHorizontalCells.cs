/*
 * Builds the phase-noise horizontal-axis settings as child cells of one composite: measurement,
 * integration and display frequency limits, reset and zoom flags, a read-only log-frequency flag
 * and a marker offset. Creation and dependency wiring run inside one database transaction in the
 * constructor. Update functions keep start and stop a decade or a small step apart, copy
 * measurement limits into the display limits, and set the zoom flag from the cell that started the
 * transaction. UnZoom snaps the display back to the measurement span, and the nested marker-offset
 * cell can step along trace points.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    public class PhaseNoiseHorizontalCells : CompositeCell
    {
        private NumericCell m_measStart;
        private NumericCell m_measStop;
        private NumericCell m_dispStart;
        private NumericCell m_dispStop;
        private NumericCell m_intStart;
        private NumericCell m_intStop;
        private BooleanCell m_resetScale;
        private BooleanCell m_zoomed;
        private BooleanCell m_logFrequency;
        private LogFrequencyAxisWindow m_logFreqAxisWindow;
        private MarkerOffsetCell m_markerOffset;

        public PhaseNoiseHorizontalCells(InstrumentStateDatabase db) :
            base(db, "pnHorzCells")
        {
            ConstraintPriority = NotifyPriority.PhaseNoiseSpecific;
            ChildrenInheritSaveSubsetMembership = true;
            // Children and dependencies are built in one transaction, and CreateDependencies needs
            // every cell that CreateChildren made, so this order must stay.
            using (db.BeginTransaction())
            {
                CreateChildren();
                CreateDependencies();                
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Initial and default value is 100 Hz; the fixed range of 10 Hz to 100 MHz is later
            // narrowed by UpdateMeasurementStart to a tenth of measurement stop.
            m_measStart = new NumericCell(ISDB, "measStart", 100, 100);
            m_measStart.SetDisplayAttributes(new DisplayAttributes(
                "Measurement Start",
                UnitsType.Hz,
                MetricPrefix.None,
                RoundMode.Significant,
                4));
            m_measStart.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.RemotableAdjacentLoop);
            m_measStart.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.RemotableAdjacentLoop);
            m_measStart.QuantizeValueToIncrementStep = NumericCell.QuantizeIncrementType.Down;
            m_measStart.SetRangeDecimal(10m, 100000000m);
            m_measStart.UpdateFunction = UpdateMeasurementStart;
            AddChild(m_measStart);

            // Starts at 100 MHz; UpdateMeasurementStop later raises its minimum to ten times
            // measurement start, keeping at least one decade between the two.
            m_measStop = new NumericCell(ISDB, "measStop", 100000000, 100000000);
            m_measStop.SetDisplayAttributes(new DisplayAttributes(
                "Measurement Stop",
                UnitsType.Hz,
                MetricPrefix.None,
                RoundMode.Significant,
                4));
            m_measStop.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.RemotableAdjacentLoop);
            m_measStop.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.RemotableAdjacentLoop);
            m_measStop.QuantizeValueToIncrementStep = NumericCell.QuantizeIncrementType.Down;
            m_measStop.SetRangeDecimal(100m, 1000000000m);
            m_measStop.UpdateFunction = UpdateMeasurementStop;
            AddChild(m_measStop);

            m_intStart = new NumericCell(ISDB, "intStart", 100, 100);
            m_intStart.SetDisplayAttributes(new DisplayAttributes(
                "Integration Start",
                UnitsType.Hz,
                MetricPrefix.None,
                RoundMode.Significant,
                4));
            m_intStart.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.ProportionalCycling);
            m_intStart.InitIncrementProportion(IncrementPolicySet.Fine, 0.01m);
            m_intStart.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.StatefulA125);
            // UpdateIntegrationStart later replaces this range, lowering the minimum to 0.01 Hz
            // and capping the maximum 0.01 Hz below integration stop.
            m_intStart.SetRangeDecimal(10m, 100000000m);
            m_intStart.UpdateFunction = UpdateIntegrationStart;
            AddChild(m_intStart);

            m_intStop = new NumericCell(ISDB, "intStop", 100000000, 100000000);
            m_intStop.SetDisplayAttributes(new DisplayAttributes(
                "Integration Stop",
                UnitsType.Hz,
                MetricPrefix.None,
                RoundMode.Significant,
                4));
            m_intStop.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.ProportionalCycling);
            m_intStop.InitIncrementProportion(IncrementPolicySet.Fine, 0.01m);
            m_intStop.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.StatefulA125);
            // Sets the range of m_intStop.
            m_intStop.SetRangeDecimal(100m, 1000000000m);
            // UpdateIntegrationStop later raises the minimum to 0.01 Hz above integration start.
            m_intStop.UpdateFunction = UpdateIntegrationStop;
            AddChild(m_intStop);

            // Display limits default to 10 Hz and 1 GHz and follow the measurement limits whenever
            // those are set; setting a display limit directly marks the view as zoomed in
            // UpdateZoomed.
            m_dispStart = new NumericCell(ISDB, "dispStart",
                10, 10);

            m_dispStart.SetDisplayAttributes(new DisplayAttributes(
                "Display Start",
                UnitsType.Hz,
                MetricPrefix.None,
                RoundMode.Significant,
                4));

            m_dispStart.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.StatefulA125);
            m_dispStart.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.ProportionalCycling);
            m_dispStart.SetIncrementProportion(IncrementPolicySet.Fine, 0.01);
            m_dispStart.SetRangeDecimal(0.01M, 100000000m);
            m_dispStart.UpdateFunction = UpdateDisplayStart;
            // Display start is not savable; the same holds for display stop and the reset flag.
            m_dispStart.Savable = false;
            AddChild(m_dispStart);

            m_dispStop = new NumericCell(ISDB, "dispStop",
                1000000000, 1000000000);

            m_dispStop.SetDisplayAttributes(new DisplayAttributes(
                "Display Stop",
                UnitsType.Hz,
                MetricPrefix.None,
                RoundMode.Significant,
                4));

            m_dispStop.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.StatefulA125);
            m_dispStop.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.ProportionalCycling);
            m_dispStop.SetIncrementProportion(IncrementPolicySet.Fine, 0.01);
            // The display stop range reaches 1 THz, wider than the 1 GHz ceiling of measurement
            // stop.
            m_dispStop.SetRangeDecimal(100m, 1000000000000m);
            m_dispStop.UpdateFunction = UpdateDisplayStop;           
            m_dispStop.Savable = false;
            AddChild(m_dispStop);

            // The reset flag is a trigger that is neither savable nor touchable; its
            // self-dependency lets UpdateResetScale see its own Set reason and call UnZoom.
            m_resetScale = new BooleanCell(ISDB, "ResetScale", false, false);
            m_resetScale.AlwaysChanged = true;
            m_resetScale.Savable = false;
            m_resetScale.Touchable = false;
            m_resetScale.UpdateFunction = UpdateResetScale;
            m_resetScale.MakeDependentOn(m_resetScale);
            AddChild(m_resetScale);

            m_zoomed = new BooleanCell(ISDB, "zoomed", false, false);
            m_zoomed.UpdateFunction = UpdateZoomed;
            AddChild(m_zoomed);

            // Log frequency display is fixed on: the cell is read-only, with initial and default
            // value true.
            m_logFrequency = new BooleanCell(ISDB, "logFrequency", true, true);
            m_logFrequency.ReadOnly = true;
            AddChild(m_logFrequency);

            // Marker offset starts at 100 kHz with a range of 10 Hz to 1 GHz; MarkerOffsetCell
            // overrides its fine increment to move along trace points.
            m_markerOffset = new MarkerOffsetCell(ISDB, "markerOffset",
                100000, 100000);

            m_markerOffset.SetDisplayAttributes(new DisplayAttributes(
                "Marker Offset",
                UnitsType.Hz,
                MetricPrefix.None,
                RoundMode.Significant,
                4));

            m_markerOffset.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.StatefulA125);
            m_markerOffset.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.ProportionalCycling);
            m_markerOffset.SetIncrementProportion(IncrementPolicySet.Fine, 0.01);
            m_markerOffset.SetRangeDecimal(10m, 1000000000m);
            AddChild(m_markerOffset);
            

            // The axis window is built from the display, zoom and reset cells and is exposed
            // through XAxisWindow; UpdateZoomed also asks it whether a cell started a zoom.
            m_logFreqAxisWindow = new LogFrequencyAxisWindow(ISDB, m_dispStart, m_dispStop, m_zoomed, m_resetScale);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Each start/stop pair depends on its partner, so the partner's update function can
            // narrow its range when the other is set.
            m_measStart.MakeDependentOn(m_measStop);
            m_measStop.MakeDependentOn(m_measStart);

            m_intStart.MakeDependentOn(m_intStop);
            m_intStop.MakeDependentOn(m_intStart);

            // Each display limit depends on its measurement counterpart, so it can copy it, and on
            // the other display limit, so it can hold the one-decade span.
            m_dispStart.MakeDependentOn(m_measStart);
            m_dispStart.MakeDependentOn(m_dispStop);

            m_dispStop.MakeDependentOn(m_measStop);
            m_dispStop.MakeDependentOn(m_dispStart);

            m_resetScale.MakeDependentOn(m_measStart);
            m_resetScale.MakeDependentOn(m_measStop);

            // Zoomed listens to all five cells that UpdateZoomed checks.
            m_zoomed.MakeDependentOn(m_measStart);
            m_zoomed.MakeDependentOn(m_measStop);
            m_zoomed.MakeDependentOn(m_dispStart);
            m_zoomed.MakeDependentOn(m_dispStop);
            m_zoomed.MakeDependentOn(m_resetScale);
        }

        public override void MakeDefaultCurrent()
        {
            // UnZoom runs first, copying the current measurement limits into the display limits
            // before the base call restores defaults.
            UnZoom();

            base.MakeDefaultCurrent();
        }

        public IWaveformResult[] TraceResults
        {
            set
            {
                // Only the marker offset cell uses the trace results, for its fine increment.
                m_markerOffset.TraceResults = value;
            }
        }

        public NumericCell MeasurementStart { get { return m_measStart; } }
        public NumericCell MeasurementStop { get { return m_measStop; } }

        public NumericCell IntegrationStart { get { return m_intStart; } }
        public NumericCell IntegrationStop { get { return m_intStop; } }

        public NumericCell DisplayStart { get { return m_dispStart; } }
        public NumericCell DisplayStop { get { return m_dispStop; } }

        public BooleanCell ResetScale { get { return m_resetScale; } }

        public BooleanCell Zoomed { get { return m_zoomed; } }

        public BooleanCell LogFrequencyDisplay { get { return m_logFrequency; } }

        /// <summary>
        /// Returns the axis window held by the LogFrequencyAxisWindow wrapper, not the wrapper
        /// itself.
        /// </summary>
        public IAxisWindow XAxisWindow { get { return m_logFreqAxisWindow.AxisWindow; } }

        public NumericCell MarkerOffset { get { return m_markerOffset; } }

        private static readonly decimal s_measurementOffsetMin = 10;
        private static readonly decimal s_measurementOffsetMax = 1000000000;

        private void UpdateMeasurementStart(Cell cell)
        {
            // Runs only when measurement stop was set in this transaction; for a stop of 100 MHz
            // the start range becomes 10 Hz to 10 MHz.
            if (ISDB.CellChangeReasonIncludes(m_measStop, ChangeReason.Set))
            {
                m_measStart.SetRangeDecimal(10m, m_measStop.ValueDecimal / 10);
            }
        }

        private void UpdateMeasurementStop(Cell cell)
        {
            // When measurement start is set, for example to 1 kHz, the measurement stop range
            // becomes 10 kHz to 1 GHz.
            if (ISDB.CellChangeReasonIncludes(m_measStart, ChangeReason.Set))
            {
                m_measStop.SetRangeDecimal(m_measStart.ValueDecimal * 10, 1000000000m);
            }
        }

        private void UpdateIntegrationStart(Cell cell)
        {
            // For an integration stop of 1000 Hz, integration start may range from 0.01 Hz to
            // 999.99 Hz.
            if (ISDB.CellChangeReasonIncludes(m_intStop, ChangeReason.Set))
            {
                m_intStart.SetRangeDecimal(0.01m, m_intStop.ValueDecimal- 0.01m);
            }
        }

        private void UpdateIntegrationStop(Cell cell)
        {
            // For an integration start of 100 Hz, integration stop may range from 100.01 Hz to 1
            // GHz.
            if (ISDB.CellChangeReasonIncludes(m_intStart, ChangeReason.Set))
            {
                m_intStop.SetRangeDecimal(m_intStart.ValueDecimal + 0.01m,1000000000);
            }
        }

        private void UpdateDisplayStart(Cell cell)
        {
            // Setting measurement start copies it into display start.
            if (ISDB.CellChangeReasonIncludes(m_measStart, ChangeReason.Set))
            {
                m_dispStart.Value = m_measStart.Value;
            }

            // For a display stop of 1 MHz, the maximum of display start becomes 100 kHz.
            if (ISDB.CellChangeReasonIncludes(m_dispStop, ChangeReason.Set))
            {
                // This constraint allows a maximum of a decade of
                // display range 
                m_dispStart.Maximum = m_dispStop.Value / 10.0;
            }
        }

        private void UpdateDisplayStop(Cell cell)
        {
            // Setting measurement stop copies it into display stop, mirroring UpdateDisplayStart.
            if (ISDB.CellChangeReasonIncludes(m_measStop, ChangeReason.Set))
            {
                m_dispStop.Value = m_measStop.Value;
            }          

            // For a display start of 10 kHz, the minimum of display stop becomes 100 kHz.
            if (ISDB.CellChangeReasonIncludes(m_dispStart, ChangeReason.Set))
            {
                // This maintains a minimum ratio of display stop to 
                // display start of 1 decade
                m_dispStop.Minimum = m_dispStart.Value * 10.0;
            }
        }

        private void UpdateResetScale(Cell cell)
        {
            // Setting the reset flag or either measurement limit returns the display to the full
            // measurement span.
            if (ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.Set) ||
                ISDB.CellChangeReasonIncludes(m_measStart, ChangeReason.Set) ||
                ISDB.CellChangeReasonIncludes(m_measStop, ChangeReason.Set))
            {
                UnZoom();
            }
        }

        private void UpdateZoomed(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_measStart, ChangeReason.Set) ||
                ISDB.CellChangeReasonIncludes(m_measStop, ChangeReason.Set) ||
                ISDB.CellChangeReasonIncludes(m_dispStart, ChangeReason.Set) ||
                ISDB.CellChangeReasonIncludes(m_dispStop, ChangeReason.Set) ||
                ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.Set))
            {
                // The flag is true only when the transaction began at a display limit or at a cell
                // the axis window reports as a zoom initiator; otherwise it is cleared.
                Cell initiator = ISDB.TransactionInitiator;
                m_zoomed.Value = initiator == m_dispStart || initiator == m_dispStop || m_logFreqAxisWindow.IsZoomInitiator(initiator);
            }
        }

        private void UnZoom()
        {
            ISDB.SuspendConstraintResolution = true;
            m_dispStop.Value = m_measStop.Value;
            m_dispStart.Value = m_measStart.Value;
            ISDB.SuspendConstraintResolution = false;
        }

        /// <summary>
        /// A numeric cell whose fine-step increment walks along the points of the active trace
        /// instead of changing the value arithmetically.
        /// </summary>
        private class MarkerOffsetCell : NumericCell
        {
            private IWaveformResult[] m_traceResults;

            public MarkerOffsetCell(InstrumentStateDatabase db, string name,
                decimal initialValue, decimal defaultValue)
                : base(db, name, initialValue, defaultValue)
            {
            }

            public IWaveformResult[] TraceResults
            {
                set { m_traceResults = value; }
            }

            /// <summary>
            /// Coarse steps, missing trace results and empty traces fall through to the base
            /// increment.
            /// </summary>
            protected override SetVal increment(bool up, long incrAmount, int policySetIndex)
            {
                if (policySetIndex == GetIndex(IncrementPolicySet.Fine) &&
                    m_traceResults != null)
                {
                    double offset = Value;
                    // Uses the first trace result when its Active parameter is true, otherwise the
                    // second.
                    IWaveformResult traceResult = m_traceResults[0].Parameters.Active.Value ? m_traceResults[0] : m_traceResults[1];
                    IWaveform trace = traceResult.GetValue();
                    if (trace.Count > 0)
                    {
                        // Snaps to the nearest point, then moves incrAmount points; with 5 points,
                        // a nearest index of 3 and an up step of 4, index 7 is clamped to 4.
                        int index = trace.GetIndexOfClosestPoint(offset);
                        index += up ? (int)incrAmount : (int)-incrAmount;
                        if (index < 0)
                            index = 0;
                        if (index > trace.Count - 1)
                            index = trace.Count - 1;
                        WaveformPoint point = trace[index];
                        // The offset takes that point's x value, and this path always reports a
                        // change.
                        Value = point.x;
                        return SetVal.Changed;
                    }
                }

                return base.increment(up, incrAmount, policySetIndex);
            }
        }
    }
}
