/*
 * Builds and holds the result cells for a CCDF measurement. These are three trace waveforms, a
 * percent trace, scalar cells for average power, percent of average, peak-to-average and six
 * tabular points, a validity flag and two readout cells. A static constructor fills one shared
 * table of result descriptions, and CreateChildren reads that table through the same index
 * constants as it builds each cell. The readout Y cell depends on the traces, their Active and
 * Enable flags and ReadoutX; its update function writes both readout cells. CCDFWaveformCell saves
 * and restores its waveform with the Y units switched to none for the duration of the call.
 */
using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    public class CCDFResultCells : ResultCellsBase, ICCDFResults
    {
        #region Type Definitions

        #region Scalar Results

        /// <summary>
        /// These indexes are positions in s_resultInfos and are also passed to each
        /// ResultLimitInformation as its result number. The trace entries take 0 to 2 and the
        /// scalars take 3 to 11. The array length comes from Pct0point0001fIndex, so a new index
        /// must go past it or the array size must be changed too.
        /// </summary>
        private static int Trace1Index = 0;
        private static int Trace2Index = 1;
        private static int Trace3Index = 2;
        private static int AveragePowerIndex = 3;
        private static int AveragePercentIndex = 4;
        private static int PeakToAverageIndex = 5;
        private static int Pct10fIndex = 6;
        private static int Pct1fIndex = 7;
        private static int Pct0point1fIndex = 8;
        private static int Pct0point01fIndex = 9;
        private static int Pct0point001fIndex = 10;
        private static int Pct0point0001fIndex = 11;

        #endregion

        #endregion

        #region Instance Variables

        /// <summary>
        /// Supplies the trace parameters and ReadoutX. CreateChildren dereferences it without a
        /// check, so it must be set before children are built.
        /// </summary>
        private CCDFParameterCells m_paramCells;
        private WaveformCell m_trace1;
        private WaveformCell m_trace2;
        private WaveformCell m_trace3;
        /// <summary>
        /// Not one of the three numbered traces. It reuses Trace1's parameters and result info, is
        /// not saved, and has unitless Y display attributes.
        /// </summary>
        private WaveformCell m_tracePercent;
        private ScalarResultCell m_avg;
        private ScalarResultCell m_avgPercent;
        private ScalarResultCell m_pkAvgRatio;
        private ScalarResultCell m_tabular10Percent;
        private ScalarResultCell m_tabular1Percent;
        private ScalarResultCell m_tabular0Point1Percent;
        private ScalarResultCell m_tabular0Point01Percent;
        private ScalarResultCell m_tabular0Point001Percent;
        private ScalarResultCell m_tabular0Point0001Percent;
        /// <summary>
        /// Starts as false and is not saved. Nothing in this class sets it after creation.
        /// </summary>
        private BooleanCell m_resultsAreValid;
        /// <summary>
        /// Recomputed by UpdateReadoutY, which is also the only code that writes
        /// m_readoutYPosition.
        /// </summary>
        private ScalarResultCell m_readoutY;
        private ScalarResultCell m_readoutYPosition;

        #endregion

        #region Constructors

        /// <summary>
        /// The parameter cells are stored before Initialize is called because the override runs
        /// base initialization only when m_paramCells is non-null.
        /// </summary>
        internal CCDFResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, CCDFParameterCells paramCells)
            : base(db, name, analysis)
        {
            m_paramCells = paramCells;
            Initialize();
        }

        #endregion

        #region Static Properties & methods

        /// <summary>
        /// Shared by every instance and built once in the static constructor. Holds 12 entries, one
        /// per index constant.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos;

        /// <summary>
        /// Result Aliases
        /// </summary>
        static CCDFResultCells()
        {
            string measId = CCDFMeasurement.MeasId;

            // Sized as the last index plus one, which gives 11 + 1 = 12 slots.
            s_resultInfos = new ResultLimitInformation[Pct0point0001fIndex + 1];

            #region Trace Results

            // All three trace entries share this one "CCDF" attributes object, with no units and
            // no rounding.
            DisplayAttributes defaultDisplayAttributes = new DisplayAttributes("CCDF", UnitsType.None, MetricPrefix.Auto, RoundMode.None, 0);
            s_resultInfos[Trace1Index] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName, Trace1Index, defaultDisplayAttributes);
            s_resultInfos[Trace2Index] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName, Trace2Index, defaultDisplayAttributes);
            s_resultInfos[Trace3Index] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName, Trace3Index, defaultDisplayAttributes);

            #endregion

            #region Scalar Results

            // Average power shows in watts with 2 significant digits. Percent of average is
            // unitless with 4 decimals. Peak/average and the six table points show in dB with 2
            // significant digits.
            s_resultInfos[AveragePowerIndex] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName,
                AveragePowerIndex, new DisplayAttributes("Average", UnitsType.W, MetricPrefix.Auto, RoundMode.Significant, 2));
            s_resultInfos[AveragePercentIndex] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName,
                AveragePercentIndex, new DisplayAttributes("% of Average", UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 4));
            s_resultInfos[PeakToAverageIndex] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName,
                PeakToAverageIndex, new DisplayAttributes("Peak/Average", UnitsType.dB, MetricPrefix.Auto, RoundMode.Significant, 2));
            s_resultInfos[Pct10fIndex] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName,
                Pct10fIndex, new DisplayAttributes("Table 10%", UnitsType.dB, MetricPrefix.Auto, RoundMode.Significant, 2));
            s_resultInfos[Pct1fIndex] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName,
                Pct1fIndex, new DisplayAttributes("Table 1%", UnitsType.dB, MetricPrefix.Auto, RoundMode.Significant, 2));
            s_resultInfos[Pct0point1fIndex] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName,
                Pct0point1fIndex, new DisplayAttributes("Table 0.1%", UnitsType.dB, MetricPrefix.Auto, RoundMode.Significant, 2));
            s_resultInfos[Pct0point01fIndex] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName,
                Pct0point01fIndex, new DisplayAttributes("Table 0.01%", UnitsType.dB, MetricPrefix.Auto, RoundMode.Significant, 2));
            s_resultInfos[Pct0point001fIndex] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName,
                Pct0point001fIndex, new DisplayAttributes("Table 0.001%", UnitsType.dB, MetricPrefix.Auto, RoundMode.Significant, 2));
            s_resultInfos[Pct0point0001fIndex] = new ResultLimitInformation(measId, CCDFMeasurement.Information.DisplayName,
                Pct0point0001fIndex, new DisplayAttributes("Table 0.0001%", UnitsType.dB, MetricPrefix.Auto, RoundMode.Significant, 2));
            #endregion
        }

        /// <summary>
        /// Returns the shared static array itself, so a change made through this property is seen
        /// by every instance.
        /// </summary>
        internal static ResultLimitInformation[] ResultsInfo { get { return s_resultInfos; } }
        public static string SaveTraceFileExtension { get { return "CCDF"; } }

        #endregion

        #region ICCDFResults Members

        /// <summary>
        /// These fields are null until CreateChildren has run.
        /// </summary>
        public IWaveformResult Trace1 { get { return m_trace1; } }
        public IWaveformResult Trace2 { get { return m_trace2; } }
        public IWaveformResult Trace3 { get { return m_trace3; } }
        public IWaveformResult TracePercent { get { return m_tracePercent; } }
        public IScalarResult AveragePower { get { return m_avg; } }
        public IScalarResult AveragePercent { get { return m_avgPercent; } }
        public IScalarResult PeakToAverage { get { return m_pkAvgRatio; } }
        public IScalarResult Tabular10Percent { get { return m_tabular10Percent; } }
        public IScalarResult Tabular1Percent { get { return m_tabular1Percent; } }
        public IScalarResult Tabular0Point1Percent { get { return m_tabular0Point1Percent; } }
        public IScalarResult Tabular0Point01Percent { get { return m_tabular0Point01Percent; } }
        public IScalarResult Tabular0Point001Percent { get { return m_tabular0Point001Percent; } }
        public IScalarResult Tabular0Point0001Percent { get { return m_tabular0Point0001Percent; } }
        public IBooleanParameter ResultsAreValid { get { return m_resultsAreValid; } }
        public IScalarResult ReadoutY { get { return m_readoutY; } }
        public IScalarResult ReadoutYPosition { get { return m_readoutYPosition; } }

        #endregion

        /// <summary>
        /// While m_paramCells is null the call does nothing. Base initialization then depends on
        /// the call made from the constructor after the field is assigned.
        /// </summary>
        protected override void Initialize()
        {
            if (m_paramCells != null)
                base.Initialize();
        }

        /// <summary>
        /// Calls the base first, then builds every cell and adds each one as a child. Each result
        /// cell takes its description from s_resultInfos at the matching index constant.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            #region Create Waveform Cells

            m_trace1 = CreateTraceCell("trace1",
                                       m_paramCells.Traces.Trace1,
                                       s_resultInfos[Trace1Index]);
            m_trace2 = CreateTraceCell("trace2",
                                       m_paramCells.Traces.Trace2,
                                       s_resultInfos[Trace2Index]);
            m_trace3 = CreateTraceCell("trace3",
                                       m_paramCells.Traces.Trace3,
                                       s_resultInfos[Trace3Index]);
            AddChild(m_trace1);
            AddChild(m_trace2);
            AddChild(m_trace3);

            // Built like the numbered traces but not saved, and its Y display attributes are
            // replaced with unitless ones without a label.
            m_tracePercent = CreateTraceCell("tracePercent", m_paramCells.Traces.Trace1, s_resultInfos[Trace1Index]);
            m_tracePercent.Savable = false;
            m_tracePercent.SetYDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.None, MetricPrefix.Auto, RoundMode.None, 0));
            AddChild(m_tracePercent);

            #endregion

            #region Create Scalar Results Cells

            // Only the average power cell is a PowerScalarResultCell, tied to the analysis power
            // units. The others are plain scalar cells.
            m_avg = new PowerScalarResultCell(AnalysisParameters.PowerUnits, ISDB, "avg", s_resultInfos[AveragePowerIndex]);
            AddChild(m_avg);
            m_avgPercent = new ScalarResultCell(ISDB, "avgPercent", s_resultInfos[AveragePercentIndex]);
            AddChild(m_avgPercent);
            m_pkAvgRatio = new ScalarResultCell(ISDB, "pkAvgRatio", s_resultInfos[PeakToAverageIndex]);
            AddChild(m_pkAvgRatio);
            m_tabular10Percent = new ScalarResultCell(ISDB, "tabular10Pct", s_resultInfos[Pct10fIndex]);
            AddChild(m_tabular10Percent);
            m_tabular1Percent = new ScalarResultCell(ISDB, "tabular1Pct", s_resultInfos[Pct1fIndex]);
            AddChild(m_tabular1Percent);
            m_tabular0Point1Percent = new ScalarResultCell(ISDB, "tabular0Pnt1Pct", s_resultInfos[Pct0point1fIndex]);
            AddChild(m_tabular0Point1Percent);
            m_tabular0Point01Percent = new ScalarResultCell(ISDB, "tabular0Pnt01Pct", s_resultInfos[Pct0point01fIndex]);
            AddChild(m_tabular0Point01Percent);
            m_tabular0Point001Percent = new ScalarResultCell(ISDB, "tabular0Pnt001Pct", s_resultInfos[Pct0point001fIndex]);
            AddChild(m_tabular0Point001Percent);
            m_tabular0Point0001Percent = new ScalarResultCell(ISDB, "tabular0Pnt0001Pct", s_resultInfos[Pct0point0001fIndex]);
            AddChild(m_tabular0Point0001Percent);
            #endregion

            #region Create BooleanCell to indicate that there are valid results

            m_resultsAreValid = new BooleanCell(ISDB, "resultsAreValid", false, false);
            m_resultsAreValid.Savable = false;
            AddChild(m_resultsAreValid);

            #endregion

            #region Create readout cells

            // Created without a result-info entry, so its display attributes are set here
            // directly.
            m_readoutY = new ScalarResultCell(ISDB, "readoutY");
            m_readoutY.Savable = false;
            m_readoutY.SetDisplayAttributes(new DisplayAttributes("Readout Y Value",
                                                                  UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 4));
            // The update function runs through the dependency mechanism. The cells listed below
            // must match the change checks at the top of UpdateReadoutY, so a dependency added
            // here needs a matching check there.
            m_readoutY.UpdateFunction = UpdateReadoutY;
            m_readoutY.MakeDependentOn(m_paramCells.Traces.Trace1.Active);
            m_readoutY.MakeDependentOn(m_paramCells.Traces.Trace2.Active);
            m_readoutY.MakeDependentOn(m_paramCells.Traces.Trace3.Active);
            // Make these depend on the traces Enables as just Active turning false does not also set enable to false and the wave form does not get clear.
            m_readoutY.MakeDependentOn(m_paramCells.Traces.Trace1.Enable);
            m_readoutY.MakeDependentOn(m_paramCells.Traces.Trace2.Enable);
            m_readoutY.MakeDependentOn(m_paramCells.Traces.Trace3.Enable);

            // Depends on the trace data and the readout X position, so the readout follows new
            // acquisitions and cursor moves.
            m_readoutY.MakeDependentOn(m_trace1);
            m_readoutY.MakeDependentOn(m_trace2);
            m_readoutY.MakeDependentOn(m_trace3);
            m_readoutY.MakeDependentOn(m_paramCells.ReadoutX);
            AddChild(m_readoutY);

            // Has no update function or dependencies of its own; its value arrives only as a side
            // effect of UpdateReadoutY.
            m_readoutYPosition = new ScalarResultCell(ISDB, "readoutYPosition");
            m_readoutYPosition.Savable = false;
            m_readoutYPosition.SetDisplayAttributes(new DisplayAttributes("Readout Y Position",
                                                                          UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 4));
            AddChild(m_readoutYPosition);

            #endregion
        }

        /// <summary>
        /// Each trace uses an explicit-X waveform with X in dB and dynamic Y units from
        /// CCDFUnitsConverter over a unitless base. Both axes display in dB, and the marker search
        /// helper comes from the analysis markers. The caller must still add the returned cell as a
        /// child.
        /// </summary>
        private WaveformCell CreateTraceCell(string name, ITraceParameters trace, ResultLimitInformation info)
        {
            ExplicitXWaveform waveform;
            // Wrapped in a CCDFWaveformCell so that save and restore handle the Y units.
            waveform = new ExplicitXWaveform(0, false);
            waveform.XUnitsInternal = UnitsType.dB;
            waveform.InitializeDynamicYUnits(new CCDFUnitsConverter(), UnitsType.None);

            WaveformCell cell = new CCDFWaveformCell(ISDB, name, waveform, null, trace, info);
            cell.SetXDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.dB, MetricPrefix.Auto, RoundMode.None, 0));
            cell.SetYDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.dB, MetricPrefix.Auto, RoundMode.None, 0));
            cell.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);

            return cell;
        }

        /// <summary>
        /// Recomputes only when one of the dependency cells changed by value. It uses at most one
        /// trace: the first Active one in the order 1, 2, 3. If Trace1 is active but disabled or
        /// empty, Trace2 and Trace3 are not tried and both readouts stay invalid.
        /// </summary>
        private void UpdateReadoutY(Cell _cell)
        {
            #region When to process
            if (ISDB.CellChangeReasonIncludes(m_paramCells.Traces.Trace1.Active as Cell, ChangeReason.Value)
               || ISDB.CellChangeReasonIncludes(m_paramCells.Traces.Trace2.Active as Cell, ChangeReason.Value)
               || ISDB.CellChangeReasonIncludes(m_paramCells.Traces.Trace3.Active as Cell, ChangeReason.Value)
               || ISDB.CellChangeReasonIncludes(m_paramCells.Traces.Trace1.Enable as Cell, ChangeReason.Value)
               || ISDB.CellChangeReasonIncludes(m_paramCells.Traces.Trace2.Enable as Cell, ChangeReason.Value)
               || ISDB.CellChangeReasonIncludes(m_paramCells.Traces.Trace3.Enable as Cell, ChangeReason.Value)
               || ISDB.CellChangeReasonIncludes(m_trace1, ChangeReason.Value)
               || ISDB.CellChangeReasonIncludes(m_trace2, ChangeReason.Value)
               || ISDB.CellChangeReasonIncludes(m_trace3, ChangeReason.Value)
               || ISDB.CellChangeReasonIncludes(m_paramCells.ReadoutX as Cell, ChangeReason.Value))
            {
                #endregion

                #region Update Readout Y

                WaveformPoint point;
                // Both readouts start invalid and are still written as invalid when no trace
                // qualifies.
                double mag = ScalarResult.InvalidValue;
                double yPos = ScalarResult.InvalidValue;
                double readoutX = m_paramCells.ReadoutX.Value;
                double min, max;
                if (m_paramCells.Traces.Trace1.Active.Value)
                {
                    if (m_paramCells.Traces.Trace1.Enable.Value && m_trace1.Count > 0)
                    {
                        point = m_trace1.GetClosestPoint(readoutX);
                        // The position is taken from the closest point even when ReadoutX lies
                        // outside the trace. The converted magnitude is set only inside the X
                        // range. For a range of -5 to 15 dB and ReadoutX = 20, yPos gets the
                        // nearest point's yMaximum and mag stays invalid.
                        if (point.yMaximum != WaveformPoint.InvalidValue)
                        {
                            yPos = point.yMaximum;
                            m_trace1.Waveform.GetXRange(out min, out max);
                            if ((min <= readoutX) && (readoutX <= max))
                            {
                                // The point's yMaximum goes through SafeConvert and is then
                                // converted from dB to unitless by the CCDF converter.
                                mag = (double)CCDFUnitsConverter.convert(RSAMath.SafeConvert(point.yMaximum), UnitsType.dB, UnitsType.None);
                            }
                        }
                    }
                }
                else if (m_paramCells.Traces.Trace2.Active.Value)
                {
                    if (m_paramCells.Traces.Trace2.Enable.Value && m_trace2.Count > 0)
                    {
                        point = m_trace2.GetClosestPoint(readoutX);
                        if (point.yMaximum != WaveformPoint.InvalidValue)
                        {
                            yPos = point.yMaximum;
                            m_trace2.Waveform.GetXRange(out min, out max);
                            if ((min <= readoutX) && (readoutX <= max))
                            {
                                mag = (double)CCDFUnitsConverter.convert(RSAMath.SafeConvert(point.yMaximum), UnitsType.dB, UnitsType.None);
                            }
                        }
                    }
                }
                else if (m_paramCells.Traces.Trace3.Active.Value && m_paramCells.Traces.Trace3.Enable.Value && m_trace3.Count > 0)
                {
                    point = m_trace3.GetClosestPoint(readoutX);
                    if (point.yMaximum != WaveformPoint.InvalidValue)
                    {
                        yPos = point.yMaximum;
                        m_trace3.Waveform.GetXRange(out min, out max);
                        if ((min <= readoutX) && (readoutX <= max))
                        {
                            mag = (double)CCDFUnitsConverter.convert(RSAMath.SafeConvert(point.yMaximum), UnitsType.dB, UnitsType.None);
                        }
                    }
                }

                // Both readouts are written with an invalid time span; the position is set before
                // the value.
                AcquisitionTimeSpan timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
                m_readoutYPosition.SetValue(yPos, timeSpan);
                m_readoutY.SetValue(mag, timeSpan);
                #endregion
            }
        }
    }

    /// <summary>
    /// A waveform cell whose save and restore run with the waveform's Y units set to none.
    /// </summary>
    internal class CCDFWaveformCell : WaveformCell
    {
        #region Constructors
        public CCDFWaveformCell(InstrumentStateDatabase db, string name, IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace, ResultLimitInformation resultInfo)
            : base(db, name, initialValue, xDomain, trace, resultInfo)
        {
        }
        #endregion

        #region Save and Restore
        /// <summary>
        /// Save out percentage data as power ratio.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            // With no waveform, nothing is saved and the base Save is not called.
            if (Waveform != null)
            {
                // The current Y units are kept so that they can be put back after the base writes
                // the data.
                UnitsType oldYUnits = Waveform.YUnits;
                Waveform.SetYUnits(UnitsType.None);
                base.Save(archive, saveWhat);
                Waveform.SetYUnits(oldYUnits);
            }
        }

        /// <summary>
        /// Restore Power Ratio Data as percentage.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // With no waveform, nothing is restored and the base Restore is not called.
            if (Waveform != null)
            {
                // Restoring under unitless Y units mirrors Save, so the data is read in the same
                // units it was written in. The previous display units are put back afterwards.
                UnitsType oldYUnits = Waveform.YUnits;
                Waveform.SetYUnits(UnitsType.None);
                base.Restore(archive, restoreWhat);
                Waveform.SetYUnits(oldYUnits);
            }
        }
        #endregion
    }
}
