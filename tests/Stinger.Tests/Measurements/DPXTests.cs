/*
 * Runs the DPX spectrum measurement on fake continuous-time data. The measurements factory,
 * without the DPX options, will not create it, so the tests build it by reflection from its type
 * name, passing RSASystem.System. They hand it to the rig with a fake continuous-time source.
 * CTSource serves both settings interfaces from cells in the rig's database. CTRecord answers as
 * record, record set, collection and record information by returning itself. The tests check the
 * order of the source-change notifications and that the traces, bitmap and tuning come from these
 * fakes.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Measurements
{
    /// <summary>
    /// The DPX spectrum (dpsa) as the analysis joins it (MeasurementsRig). Only the CT board and
    /// DPX options register it, and they stay off, so it is made directly; it is fed by the
    /// continuous-time source, whose record carries the bitmap and the max/min/average traces.
    /// </summary>
    public class DPXTests
    {
        /// <summary>
        /// Width of the traces and of each bitmap row. GetBitMap takes i % Points as the column, so
        /// with peak 300 the entries 300, 801, 1302 and so on get hits.
        /// </summary>
        const int Points = 501;

        /// <summary>The continuous-time source: its settings, which the measurement writes.</summary>
        sealed class CTSource : MeasurementsRig.SourceBase, ICTSourceSettings, IFrequencyDPSASettings
        {
            readonly EnumCell<ContinuousTimeMode> m_mode;
            readonly BooleanCell m_inhibited, m_multipleAcqs, m_rbwComplaint, m_autoReset;
            readonly NumericCell m_cf, m_decay, m_dpScale, m_refLevel, m_rbw, m_span, m_vOffset, m_vScale;
            readonly EnumCell<AnalysisPowerUnits> m_units;
            /// <summary>
            /// Counts the ResetAllTraces calls, the only thing that call does, so a test can see
            /// how often the measurement resets the traces.
            /// </summary>
            public int Resets;

            public CTSource(InstrumentStateDatabase db)
                : base("CTSource", typeof(ICTSourceSettings))
            {
                // All of the source's cells are made inside one transaction of the rig's database,
                // ended when the using block disposes it.
                using (db.BeginTransaction())
                {
                    m_mode = new EnumCell<ContinuousTimeMode>(db, "ctMode", ContinuousTimeMode.FrequencyDPSA, ContinuousTimeMode.FrequencyDPSA);
                    m_inhibited = new BooleanCell(db, "ctInhibited", false, false);
                    m_multipleAcqs = new BooleanCell(db, "ctMultipleAcq", false, false);
                    m_rbwComplaint = new BooleanCell(db, "ctRbwComplaint", false, false);
                    m_autoReset = new BooleanCell(db, "ctAutoReset", false, false);
                    // Starting tuning: 1 GHz centre, 100 kHz resolution bandwidth and 40 MHz span.
                    // The measurement overwrites these through the setting properties below.
                    m_cf = new NumericCell(db, "ctCf", 1e9m, 1e9m);
                    m_decay = new NumericCell(db, "ctDecay", 0m, 0m);
                    m_dpScale = new NumericCell(db, "ctDpScale", 0m, 0m);
                    m_refLevel = new NumericCell(db, "ctRefLevel", 0m, 0m);
                    m_rbw = new NumericCell(db, "ctRbw", 100e3m, 100e3m);
                    m_span = new NumericCell(db, "ctSpan", 40e6m, 40e6m);
                    m_vOffset = new NumericCell(db, "ctVOffset", 0m, 0m);
                    m_vScale = new NumericCell(db, "ctVScale", 100m, 100m);
                    m_units = new EnumCell<AnalysisPowerUnits>(db, "ctUnits", AnalysisPowerUnits.dBm, AnalysisPowerUnits.dBm);
                }
            }

            /// <summary>
            /// Returns the object itself, so settings the measurement writes through
            /// SourceSettings, FrequencyDPSA or the interfaces directly all land in the same cells.
            /// </summary>
            public override ISourceSettings SourceSettings { get { return this; } }

            public IEnumSetting<ContinuousTimeMode> Mode { get { return m_mode; } }
            public IBooleanSetting CTSourceInhibited { get { return m_inhibited; } }
            public IFrequencyDPSASettings FrequencyDPSA { get { return this; } }

            public INumericSetting CenterFrequency { get { return m_cf; } }
            public INumericSetting DecayTime { get { return m_decay; } }
            public INumericSetting DPScale { get { return m_dpScale; } }
            public INumericSetting ReferenceLevel { get { return m_refLevel; } }
            public INumericSetting ResolutionBandwidth { get { return m_rbw; } }
            public IBooleanSetting ResolutionBandwidthComplaintDisable { get { return m_rbwComplaint; } }
            public INumericSetting Span { get { return m_span; } }
            public INumericSetting VerticalOffset { get { return m_vOffset; } }
            public INumericSetting VerticalScale { get { return m_vScale; } }
            public IEnumSetting<AnalysisPowerUnits> BitMapPowerUnits { get { return m_units; } }
            public IBooleanSetting AutoResetMinMaxTrace { get { return m_autoReset; } }
            /// <summary>
            /// Clears nothing: it only counts the call in Resets.
            /// </summary>
            public void ResetAllTraces() { Resets++; }

            public IBooleanSetting MultipleAcquisitions { get { return m_multipleAcqs; } }
            /// <summary>
            /// The acquisition settings are plain stored values or constants. The events' empty
            /// accessors drop every subscription, so none is ever raised, and UpdateSettings
            /// reports 0.
            /// </summary>
            public double AcquisitionLength { get; set; }
            public double PreAcquisitionLength { get; set; }
            public double PostAcquisitionLength { get; set; }
            public double MaxAcquisitionLength { get { return 1; } }
            public ReanalysisState Reanalysis { get; set; }
            public double TriggerPosition { get { return 0; } }
            public event EventHandler InternalSettingsChanged { add { } remove { } }
            public event EventHandler MaxAcquisitionLengthChanged { add { } remove { } }
            public event EventHandler TriggerPositionChanged { add { } remove { } }
            public string Type { get { return typeof(ICTSourceSettings).Name; } }
            public int UpdateSettings() { return 0; }
        }

        /// <summary>
        /// One continuous-time record with DPX data: a tone at point 'peak' of the traces (max
        /// -10, average -20, min -30 dBm on a -90 dBm floor) and a bitmap with hits down the
        /// tone's column.
        /// </summary>
        sealed class CTRecord : ICTSourceDataRecord, ICTDataSettings, IFrequencyDPSAData, IRecordSet, IRecordSetCollection, IRecordInformation
        {
            /// <summary>
            /// Index of the trace point and bitmap column that holds the tone. A value outside
            /// 0..Points-1 leaves every point at the floor.
            /// </summary>
            readonly int m_peak;
            public int Width, Height;

            public CTRecord(int peak) { m_peak = peak; }

            /// <summary>
            /// Fills the whole buffer the caller passes: -90 dBm everywhere but level at peak. It
            /// reports the buffer's full length as the count and always succeeds.
            /// </summary>
            static bool Trace(float[] trace, int peak, float level, out int count)
            {
                for (int i = 0; i < trace.Length; i++)
                    trace[i] = i == peak ? level : -90f;
                count = trace.Length;
                return true;
            }

            public bool GetMaximumTrace(float[] trace, out int count) { return Trace(trace, m_peak, -10f, out count); }
            public bool GetAverageTrace(float[] trace, out int count) { return Trace(trace, m_peak, -20f, out count); }
            public bool GetMinimumTrace(float[] trace, out int count) { return Trace(trace, m_peak, -30f, out count); }
            /// <summary>
            /// Gives 1000 hits at the tone's column in every row and 0 elsewhere, over the whole
            /// buffer the caller passes, whatever its length.
            /// </summary>
            public bool GetBitMap(ushort[] bitmap, out int count)
            {
                for (int i = 0; i < bitmap.Length; i++)
                    bitmap[i] = (ushort)(i % Points == m_peak ? 1000 : 0);
                count = bitmap.Length;
                return true;
            }
            public uint WaveformsPerFrame { get { return 10; } }

            public DataAvailable DataTypesAvailable { get { return DataAvailable.FrequencyDPSA; } }
            /// <summary>
            /// The record is its own DPX data, while its DPX data settings are null.
            /// </summary>
            public IFrequencyDPSAData FrequencyDPSAData { get { return this; } }
            public IFrequencyDPSADataSettings FrequencyDPSADataSettings { get { return null; } }

            public int ID { get; set; }
            public int RecordSetID { get; set; }
            public IStatusCondition[] StatusConditions { get { return new IStatusCondition[0]; } }
            /// <summary>
            /// The record also stands as its own ICTDataSettings.
            /// </summary>
            public object GetDataSettingsObject() { return this; }
            public double Length { get { return 0.01; } }
            public double PreAcquisitionLength { get { return 0; } }
            public double PostAcquisitionLength { get { return 0; } }
            public decimal TriggerPosition { get { return 0; } }
            public TimeStamp Timestamp { get { return new TimeStamp(); } }
            public int RecordGroup { get { return 0; } }
            public int FastFrameID { get { return 0; } }
            public int NumberRecordsInFastFrame { get { return 1; } }
            public int FastFrameRecordID { get { return 0; } }
            public bool RealTime { get { return true; } }
            public void Dispose() { }

            /// <summary>
            /// One record set holding one record. Every index or latest lookup gives this same
            /// object, whatever number is asked for.
            /// </summary>
            public int Size { get { return 1; } }
            public int NumRecords { get { return 1; } }
            public string MeasurementId { get { return null; } }
            public IRecord GetRecord(int recordNumber) { return this; }
            public IRecord GetLatestRecord() { return this; }
            public int NumRecordSets { get { return 1; } }
            public int FirstRecordSet { get { return 0; } }
            public int LastRecordSet { get { return 0; } }
            public IRecordSet GetRecordSet(int recordSetNumber) { return this; }
            public IRecordSet GetLatestRecordSet() { return this; }
            /// <summary>
            /// Restore, Save and Export always fail by returning false.
            /// </summary>
            public bool Restore(string fileName) { return false; }
            public bool Save(string fileName, int start, int end) { return false; }
            public bool Export(string fileName, int start, int end) { return false; }

            /// <summary>
            /// Record set and record IDs are 0, and the record is both first and last of its
            /// analysis set, so each record stands alone.
            /// </summary>
            public bool GetRecordInformation(out int recordSetId, out int recordId, out bool reanalysisMultiAcq,
                out bool cantGetRecordset, out bool firstOfAnalysisSet, out bool lastOfAnalysisSet)
            {
                recordSetId = recordId = 0;
                reanalysisMultiAcq = cantGetRecordset = false;
                firstOfAnalysisSet = lastOfAnalysisSet = true;
                return true;
            }
            public bool GetRecordSetInformation(out int recordSetId, out bool reanalysisMultiAcq, out bool cantGetRecordset)
            {
                recordSetId = 0;
                reanalysisMultiAcq = cantGetRecordset = false;
                return true;
            }
        }

        [Fact]
        public void DpxIsNotRegisteredWithoutItsOptions()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                // The factory refuses dpsa because its options stay off. The specan case below
                // shows the factory itself does create measurements.
                Assert.Null(rig.Factory.CreateMeasurement(rig.Chain, "dpsa"));
                Assert.NotNull(rig.Factory.CreateMeasurement(rig.Chain, "specan"));
            }
        }

        [Fact]
        public void ListenersSeeTheInheritedSourcesGoneBeforeTheDpxSourceComes()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                // Not reachable through the factory, so the type is looked up by full name in the
                // measurements assembly and built with the system as its constructor argument.
                Type type = typeof(MeasurementsFactory).Assembly.GetType("Zalrotor.RF.Lancer.Measurements.DPSAMeasurement");
                MeasurementBase dpx = (MeasurementBase)Activator.CreateInstance(type, RSASystem.System);
                List<int> seen = new List<int>();
                // Records how many sources the measurement uses at each change notification, in
                // order.
                dpx.DataSourcesUsedChanged += delegate { seen.Add(dpx.DataSourcesUsed.Length); };
                rig.Ready(dpx, new CTSource(rig.Db));
                // the RF source it inherits, none once dropped, then the DPX source alone
                Assert.Equal(new[] { 1, 0, 1 }, seen);
            }
        }

        [Fact]
        public void BitmapAndTracesComeFromTheContinuousTimeRecord()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                CTSource ct = new CTSource(rig.Db);
                Type type = typeof(MeasurementsFactory).Assembly.GetType("Zalrotor.RF.Lancer.Measurements.DPSAMeasurement");
                // Ready gives back the measurement it was handed, here cast to its DPX interface.
                IDPSAMeasurement dpx = (IDPSAMeasurement)rig.Ready((MeasurementBase)Activator.CreateInstance(type, RSASystem.System), ct);
                // Both traces are enabled inside one transaction, before the run, so the run fills
                // them.
                using (rig.Db.BeginTransaction())
                {
                    // the user shows the min and average traces beside the max
                    dpx.Parameters.Traces.MinTrace.Enable.Value = true;
                    dpx.Parameters.Traces.AvgTrace.Enable.Value = true;
                }
                // One acquisition by default. The rig starts the run, sets the measurement up,
                // opens a new time context, signals the record ready and passes it to
                // ProcessRecord, and every record is a CTRecord with the tone at point 300.
                rig.Run((MeasurementBase)dpx, i => new CTRecord(300));

                // the measurement tunes both sources to its centre
                Assert.Equal(dpx.Parameters.CenterFrequency.Value, ct.CenterFrequency.Value);
                // The rig's own RF source is tuned to the same centre as the DPX source.
                Assert.Equal(dpx.Parameters.CenterFrequency.Value, rig.Source.Settings.CenterFrequency.Value);

                // the traces span start to stop in 501 points, the tone at point 300
                double start = dpx.Parameters.StartFrequency.Value, stop = dpx.Parameters.StopFrequency.Value;
                IWaveform max = dpx.Results.MaxTrace.GetValue(), min = dpx.Results.MinTrace.GetValue(), avg = dpx.Results.AvgTrace.GetValue();
                Assert.Equal(Points, max.Count);
                // Point x = start + i * (stop - start) / (Points - 1) within 1 Hz. For example,
                // 980 to 1020 MHz gives 80 kHz steps, so point 300 sits at 1004 MHz.
                Assert.Equal(start + 300 * (stop - start) / (Points - 1), max[300].x, 1.0);
                // Each result trace reads its own record getter: max -10, min -30 and average -20
                // dBm at the tone.
                Assert.Equal(-10f, max[300].yMaximum);
                Assert.Equal(-30f, min[300].yMaximum);
                Assert.Equal(-20f, avg[300].yMaximum);
                // Point 0 is away from the tone, so it stays at the -90 dBm floor.
                Assert.Equal(-90f, max[0].yMaximum);

                // the bitmap as the record gave it, over the same frequencies
                IDPSABitmapResult bitmap = dpx.Results.DPSAMatrix;
                // Cast to the matrix cell to read the raw hit counts the record wrote.
                ushort[] hits = ((TwoDMatrixResultCell)bitmap).GetValue();
                // Index 300 is the tone's column in the first row and index 299 its neighbour, so
                // the bitmap was copied without shifting.
                Assert.Equal(1000, hits[300]);
                Assert.Equal(0, hits[299]);
                // The bitmap's frequency span must equal the measurement's start and stop exactly,
                // matching the traces.
                Assert.Equal(start, bitmap.StartFrequency);
                Assert.Equal(stop, bitmap.StopFrequency);
            }
        }
    }
}
