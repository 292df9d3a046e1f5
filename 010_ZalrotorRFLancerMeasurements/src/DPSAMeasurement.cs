/*
 * Runs a DPX spectrum measurement on a continuous-time (CT) source and an RF input source. Setup
 * copies parameter cells into fields and pushes frequency, scale, persistence and intensity
 * settings to both sources. SetupComplete then sets the hardware RBW once an accommodated span is
 * known. InternalProcessRecord reads the max, min and average traces and the bitmap from each
 * record. It feeds the three traces into spectrum traces, a math trace and the bitmap result
 * matrix, using values Setup captured (startF, stopF, dBPerDiv, units, hitValue,
 * bitmapTOGReference). Trace slots are fixed: 0 is max, 1 is min and 2 is average.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;

using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

using Zalrotor.RF.Lancer.PluginsShared;
namespace Zalrotor.RF.Lancer.Measurements
{
    internal class DPSAMeasurement : MeasurementBase, IDPSAMeasurement
    {
        #region " Constructor "

        /// <summary>
        /// Allocates the trace slots, the math trace, one shared scratch buffer and three 501-point
        /// arrays, and registers the notify helper for disposal with the measurement.
        /// </summary>
        public DPSAMeasurement(IRSASystem system)
            : base(system)
        {
            
            
            // Only the slots are created here; the entries stay null until CreateTraces fills
            // them, so nothing may index them before Initialize.
            traces = new SpectrumTrace[3];
            
            mathTrace = new SpectrumMathTrace();

            // A single scratch buffer is shared by all three hardware trace reads; each read
            // overwrites it, so its contents must be copied out before the next read.
            traceData = new float[dpsaTraceLength];
            traceArray1 = new FloatArray(dpsaTraceLength);
            traceArray2 = new FloatArray(dpsaTraceLength);
            traceArray3 = new FloatArray(dpsaTraceLength);

            this.system = system;

            MakeDisposable(helper = new IsdbNotifyHelper());
        }
        private static MeasurementViewInformation s_info;
        private static string s_measurementId;
        internal static MeasurementViewInformation Information => s_info;
        internal static string MeasId => s_measurementId;
        static DPSAMeasurement()
        {
            // The same id is used for the view information and exposed through MeasId.
            s_measurementId = "dpsa";
            var icon = MeasurementBase.GetIcon(typeof(DPSAView), "Zalrotor.RF.Lancer.Measurements.Measurements.DPSA.HI.dpsa.ico");

            s_info = new MeasurementViewInformation(s_measurementId, 0, "DPX Spectrum", icon, true);

            
        }
        #endregion

        #region IMeasurement Members

        public override IMeasurementViewInformation Type => Information;
        /// <summary>
        /// Both source kinds are needed; Setup and SetupComplete do nothing source-related unless
        /// both settings objects are present.
        /// </summary>
        private static Type[] s_supportSources = { typeof(ICTSourceSettings), typeof(IRFInputSourceSettings) };

        public override Type[] SupportedSourcesSettings { get { return s_supportSources; } }

        #endregion

        #region Properties

        /// <summary>
        /// Clears hardware accumulation (a no-op without a CT source) and the bitmap matrix. It
        /// then resets each spectrum trace to 501 points over the startF..stopF range captured by
        /// the last Setup.
        /// </summary>
        public override void ResetTraces()
        {
            OnBitmapResetProcessing(null, EventArgs.Empty);

            cells.ResultCells.DPSAMatrix.Clear();

            foreach (IImplicitFrequencySpectrumTrace trace in traces)
                trace.Reset(dpsaTraceLength, startF, stopF);

            mathTrace.Reset(dpsaTraceLength);
        }

        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            // Only RF input settings are kept in the parameter cells; CT settings are looked up on
            // demand through GetCTSettings.
            if (sourceSettings is IRFInputSourceSettings rfss)
            {
                m_paramCells.SourceSettings = rfss;
            }
        }

        public override void RemoveSource(IAcquisitionSourceInternal source)
        {
            // Settings are read from the source before base removal, and the cell reference is
            // cleared only when the departing source carried RF input settings.
            if (source.GetSourceSettingsObject(Analysis.ID) is IRFInputSourceSettings rfss)
            {
                m_paramCells.SourceSettings = null;
            }

            base.RemoveSource(source);
        }

        public IDPSAParameters Parameters { get { return cells.ParameterCells; } }

        public IDPSAResults Results { get { return cells.ResultCells; } }

        /// <summary>
        /// The whole configuration block runs only when both CT and RF settings exist; otherwise
        /// only the analysis length is set.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            ICTSourceSettings CTSettings = this.GetCTSettings();
            IRFInputSourceSettings RFSettings = base.GetRFSettings();

            if ((CTSettings != null) && (RFSettings != null))
            {
                CTSettings.Mode.Value = ContinuousTimeMode.FrequencyDPSA;

                bool logMode = true;
                double BitMapTopOfGraph = 0;
                bool dotPersistenceEnable = true;
                // These defaults matter only as initial values, because the transaction below
                // always overwrites them before use.
                DotPersistenceType dotPersistenceType = DotPersistenceType.Variable; //keep the compiler happy
                double varDotPerisistence = 0;

                // Guard the value changes with begin/end transaction.
                // Listeners won't be notified of changes until the
                // EndTransaction( ) message is processed.

                using (var transaction = base.Sys.ISDB.BeginTransaction())
                {
                    // set CF/Span directly into the configuration state
                    // space.  Otherwise, they would be derived from the
                    // start/stop frequency.  When we set the C/S start and
                    // stop frequency will be updated to match.

                    this.center = this.Parameters.CenterFrequency.Value;
                    // Center, span, start and stop are cached because ResetTraces and record
                    // processing read startF and stopF without going back to the cells.
                    this.span = this.Parameters.Span.Value;

                    this.startF = this.Parameters.StartFrequency.Value;
                    this.stopF = this.Parameters.StopFrequency.Value;

                    this.rbw = this.Parameters.ResolutionBandwidth.Value;
                    this.rbwMax = cells.ParameterCells.MaxAutoRBW;
                    this.rbwAuto = this.Parameters.ResolutionBandwidth.Auto;

                    // The reference level is fetched in dBm, unlike bitmapTOGReference below,
                    // which takes the raw value in the current units when not in log mode.
                    refLevel = this.SystemParameters.RFReferenceLevel.GetValue(UnitsType.dBm);

                    this.units = this.SystemParameters.PowerUnits.Value;

                    // Might need to swap reference level and top of graph values
                    logMode = cells.ParameterCells.LogMode;

                    // In log mode the bitmap top reference is the top-of-graph value; otherwise
                    // the bitmap uses the RF reference level.
                    bitmapTOGReference = logMode == true ? this.Parameters.TopOfGraph.Value : this.SystemParameters.RFReferenceLevel.Value;

                    dBPerDiv = this.Parameters.dBPerDiv.Value;
                    BitMapTopOfGraph = this.Parameters.TopOfGraph.GetValue(UnitsType.dBm);
                    var bitmapParams = Parameters.Traces.BitmapTrace;
                    dotPersistenceEnable = bitmapParams.DotPersistenceEnable.Value;
                    dotPersistenceType = bitmapParams.DotPersistence.Value;
                    varDotPerisistence = bitmapParams.VariableDotPersistence.Value;
                    // Rounded intensity is mapped linearly, so each step adds about 20.67 hits.
                    // Intensity 1 gives exactly 1.0, which becomes 1 hit; the uint cast drops any
                    // fraction.
                    hitValue = (uint)((Math.Round(bitmapParams.Intensity.Value) * 20.666666666666668) + -19.666666666666668);

                    // Update Lancer
                    SetNumericSetting(CTSettings.FrequencyDPSA.CenterFrequency, this.Parameters.CenterFrequency);
                    SetNumericSetting(RFSettings.CenterFrequency, this.Parameters.CenterFrequency);
                    SetNumericSetting(RFSettings.Span, this.Parameters.Span);
                    
                    // Auto Reset Min/Max based on "On"/"Max"
                    
                    bool autoResetMinMax = Parameters.Traces.MaxTrace.MultiTraceProcessing.Value == TraceProcessing.None;
                    // The hardware auto-resets its min/max accumulation only when max-trace
                    // processing is None.
                    CTSettings.FrequencyDPSA.AutoResetMinMaxTrace.Value = autoResetMinMax;

                    // Only Average and None are mapped; any other processing value leaves the
                    // average trace's current mode unchanged.
                    switch (this.Parameters.Traces.AvgTrace.MultiTraceProcessing.Value)
                    {
                        case TraceProcessing.Average:
                            traces[2].MultiTraceProcessing = TraceProcessing.Average;
                            break;
                        case TraceProcessing.None:
                            traces[2].MultiTraceProcessing = TraceProcessing.None;
                            break;
                    }

                    // Operands resolve to result waveforms through GetSelectedWaveform, so any
                    // selection other than Trace1–Trace3 leaves the operand null.
                    mathTrace.LeftOperand = GetSelectedWaveform(Parameters.Traces.MathTrace.LeftOperand.Value);
                    mathTrace.RightOperand = GetSelectedWaveform(Parameters.Traces.MathTrace.RightOperand.Value);
                }

                // Dither is forced on when the RBW is within the maximum auto RBW; above that the
                // hardware may choose.
                RFSettings.DitherControl.Value = (rbw <= rbwMax) ? DitherControl.On : DitherControl.DoNotCare;

                CTSettings.FrequencyDPSA.Span.Value = this.span;

                // Complain if hardware doesn't support resolution bandwidth setting/requires span change
                CTSettings.FrequencyDPSA.ResolutionBandwidthComplaintDisable.Value = rbwAuto;

                CTSettings.FrequencyDPSA.ReferenceLevel.Value = refLevel;

                double vertOffset = 0;
                if (logMode == true)
                {
                    // In log mode the vertical scale covers ten divisions and units are forced to
                    // dBm; this also changes the units field that record processing passes to the
                    // bitmap.
                    CTSettings.FrequencyDPSA.VerticalScale.Value = dBPerDiv * 10;
                    units = AnalysisPowerUnits.dBm;

                    // The offset moves the bitmap top from the reference level to the top of
                    // graph. For example, a reference of 0 dBm and a top of graph of -10 dBm give
                    // an offset of 10.
                    vertOffset = refLevel - BitMapTopOfGraph;
                }

                CTSettings.FrequencyDPSA.BitMapPowerUnits.Value = units;
                CTSettings.FrequencyDPSA.VerticalOffset.Value = vertOffset;

                // Variable persistence is divided by 20 (2 s gives a decay of 0.1). The other
                // persistence type uses the maximum of the decay range, and disabled persistence
                // uses the minimum.
                if (dotPersistenceEnable == true)
                {
                    if (dotPersistenceType == DotPersistenceType.Variable)
                    {
                        CTSettings.FrequencyDPSA.DecayTime.Value = varDotPerisistence / 20;
                    }
                    else
                    {
                        CTSettings.FrequencyDPSA.DecayTime.GetRange(out _, out double decayTimeMax);
                        CTSettings.FrequencyDPSA.DecayTime.Value = decayTimeMax;
                    }
                }
                else
                {
                    CTSettings.FrequencyDPSA.DecayTime.GetRange(out double decayTimeMin, out _);
                    CTSettings.FrequencyDPSA.DecayTime.Value = decayTimeMin;
                }

                // The hit scale from intensity is also used in processing, multiplied by waveforms
                // per frame, as the bitmap's full-scale count.
                CTSettings.FrequencyDPSA.DPScale.Value = hitValue;
            }

            // Slam analysis length first to force new DPX memory configuration
            this.SetAnalysisLength(1e-6, 0);


        }

        /// <summary>
        /// Returns without changing the RBW when no accommodator exists for this analysis or its
        /// span is not positive.
        /// </summary>
        public override void SetupComplete()
        {
            base.SetupComplete();

            // Some DPX parameters can only be set after the max span for near-time analysis is known
            IRFInputSourceSettings RFSettings = base.GetRFSettings();
            ICTSourceSettings CTSettings = this.GetCTSettings();
            if ((RFSettings != null) && (CTSettings != null))
            {
                SpanAccomodation accomodator = SpanAccomodation.GetAccomodator(base.Analysis.ID);

                double maxAccomodatedSpan = 0;
                if (accomodator == null)
                    // No updates/reconciliation in this step
                    return;

                maxAccomodatedSpan = accomodator.AccomodatedSpan;
                if (maxAccomodatedSpan <= 0)
                    // No updates/reconciliation in this step
                    return;

                // Set the DPSA resolution bandwidth accorting to maximum allowed span
                double sampleRate = 0, freqMin;
                // The freqMin output for the maximum accommodated span at the cached center is the
                // value passed on as the span for the auto RBW.
                RFSettings.GetSampleFreqAndSpanLimit(maxAccomodatedSpan, this.center, out sampleRate, out freqMin, out _);

                // With auto RBW, a freqMin of 40 MHz gives 400 kHz unless MaxAutoRBW is lower;
                // UpdateSettings then applies the change.
                double rbwDPSA = this.ComputeAutoRBW(freqMin);
                CTSettings.FrequencyDPSA.ResolutionBandwidth.Value = rbwDPSA;

                CTSettings.UpdateSettings();
            }
        }

        /// <summary>
        /// Any missing record, non-CT record or record without FrequencyDPSA data returns
        /// AcquisitionError before any result is touched. A single record always completes the
        /// record set.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            
            ProcessDataResult result = ProcessDataResult.AcquisitionError;
            lastInRecordSet = true;

            IRecord record = base.GetRecordFromRecordset(recordSets, recordInfo, recordSet, span);
            if (record == null)
                return ProcessDataResult.AcquisitionError;

            IFrequencyDPSAData freqDPSAData = null;
            ICTSourceDataRecord ctRecord = record as ICTSourceDataRecord;
            if (ctRecord == null)
                return ProcessDataResult.AcquisitionError;
            if ((ctRecord.DataTypesAvailable & DataAvailable.FrequencyDPSA) != 0)
            {
                freqDPSAData = ctRecord.FrequencyDPSAData;
                if (freqDPSAData == null)
                    return ProcessDataResult.AcquisitionError;
            }
            else
                return ProcessDataResult.AcquisitionError;

            // Every consumer receives an invalid time span, so no acquisition timestamp is
            // attached to bitmap, trace or math results.
            AcquisitionTimeSpan t0 = AcquisitionTimeSpan.InvalidTimeSpan;

            double traceStartF = startF;
            double traceStopF = stopF;

            bool bitmapComplete = false;
            bool completeResults = true;

            int init0;

            // The init outputs are ignored; each trace is copied out of the shared buffer
            // immediately because the next read overwrites it.
            freqDPSAData.GetMaximumTrace(traceData, out init0);

            traceArray1.CopyFrom(traceData);

            freqDPSAData.GetMinimumTrace(traceData, out init0);
            traceArray2.CopyFrom(traceData);

            freqDPSAData.GetAverageTrace(traceData, out init0);
            traceArray3.CopyFrom(traceData);

            // Compute DPSA Results and bitmap
            using (ITransaction txn = base.Sys.ISDB.BeginTransaction())
            {
                // Get bitmap buffer from Lancer

                if (this.dpsaBuffer == null)
                {
                    this.Results.DPSAMatrix.GetDimensions(out int width, out int height);
                    this.dpsaBuffer = new ushort[width * height];
                }

                var dpsaResult = this.Results.DPSAMatrix;

                // The bitmap is stored only when the hardware reports it complete; an incomplete
                // bitmap leaves the previous matrix contents in place.
                bitmapComplete = freqDPSAData.GetBitMap(this.dpsaBuffer, out init0);
                if (bitmapComplete == true)
                {
                    // The full-scale hit count is waveforms per frame times hitValue, so with
                    // hitValue 1 and 100 waveforms per frame, 100 hits is the top intensity.
                    dpsaResult.SetBitmapValue(this.dpsaBuffer, t0, traceStartF, traceStopF, bitmapTOGReference, dBPerDiv, units, freqDPSAData.WaveformsPerFrame * this.hitValue);
                }

                completeResults = bitmapComplete;

                // Calculate traces
                IDPSATraces traces = this.cells.ParameterCells.Traces;

                bool enableMax = traces.MaxTrace.Enable.Value;
                bool enableMin = traces.MinTrace.Enable.Value;
                bool enableAvg = traces.AvgTrace.Enable.Value;

                // A math trace needs live operands, so any source trace it references is processed
                // even if the user disabled that trace.
                if (traces.MathTrace.Enable.Value == true)
                {
                    TraceSelection left = traces.MathTrace.LeftOperand.Value;
                    TraceSelection right = traces.MathTrace.RightOperand.Value;

                    // Enable source traces underlying math
                    enableMax = enableMax || left == traces.MaxTrace.Trace || right == traces.MaxTrace.Trace;
                    enableMin = enableMin || left == traces.MinTrace.Trace || right == traces.MinTrace.Trace;
                    enableAvg = enableAvg || left == traces.AvgTrace.Trace || right == traces.AvgTrace.Trace;
                }

                // Disabled traces still receive the spectrum, together with their enable flag, so
                // each trace decides how to handle the data.
                this.traces[0].AddSpectrum(this.traceArray1, 0, t0, enableMax);
                this.traces[1].AddSpectrum(this.traceArray2, 0, t0, enableMin);
                this.traces[2].AddSpectrum(this.traceArray3, 0, t0, enableAvg);

                bool enableMath = traces.MathTrace.Enable.Value;
                SpectrumMathTrace.ComputeStatus status = this.mathTrace.ComputeMathResult(t0, enableMath);

                // Both math warnings are cleared whenever math is disabled, whatever status the
                // compute call returned.
                bool mathInvalid = enableMath ? (status == SpectrumMathTrace.ComputeStatus.InvalidTrace) : false;
                bool mathTruncated = enableMath ? (status == SpectrumMathTrace.ComputeStatus.TruncatedTrace) : false;

                this.MeasurementStatusCondition((int)WarningCode.MathTraceInvalid, mathInvalid);
                this.MeasurementStatusCondition((int)WarningCode.MathTraceTruncated, mathTruncated);

                // Check for traces with complete results
                for (int i = 0; i < this.traces.Length; i++)
                {
                    if (this.traces[i].Enabled == true && this.traces[i].FullResultsComplete == false)
                        completeResults = false;
                }
            }

            // An incomplete bitmap gives AcquisitionError. A complete bitmap gives Accepted only
            // when every enabled trace is complete, and Duplicate otherwise.
            if (bitmapComplete == true)
            {
                if (completeResults == true)
                    result = ProcessDataResult.Accepted;
                else
                    result = ProcessDataResult.Duplicate;
            }
            else
                result = ProcessDataResult.AcquisitionError;

            return result;

        }




        public override int NumberAcquisitionsNeeded
        {
            get { return 1; }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Trace objects are created before base initialization, and the data-source list is then
        /// replaced so the DPX source is the only one used.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {
            CreateTraces();
            
            base.Initialize(analysis);

            base.RemoveAllDataSourcesUsed();
            base.AddDataSourceUsed(DPXDataSourceInstance);
            
        }

        /// <summary>
        /// Builds the cells and adds both groups to the collection. It then binds the trace objects
        /// to their cells and registers the four result waveforms as mask references.
        /// </summary>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            this.cells = new DPSACells(system, db, base.Analysis, Type.MeasurementIdentifier);

            collection.AddChild(this.cells.ParameterCells);
            collection.AddChild(this.cells.ResultCells);

            m_paramCells = this.cells.ParameterCells;

            // Callbacks must be setup once the measurement cells exist
            SetParameters(this.cells.ParameterCells);
            SetResults(this.cells.ResultCells);

            //Create a list of Mask References Waveforms
            IWaveformResult[] maskReferenceWaveforms = { Results.MaxTrace, Results.MinTrace, Results.AvgTrace, Results.MathTrace };
            AddMaskReferenceWaveforms(maskReferenceWaveforms);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The average trace starts in Average mode, while max and min accumulate in hardware;
        /// Setup may later switch the average trace to None.
        /// </summary>
        private void CreateTraces()
        {
            for (int i = 0; i < this.traces.Length; i++)
            {
                traces[i] = new SpectrumTrace();
            }

            this.traces[0].MultiTraceProcessing = TraceProcessing.None;                 // max trace
            this.traces[1].MultiTraceProcessing = TraceProcessing.None;                 // min trace
            this.traces[2].MultiTraceProcessing = TraceProcessing.Average;              // average trace
        }

        /// <summary>
        /// Sets the callbacks to configure this measurement from the data
        /// model
        /// </summary>
        private void SetParameters(DPSAParameterCells parameters)
        {

            // Callbacks must be setup once the measurement cells exist
            this.helper.Add(parameters.Traces.BitmapTrace.ResetProcessing, new EventHandler(this.OnBitmapResetProcessing), false);

            // The trace binding follows the fixed slot order: max, min, average.
            this.traces[0].Parameters = parameters.Traces.MaxTrace;
            this.traces[1].Parameters = parameters.Traces.MinTrace;
            this.traces[2].Parameters = parameters.Traces.AvgTrace;

            mathTrace.Parameters = parameters.Traces.MathTrace;
        }

        private void SetResults(DPSAResultCells results)
        {
            this.traces[0].Result = results.MaxTrace;
            this.traces[1].Result = results.MinTrace;
            this.traces[2].Result = results.AvgTrace;

            mathTrace.Result = results.MathTrace;
        }

        /// <summary>
        /// Returns null when no source offers CT settings or the source's settings object is not CT
        /// settings.
        /// </summary>
        private ICTSourceSettings GetCTSettings()
        {
            ICTSourceSettings CTSettings = null;
            var source = GetSource(typeof(ICTSourceSettings));
            if (source != null)
                CTSettings = source.Settings as ICTSourceSettings;
            return CTSettings;
        }



        /// <summary>
        /// Runs on the bitmap ResetProcessing notification and directly from ResetTraces with a
        /// null sender.
        /// </summary>
        private void OnBitmapResetProcessing(object sender, EventArgs e)
        {
            ICTSourceSettings CTSettings = this.GetCTSettings();
            if (CTSettings != null)
            {
                CTSettings.FrequencyDPSA.ResetAllTraces();
            }
        }

        /// <summary>
        /// Maps Trace1, Trace2 and Trace3 to the max, min and average results; any other selection
        /// returns null.
        /// </summary>
        private IWaveformResult GetSelectedWaveform(TraceSelection selection)
        {
            IWaveformResult result = null;
            switch (selection)
            {
                case TraceSelection.Trace1: result = this.Results.MaxTrace; break;
                case TraceSelection.Trace2: result = this.Results.MinTrace; break;
                case TraceSelection.Trace3: result = this.Results.AvgTrace; break;
            }
            return result;
        }

        /// <summary>
        /// A new signal-path object is created only on the first call or when the selection
        /// changes; otherwise the spo field is returned. MaximizeDynamicRange maps to
        /// MinimizeDistortion, MinimizeNoise to MinimizeNoise, and anything else to MinimizeSweep.
        /// </summary>
        private IRFInputSourceSignalPath GetSignalPathObject(IRFInputSourceSettings rfSS)
        {
            IRFInputSourceSignalPath res = this.spo;
            SignalPathSelection newSignalPathSelection = cells.ParameterCells.SignalPath.Value;
            if (!this.oldSignalPathSelectionValid || newSignalPathSelection != this.oldSignalPathSelection)
            {
                switch (newSignalPathSelection)
                {
                    case SignalPathSelection.MaximizeDynamicRange: res = rfSS.CreateSignalPathObject(SignalPathType.MinimizeDistortion); break;
                    case SignalPathSelection.MinimizeNoise: res = rfSS.CreateSignalPathObject(SignalPathType.MinimizeNoise); break;
                    default: res = rfSS.CreateSignalPathObject(SignalPathType.MinimizeSweep); break;
                }
            }
            this.oldSignalPathSelection = newSignalPathSelection;
            this.oldSignalPathSelectionValid = true;
            return res;
        }

        /// <summary>
        /// A manual RBW is returned unchanged. An auto RBW is 1% of the span capped at MaxAutoRBW
        /// and written back to the cells, so a 10 MHz span gives 100 kHz.
        /// </summary>
        private double ComputeAutoRBW(double span)
        {
            double rbwRes = cells.ParameterCells.ResolutionBandwidth.Value;
            if (cells.ParameterCells.ResolutionBandwidth.Auto)
            {
                const double rbwAutoPercent = .01;
                double rbwAuto = span * rbwAutoPercent;
                if (rbwAuto > cells.ParameterCells.MaxAutoRBW)
                    rbwAuto = cells.ParameterCells.MaxAutoRBW;
                rbwRes = rbwAuto;
                cells.ParameterCells.SetAutoResolutionBandwidth(rbwAuto);
            }
            return rbwRes;
        }


        #endregion

        #region  Private Data Members
        /// <summary>
        /// Point count for every trace, for the scratch buffer and for each trace reset.
        /// </summary>
        private const int dpsaTraceLength = 501;
        private const int maxTraceIndex = 0;
        private const int minTraceIndex = 1;
        private const int avgTraceIndex = 2;

        private double center;
        private double span;
        // DPSA Setup
        private double startF;
        private double stopF;

        private double refLevel;
        private double bitmapTOGReference;
        private double dBPerDiv;

        private double rbw;
        private double rbwMax;
        /// <summary>
        /// Setup overwrites this field from the RBW auto flag before any hardware use.
        /// </summary>
        private bool rbwAuto = true;

        private AnalysisPowerUnits units;

        private ushort[] dpsaBuffer;           // buffer for DPSA bitmap

        /// <summary>
        /// Setup overwrites this field from the intensity; the initial value 1 applies only to
        /// records processed before Setup.
        /// </summary>
        private uint hitValue = 1;

        private IImplicitFrequencySpectrumTrace[] traces;
        private SpectrumMathTrace mathTrace;

        private float[] traceData;

        private FloatArray traceArray1;
        private FloatArray traceArray2;
        private FloatArray traceArray3;

        private IRFInputSourceSignalPath spo;                                   // RF settings signal path object

        private bool oldSignalPathSelectionValid;                               // true to use old signal path selection, value is stale only if flag is true
        private SignalPathSelection oldSignalPathSelection;                     // old signal path selection

        private IRSASystem system;

        private DPSACells cells;

        private IsdbNotifyHelper helper;

        private DPSAParameterCells m_paramCells;
        #endregion
    }
}
