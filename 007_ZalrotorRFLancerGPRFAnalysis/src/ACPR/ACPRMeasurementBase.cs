/*
 * Measures adjacent channel power ratio for a set of channels defined as frequency offsets around
 * a center. Setup copies channel parameters into a local snapshot, checks overlap, bandwidth and
 * reference rules, configures the RF input and the ACPR signal path, then asks ACPRDSP to split
 * the span into segments, each acquired at its own center frequency. SetupForNextMultiAcquisition
 * walks segmentIndex around those segments, and when noise correction is on, the first
 * NoiseAcquisitionsRequired sweeps only collect noise vectors. InternalProcessRecord feeds IQ
 * blocks of the current segment to the DSP and merges its spectrum into one trace. After the last
 * segment it turns per-channel powers into reference power and ratios.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.GPRFAnalysis.ACPR;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Derived classes can supply their own cells through CreateCells. Parameters and Results read
    /// from those cells, so they are usable only after CreateCells has run.
    /// </summary>
    internal abstract class ACPRMeasurementBase : MeasurementBase, IACPRMeasurement
    {

        #region Private data members

        /// <summary>
        /// Created in Initialize and handed to MakeDisposable. Setup segments the span with it, and
        /// InternalProcessRecord uses it to average, build the spectrum and compute the powers.
        /// </summary>
        private ACPRDSP acprDSP;

        /// <summary>
        /// Snapshot of the channel parameters taken in Setup. Index i here matches index i in
        /// powerArray and in every per-channel array passed to the DSP.
        /// </summary>
        private ChannelInfo[] channels;
        private double center;
        private double start;
        private double stop;
        /// <summary>
        /// Depending on AverageMode, at most one of these two counts is above 1; the other stays 1.
        /// </summary>
        private int nFreqAverages = 1;
        private int nTimeAverages = 1;
        private bool timeDomainAveraging;
        private bool optimizeDR = true;
        /// <summary>
        /// Point count of the combined spectrum trace, passed both to the DSP and to
        /// spectrum.Reset.
        /// </summary>
        private readonly int tracePoints = 801;

        /// <summary>
        /// Copied into every channel's chip-rate slot, so all channels share one chip rate and one
        /// roll-off.
        /// </summary>
        private float chipRate;
        private float rrcRolloff;
        private bool useNoiseCorrection;
        /// <summary>
        /// Maximum acquisition span returned by GetSampleFreqAndSpanLimit. It is reused when noise
        /// collection ends and when IQ data is fetched from the record set.
        /// </summary>
        private double requestedAcqSpan;

        /// <summary>
        /// Segments returned by ACPRDSP.Initialize. This stays null after an invalid or failed
        /// Setup, which makes SetupForNextMultiAcquisition return at once.
        /// </summary>
        private ACPRSegment[] segments;
        /// <summary>
        /// Ranges from 0 to segments.Length - 1 and wraps through IncrementSegment.
        /// </summary>
        private int segmentIndex;

        /// <summary>
        /// Holds one power value per channel, filled by GetPower after the last segment and read by
        /// CalculateACPR.
        /// </summary>
        private FloatArray powerArray;
        /// <summary>
        /// Block length in samples, produced by ACPRDSP.Initialize. InternalProcessRecord refuses
        /// to run while this is zero.
        /// </summary>
        private int dataSamples;
        /// <summary>
        /// Working IQ buffer. AverageIQdata replaces it with a new array holding the averaged
        /// block.
        /// </summary>
        private IQArray iqArray;
        /// <summary>
        /// Starts equal to useNoiseCorrection. It is cleared after NoiseAcquisitionsRequired full
        /// sweeps have been counted.
        /// </summary>
        private bool measuringNoise;
        private const int NoiseAcquisitionsRequired = 100;
        private int noiseAcquisitionCount;

        private IImplicitFrequencySpectrumTrace spectrum = new SpectrumTrace();
        private FloatArray spectrumArray = new FloatArray();
        /// <summary>
        /// Holds the most recent nTimeAverages IQ blocks when averaging in the time domain.
        /// </summary>
        private System.Collections.Queue timeAveragingQueue = new System.Collections.Queue();

        /// <summary>
        /// Both flags are cleared at the start of each InternalProcessRecord and always reported at
        /// its errorReturn label.
        /// </summary>
        private bool analysisFailure;
        private bool insufficientData;

        /// <summary>
        /// Set to false by any failed check in Setup or by a DSP initialization error;
        /// InternalProcessRecord then returns ProcessError.
        /// </summary>
        private bool validSetup = true;
        private string analysisFailureMessage = string.Empty;

        // analysis parameters & results
        private double rbw;
        private bool vbwEnabled;
        private double vbw;

        private IACPRSignalPath acprSignalPath;
        /// <summary>
        /// Set by TweakSignalPathSettingsChange and consumed once by the next Setup.
        /// </summary>
        private bool tweak;
        /// <summary>
        /// Owns the AlignmentCompleted subscription made in AddSource. It is disposed in
        /// RemoveSource and in Dispose.
        /// </summary>
        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

        private IRSASystem system;
        private ACPRCells cells;

        #endregion // Private data members

        #region Construction

        /// <summary>
        /// The system is kept so that CreateCells can build ACPRCells with it.
        /// </summary>
        public ACPRMeasurementBase(IRSASystem system)
            : base(system)
        {
            this.system = system;
            this.spectrum.MultiTraceProcessing = TraceProcessing.None;
        }

        /// <summary>
        /// The DSP object must exist before base.Initialize. Afterwards its guard factor is
        /// published in the RBWGuard cell, so cells must already be set by that point.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {
            this.MakeDisposable(acprDSP = new ACPRDSP());
            base.Initialize(analysis);
            cells.ParameterCells.RBWGuard.Value = acprDSP.GetRBWGuardFactor();
        }
        #endregion // Construction

        #region Processing

        /// <summary>
        /// Any failed check sets validSetup to false and keeps the most recent message. The checks
        /// run in order: channel count, overlap, bandwidth against hardware limits, time-domain
        /// span, and an active reference. The signal path is configured even when a check fails.
        /// Only the final bandwidth test decides the early return that clears results.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            // Segments are cleared up front, so any early return leaves no segments for later
            // acquisitions.
            this.segments = null;
            this.validSetup = true;
            string msg = null;

            // setting queries

            IRFInputSourceSettings settings = this.GetRFSettings();
            if (settings == null) return;

            rbw = 0.0;
            var span = 0.0;
            ACPRFilterType filter = 0;

            // All parameter reads are grouped inside one ISDB transaction.
            using (ITransaction tran = this.Sys.ISDB.BeginTransaction())
            {
                IACPRChannelParameters[] col = this.Parameters.ChannelParametersCollection.ChannelParameters;
                this.channels = new ChannelInfo[col.Length];
                for (int i = 0; i < this.channels.Length; i++)
                {
                    ChannelInfo ci = new ChannelInfo();
                    IACPRChannelParameters cp = col[i];
                    ci.name = cp.Name;
                    ci.offset = cp.FrequencyOffset.Value;
                    ci.bw = cp.Bandwidth.Value;
                    ci.isInactive = cp.Inactive.Value;
                    ci.isReference = Parameters.IsReferenceChannel(cp);
                    this.channels[i] = ci;
                }

                this.center = this.Parameters.CenterFrequency.Value;
                this.start = this.Parameters.StartFrequency.Value;
                this.stop = this.Parameters.StopFrequency.Value;
                var _ = this.SystemParameters.RFReferenceLevel.GetValue(UnitsType.dBm);

                rbw = Parameters.RBW.Value;
                // The span is widened by RBW times the guard factor. For example, with a 10 MHz
                // span, a 30 kHz RBW and a factor of 5, span becomes 10.15 MHz.
                span = Parameters.Span.Value + rbw * acprDSP.GetRBWGuardFactor();
                vbwEnabled = Parameters.VideoBandwidthEnable.Value;
                vbw = Parameters.VideoBandwidth.Value;

                // Averages is rounded to an integer. For example, 10 averages in FreqDomain mode
                // gives nFreqAverages 10 and nTimeAverages 1. NumberOfProcessedTraces is set to n
                // whichever mode is active.
                int n = (int)Math.Round(this.Parameters.Averages.Value);
                this.nFreqAverages = this.Parameters.AverageMode.Value == ACPRAverageMode.FreqDomain ? n : 1;
                this.nTimeAverages = this.Parameters.AverageMode.Value == ACPRAverageMode.TimeDomain ? n : 1;
                this.timeDomainAveraging = this.Parameters.AverageMode.Value == ACPRAverageMode.TimeDomain;
                this.Parameters.SpectrumTrace.NumberOfProcessedTraces.Value = n;

                filter = this.Parameters.ChannelFilter.Value; // channel filter for each channel
                this.chipRate = (float)this.Parameters.ChipRate.Value;
                this.rrcRolloff = (float)this.Parameters.RRCRolloff.Value;

                // Noise correction applies only when this measurement is Primary.
                this.useNoiseCorrection = this.Parameters.CorrectForNoiseFloor.Value && Primary;

                this.optimizeDR = this.Parameters.Optimization.Value == ACPROptimization.OptimizeForDynamicRange;
            }

            // validate setup
            int nChannels = this.channels.Length;
            if (nChannels == 0)
            {
                msg = "No channels defined";
                this.validSetup = false;
            }

            double maxBW = 0;
            // For every channel, this checks whether an edge of any other channel lies strictly
            // inside it. Edges that only touch, such as [-1, 1] MHz and [1, 2] MHz, are allowed. A
            // channel enclosing another is caught when the roles are swapped in the outer loop.
            foreach (ChannelInfo c in this.channels)
            {
                // The inner break leaves only the inner loop, so this check stops the outer loop
                // on its next pass.
                if (!this.validSetup) break;

                double offset = c.offset;
                double bw = c.bw;

                if (maxBW < bw) maxBW = bw;

                double low = offset - bw / 2;
                double high = offset + bw / 2;
                foreach (ChannelInfo c2 in this.channels)
                {
                    // Channels are matched by name, so channels that share a name are never
                    // compared with each other.
                    if (c.name == c2.name) continue; // skip self

                    double offset2 = c2.offset;
                    double bw2 = c2.bw;
                    double low2 = offset2 - bw2 / 2;
                    double high2 = offset2 + bw2 / 2;
                    bool overlap = (low2 > low && low2 < high) || (high2 > low && high2 < high);
                    if (overlap)
                    {
                        msg = "Channels cannot overlap";
                        this.validSetup = false;
                        break;
                    }
                }
            }

            {
                // guardFactor here is in Hz (RBW times the DSP factor) and is subtracted from each
                // hardware bandwidth limit.
                double guardFactor = rbw * acprDSP.GetRBWGuardFactor();

                double realTimeThreshold;
                double minSpan;
                double maxSpan;
                // Only the upper end of the span range is used; it is published as MaxRTBW.
                settings.Span.GetRange(out minSpan, out maxSpan);
                cells.ParameterCells.MaxRTBW = maxSpan;

                double sampleRate;
                // The second value from board 0 is the real-time threshold, stored as
                // HighDynamicRangeRTBW.
                settings.GetBoardSamplingInfo(0, out sampleRate, out realTimeThreshold);
                cells.ParameterCells.HighDynamicRangeRTBW.Value = realTimeThreshold;

                // Validate the channel bandwidth.
                double maxDRbw = cells.ParameterCells.HighDynamicRangeRTBW.Value - guardFactor;
                double maxBw = cells.ParameterCells.MaximumRTBW.Value - guardFactor;
                // Optimizing for dynamic range checks channels against the smaller
                // high-dynamic-range limit; otherwise the maximum real-time limit applies.
                double maxValidBW = optimizeDR ? maxDRbw : maxBw;
                if (maxBW > maxValidBW)
                {
                    msg = "Channel BW too wide for hardware";
                    this.validSetup = false;
                }

                // Time-domain averaging needs the guard-widened span to fit within that same
                // limit.
                if (span > maxValidBW && timeDomainAveraging)
                {
                    msg = "Time-Domain averaging requires Real-Time span";
                    this.validSetup = false;
                }

                // Inactive reference channels do not count, so at least one reference channel must
                // be active.
                bool anyReferenceChannelsArActive = false;
                foreach (ChannelInfo ci in this.channels)
                {
                    if (ci.isReference && !ci.isInactive)
                    {
                        anyReferenceChannelsArActive = true;
                        break;
                    }
                }

                if (!anyReferenceChannelsArActive)
                {
                    msg = "All reference channels are inactive";
                    this.validSetup = false;
                }

                // configure the RF Input settings
                settings.DitherControl.Value = DitherControl.Off;
                // The signal path object created in AddSource is attached again on every Setup
                // before it is configured.
                settings.SetSignalPathObject(this.acprSignalPath);
                this.acprSignalPath.MeasurementBandwidth = rbw;
                this.acprSignalPath.UseNoiseCorrection = this.useNoiseCorrection;
                this.acprSignalPath.ConfigureToAcquireNoise = this.useNoiseCorrection;
                // Wideband acquisition is requested only when dynamic-range optimization is off
                // and the widest channel exceeds the high-dynamic-range limit.
                this.acprSignalPath.NeedsWidebandAcq =
                    !optimizeDR && maxBW > maxDRbw; // use higher RTBW if maxBW needed for channels
                this.acprSignalPath.OptimizeDynamicRange = optimizeDR;

                if (tweak) // force RFMX to update hardware settings
                {
                    // toggle dither to auto-update path presel filter bank, should not see a hardware fail in a non align state.
                    DitherControl curDither = settings.DitherControl.Value;
                    // Dither is switched to a different value and then back to its original value,
                    // so the settings register a change without keeping it.
                    settings.DitherControl.Value = curDither == DitherControl.DoNotCare ? DitherControl.On : DitherControl.DoNotCare;
                    settings.DitherControl.Value = curDither;
                    tweak = false;
                }

                // This overwrites sampleRate from the earlier board query. maxSpanHi is the span
                // used both for the bandwidth check and for segmentation.
                settings.GetSampleFreqAndSpanLimit(span, center, out sampleRate, out double maxSpanHi, out double reqSpan);
                var sampleTime = (float)(1.0 / sampleRate); // note cannot use post-decimation actual sample time here

                // Validate the channel bandwidth.
                if (maxBW > maxSpanHi - guardFactor)
                {
                    msg = "Channel BW too wide for hardware";
                    this.validSetup = false;
                }

                // With an invalid setup, results are cleared and one acquisition with an analysis
                // length of zero is set up at the center frequency. The status message is
                // reported, and segments stay null.
                if (!this.validSetup)
                {
                    this.ClearResults();
                    settings.CenterFrequency.Value = this.center;
                    settings.MultipleAcquisitions.Value = false;
                    this.SetAnalysisLength(0, span, this.center, settings);
                    this.MeasurementStatusCondition(NoiseAcquisitionsRequired, !this.validSetup, msg);
                    return;
                }


                // coerce the RBW to the maximum allowed for the acquisition span
                
                double maxRBW = cells.ParameterCells.MaxRBWToSpanRatio * maxSpanHi;
                
                bool rbwCoerced = false;
                string rbwErrorMessage = string.Empty;
                if (rbw > maxRBW)
                {
                    rbw = maxRBW;
                    rbwCoerced = true;
                    string[] rbwAsString = Parameters.RBW.ToStrings(rbw);
                    // The message joins the first two strings from ToStrings with the Hz unit
                    // name.
                    rbwErrorMessage = rbwAsString[0] + " " + rbwAsString[1] + UnitsType.Hz.ToString();
                }
                // Because the flag is false when no coercion happened, this call also clears an
                // earlier RBWCoerced condition.
                this.MeasurementStatusCondition(ResultsMessages.RBWCoerced, rbwCoerced, rbwErrorMessage);


                // Reset counts

                measuringNoise = this.useNoiseCorrection;
                // The noise count restarts with every Setup, so changing settings repeats the
                // noise collection.
                noiseAcquisitionCount = 0;

                // Re-create arrays
                powerArray = new FloatArray(nChannels);
                powerArray.Count = nChannels;
                iqArray = new IQArray(0);
                // Old time-averaging blocks are dropped, so averaging starts over after every
                // Setup.
                this.timeAveragingQueue.Clear();

                FloatArray offsets = new FloatArray(nChannels);
                offsets.Count = nChannels;

                FloatArray bandwidths = new FloatArray(nChannels);
                bandwidths.Count = nChannels;

                FloatArray rbws = new FloatArray(nChannels);
                rbws.Count = nChannels;

                FloatArray vbws = new FloatArray(nChannels);
                vbws.Count = nChannels;

                ACPRFilterType[] filters = new ACPRFilterType[nChannels];

                ShortArray channelStatuses = new ShortArray(nChannels);
                channelStatuses.Count = nChannels;

                FloatArray chipRates = new FloatArray(nChannels);
                chipRates.Count = nChannels;

                FloatArray rrcRolloffs = new FloatArray(nChannels);
                rrcRolloffs.Count = nChannels;

                for (int i = 0; i < nChannels; i++)
                {
                    ChannelInfo c = this.channels[i];
                    offsets[i] = (float)c.offset;
                    bandwidths[i] = (float)c.bw;
                    rbws[i] = (float)rbw;
                    // When VBW is disabled, each channel gets a VBW of 0.
                    vbws[i] = vbwEnabled ? (float)vbw : 0.0f;
                    filters[i] = filter;
                    // Inactive channels get status 0 and active channels get 1.
                    channelStatuses[i] = c.isInactive ? (short)0 : (short)1;
                    chipRates[i] = this.chipRate;
                    rrcRolloffs[i] = this.rrcRolloff;
                }

                try
                {
                    // The DSP splits the start-to-stop range into segments and reports the block
                    // length through dataSamples.
                    this.segments = this.acprDSP.Initialize(offsets, bandwidths, rbws, vbws, filters, chipRates,
                        rrcRolloffs, channelStatuses, center, sampleTime, (float)maxSpanHi, start, stop, tracePoints,
                        this.nFreqAverages, 50, out this.dataSamples);
                    MeasurementStatusCondition(NoiseAcquisitionsRequired, false);
                }
                catch (Exception ex)
                {
                    // Out-of-memory errors propagate. Any other DSP error marks the setup invalid
                    // and leaves segments null.
                    if (ex is OutOfMemoryException)
                    {
                        throw;
                    }

                    segments = null;
                    this.validSetup = false;
                    MeasurementStatusCondition(NoiseAcquisitionsRequired, true);

                    return;
                }

                int nAcqs = segments.Length;
                // Every segment is acquired 100 times while noise is measured. For example, 3
                // segments need 300 acquisitions with noise correction and 3 without. A single
                // segment without noise needs one, which turns MultipleAcquisitions off.
                if (measuringNoise) nAcqs *= 100; // how many noise acqs performed per segment acqs
                SetNumberAcquisitionsNeeded(nAcqs);
                settings.MultipleAcquisitions.Value = nAcqs > 1;

                // set the span per the decimation that was found in the Initialize
                requestedAcqSpan = maxSpanHi;
                // The analysis length is sized in dataSamples at the span chosen for segmentation.
                SetAnalysisLength(this.dataSamples, requestedAcqSpan, center, settings);

                // configure the segment and get ready for first acquisition
                this.segmentIndex = -1; // pretend we just finished acq0 so we increment into -to- acq0
                this.IncrementSegment(); // update the segment index
                // The first acquisition is tuned to segment 0.
                settings.CenterFrequency.Value = segments[segmentIndex].center;
                settings.Span.Value = requestedAcqSpan;

                MeasurementStatusCondition(NoiseAcquisitionsRequired, !this.validSetup, msg);
            }
        }

        /// <summary>
        /// Called between acquisitions. It advances to the next segment and treats a non-increasing
        /// index as the start of a new sweep. For example, with 3 segments, moving from 2 to 0 is a
        /// restart. With 1 segment, every call is a restart. A restart uses the Preselect
        /// algorithm; later segments use Narrowband.
        /// </summary>
        public override void SetupForNextMultiAcquisition()
        {
            if (this.segments == null) return;

            int prevSegmentIndex = this.segmentIndex;

            this.IncrementSegment(); // update the segment index

            bool sweepRestart = prevSegmentIndex >= this.segmentIndex;

            this.acprSignalPath.SignalPathAlgorithm = sweepRestart
                ? SignalPathAlgorithm.Preselect
                : SignalPathAlgorithm.Narrowband;

            IRFInputSourceSettings settings = this.GetRFSettings();
            if (settings == null) return;

            settings.CenterFrequency.Value = segments[segmentIndex].center;

            if (sweepRestart)
            {
                // Noise sweeps are counted only at sweep restarts. When the count reaches the
                // limit, noise acquisition turns off and the acquisition count drops back to one
                // per segment.
                if (measuringNoise)
                {
                    noiseAcquisitionCount++;
                    if (noiseAcquisitionCount >= NoiseAcquisitionsRequired)
                    {
                        measuringNoise = false;
                        this.acprSignalPath.ConfigureToAcquireNoise = false;
                        MeasurementStatusCondition(ResultsMessages.AveragingDone, false);

                        SetNumberAcquisitionsNeeded(segments.Length);

                        settings.Span.Value = requestedAcqSpan;
                        settings.MultipleAcquisitions.Value = (segments.Length > 1);
                    }
                }
                else if (this.nFreqAverages > 1)
                {
                    double curTraceNumber = this.Parameters.SpectrumTrace.CurrentProcessedTraceNumber.Value;
                    if (curTraceNumber < this.nFreqAverages)
                    {
                        this.Parameters.SpectrumTrace.CurrentProcessedTraceNumber.Value = curTraceNumber + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Clears DSP averaging and the merged spectrum over the same point count and frequency
        /// range used in Setup.
        /// </summary>
        public override void ResetTraces()
        {
            this.acprDSP.ResetAveraging();
            this.spectrum.Reset(this.tracePoints, this.start, this.stop);
            this.Parameters.SpectrumTrace.CurrentProcessedTraceNumber.Value = 0;
        }

        /// <summary>
        /// Relies on channels having been filled by Setup. Results missing from the cells are
        /// skipped.
        /// </summary>
        public override void ClearResults()
        {
            base.ClearResults();

            foreach (ChannelInfo c in this.channels)
            {
                IScalarResult r = this.Results.GetChannelPower(c.name);
                if (r != null) r.Invalidate();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            notifyHelper.Dispose();
        }

        #endregion // Processing

        #region Cell support

        // derived clase can override this to return different cells
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // The ParameterCells and ResultCells are both added to the collection. The spectrum
            // trace is then linked to the parameter and result cells, and the spectrum result is
            // registered as a mask reference waveform.
            this.cells = new ACPRCells(system, db, this.Analysis, this.Type.MeasurementIdentifier);
            collection.AddChild(this.cells.ParameterCells);
            collection.AddChild(this.cells.ResultCells);

            this.SetParameters(this.cells.ParameterCells);
            this.SetResults(this.cells.ResultCells);
            this.AddMaskReferenceWaveforms(new IWaveformResult[] { Results.SpectrumTrace });
        }

        /// <summary>
        /// Only RF input settings are handled. An ACPR signal path is created and attached, and if
        /// it is interactive, settings changes are routed to TweakSignalPathSettingsChange.
        /// Alignment completion is subscribed through notifyHelper.
        /// </summary>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);
            IRFInputSourceSettings settings = sourceSettings as IRFInputSourceSettings;
            if (settings != null)
            {
                this.cells.ParameterCells.SourceSettings = settings;
                this.acprSignalPath =
                    settings.CreateSignalPathObject(SignalPathType.ACPR) as IACPRSignalPath;
                settings.SetSignalPathObject(this.acprSignalPath);
                var tweaker = this.acprSignalPath as IInteractiveSignalPath;
                if (tweaker != null)
                    tweaker.SettingsChangeFunction = TweakSignalPathSettingsChange;
                notifyHelper.Add(settings, "AlignmentCompleted", OnAlignmentCompleted, false);
            }
        }

        /// <summary>
        /// Disposing notifyHelper drops the alignment subscription made in AddSource.
        /// </summary>
        public override void RemoveSource(IAcquisitionSourceInternal source)
        {
            base.RemoveSource(source);

            ISourceSettings settings = source.GetSourceSettingsObject(Analysis.ID);
            IRFInputSourceSettings isettings = settings as IRFInputSourceSettings;
            if (isettings != null)
            {
                notifyHelper.Dispose();
            }
        }

        public IACPRParameters Parameters
        {
            get { return this.cells.ParameterCells; }
        }

        public IACPRResults Results
        {
            get { return this.cells.ResultCells; }
        }

        #endregion // Cell support

        #region Data processing

        /// <summary>
        /// Handles one acquisition of the current segment. Several checks can end the call early
        /// through errorReturn: setup validity, IQ data, data settings, dataSamples and a full
        /// read. A noise sweep only stores a noise vector. Otherwise whole blocks of dataSamples
        /// are fed to the DSP, and the segment spectrum is merged into the trace. After the last
        /// segment, channel powers and ratios are computed.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex,
            IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet,
            out bool lastInRecordSet)
        {
            lastInRecordSet = false;
            analysisFailure = false;
            insufficientData = false;
            this.analysisFailureMessage = string.Empty;
            bool allDone = false;
            ProcessDataResult? errorResult = null;

            if (!this.validSetup)
            {
                errorResult = ProcessDataResult.ProcessError;
                goto errorReturn;
            }

            IIQData iqData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, requestedAcqSpan);
            if (iqData == null)
            {
                errorResult = ProcessDataResult.ProcessError;
                goto errorReturn;
            }

            IRFInputDataSettings dataSettings = iqData.GetDataSettingsObject() as IRFInputDataSettings;
            if (dataSettings == null)
            {
                errorResult = ProcessDataResult.ProcessError;
                goto errorReturn;
            }

            if (this.dataSamples == 0)
            {
                errorResult = ProcessDataResult.ProcessError;
                goto errorReturn;
            }

            // This first read only checks that a full block is available; its data is not sent to
            // the DSP.
            analysisFailure = !iqData.GetData(0, dataSamples, iqArray);
            insufficientData = iqArray.Count < dataSamples;
            if (analysisFailure || insufficientData)
            {
                errorResult = ProcessDataResult.ProcessError;
                goto errorReturn;
            }

            try
            {
                StatusConditionInformation nStatus =
                    new StatusConditionInformation(ResultsMessages.AveragingDone);

                // While noise is measured, the AveragingDone condition shows progress such as " -
                // 5 of 100". It is not kept across multiple acquisitions.
                nStatus.RetainForMultiAcq = false;
                MeasurementStatusCondition(nStatus, measuringNoise,
                    " - " + noiseAcquisitionCount + " of " + NoiseAcquisitionsRequired);

                // Noise data is stored for the current segment, and ProcessingContinue is returned
                // without producing a spectrum.
                if (measuringNoise)
                {
                    this.acprDSP.SetNoiseVector(this.segmentIndex, iqArray);
                    errorResult = ProcessDataResult.ProcessingContinue;
                    goto errorReturn;
                }


                // lastInRecordSet is provisionally true here, so the final AddSpectrum argument is
                // simply allDone. It is recomputed after the spectrum is added.
                lastInRecordSet = true;
                DoPendingResetTraces();

                this.GetMyAnalysisWindow(iqData, out int acqStart, out int analysisLength, out double analysisStartTime);
                // The window is limited to a length that is valid for the VBW setting. It must
                // still hold at least one whole block.
                analysisLength = VBW_Helper.GetValidVBWLength(this, analysisLength, dataSamples, vbwEnabled);
                insufficientData = analysisLength < dataSamples;
                if (insufficientData)
                {
                    errorResult = ProcessDataResult.ProcessError;
                    goto errorReturn;
                }

                // For example, an analysisLength of 10000 with dataSamples of 4096 gives nDecim 2,
                // and analysisLength becomes 8192 two lines below. Time-domain averaging uses one
                // block per acquisition.
                int nDecim = analysisLength / dataSamples; // Pre-condition: dataSamples <= analysisLength
                if (this.timeDomainAveraging)
                {
                    // If time-domain averaging is selected, force nDecim to 1.
                    nDecim = 1;
                }

                // Reset averaging on the first segment
                if (segmentIndex == 0)
                {
                    // Averaging restarts at segment 0, with a count of blocks per acquisition
                    // times frequency averages. For example, 2 blocks and 10 averages give 20.
                    this.acprDSP.SetAverageCount(nDecim * nFreqAverages);
                }

                // The start is placed one block early, so the first increment in the loop lands on
                // acqStart.
                int s = acqStart - dataSamples;
                analysisLength = nDecim * dataSamples;

                // Compute the maximum trace number
                if (this.segments.Length == 1)
                {
                    int maxTraceNumber = Math.Max(this.nTimeAverages, this.nFreqAverages);
                    if (maxTraceNumber > 1)
                    {
                        double curTraceNumber = this.Parameters.SpectrumTrace.CurrentProcessedTraceNumber.Value;
                        if (curTraceNumber < maxTraceNumber)
                        {
                            this.Parameters.SpectrumTrace.CurrentProcessedTraceNumber.Value = curTraceNumber + 1;
                        }
                    }
                }
                for (int i = 0; i < nDecim; i++)
                {
                    // Aborting returns at once, before the status conditions at errorReturn are
                    // updated.
                    if (this.Aborting)
                    {
                        return ProcessDataResult.ProcessError;
                    }
                    s += dataSamples;
                    // A block that cannot be read is skipped; allDone keeps its previous value.
                    if (iqData.GetData(s, dataSamples, iqArray))
                    {
                        bool curTraceComplete = false;
                        // If we are doing timeDomainAveraging, 
                        //add it to the timeAveragingQueue and
                        //remove the first element if the Q length is more than nTimeAverages
                        if (this.timeDomainAveraging)
                        {
                            // AverageIQdata then points iqArray at a new array, so the block just
                            // enqueued is not reused as the next read buffer. The DSP receives the
                            // averaged block.
                            this.timeAveragingQueue.Enqueue(iqArray);
                            if (this.timeAveragingQueue.Count > this.nTimeAverages) this.timeAveragingQueue.Dequeue();
                            this.AverageIQdata();
                            // The trace counts as complete only once the queue holds nTimeAverages
                            // blocks.
                            if (this.timeAveragingQueue.Count == this.nTimeAverages)
                            {
                                curTraceComplete = true;
                            }
                        }

                        bool bAddDataBlockSuccess = false;
                        try
                        {
                            bAddDataBlockSuccess = this.acprDSP.AddData(this.segmentIndex, iqArray);
                        }
                        catch (Exception ex)
                        {
                            if (ex is OutOfMemoryException)
                            {
                                throw;
                            }

                            DSPLWrapperException dsplException = ex as DSPLWrapperException;
                            if (dsplException != null)
                            {
                                this.analysisFailureMessage = dsplException.Message;
                            }
                            analysisFailure = true;
                            errorResult = ProcessDataResult.ProcessError;
                            goto errorReturn;
                        }

                        // With time-domain averaging, completion depends on a full queue;
                        // otherwise it depends on what AddData reports.
                        allDone = this.timeDomainAveraging ? curTraceComplete : bAddDataBlockSuccess;
                    }
                }

                // Add spectrum to global spectrum trace
                this.spectrumArray.Count = this.segments[this.segmentIndex].points;
                this.acprDSP.GetSpectrum(this.segmentIndex, this.spectrumArray);
                double sampleFreq = dataSettings.SamplingFrequency;
                // Duration of the analysed samples, for example 8192 samples at 10 MHz gives about
                // 0.82 ms.
                double timeLen = analysisLength / sampleFreq;
                // A real time span is attached only with a single segment, since a multi-segment
                // result spans several acquisitions.
                var timeSpan = segments.Length == 1
                    ? new AcquisitionTimeSpan(iqData.Timestamp, analysisStartTime, timeLen, iqData.ID, iqData.RecordSetID)
                    : AcquisitionTimeSpan.InvalidTimeSpan;
                // Each segment's spectrum is placed at that segment's offset within the merged
                // trace.
                this.spectrum.AddSpectrum(this.spectrumArray, this.segments[this.segmentIndex].offset, timeSpan, true,
                    !lastInRecordSet ? false : allDone);
                // Powers are produced only when the segment just processed is the last one.
                lastInRecordSet = this.segmentIndex == this.segments.Length - 1;

                // Compute powers if we are all finished
                if (lastInRecordSet)
                {
                    this.acprDSP.GetPower(this.powerArray);
                    this.CalculateACPR(timeSpan);
                }

                // display the RBW actually used for the computation
                this.Results.ActualResolutionBandwidth.SetValue(this.rbw, timeSpan);
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw;
                }

                DSPLWrapperException dsplException = ex as DSPLWrapperException;
                if (dsplException != null)
                {
                    this.analysisFailureMessage = dsplException.Message;
                }
                analysisFailure = true;
                errorResult = ProcessDataResult.ProcessError;
            }

            // Reached on success and on every handled error. ProcessingComplete requires both the
            // last segment and allDone.
            errorReturn:
            this.MeasurementStatusCondition(ResultsMessages.AnalysisFailure, this.analysisFailure,
                this.analysisFailureMessage);
            this.MeasurementStatusCondition(ResultsMessages.InsufficientData, this.insufficientData);
            if (errorResult != null) return errorResult.Value;
            return lastInRecordSet && allDone ? ProcessDataResult.ProcessingComplete : ProcessDataResult.ProcessingContinue;
        }

        #endregion // Data processing

        #region private methods

        /// <summary>
        /// Wraps back to 0 after the last segment, so the index goes 0, 1, …, n-1, 0.
        /// </summary>
        private void IncrementSegment()
        {
            this.segmentIndex++;
            if (this.segmentIndex >= this.segments.Length) this.segmentIndex = 0;
        }

        // Pre-condition: powerArray must be dimensioned to the same size as channels[] array.
        private void CalculateACPR(AcquisitionTimeSpan timeSpan)
        {
            // Compute the reference channel
            float refPower = 0;
            int nChannels = this.channels.Length;
            int nRefChannels = 0;
            for (int i = 0; i < nChannels; i++)
            {
                ChannelInfo channel = this.channels[i];
                if (channel.isReference)
                {
                    refPower += powerArray[i];
                    nRefChannels++;
                }
            }
            bool hasValidRefPower = nRefChannels > 0;

            // Set refpower
            float powerWatts = hasValidRefPower ? refPower : 0;

            if (hasValidRefPower)
                Results.ReferencePower.SetValue(powerWatts, timeSpan, UnitsType.W);
            else
                Results.ReferencePower.Invalidate();

            // Compute ACPR for all channels
            for (int i = 0; i < nChannels; i++)
            {
                ChannelInfo channel = this.channels[i];
                float power = this.powerArray[i];
                if (!channel.isReference)
                {
                    if (hasValidRefPower)
                    {
                        // Non-reference powers become ratios to the reference, while reference
                        // channels keep their absolute power. For example, 1e-6 W against a 1e-3 W
                        // reference gives 1e-3, which its result shows as -30 dB.
                        power /= powerWatts;
                    }
                }

                IScalarResult result = this.Results.GetChannelPower(channel.name);
                if (result != null)
                {
                    if (hasValidRefPower)
                    {
                        result.SetValue(power, timeSpan, channel.isReference ? UnitsType.W : UnitsType.None);
                    }
                    else
                    {
                        result.Invalidate();
                    }
                }
            }
        }

        // Pre-condition: timeAveragingQueue contains valid IQArrays
        private void AverageIQdata()
        {
            // n comes from the current iqArray. Every queued array must hold at least n elements.
            int n = this.iqArray.Count;
            int len = this.timeAveragingQueue.Count;
            IQ[] val = new IQ[n];
            foreach (object o in this.timeAveragingQueue)
            {
                IQArray curdata = o as IQArray;
                for (int i = 0; i < n; i++)
                {
                    val[i].I += curdata[i].I;
                    val[i].Q += curdata[i].Q;
                }
            }

            for (int i = 0; i < n; i++)
            {
                val[i].I /= len;
                val[i].Q /= len;
            }

            this.iqArray = new IQArray(val);
        }

        /// <summary>
        /// Derives the sample time and sample count from the record's data settings. It returns
        /// only the start, length and start time of the analysis window, and discards the other
        /// outputs.
        /// </summary>
        public void GetMyAnalysisWindow(IIQData iqData, out int acqStart, out int analysisLength,
            out double analysisStartTime)
        {
            int tmp1;
            int tmp2;
            int tmp4;
            int tmp5;
            bool tmp6;
            IRFInputDataSettings dataSettings = iqData.GetDataSettingsObject() as IRFInputDataSettings;
            double sampleTime = 1.0 / dataSettings.SamplingFrequency;
            int numberSamples = (int)dataSettings.AcquisitionSamples;
            GetAnalysisWindow(iqData, sampleTime, numberSamples, 0, 0, 1000000000, out acqStart, out tmp1, out tmp4, out analysisLength, out tmp2,
                out tmp5, out tmp6, out analysisStartTime, 0.0);

        }

        /// <summary>
        /// The merged spectrum trace reads its parameters from the ACPR SpectrumTrace cell.
        /// </summary>
        private void SetParameters(ACPRParameterCells parameters)
        {
            this.spectrum.Parameters = parameters.SpectrumTrace;
        }

        /// <summary>
        /// The merged spectrum trace writes its result into the ACPR SpectrumTrace cell.
        /// </summary>
        private void SetResults(ACPRResultCells results)
        {
            this.spectrum.Result = results.SpectrumTrace;
        }

        private void TweakSignalPathSettingsChange()
        {
            // signal the signal path it needs to update settings
            // we don't know the frequency it needs at this point, and
            // we need the current center and span.
            var parameterCell = this.Parameters.ReferenceLevel as NumericCell;
            // Touching the reference level cell signals a settings change. The flag makes the next
            // Setup toggle dither so the hardware settings update.
            parameterCell.Touch();
            tweak = true;
        }

        /// <summary>
        /// After an alignment, a settings-changed event is raised with true, if the parameter cells
        /// exist.
        /// </summary>
        private void OnAlignmentCompleted(object sender, EventArgs e)
        {
            if (ParameterCells != null)
            {
                ParameterCells.FireSettingsChangedEvent(true);
            }
        }
        #endregion // private methods

        /// <summary>
        /// Per-channel values copied from parameters in Setup: name, offset and bandwidth in Hz,
        /// and the inactive and reference flags.
        /// </summary>
        private struct ChannelInfo
        {
            public string name;
            public double offset;
            public double bw;
            public bool isInactive;
            public bool isReference;
        }
    }
}
