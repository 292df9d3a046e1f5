/*
 * Builds the CCDF measurement's settings as database cells and links them together. CreateChildren
 * creates the bandwidth, the time method, the total time, two read-only derived times, a reset
 * trigger, the readout position, the graph and three trace cells. CreateDependencies then makes
 * the derived times recompute when the total time or the time method changes, and marks three user
 * settings as causing a settings change. It must run after CreateChildren, because it uses the
 * cells that CreateChildren creates. The class serves as both ICCDFParameters and ICCDFTraces and
 * returns itself as Traces.
 */
using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// Parameter cells of the CCDF measurement: bandwidth, accumulation time, the three traces
    /// (trace 3 is the Gaussian reference) and the readout level.
    /// </summary>
    public class CCDFParameterCells : ParameterCellsBase, ICCDFParameters, ICCDFTraces
    {
        private NumericCell m_measBW;
        private EnumCell<MeasurementTimeMethodType> m_measTimeMethod;
        private NumericCell m_totalTime;
        private NumericCell m_readoutTotalTime;
        private NumericCell m_measTime;
        private TriggerCell m_resetAccumulating;
        private NumericCell m_readoutX;
        private GraphCells m_graph;
        private CCDFTraceParametersCells m_trace1;
        private CCDFTraceParametersCells m_trace2;
        private CCDFTraceParametersCells m_trace3;
        private TraceParametersCollection m_traceCollection;

        public CCDFParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis) : base(db, name, analysis) { }

        #region ICCDFParameters Members

        public INumericParameterEx MeasurementBandwidth { get { return m_measBW; } }
        public IEnumParameter<MeasurementTimeMethodType> MeasTimeMethodType { get { return m_measTimeMethod; } }
        public INumericParameter TotalTime { get { return m_totalTime; } }
        public INumericParameter ReadoutTotalTime { get { return m_readoutTotalTime; } }
        public INumericParameter MeasTime { get { return m_measTime; } }
        public IBooleanParameter ResetAccumulating { get { return m_resetAccumulating; } }
        public IGraphParameters Graph { get { return m_graph; } }
        /// <summary>
        /// Returns this object, so Traces and Trace1 to Trace3 go through the same instance.
        /// </summary>
        public ICCDFTraces Traces { get { return this; } }
        public ITraceParametersCollection GenericTraces { get { return m_traceCollection; } }
        public INumericParameter ReadoutX { get { return m_readoutX; } }

        #endregion

        #region ICCDFTraces Members

        public ICCDFTraceParameters Trace1 { get { return m_trace1; } }
        public ICCDFTraceParameters Trace2 { get { return m_trace2; } }
        public ICCDFTraceParameters Trace3 { get { return m_trace3; } }

        #endregion

        /// <summary>
        /// Saving and recalling both use the result cells' extension, so a saved trace file is
        /// recalled under the same extension.
        /// </summary>
        public override string SaveTraceFileExtension
        {
            get { return CCDFResultCells.SaveTraceFileExtension; }
        }

        public override string RecallTraceFileExtension
        {
            get { return CCDFResultCells.SaveTraceFileExtension; }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The default and initial bandwidth are both 10 MHz (10000000 Hz).
            m_measBW = new NumericCell(ISDB, "measBW", 10000000, 10000000);
            // Shift1 steps proportionally with a 0.01 proportion; for example, 1% of 10 MHz is 100
            // kHz. All other increment sets use the octave policy.
            m_measBW.InitIncrementPolicy(IncrementPolicySet.Shift1, IncrPolicy.proportional);
            m_measBW.InitIncrementProportion(IncrementPolicySet.Shift1, .01m);
            m_measBW.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.octave);
            m_measBW.SetDisplayAttributes(new DisplayAttributes("Measurement Bandwidth", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));
            // The Analysis subset is OR'ed in, so the cell keeps any subsets it already belongs
            // to.
            m_measBW.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_measBW);

            m_measTimeMethod = new EnumCell<MeasurementTimeMethodType>(ISDB, "measTimeMethod", MeasurementTimeMethodType.Single, MeasurementTimeMethodType.Single);
            m_measTimeMethod.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_measTimeMethod);

            // The time the user asks the accumulation to cover (TotalTime method).
            m_totalTime = new NumericCell(ISDB, "totalTime", 0.1m, 0.1m);
            // Total time is limited to 1 ms through 1000 s and steps by the 1-2-5 decade policy.
            m_totalTime.InitRange(1.0e-3m, 1000m);
            m_totalTime.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.decade1_2_5);
            m_totalTime.SetDisplayAttributes(new DisplayAttributes("Total Time", UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));
            m_totalTime.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_totalTime);

            // The time the measurement accumulates; it follows the total time.
            m_measTime = new NumericCell(ISDB, "measTime", 0.1m, 0.1m);
            // Read-only, not saved and not restored by defaults, because its value comes only from
            // UpdateMeasTime.
            m_measTime.ReadOnly = true;
            m_measTime.Savable = false;
            m_measTime.Defaultable = false;
            m_measTime.SetDisplayAttributes(new DisplayAttributes("Measurement Time", UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));
            // UpdateMeasTime copies the total time into this cell. CreateDependencies makes the
            // cell depend on the total time.
            m_measTime.UpdateFunction = new CellUpdateFunction(UpdateMeasTime);
            AddChild(m_measTime);

            // The time shown with the traces: the analysis length in Single mode (set by the
            // measurement), the total time otherwise.
            m_readoutTotalTime = new NumericCell(ISDB, "readoutTotalTime", 0.1m, 0.1m);
            m_readoutTotalTime.ReadOnly = true;
            m_readoutTotalTime.Savable = false;
            m_readoutTotalTime.Defaultable = false;
            m_readoutTotalTime.SetDisplayAttributes(new DisplayAttributes("Total Time", UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));
            m_readoutTotalTime.UpdateFunction = new CellUpdateFunction(UpdateReadoutTotalTime);
            AddChild(m_readoutTotalTime);

            // A trigger cell, exposed through the boolean ResetAccumulating property.
            m_resetAccumulating = new TriggerCell(ISDB, "resetAccumulating");
            AddChild(m_resetAccumulating);

            m_readoutX = new NumericCell(ISDB, "readoutX", 0m, 0m);
            // The readout position is in dB, from 0 to 100, and steps by adding 0.1.
            m_readoutX.InitRange(0m, 100m);
            m_readoutX.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.add);
            m_readoutX.InitIncrementSize(IncrementPolicySet.AllOther, 0.1m);
            m_readoutX.SetDisplayAttributes(new DisplayAttributes("Readout Position", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 2));
            AddChild(m_readoutX);

            m_graph = new GraphCells(ISDB);
            AddChild(m_graph);

            m_trace1 = new CCDFTraceParametersCells(ISDB, "trace1", "Trace 1", TraceSelection.Trace1,
                SaveTraceFileExtension, RecallTraceFileExtension, true, true, m_readoutTotalTime);
            AddChild(m_trace1);
            m_trace2 = new CCDFTraceParametersCells(ISDB, "trace2", "Trace 2", TraceSelection.Trace2,
                SaveTraceFileExtension, RecallTraceFileExtension, false, false, m_readoutTotalTime);
            AddChild(m_trace2);
            // Trace 3 is the Gaussian reference curve.
            m_trace3 = new CCDFTraceParametersCells(ISDB, "trace3", "Gaussian", TraceSelection.Trace3,
                SaveTraceFileExtension, RecallTraceFileExtension, false, true, m_readoutTotalTime);
            AddChild(m_trace3);

            // The collection lists the three traces in order for GenericTraces.
            m_traceCollection = new TraceParametersCollection(ISDB, new TraceCells[] { m_trace1, m_trace2, m_trace3 });
            AddChild(m_traceCollection);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // measTime follows only the total time. readoutTotalTime also follows the method, so
            // changing the method runs its update again.
            m_measTime.MakeDependentOn(m_totalTime);
            m_readoutTotalTime.MakeDependentOn(m_totalTime);
            m_readoutTotalTime.MakeDependentOn(m_measTimeMethod);
            // the measurement bandwidth ranges as the analysis' measurement bandwidth does
            SetupRangeDependency(m_measBW, AnalysisParameters.MeasurementBandwidth);

            // Of this class's cells, only these three are registered for settings changes; the
            // readout position and the traces are not.
            AddParameterForSettingsChange(m_measBW);
            AddParameterForSettingsChange(m_measTimeMethod);
            AddParameterForSettingsChange(m_totalTime);
        }

        private void UpdateMeasTime(Cell _cell)
        {
            // Copies the total time unchanged; for example, a total time of 0.5 s gives a
            // measurement time of 0.5 s.
            m_measTime.InternalSetValue(m_totalTime.ValueDecimal);
        }

        private void UpdateReadoutTotalTime(Cell _cell)
        {
            // Nothing is written in Single mode. After switching back to Single, the readout keeps
            // the last total time until the measurement writes a new value.
            if (m_measTimeMethod.Value != MeasurementTimeMethodType.Single)
            {
                m_readoutTotalTime.InternalSetValue(m_totalTime.ValueDecimal);
            }
        }
    }
}
