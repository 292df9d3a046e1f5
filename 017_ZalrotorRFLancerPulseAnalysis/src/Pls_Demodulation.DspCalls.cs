/*
 * Drives the DSP library's native pulse train and turns its output into managed results. Settings
 * go to the train as soon as they are set, and some are also kept in fields because the library
 * takes them in pairs or because result conversion needs them later. NewAcquisition with first set
 * clears the finished state. AnalyzeIQData runs one fragment of IQ samples, and GetNextParameters
 * says where the next fragment lies. Repetition, duty and pulse-to-pulse results stay Incomplete
 * until FinishAnalysis has run. Per-pulse values are converted to seconds, watts and degrees, and
 * SetTrainPulseResults reduces them over every pulse to statistics and spectra.
 */
using System;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The engine half of Pls_Demodulation: settings, fragment analysis and results, over the DSP
    /// library's pulse train.
    /// </summary>
    public partial class Pls_Demodulation
    {
        /// <summary>
        /// Phase values come from the library in radians and are multiplied by this before being
        /// reported; for example, π/2 rad becomes 90°.
        /// </summary>
        private const double RadToDeg = 180.0 / Math.PI;

        /// <summary>
        /// Creates the native train on first use, so every setter and AnalyzeIQData works without a
        /// separate create call. The pulse limit starts at int.MaxValue until SetMaxNofPulses
        /// replaces it.
        /// </summary>
        private unsafe DSPL.PulseTrain* Demod
        {
            get
            {
                if (m_pDemod == null)
                {
                    m_pDemod = DSPL.PulseTrain.Create();
                    m_maxNumPulses = int.MaxValue;
                }
                return m_pDemod;
            }
        }

        /// <summary>
        /// Frees the native train and the reusable sample vector and nulls both pointers. The
        /// m_disposed flag makes any later call do nothing, so each native object is destroyed at
        /// most once.
        /// </summary>
        private unsafe void vr()
        {
            if (!m_disposed)
            {
                if (m_pDemod != null)
                {
                    DSPL.PulseTrain.Destroy(m_pDemod);
                    m_pDemod = null;
                }
                if (m_cplxVector != null)
                {
                    DSPL.VecCplx32_Delete(m_cplxVector);
                    m_cplxVector = null;
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// Builds the exception for a library error. When the result is a DSPLWrapperException, the
        /// library's numeric code is copied onto it so callers can inspect it.
        /// </summary>
        private static Exception Wrap(DspLibrary.Error e)
        {
            Exception ex = DSPLWrapperException.NewException(e);
            DSPLWrapperException wrapped = ex as DSPLWrapperException;
            if (wrapped != null)
            {
                wrapped.ErrorCode = e.Code;
            }
            return ex;
        }

        public int MinOffset()
        {
            return DSPL.PulseTrain.MinOffset;
        }

        public int GetMaxSamples()
        {
            return DSPL.PulseTrain.MaxSamples;
        }

        public double GetRecommendedBW(PulseFilterType filterType, float filterBW)
        {
            return DSPL.PulseTrain.RecommendedBW((int)filterType, filterBW);
        }

        public double GetRecommendedFilterBW(PulseFilterType filterType, float acquisitionBW)
        {
            return DSPL.PulseTrain.RecommendedFilterBW((int)filterType, acquisitionBW);
        }

        /// <summary>
        /// Keeps the rate as a decimal and its reciprocal as the sample interval before passing it
        /// on. For example, 100e6 samples/s gives an interval of 1e-8 s.
        /// </summary>
        public unsafe void SetSamplingRate(double samplingRate)
        {
            m_sampleRate = (decimal)samplingRate;
            m_sampleInterval = 1.0 / samplingRate;
            DSPL.PulseTrain.SetSamplingRate(Demod, samplingRate);
        }

        public unsafe void SetDetectionThresholdIndBc(float threshold) { DSPL.PulseTrain.SetThreshold(Demod, threshold); }
        public unsafe void SetMaxDipTimeInSec(float time) { DSPL.PulseTrain.SetMaxDipTime(Demod, time); }
        public unsafe void SetMeasurementFilter(PulseFilterType filterType, float bw) { DSPL.PulseTrain.SetFilter(Demod, (int)filterType, bw); }
        /// <summary>
        /// Both manual-frequency setters send the mode and the error value together. The latest
        /// value of each therefore always reaches the library, whatever order the two setters are
        /// called in.
        /// </summary>
        public unsafe void SetManualFrequencyErrorMode(bool manual) { m_manualFreq = manual; DSPL.PulseTrain.SetManualFrequencyError(Demod, m_manualFreq, m_manualFreqError); }
        public unsafe void SetManualFrequencyError(float freqError) { m_manualFreqError = freqError; DSPL.PulseTrain.SetManualFrequencyError(Demod, m_manualFreq, m_manualFreqError); }
        public unsafe void SetCarrierType(PulseCarrierType carrierType) { DSPL.PulseTrain.SetCarrierType(Demod, (int)carrierType); }
        /// <summary>
        /// Only Voltage mode sets m_voltageLevels. LevelToWatts later squares levels when this flag
        /// is set.
        /// </summary>
        public unsafe void Set50percentUnit(PulseIntensityMode mode) { m_voltageLevels = mode == PulseIntensityMode.Voltage; DSPL.PulseTrain.SetVoltageLevels(Demod, m_voltageLevels); }
        /// <summary>
        /// The high and low ratios are always sent as a pair, taking the stored value of the other
        /// one. They also scale the top level into the Y positions of GetSinglePulseResults.
        /// </summary>
        public unsafe void SetHighLevelRatio(float ratio) { m_high = ratio; DSPL.PulseTrain.SetLevelRatios(Demod, m_high, m_low); }
        public unsafe void SetLowLevelRatio(float ratio) { m_low = ratio; DSPL.PulseTrain.SetLevelRatios(Demod, m_high, m_low); }
        public unsafe void SetPPPTimeOffset(float time) { DSPL.PulseTrain.SetPhasePoint(Demod, time); }
        public unsafe void SetRippleMeasurePortion(float portion) { DSPL.PulseTrain.SetRipplePortion(Demod, portion); }
        public unsafe void SetChirpBW(float bw) { DSPL.PulseTrain.SetChirpBW(Demod, bw); }
        public unsafe void SetPhaseFreqWindow(float start, float stop) { DSPL.PulseTrain.SetPhaseFreqWindow(Demod, start, stop); }

        public unsafe void SetMaxReferenceMode(PulseReferenceMode mode)
        {
            m_100percentRefMode = mode;
            DSPL.PulseTrain.SetReferenceMode(Demod, (int)mode);
        }

        public unsafe void SetMaxNofPulses(int maxPulses)
        {
            m_maxNumPulses = maxPulses;
            DSPL.PulseTrain.SetMaxPulses(Demod, maxPulses);
        }

        /// <summary>
        /// Only stores the window. It takes effect at the next AnalyzeIQData call, which passes it
        /// to the library together with the fragment.
        /// </summary>
        public void SetAnalysisWindow(int start, int length)
        {
            m_winStart = start;
            m_winLength = length;
        }

        public unsafe void NewAcquisition(TimeStamp timestamp, bool first)
        {
            // A first acquisition starts a new analysis: results go back to reporting train values
            // as Incomplete, and the time reference is cleared.
            if (first)
            {
                m_analysisFinished = false;
                m_analysisReferenceSamples = 0;
            }
            DSPL.PulseTrain.NewAcquisition(Demod, first);
        }

        /// <summary>
        /// Does nothing if no train has been created, so calling it never allocates one.
        /// </summary>
        public unsafe void AbortAnalyze()
        {
            if (m_pDemod != null)
            {
                DSPL.PulseTrain.Abort(m_pDemod);
            }
        }

        public unsafe int CumulativeNumberOfPulses
        {
            // Reads the pointer field directly rather than through Demod, so asking for a count
            // before any analysis returns 0 without creating a train.
            get { return m_pDemod == null ? 0 : DSPL.PulseTrain.Count(m_pDemod); }
        }

        public unsafe int NumberOfPulsesInFragment
        {
            get { return m_pDemod == null ? 0 : DSPL.PulseTrain.NewInFragment(m_pDemod); }
        }

        /// <summary>
        /// Analyses one fragment; startIndex is the fragment's first sample counted over the whole
        /// analysis.
        /// </summary>
        public unsafe DSPLErrorCode AnalyzeIQData(IQArray iq, long startIndex)
        {
            // One native vector is created lazily and reused for every fragment. Each call copies
            // iq.Count samples into it starting at index 0.
            if (m_cplxVector == null)
            {
                m_cplxVector = DSPL.VecCplx32_New(0);
            }
            Helper.CopyIQ32(iq, m_cplxVector, 0, iq.Count);
            try
            {
                DSPL.PulseTrain.Analyze(Demod, m_cplxVector, startIndex, m_winStart, m_winLength);
            }
            catch (DspLibrary.Error e)
            {
                // An abort raised by the library is returned as a status rather than thrown, so a
                // cancelled analysis is not treated as a failure. Any other library error is
                // wrapped and rethrown.
                if (e.Code == (int)DSPLErrorCode.DSPLAbort)
                {
                    return DSPLErrorCode.DSPLAbort;
                }
                throw Wrap(e);
            }
            return DSPLErrorCode.OK;
        }

        public unsafe NextFragmentStatus GetNextParameters(out long nextIndex, out int nextLength, out int nextWindowStart, out int nextWindowLength, long dataEnd)
        {
            DSPL.PulseNextStatus s = DSPL.PulseTrain.Next(Demod, dataEnd, out nextIndex, out nextLength, out nextWindowStart, out nextWindowLength);
            // Only Continue and MaxPulses are passed through. Every other library status is
            // reported as InsufficientData.
            switch (s)
            {
                case DSPL.PulseNextStatus.Continue:
                    return NextFragmentStatus.Continue;
                case DSPL.PulseNextStatus.MaxPulses:
                    return NextFragmentStatus.MaxPulsesReached;
                default:
                    return NextFragmentStatus.InsufficientData;
            }
        }

        public unsafe void FinishAnalysis(long timeReference)
        {
            // The reference is stored before the library finishes, and the finished flag is set
            // only after Finish returns. If Finish throws, train results therefore stay
            // Incomplete.
            m_analysisReferenceSamples = timeReference;
            DSPL.PulseTrain.Finish(Demod, timeReference);
            m_analysisFinished = true;
        }

        /// <summary>The power of every sample of the last fragment in dBm, the pulse trace's units, one row per sample.</summary>
        public unsafe void GetIntensityVector(FloatArray intensity, UIntArray indexes)
        {
            // Without a train the result is empty. Otherwise each library value is treated as
            // watts and converted to dBm; for example, 0.001 W becomes 0 dBm.
            float[] v = m_pDemod == null ? new float[0] : DSPL.PulseTrain.Intensity(m_pDemod);
            float[] dBm = new float[v.Length];
            uint[] idx = new uint[v.Length];
            for (int i = 0; i < idx.Length; i++)
            {
                dBm[i] = (float)AmplitudeConverter.convert(RSAMath.SafeConvert(v[i]), UnitsType.W, UnitsType.dBm);
                // The indexes are just 0 to n-1, pairing each intensity row with its sample
                // position in the fragment.
                idx[i] = (uint)i;
            }
            intensity.CopyFrom(dBm);
            indexes.CopyFrom(idx);
        }

        public unsafe DSPL.SinglePulse* GetSglResults(int plsNo)
        {
            // Besides returning the pulse pointer, keeps it in m_pResults as the most recently
            // read pulse.
            m_pResults = DSPL.PulseTrain.Pulse(Demod, plsNo);
            return m_pResults;
        }

        public PulseValueStatus MapStatus(bool valid, bool incomplete)
        {
            // An incomplete value is reported as Incomplete whatever its validity flag says.
            if (incomplete)
            {
                return PulseValueStatus.Incomplete;
            }
            return valid ? PulseValueStatus.Valid : PulseValueStatus.Invalid;
        }

        public PulseValueStatus MapStatus(DSPL.SinglePulseResultStateTag status, bool incomplete)
        {
            // Either the caller's incomplete flag or the library's own Incomplete tag wins. Only
            // an explicit Valid tag gives Valid, and every other tag maps to Invalid.
            if (incomplete || status == DSPL.SinglePulseResultStateTag.Incomplete)
            {
                return PulseValueStatus.Incomplete;
            }
            return status == DSPL.SinglePulseResultStateTag.Valid ? PulseValueStatus.Valid : PulseValueStatus.Invalid;
        }

        private static DSPL.SinglePulseResultStateTag Tag(int state)
        {
            return (DSPL.SinglePulseResultStateTag)state;
        }

        /// <summary>
        /// Fills one pulse's details (positions in seconds from the analysis reference) and
        /// scalars. Train results (repetition, duty, average Tx, pulse-to-pulse) are incomplete
        /// until the analysis is finished.
        /// </summary>
        public unsafe void GetSinglePulseResults(int plsNo, long fragmentOffset, ref PulseDetails details, ref PulseScalars scalars)
        {
            DSPL.SinglePulse* p = GetSglResults(plsNo);
            // When the analysis is not yet finished, train-level scalars are marked Incomplete
            // further down and the method returns early.
            bool train = !m_analysisFinished;
            // The library's timing state decides the validity of every rise, fall and 50 %
            // position and of the width, rise-time and fall-time scalars.
            PulseValueStatus timing = MapStatus(Tag(p->Timing), false);
            float top = p->TopLevel;

            details.RiseIndex = p->RiseIndex;
            details.FallIndex = p->FallIndex;
            details.XBaseRise = CalcPositionSeconds(fragmentOffset, p->XRiseLow, plsNo);
            details.XRiseTop = CalcPositionSeconds(fragmentOffset, p->XRiseHigh, plsNo);
            details.XTopFall = CalcPositionSeconds(fragmentOffset, p->XFallHigh, plsNo);
            details.XFallBase = CalcPositionSeconds(fragmentOffset, p->XFallLow, plsNo);
            // The base and top Y levels are the pulse's top level scaled by the low and high
            // ratios, then converted to watts. For example, with voltage levels, top 2 V and ratio
            // 0.9, the level is 1.8 V, reported as 3.24.
            details.YBaseRise = details.YFallBase = (float)LevelToWatts(p, top * m_low);
            details.YRiseTop = details.YTopFall = (float)LevelToWatts(p, top * m_high);
            details.LinesAndIntersectionsValid = timing;
            details.Rise50percent = CalcPositionSeconds(fragmentOffset, p->XRise50, plsNo);
            details.Rise50percentValid = timing;
            details.Fall50percent = CalcPositionSeconds(fragmentOffset, p->XFall50, plsNo);
            details.Fall50percentValid = timing;
            // The L and H rise and fall points repeat the base and top intersections computed just
            // above, so both sets always agree.
            details.XRiseL = details.XBaseRise;
            details.XRiseH = details.XRiseTop;
            details.XRiseValid = timing;
            details.XFallL = details.XFallBase;
            details.XFallH = details.XTopFall;
            details.XFallValid = timing;
            details.XPeak = CalcPositionSeconds(fragmentOffset, p->XPeak, plsNo);
            // The peak position is always reported as Valid, whatever the timing state.
            details.XPeakValid = PulseValueStatus.Valid;
            // The library's frequency state is used for the phase point, the frequency and phase
            // deviations, and the frequency and phase errors in the details.
            PulseValueStatus freq = MapStatus(Tag(p->Frequency), false);
            details.XPhase = CalcPositionSeconds(fragmentOffset, p->XPhase, plsNo);
            details.XPhaseValid = freq;
            details.FreqPhaseStartTime = CalcPositionSeconds(fragmentOffset, p->XFreqPhaseStart, plsNo);
            details.FreqPhaseEndTime = CalcPositionSeconds(fragmentOffset, p->XFreqPhaseEnd, plsNo);
            details.FreqPhaseVectorsStartTime = details.FreqPhaseStartTime;
            details.PosFreqDeviation = p->PosFreqDev;
            details.NegFreqDeviation = p->NegFreqDev;
            details.FreqDeviationValid = freq;
            details.PosPhaseDeviation = (float)(p->PosPhaseDev * RadToDeg);
            details.NegPhaseDeviation = (float)(p->NegPhaseDev * RadToDeg);
            details.PhaseDeviationValid = freq;
            details.PosFreqError = p->PosFreqErr;
            details.XPosFreqError = CalcPositionSeconds(fragmentOffset, p->XPosFreqErr, plsNo);
            details.NegFreqError = p->NegFreqErr;
            details.XNegFreqError = CalcPositionSeconds(fragmentOffset, p->XNegFreqErr, plsNo);
            details.RMSFreqError = p->RmsFreqErr;
            details.FreqErrorValid = freq;
            details.PosPhaseError = (float)(p->PosPhaseErr * RadToDeg);
            details.XPosPhaseError = CalcPositionSeconds(fragmentOffset, p->XPosPhaseErr, plsNo);
            details.NegPhaseError = (float)(p->NegPhaseErr * RadToDeg);
            details.XNegPhaseError = CalcPositionSeconds(fragmentOffset, p->XNegPhaseErr, plsNo);
            details.RMSPhaseError = (float)(p->RmsPhaseErr * RadToDeg);
            details.PhaseErrorValid = freq;
            details.RippleU = (float)LevelToWatts(p, p->RippleU);
            details.RippleL = (float)LevelToWatts(p, p->RippleL);
            details.xRippleU = CalcPositionSeconds(fragmentOffset, p->XRippleU, plsNo);
            details.xRippleL = CalcPositionSeconds(fragmentOffset, p->XRippleL, plsNo);
            // Ripple validity follows the library's top state, the same state used for the ripple
            // and droop scalars below.
            details.RippleValid = MapStatus(Tag(p->Top), false);
            float riseRef = n100percentRef(Enum100percentRefPos.Rise, plsNo);
            float fallRef = n100percentRef(Enum100percentRefPos.Fall, plsNo);
            details.RefLevelForPulthWidthRise = (float)LevelToWatts(p, riseRef);
            details.RefLevelForPulthWidthFall = (float)LevelToWatts(p, fallRef);
            // The width reference levels are valid only when both the rise and the fall reference
            // are numbers; a NaN on either side makes the pair Invalid.
            details.RefLevelsForPulseWidthValid = MapStatus(!float.IsNaN(riseRef) && !float.IsNaN(fallRef), false);

            bool timingValid = timing == PulseValueStatus.Valid;
            // On and peak power are always passed as valid. Timing-based scalars pass a bool, and
            // the others pass the library's state tag for their group.
            SetScalar(ref scalars.OnAmplitude, p->OnPower, UnitsType.W, true);
            SetScalar(ref scalars.PeakAmplitude, p->PeakPower, UnitsType.W, true);
            SetScalar(ref scalars.PulseWidthTime, p->Width, UnitsType.s, timingValid);
            SetScalar(ref scalars.RiseTime, p->RiseTime, UnitsType.s, timingValid);
            SetScalar(ref scalars.FallTime, p->FallTime, UnitsType.s, timingValid);
            SetScalar(ref scalars.TopRippleV, p->RippleV, UnitsType.Percent, Tag(p->Top));
            SetScalar(ref scalars.TopRippleW, p->RippleW, UnitsType.Percent, Tag(p->Top));
            SetScalar(ref scalars.Droop, p->Droop, UnitsType.Percent, Tag(p->Top));
            SetScalar(ref scalars.RMSFreqErr, p->RmsFreqErr, UnitsType.Hz, Tag(p->Frequency));
            SetScalar(ref scalars.PkFreqErr, p->PkFreqErr, UnitsType.Hz, Tag(p->Frequency));
            SetScalar(ref scalars.RMSPhaseErr, p->RmsPhaseErr * RadToDeg, UnitsType.deg, Tag(p->Phase));
            SetScalar(ref scalars.PkPhaseErr, p->PkPhaseErr * RadToDeg, UnitsType.deg, Tag(p->Phase));
            SetScalar(ref scalars.FreqDeviation, p->FreqDev, UnitsType.Hz, Tag(p->Frequency));
            SetScalar(ref scalars.PhaseDeviation, p->PhaseDev * RadToDeg, UnitsType.deg, Tag(p->Phase));
            // The pulse's time scalar is its 50 % rise position in seconds from the analysis
            // reference.
            SetScalar(ref scalars.Time, details.Rise50percent, UnitsType.s, timingValid);
            if (train)
            {
                // Only the status is set on these scalars, so their values keep whatever the
                // caller passed in.
                scalars.AverageTXAmplitude.Status = PulseValueStatus.Incomplete;
                scalars.DutyCycle.Status = PulseValueStatus.Incomplete;
                scalars.DutyCyclePct.Status = PulseValueStatus.Incomplete;
                scalars.RepetitionInt.Status = PulseValueStatus.Incomplete;
                scalars.RepetitionRate.Status = PulseValueStatus.Incomplete;
                scalars.PulseToPulseCarrierPhase.Status = PulseValueStatus.Incomplete;
                scalars.PulseToPulseCarrierFreq.Status = PulseValueStatus.Incomplete;
                return;
            }
            DSPL.SinglePulseResultStateTag rep = Tag(p->Repetition);
            SetScalar(ref scalars.RepetitionInt, p->RepInterval, UnitsType.s, rep);
            // The rate is the reciprocal of the interval, with 0 when the interval is not
            // positive. For example, an interval of 1 ms gives 1000 Hz.
            SetScalar(ref scalars.RepetitionRate, p->RepInterval > 0 ? 1.0 / p->RepInterval : 0, UnitsType.Hz, rep);
            SetScalar(ref scalars.AverageTXAmplitude, p->AvgTxPower, UnitsType.W, rep);
            SetScalar(ref scalars.DutyCycle, p->DutyRatio, UnitsType.None, Tag(p->Duty));
            // The same duty ratio is reported twice, once as a plain ratio and once as a
            // percentage; for example, 0.25 becomes 25 %.
            SetScalar(ref scalars.DutyCyclePct, p->DutyRatio * 100.0, UnitsType.Percent, Tag(p->Duty));
            SetScalar(ref scalars.PulseToPulseCarrierPhase, p->PpPhase * RadToDeg, UnitsType.deg, Tag(p->Phase));
            SetScalar(ref scalars.PulseToPulseCarrierFreq, p->PpFreq, UnitsType.Hz, Tag(p->Frequency));
        }

        /// <summary>A level in the 50 % unit (volts or watts) as watts.</summary>
        private unsafe double LevelToWatts(DSPL.SinglePulse* p, double level)
        {
            // In voltage mode the level is squared, so it is only proportional to power; in watts
            // mode it passes through unchanged. The pulse argument does not enter the result.
            return m_voltageLevels ? level * level : level;
        }

        /// <summary>The pulse's frequency or phase vector (deviation or error) over its measurement window.</summary>
        public unsafe void GetVector(PulseVectors which, int plsNo, FloatArray vector)
        {
            if (vector == null)
            {
                return;
            }
            DSPL.SinglePulse* p = GetSglResults(plsNo);
            DSPL.VecReal32* v = null;
            bool angle = false;
            // A selector not listed here leaves v null, and the method then copies an empty array.
            switch (which)
            {
                case PulseVectors.FreqDeviation:
                    v = p->FreqDeviationVector;
                    break;
                case PulseVectors.FreqError:
                    v = p->FreqErrorVector;
                    break;
                case PulseVectors.PhaseDeviation:
                    v = p->PhaseDeviationVector;
                    angle = true;
                    break;
                case PulseVectors.PhaseError:
                    v = p->PhaseErrorVector;
                    angle = true;
                    break;
            }
            int n = v == null ? 0 : DSPL.VecReal32_Count(v);
            float[] a = new float[n];
            for (int i = 0; i < n; i++)
            {
                // Phase vectors are converted from radians to degrees sample by sample; frequency
                // vectors are copied unchanged.
                a[i] = DSPL.VecReal32_Item(v, i) * (angle ? (float)RadToDeg : 1f);
            }
            vector.CopyFrom(a);
        }

        public unsafe void CopyFFTArrayResult(DSPL.VecReal32* fftVector, FloatArray array, int count)
        {
            if (array == null)
            {
                return;
            }
            // A count of 0 or 1 gives an empty array, whatever the vector holds. Otherwise the
            // whole vector is copied, not just count items.
            int n = count > 1 ? DSPL.VecReal32_Count(fftVector) : 0;
            float[] a = new float[n];
            for (int i = 0; i < n; i++)
            {
                a[i] = DSPL.VecReal32_Item(fftVector, i);
            }
            array.CopyFrom(a);
        }

        /// <summary>
        /// Minimum, maximum and average over the valid pulses of every result, and the spectrum of
        /// each result's pulse-to-pulse sequence (one sample per pulse, at the average repetition
        /// rate).
        /// </summary>
        public unsafe void SetTrainPulseResults(IPulseTrainResultsInternal train, AcquisitionTimeSpan timeSpan)
        {
            int total = CumulativeNumberOfPulses;
            PulseScalars[] all = new PulseScalars[total];
            double repSum = 0;
            int repCount = 0;
            for (int i = 0; i < total; i++)
            {
                PulseDetails d = new PulseDetails();
                // The fragment offset is the pulse's absolute sample index minus its index within
                // the fragment. GetSinglePulseResults fills the scalars, and if the analysis is
                // not finished every repetition status is Incomplete here.
                GetSinglePulseResults(i, DSPL.PulseTrain.Pulse(Demod, i)->AbsoluteIndex - DSPL.PulseTrain.Pulse(Demod, i)->Index, ref d, ref all[i]);
                if (all[i].RepetitionInt.Status == PulseValueStatus.Valid)
                {
                    repSum += all[i].RepetitionInt.Value;
                    repCount++;
                }
            }
            // The average repetition rate is the number of valid intervals divided by their sum.
            // For example, intervals of 1 ms and 3 ms give 2 / 0.004 = 500 Hz. With no valid
            // interval, such as before FinishAnalysis, it is -1.
            float avgRepRate = repCount > 0 && repSum > 0 ? (float)(repCount / repSum) : -1f;
            // Full scale is half the average repetition rate, for example 250 for 500 Hz, and 0
            // when no rate is known.
            train.SetArrayResultFullScale(avgRepRate > 0 ? avgRepRate / 2f : 0f);
            train.CumulativeNofPulses.SetValue(total, timeSpan);
            train.OnThreshold.SetValue(DSPL.PulseTrain.ThresholdW(Demod), timeSpan, UnitsType.W);
            train.FrequencyError.SetValue(DSPL.PulseTrain.TrainFrequencyError(Demod), timeSpan, UnitsType.Hz);

            // One native spectrum object is reused for every result type, and the finally block
            // always deletes it, even if a result call throws.
            DSPL.SpectrumData* spectrum = DSPL.SpectrumData.New();
            try
            {
                foreach (PulseResultType type in PulseResults.GetResultTypes())
                {
                    // Ripple is skipped here because it is handled in the loop below, once for
                    // watts and once for volts.
                    if (type == PulseResultType.Ripple)
                    {
                        continue;
                    }
                    UnitsType units;
                    double[] values = Collect(all, type, out units);
                    float min, max, avg;
                    Stats(values, out min, out max, out avg);
                    // The spectrum is computed over the valid values only, so its length can be
                    // shorter than the number of pulses.
                    DSPL.SpectrumData.Compute(spectrum, values, values.Length);
                    SetStatisticsResults(train, type, timeSpan, units, min, max, avg, &spectrum->Bins, values.Length, avgRepRate);
                }
                foreach (UnitsType powerUnits in new UnitsType[] { UnitsType.W, UnitsType.V })
                {
                    UnitsType units;
                    double[] values = Collect(all, PulseResultType.Ripple, out units, powerUnits);
                    float min, max, avg;
                    Stats(values, out min, out max, out avg);
                    DSPL.SpectrumData.Compute(spectrum, values, values.Length);
                    SetStatisticsResultsRipple(train, timeSpan, UnitsType.Percent, powerUnits, min, max, avg, &spectrum->Bins, values.Length, avgRepRate);
                }
            }
            finally
            {
                DSPL.SpectrumData.Delete(spectrum);
            }
        }

        private static void Stats(double[] values, out float min, out float max, out float avg)
        {
            // For an empty array, min and max keep their start values and become positive and
            // negative infinity when cast to float; avg is 0.
            double mn = double.MaxValue, mx = double.MinValue, sum = 0;
            foreach (double v in values)
            {
                mn = Math.Min(mn, v);
                mx = Math.Max(mx, v);
                sum += v;
            }
            min = (float)mn;
            max = (float)mx;
            avg = values.Length > 0 ? (float)(sum / values.Length) : 0f;
        }

        private static double[] Collect(PulseScalars[] all, PulseResultType type, out UnitsType units)
        {
            return Collect(all, type, out units, UnitsType.W);
        }

        private static double[] Collect(PulseScalars[] all, PulseResultType type, out UnitsType units, UnitsType powerUnits)
        {
            System.Collections.Generic.List<double> list = new System.Collections.Generic.List<double>();
            // The units reported are those of the last pulse's scalar, and watts when there are no
            // pulses. A pulse's units are recorded even when its value is not valid.
            units = UnitsType.W;
            foreach (PulseScalars s in all)
            {
                PulseScalarValue v = Pick(s, type, powerUnits);
                units = v.Units;
                if (v.Status == PulseValueStatus.Valid)
                {
                    list.Add(v.Value);
                }
            }
            return list.ToArray();
        }

        private static PulseScalarValue Pick(PulseScalars s, PulseResultType type, UnitsType powerUnits)
        {
            switch (type)
            {
                case PulseResultType.AvgON: return s.OnAmplitude;
                case PulseResultType.PkPower: return s.PeakAmplitude;
                case PulseResultType.AvgTx: return s.AverageTXAmplitude;
                case PulseResultType.Width: return s.PulseWidthTime;
                case PulseResultType.Rise: return s.RiseTime;
                case PulseResultType.Fall: return s.FallTime;
                case PulseResultType.RepInt: return s.RepetitionInt;
                case PulseResultType.RepRate: return s.RepetitionRate;
                case PulseResultType.DutyPct: return s.DutyCyclePct;
                case PulseResultType.DutyRatio: return s.DutyCycle;
                // powerUnits matters only for ripple: a power unit picks the watts ripple,
                // anything else the volts ripple.
                case PulseResultType.Ripple: return UnitsTypeHelper.IsPower(powerUnits) ? s.TopRippleW : s.TopRippleV;
                case PulseResultType.Droop: return s.Droop;
                case PulseResultType.PpPhase: return s.PulseToPulseCarrierPhase;
                case PulseResultType.PpFreq: return s.PulseToPulseCarrierFreq;
                case PulseResultType.RMSFreqErr: return s.RMSFreqErr;
                case PulseResultType.PkFreqErr: return s.PkFreqErr;
                case PulseResultType.RMSPhaseErr: return s.RMSPhaseErr;
                case PulseResultType.PkPhaseErr: return s.PkPhaseErr;
                case PulseResultType.FreqDev: return s.FreqDeviation;
                case PulseResultType.PhaseDev: return s.PhaseDeviation;
                // Any result type not listed above, including unknown ones, yields the pulse's
                // time scalar.
                default: return s.Time;
            }
        }

        /// <summary>
        /// The manual-frequency mode and error are kept because the library takes both in one call.
        /// </summary>
        private bool m_manualFreq;
        private float m_manualFreqError;
        /// <summary>
        /// These default ratios of 0.9 and 0.1 apply until SetHighLevelRatio or SetLowLevelRatio is
        /// called.
        /// </summary>
        private float m_high = 0.9f;
        private float m_low = 0.1f;
        private bool m_voltageLevels;
    }
}
