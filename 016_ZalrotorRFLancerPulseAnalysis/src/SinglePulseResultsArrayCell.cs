/*
 * Stores the per-pulse results of a pulse analysis as a composite instrument-state cell. It holds
 * one scalar array cell per result type, one details record per pulse, and one compressed
 * intensity vector per acquisition fragment. The analysis grows the collection with AddElement,
 * fills fragment vectors through GetIntensityVector and IntensityVectorComplete, sets the
 * reference sample and valid pulse count, and then stores details and scalars per pulse; readers
 * then ask for scalars, details and waveforms. Pulse sample points come from rise and fall indices
 * widened by a fifth of the pulse width and clipped to the fragment's vector, then turned into
 * times relative to the reference sample. Most public members wrap their work in an implicit
 * database transaction, and Save writes a header row plus one row per saved pulse.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// The members in the internal-interface region mostly build, fill and reset the collection
    /// during analysis, and the public-interface members read it back.
    /// </summary>
    public class SinglePulseResultsArrayCell : CompositeCell, ISinglePulseResultCollectionInternal, ISinglePulseResultCollection
    {
        /// <summary>
        /// Margin divisor: Before and After points move out by (FallIndex - RiseIndex) / 5 samples
        /// with integer division, so a 500-sample pulse gets 100 samples on each side and a pulse
        /// shorter than 5 samples gets none.
        /// </summary>
        private const int pulseMarginFractionDenominator = 5;
        /// <summary>
        /// Element of the saved results: the header row, then one per pulse.
        /// </summary>
        private const string ResultElementName = "Result";

        /// <summary>
        /// This is the same object as the Ripple entry in m_results, kept with its own type so
        /// SetRippleScalars and BaseUnits can reach its watts list and power-units switch.
        /// </summary>
        private RippleScalarResultArrayCell m_rippleCell;

        /// <summary>
        /// Every result cell, keyed by type and filled once in CreateChildren. Save, Clear,
        /// InvalidateAll and AddElement walk every entry, and the header and each saved row
        /// enumerate it the same way, so their columns line up.
        /// </summary>
        private Dictionary<PulseResultType, ScalarResultArrayCell> m_results =
            new Dictionary<PulseResultType, ScalarResultArrayCell>();

        /// <summary>
        /// One entry per pulse, appended by AddElement. Its length is what Count reports, and entry
        /// i matches element i of every result cell.
        /// </summary>
        private List<SinglePulseDetails> m_pulseDetails = new List<SinglePulseDetails>();
        /// <summary>
        /// One intensity vector per acquisition fragment, indexed by the fragment number stored in
        /// each pulse's FragmentIndex.
        /// </summary>
        private List<IntensityVector> m_vectors = new List<IntensityVector>();

        // save this so that it is consistent in spite of
        // user changes when the analysis is complete
        private AnalysisPowerUnits? m_analysisPowerUnits = null;
        /// <summary>
        /// Largest valid repetition interval seen by SetScalars. It starts at -1 here and after
        /// InvalidateAll, and at double.MinValue after Clear or InitializeNewAnalysis; the getter
        /// returns that starting value until a valid interval arrives.
        /// </summary>
        private double m_maxRepetitionInterval = -1;
        /// <summary>
        /// Largest valid pulse width seen by SetScalars. It uses the same starting values as
        /// m_maxRepetitionInterval.
        /// </summary>
        private double m_maxPulseWidth = -1;

        /// <summary>
        /// Children must exist before CreateDependencies runs, and both are built inside one write
        /// transaction.
        /// </summary>
        public SinglePulseResultsArrayCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // all cell initializations begin with the creation of a write lock
            using (db.BeginImplicitTransaction())
            {
                this.CreateChildren();
                this.CreateDependencies();
            }
        }

        /// <summary>
        /// Create the individual result objects, and save references to them.
        /// </summary>
        public override void CreateChildren()
        {
            // Base children come first. Each result cell is then created, formatted, added as a
            // child and registered in m_results under its type.
            base.CreateChildren();

            // One converter is shared by the three power results, AvgON, PkPower and AvgTx, which
            // are the only cells given dynamic units; every other cell keeps the units it was
            // created with.
            IUnitsConverter converter = new AmplitudeConverter();
            // Every result cell shows four significant digits except Time, which uses fixed
            // rounding with -9 as its digit count.
            ScalarResultArrayCell resultCell = new ScalarResultArrayCell(this.ISDB, "avgOn", UnitsType.W);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.AvgON),
                    UnitsType.W,
                    MetricPrefix.m,
                    RoundMode.Significant,
                    4));
            resultCell.InitializeDynamicUnits(converter);
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.AvgON, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "pkPower", UnitsType.W);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.PkPower),
                    UnitsType.W,
                    MetricPrefix.m,
                    RoundMode.Significant,
                    4));
            resultCell.InitializeDynamicUnits(converter);
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.PkPower, resultCell);

            // AvgTx uses a subclass whose IsValid also requires power base units, so its values
            // read as invalid while results are shown in non-power units.
            resultCell = new AverageTxResultArrayCell(this.ISDB, "avgTx", UnitsType.W);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.AvgTx),
                    UnitsType.W,
                    MetricPrefix.m,
                    RoundMode.Significant,
                    4));
            resultCell.InitializeDynamicUnits(converter);
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.AvgTx, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "dutyRatio", UnitsType.None);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.DutyRatio),
                    UnitsType.None,
                    MetricPrefix.None,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.DutyRatio, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "dutyPct", UnitsType.Percent);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.DutyPct),
                    UnitsType.Percent,
                    MetricPrefix.None,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.DutyPct, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "width", UnitsType.s);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.Width),
                    UnitsType.s,
                    MetricPrefix.m,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.Width, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "repRate", UnitsType.Hz);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.RepRate),
                    UnitsType.Hz,
                    MetricPrefix.Auto,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.RepRate, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "repInt", UnitsType.s);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.RepInt),
                    UnitsType.s,
                    MetricPrefix.m,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.RepInt, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "rise", UnitsType.s);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.Rise),
                    UnitsType.s,
                    MetricPrefix.m,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.Rise, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "fall", UnitsType.s);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.Fall),
                    UnitsType.s,
                    MetricPrefix.m,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.Fall, resultCell);

            // Ripple uses its own subclass, which keeps a watts copy of each value beside the
            // percent value held by the base cell.
            this.m_rippleCell = new RippleScalarResultArrayCell(this.ISDB, "ripple", UnitsType.Percent);
            this.m_rippleCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.Ripple),
                    UnitsType.Percent,
                    MetricPrefix.None,
                    RoundMode.Significant,
                    4));
            this.AddChild(this.m_rippleCell);
            this.m_results.Add(PulseResultType.Ripple, this.m_rippleCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "droop", UnitsType.Percent);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.Droop),
                    UnitsType.Percent,
                    MetricPrefix.None,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.Droop, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "ppPhase", UnitsType.deg);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.PpPhase),
                    UnitsType.deg,
                    MetricPrefix.None,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.PpPhase, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "ppFreq", UnitsType.Hz);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.PpFreq),
                    UnitsType.Hz,
                    MetricPrefix.Auto,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.PpFreq, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "rmsFreqErr", UnitsType.Hz);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.RMSFreqErr),
                    UnitsType.Hz,
                    MetricPrefix.Auto,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.RMSFreqErr, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "pkFreqErr", UnitsType.Hz);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.PkFreqErr),
                    UnitsType.Hz,
                    MetricPrefix.Auto,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.PkFreqErr, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "rmsPhsErr", UnitsType.deg);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.RMSPhaseErr),
                    UnitsType.deg,
                    MetricPrefix.None,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.RMSPhaseErr, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "pkPhsErr", UnitsType.deg);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.PkPhaseErr),
                    UnitsType.deg,
                    MetricPrefix.None,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.PkPhaseErr, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "freqDev", UnitsType.Hz);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.FreqDev),
                    UnitsType.Hz,
                    MetricPrefix.Auto,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.FreqDev, resultCell);

            resultCell = new ScalarResultArrayCell(this.ISDB, "phsDev", UnitsType.deg);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.PhaseDev),
                    UnitsType.deg,
                    MetricPrefix.None,
                    RoundMode.Significant,
                    4));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.PhaseDev, resultCell);

            // Time uses fixed rounding with -9 digits instead of the significant-digit rounding
            // used by all other results.
            resultCell = new ScalarResultArrayCell(this.ISDB, "time", UnitsType.s);
            resultCell.SetDisplayAttributes(
                new DisplayAttributes(
                    AttributedEnum.ToString(PulseResultType.Time),
                    UnitsType.s,
                    MetricPrefix.m,
                    RoundMode.Fixed,
                    -9));
            this.AddChild(resultCell);
            this.m_results.Add(PulseResultType.Time, resultCell);
        }

        /// <summary>
        /// Writes the base cell, then the header row, then value rows. With SaveAllPulses set, it
        /// writes every pulse below m_numberValidPulses. Otherwise it writes only the row at
        /// ZeroBasedSaveIndex, and only if that index is below the valid count.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
                base.Save(archive, saveWhat);
                
                // save the cell, then the scalars
                SaveResultsHeader(archive, saveWhat);

                if (this.m_saveAll)
                {
                    // Example: with 3 valid pulses and FirstPulseNumber 1, this writes rows named
                    // Pulse1:, Pulse2: and Pulse3: for indexes 0, 1 and 2.
                    for(int i = 0; i < this.m_numberValidPulses; ++i)
                    {
                        SaveElement(archive, saveWhat, i);
                    }
                }
                else if (m_zeroBasedSaveIndex < this.m_numberValidPulses)
                {
                    // The single row is named from the same zero-based index, so FirstPulseNumber
                    // 1 with index 4 gives Pulse5:.
                    SaveElement(archive, saveWhat, m_zeroBasedSaveIndex);
                }
            
        }

        #region ISinglePulseResultCollection Members


        /// <summary>
        /// Counts every pulse slot added by AddElement, not only the valid ones limited by
        /// SetNumberValidPulses.
        /// </summary>
        public int Count
        {
            get
            {
                int ret;
                using (this.ISDB.BeginImplicitTransaction())
                { 
                    ret = this.m_pulseDetails.Count; 
                }

                return ret;
            }
        }

        /// <summary>
        /// Returns null for a type with no cell. It opens no transaction of its own, and the
        /// handling of an out-of-range index is left to the result cell's GetElement.
        /// </summary>
        public IScalarResult GetResult(PulseResultType resultType, int pulseIndex)
        {
                if (this.m_results.ContainsKey(resultType))
            {
                return this.m_results[resultType].GetElement(pulseIndex);
            }

            return null;
        }

        /// <summary>
        /// PulseDetails is a value type, so ret is a copy: the conversions below change only what
        /// the caller gets, never the stored watts values. An index outside ValidPulseIndex returns
        /// null.
        /// </summary>
        public PulseDetails? GetDetails(int pulseIndex)
        {
            PulseDetails ret;
            PulseDetails? reto;
            using (this.ISDB.BeginImplicitTransaction())
            {
                if (this.ValidPulseIndex(pulseIndex))
                {
                    ret = this.m_pulseDetails[pulseIndex].Details;

                    // The level fields are stored in watts and are converted to the current
                    // analysis power units through ConvertOut.
                    ret.RefLevelForPulthWidthFall = this.ConvertOut(ret.RefLevelForPulthWidthFall);
                    ret.RefLevelForPulthWidthRise = this.ConvertOut(ret.RefLevelForPulthWidthRise);
                    ret.RippleU = this.ConvertOut(ret.RippleU);
                    ret.RippleL = this.ConvertOut(ret.RippleL);
                    ret.YRiseTop = this.ConvertOut(ret.YRiseTop);
                    ret.YTopFall = this.ConvertOut(ret.YTopFall);
                    ret.YBaseRise = this.ConvertOut(ret.YBaseRise);
                    ret.YFallBase = this.ConvertOut(ret.YFallBase);

                    reto = new PulseDetails?(ret);
                }
                else
                {
                    reto = null;
                }
            }

            return reto;
        }

        /// <summary>
        /// Fills the waveform for one pulse and result type and reports whether it is usable. The
        /// waveform contents mean something only when Valid is returned.
        /// </summary>
        public PulseValueStatus GetIntensityWaveform(
            PulseResultType resultType,
            int zeroBasedPulseIndex,
            ExplicitXWaveform waveform)
        {
            PulseValueStatus status = PulseValueStatus.Invalid;

            using (this.ISDB.BeginImplicitTransaction())
            { 
                // AvgTx has no waveform unless the power units are a power type, which matches
                // AverageTxResultArrayCell.IsValid; in that case the waveform is invalidated and
                // Invalid is returned.
                if (resultType == PulseResultType.AvgTx && !UnitsTypeHelper.IsPower(this.m_powerUnits))
                {
                    waveform.Invalidate();
                    // just return with it invalid
                }
                else if (this.FromIntensityVector(resultType))
                {
                    // Amplitude-style results are cut from the fragment intensity vectors. The
                    // frequency and phase error and deviation results come from per-pulse arrays
                    // instead.
                    status = this.CopyFromIntensityVector(resultType, zeroBasedPulseIndex, waveform);
                }
                else
                {
                    status = this.CopyFromOtherVectors(resultType, zeroBasedPulseIndex, waveform);
                }
            }

            return status;
        }

        /// <summary>
        /// Returns -1 for an index outside ValidPulseIndex.
        /// </summary>
        public int GetRecordsetId(int pulseIndex)
        {
            int ret;
            using (this.ISDB.BeginImplicitTransaction())
            {
                ret = -1;
                if (this.ValidPulseIndex(pulseIndex))
                {
                    ret = this.m_pulseDetails[pulseIndex].RecordsetId;
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads the running maximum under a transaction; see m_maxPulseWidth for its value before
        /// any valid width arrives.
        /// </summary>
        public double MaxPulseWidth
        {
            get
            {
                double ret;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    ret = this.m_maxPulseWidth; 
                }

                return ret;
            }
        }

        public double MaxRepetitionInterval
        {
            get
            {
                double ret;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    ret = this.m_maxRepetitionInterval; 
                }

                return ret;
            }
        }

        /// <summary>
        /// Returns true only for PpPhase, and only when its element is missing or has status
        /// InvalidUnknown. Every other result type gives false.
        /// </summary>
        public bool PulsePulsePhaseInvalid(PulseResultType resultType, int pulseIndex)
        {
            bool ret = false;
            if (resultType == PulseResultType.PpPhase)
            {
                ret = true;
                IScalarResult result = this.GetResult(resultType, pulseIndex);
                if (result != null)
                {
                    ret = (this.GetResult(resultType, pulseIndex).Status == ResultStatus.InvalidUnknown);
                }
            }

            return ret;
        }

        /// <summary>
        /// Fixed at 0.2, which is the same fraction as 1 / pulseMarginFractionDenominator used when
        /// widening pulse sample points.
        /// </summary>
        public double PulseMargin
        {
            get
            {
                return 0.2;
            }
        }

        #endregion

        #region ISinglePulseResultCollectionInternal Members
        /// <summary>
        /// Stores the details and fragment location for one pulse. When analysisComplete is set, it
        /// also records the sampling interval and turns the four margin-adjusted sample points into
        /// times. That step relies on SetReference, SetNumberValidPulses and
        /// IntensityVectorComplete for the pulse's fragment having run first, because they supply
        /// the reference, the index limit and the fragment offsets.
        /// </summary>
        public void SetDetails(int pulseIndex, PulseDetails details, int fragmentIndex, double samplingInterval, long fragmentOffset, bool analysisComplete)
        {
            using (this.ISDB.BeginImplicitTransaction())
            { 
                // An index outside ValidPulseIndex is dropped without storing anything.
                if (!this.ValidPulseIndex(pulseIndex)) return;

                this.m_pulseDetails[pulseIndex].Details = details;
                this.m_pulseDetails[pulseIndex].FragmentIndex = fragmentIndex;
                this.m_pulseDetails[pulseIndex].FragmentOffset = fragmentOffset;

                // Without a complete analysis, only the raw details and fragment location are
                // kept; the times and RiseFallAndMarginValid stay as passed in.
                if (analysisComplete)
                {
                    // Stored on the whole collection, so the last complete call sets the time step
                    // for every waveform.
                    this.m_samplingInterval = samplingInterval;
                    long riseSample;
                    long fallSample;
                    long dummy, afterFallSample, afterRiseSample;
                    int fragment;

                    // Only the accumulated sample, the third out argument, is kept; the
                    // fragment-relative sample and fragment number go into throwaway variables.
                    bool gotStart =
                        this.GetPulseSampleIndices(
                            pulseIndex,
                            IntensityVectorPoint.BeforeRise,
                            out dummy,
                            out fragment,
                            out riseSample);
                    bool gotEnd =
                        this.GetPulseSampleIndices(
                            pulseIndex,
                            IntensityVectorPoint.BeforeFall,
                            out dummy,
                            out fragment,
                            out fallSample);
                    bool gotAfterFall =
                        this.GetPulseSampleIndices(
                            pulseIndex,
                            IntensityVectorPoint.AfterFall,
                            out dummy,
                            out fragment,
                            out afterFallSample);
                    bool gotAfterRise =
                        this.GetPulseSampleIndices(
                            pulseIndex,
                            IntensityVectorPoint.AfterRise,
                            out dummy,
                            out fragment,
                            out afterRiseSample);

                    // Example: an accumulated rise point of 1050, a reference of 1000 and an
                    // interval of 1e-6 s give BeforeRise = 50 * 1e-6 = 5e-5 s. If any of the four
                    // points fails, the times stay as passed in and the flag is set to Invalid.
                    if (gotStart && gotEnd != false && gotAfterFall != false && gotAfterRise != false)
                    {
                        this.m_pulseDetails[pulseIndex].Details.BeforeRise = 
                            (riseSample - this.m_referenceSamples) * samplingInterval;
                        this.m_pulseDetails[pulseIndex].Details.BeforeFall =
                            (fallSample - this.m_referenceSamples) * samplingInterval;
                        this.m_pulseDetails[pulseIndex].Details.AfterRise =
                            (afterRiseSample - this.m_referenceSamples) * samplingInterval;
                        this.m_pulseDetails[pulseIndex].Details.AfterFall =
                            (afterFallSample - this.m_referenceSamples) * samplingInterval;
                        this.m_pulseDetails[pulseIndex].Details.RiseFallAndMarginValid = PulseValueStatus.Valid;
                    }
                    else
                    {
                        this.m_pulseDetails[pulseIndex].Details.RiseFallAndMarginValid = PulseValueStatus.Invalid;
                    }
                } 
            }
        }

        /// <summary>
        /// Sample index, counted from the start of the analysis, that maps to time zero in
        /// SetDetails and on every intensity waveform axis.
        /// </summary>
        public void SetReference(long referenceSamples)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                this.m_referenceSamples = referenceSamples; 
            }
        }

        /// <summary>
        /// Writes all scalar results for one pulse inside one transaction, then folds valid
        /// repetition interval and pulse width values into the running maxima.
        /// </summary>
        public void SetScalars(int pulseIndex, PulseScalars scalars,
            AcquisitionTimeSpan timeSpan, bool analysisComplete)
        {
            using (this.ISDB.BeginImplicitTransaction())
            { 
                this.SetScalar(PulseResultType.AvgON, pulseIndex, timeSpan, scalars.OnAmplitude, analysisComplete);
                this.SetScalar(PulseResultType.PkPower, pulseIndex, timeSpan, scalars.PeakAmplitude, analysisComplete);
                this.SetScalar(PulseResultType.AvgTx, pulseIndex, timeSpan, scalars.AverageTXAmplitude, analysisComplete);
                this.SetScalar(PulseResultType.Width, pulseIndex, timeSpan, scalars.PulseWidthTime, analysisComplete);
                this.SetScalar(PulseResultType.Rise, pulseIndex, timeSpan, scalars.RiseTime, analysisComplete);
                this.SetScalar(PulseResultType.Fall, pulseIndex, timeSpan, scalars.FallTime, analysisComplete);
                this.SetScalar(PulseResultType.RepInt, pulseIndex, timeSpan, scalars.RepetitionInt, analysisComplete);
                this.SetScalar(PulseResultType.RepRate, pulseIndex, timeSpan, scalars.RepetitionRate, analysisComplete);
                this.SetScalar(PulseResultType.DutyPct, pulseIndex, timeSpan, scalars.DutyCyclePct, analysisComplete);
                this.SetScalar(PulseResultType.DutyRatio, pulseIndex, timeSpan, scalars.DutyCycle, analysisComplete);
                this.SetScalar(PulseResultType.Droop, pulseIndex, timeSpan, scalars.Droop, analysisComplete);
                this.SetScalar(PulseResultType.PpPhase, pulseIndex, timeSpan, scalars.PulseToPulseCarrierPhase, analysisComplete);
                this.SetScalar(PulseResultType.PpFreq, pulseIndex, timeSpan, scalars.PulseToPulseCarrierFreq, analysisComplete);
                this.SetScalar(PulseResultType.RMSFreqErr, pulseIndex, timeSpan, scalars.RMSFreqErr, analysisComplete);
                this.SetScalar(PulseResultType.PkFreqErr, pulseIndex, timeSpan, scalars.PkFreqErr, analysisComplete);
                this.SetScalar(PulseResultType.RMSPhaseErr, pulseIndex, timeSpan, scalars.RMSPhaseErr, analysisComplete);
                this.SetScalar(PulseResultType.PkPhaseErr, pulseIndex, timeSpan, scalars.PkPhaseErr, analysisComplete);
                this.SetScalar(PulseResultType.FreqDev, pulseIndex, timeSpan, scalars.FreqDeviation, analysisComplete);
                this.SetScalar(PulseResultType.PhaseDev, pulseIndex, timeSpan, scalars.PhaseDeviation, analysisComplete);
                this.SetScalar(PulseResultType.Time, pulseIndex, timeSpan, scalars.Time, analysisComplete);

                // Ripple goes through its own path so that the watts value is stored beside the
                // base value.
                this.SetRippleScalars(
                    pulseIndex,
                    timeSpan,
                    scalars.TopRippleV,
                    scalars.TopRippleW,
                    analysisComplete);

                // Example: with the maximum at -1, a valid interval of 1e-3 s sets it to 1e-3, and
                // a later 5e-4 leaves it unchanged. Values with any other status are ignored.
                if (scalars.RepetitionInt.Status == PulseValueStatus.Valid)
                {
                    this.m_maxRepetitionInterval = Math.Max(this.m_maxRepetitionInterval,
                        (double)scalars.RepetitionInt.Value);
                }

                if (scalars.PulseWidthTime.Status == PulseValueStatus.Valid)
                {
                    this.m_maxPulseWidth = Math.Max(this.m_maxPulseWidth, (double)scalars.PulseWidthTime.Value);
                }
            }
        }

        /// <summary>
        /// Drops all pulses, result elements and fragment vectors, whereas InvalidateAll keeps the
        /// slots. The maxima restart at double.MinValue, and the valid count and reference are left
        /// as they are.
        /// </summary>
        public void Clear()
        {
            using (this.ISDB.BeginImplicitTransaction())
            { 
                foreach (KeyValuePair<PulseResultType, ScalarResultArrayCell> pair in this.m_results)
                {
                    pair.Value.Clear();
                }

                this.m_pulseDetails.Clear();
                this.m_vectors.Clear();
                this.m_maxPulseWidth = double.MinValue;
                this.m_maxRepetitionInterval = double.MinValue;
            }
        }

        /// <summary>
        /// Grows every result cell by one invalid placeholder and adds a fresh details record,
        /// keeping index i aligned across all of them. The ripple cell's override also appends to
        /// its watts list. No transaction is opened here.
        /// </summary>
        public void AddElement()
        {
            foreach (KeyValuePair<PulseResultType, ScalarResultArrayCell> pair in this.m_results)
            {
                pair.Value.AddElement(ScalarResult.InvalidValue);
            }

            SinglePulseDetails details = new SinglePulseDetails();
            this.m_pulseDetails.Add(details);
        }

        /// <summary>
        /// called by trace analysis to get a vector to put intensity data
        /// </summary>
        public bool GetIntensityVector(int fragmentIndex, out FloatArray intensityVector,
            out UIntArray intensityVectorIndex)
        {
            // Reuses an existing fragment vector. Otherwise a new vector is appended at position
            // Count, which equals fragmentIndex only when fragments are requested in order 0, 1, 2
            // and so on. Always returns true and hands out the vector's own arrays for the caller
            // to fill.
            IntensityVector vector = null;
            if (fragmentIndex < this.m_vectors.Count)
            {
                vector = this.m_vectors[fragmentIndex];
            }
            else
            {
                vector = new IntensityVector();
                this.m_vectors.Add(vector);
            }

            intensityVector = vector.Vector;
            intensityVectorIndex = vector.Indexes;
            return true;
        }

        /// <summary>
        /// called at the end of trace analysis for a fragment so we know START, END of data
        /// </summary>
        public void IntensityVectorComplete(
            int fragmentIndex,
            long fragmentStart,
            long fragmentEnd,
            long vectorStart,
            long vectorEnd)
        {
            // Records the fragment's start and end and the span its vector covers, all counted
            // from the start of the analysis; an index with no vector is ignored.
            // GetPulseSampleIndices clips to VectorStart and VectorEnd, and CopyToWaveform
            // subtracts FragmentStart to get local indexes.
            if (fragmentIndex < this.m_vectors.Count)
            {
                IntensityVector vector = this.m_vectors[fragmentIndex];
                vector.Valid = true;
                vector.FragmentStart = fragmentStart;
                vector.FragmentEnd = fragmentEnd;
                vector.VectorStart = vectorStart;
                vector.VectorEnd = vectorEnd;
            }
        }

        /// <summary>
        /// Returns false when the index is outside ValidPulseIndex or when which names no stored
        /// array. The array handed back is the stored one, not a copy.
        /// </summary>
        public bool GetVector(PulseVectors which, int pulseIndex, out FloatArray vector)
        {
            vector = null;

            using (this.ISDB.BeginImplicitTransaction())
            { 
                if (this.ValidPulseIndex(pulseIndex))
                {
                    SinglePulseDetails details = this.m_pulseDetails[pulseIndex];
                    switch (which)
                    {
                        case PulseVectors.FreqDeviation:
                            vector = details.FreqDeviation;
                            break;
                        case PulseVectors.PhaseDeviation:
                            vector = details.PhaseDeviation;
                            break;
                        case PulseVectors.FreqError:
                            vector = details.FreqError;
                            break;
                        case PulseVectors.PhaseError:
                            vector = details.PhaseError;
                            break;
                        default:
                            break;
                    }
                }
            }

            return vector != null;
        }

        /// <summary>
        /// Gives 0, 0 and false for an index outside ValidPulseIndex.
        /// </summary>
        public bool GetFragmentInfo(int pulseIndex, out long fragmentOffset, out int fragmentNumber)
        {
            fragmentOffset = 0;
            fragmentNumber = 0;
            bool ret = false;

            using (this.ISDB.BeginImplicitTransaction())
            { 
                if (this.ValidPulseIndex(pulseIndex))
                {
                    fragmentOffset = this.m_pulseDetails[pulseIndex].FragmentOffset;
                    fragmentNumber = this.m_pulseDetails[pulseIndex].FragmentIndex;
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Estimates bytes for the first firstNPulses pulses. Results count each cell plus one more
        /// per pulse at sizeof(double): 21 cells and 100 pulses give 22 * 100 * 8 = 17600. Details
        /// add sizeof(PulseDetails) per pulse, and the four per-pulse float arrays add their
        /// Capacity values as they are.
        /// </summary>
        public unsafe long GetMemoryUsage(int firstNPulses)
        {
            long ret;
            using (this.ISDB.BeginImplicitTransaction())
            { 
                int size = (this.m_results.Keys.Count + 1) * firstNPulses * sizeof(double); // results
                int details = 0;
                details += firstNPulses * sizeof(PulseDetails); // pulse details
                int vectors = 0;
                int pulseCount = 0;
                foreach (SinglePulseDetails pdet in this.m_pulseDetails)
                {
                    // The comparison happens before the increment, so exactly the first
                    // firstNPulses entries are counted and 0 counts none.
                    if (pulseCount++ >= firstNPulses)
                    {
                        break;
                    }

                    vectors += pdet.FreqDeviation.Capacity;
                    vectors += pdet.FreqError.Capacity;
                    vectors += pdet.PhaseDeviation.Capacity;
                    vectors += pdet.PhaseError.Capacity;
                }

                long intensityvectors = 0;
                pulseCount = 0;
                // This loop walks fragment vectors but stops after the same number, firstNPulses.
                foreach (IntensityVector vec in this.m_vectors)
                {
                    if (pulseCount++ >= firstNPulses)
                    {
                        break;
                    }

                    // Adds 4 bytes per uint index and 4 bytes per float sample, based on capacity
                    // rather than current count.
                    intensityvectors += (sizeof(uint) * vec.Indexes.Capacity);
                    intensityvectors += (sizeof(float) * vec.Vector.Capacity);
                }

                ret = size + details + vectors + intensityvectors;
            }

            return ret;
        }

        /// <summary>
        /// Sets the upper bound used by ValidPulseIndex, Save and the sample-point lookups. Pulse
        /// slots at or beyond it stay in the lists but are treated as absent.
        /// </summary>
        public void SetNumberValidPulses(int totalNumberPulses)
        {
            using (this.ISDB.BeginImplicitTransaction())
            { 
                this.m_numberValidPulses = totalNumberPulses;
            }
        }

        /// <summary>
        /// Keeps all pulse and fragment slots but marks every result and details record invalid and
        /// empties each intensity vector, so a new analysis can refill them in place; the maxima
        /// return to -1.
        /// </summary>
        public void InvalidateAll()
        {
            using (this.ISDB.BeginImplicitTransaction())
            { 
                foreach (KeyValuePair<PulseResultType, ScalarResultArrayCell> pair in this.m_results)
                {
                    pair.Value.Invalidate();
                }

                foreach (SinglePulseDetails pulse in this.m_pulseDetails)
                {
                    pulse.Invalidate();
                }

                foreach (IntensityVector vector in this.m_vectors)
                {
                    vector.Clear();
                }

                this.m_maxPulseWidth = -1;
                this.m_maxRepetitionInterval = -1;
            }
        }

        /// <summary>
        /// Resets only the maxima, to double.MinValue, so the first valid value in SetScalars
        /// replaces them.
        /// </summary>
        public void InitializeNewAnalysis()
        {
            using (this.ISDB.BeginImplicitTransaction())
            { 
                // Changes to cell state must be done within a write transaction
                this.m_maxPulseWidth = double.MinValue;
                this.m_maxRepetitionInterval = double.MinValue;
            }
        }

        /// <summary>
        /// set the power units to use in the result cell and initialize.
        /// </summary>
        public AnalysisPowerUnits BaseUnits
        {
            // Reformats only when the units differ from the last ones or none were ever set. The
            // helper yields the power units and display format, which go to the three power
            // results and the ripple cell. m_powerUnits then drives ConvertOut in GetDetails and
            // the AvgTx waveform check.
            set
            {
                using (this.ISDB.BeginImplicitTransaction())
                { 
                    AnalysisPowerUnits? lastUnits = this.m_analysisPowerUnits;
                    // A null lastUnits means units were never set, so the first assignment always
                    // applies formatting even if its value matches the default.
                    if ((AnalysisPowerUnits?)value != lastUnits || !lastUnits.HasValue)
                    {
                        this.m_analysisPowerUnits = value;
                        MetricPrefix prefix;
                        RoundMode mode;
                        int numDigits;
                        PowerUnitsFormatHelper.GetFormatParameters(
                            value,
                            out this.m_powerUnits,
                            out prefix,
                            out mode,
                            out numDigits);
                        this.SetupDisplayAttributes(
                            PulseResultType.AvgON,
                            this.m_powerUnits,
                            prefix,
                            mode,
                            numDigits);
                        this.SetupDisplayAttributes(
                            PulseResultType.PkPower,
                            this.m_powerUnits,
                            prefix,
                            mode,
                            numDigits);
                        this.SetupDisplayAttributes(
                            PulseResultType.AvgTx,
                            this.m_powerUnits,
                            prefix,
                            mode,
                            numDigits);
                        // The ripple cell records only whether these are power units, which
                        // switches its reads between the watts list and its base values.
                        this.m_rippleCell.PowerUnits = this.m_powerUnits;
                    }
                }
            }
        }

        /// <summary>
        /// Read by Save: true writes a row for every valid pulse, and false writes only the
        /// ZeroBasedSaveIndex row.
        /// </summary>
        public bool SaveAllPulses
        {
            set
            {
                using (this.ISDB.BeginImplicitTransaction())
                { 
                    this.m_saveAll = value;
                }
            }
        }

        /// <summary>
        /// Zero-based save index. 
        /// 
        /// This is an index into the internal m_pulseDetails field, so it is zero 
        /// based, but it includes pulses that may have been cut off at the start of the signal.
        /// 
        /// This is only valid if SaveAllPulses is false.
        /// </summary>
        public int ZeroBasedSaveIndex
        {
            set
            {
                using (this.ISDB.BeginImplicitTransaction())
                { 
                    this.m_zeroBasedSaveIndex = value;
                }
            }
        }

        /// <summary>
        /// Used for labeling the rows of data that are saved,
        /// this is the index that should be used for the *first* pulse saved.
        /// </summary>
        public int FirstPulseNumber
        {
            // Added to the zero-based index when naming saved rows.
            set
            {
                using (this.ISDB.BeginImplicitTransaction())
                { 
                    this.m_firstPulseNumber = value;
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets a scalar value in a ScalarResultArrayCell
        /// </summary>
        private void SetScalar(PulseResultType resultType, int pulseIndex,
            AcquisitionTimeSpan timeSpan,
            PulseScalarValue val, bool analysisComplete)
        {
            // Every type passed here must have a cell in m_results, because the dictionary indexer
            // throws otherwise. Valid stores the value, span and units; Incomplete leaves the
            // current element untouched; any other status invalidates it.
            IScalarResult result = this.m_results[resultType].GetElement(pulseIndex);
            if (result != null)
            {
                switch (val.Status)
                {
                    case PulseValueStatus.Valid:
                        result.SetValue(val.Value, timeSpan, val.Units);
                        break;
                    case PulseValueStatus.Incomplete:
                        break;
                    default:
                        result.Invalidate();
                        break;
                }
            }
        }

        /// <summary>
        /// Acts on the volts status only. Valid writes the volts value to the base element and the
        /// watts value to the parallel list, Invalid invalidates both, and any other status, such
        /// as Incomplete, leaves both as they are.
        /// </summary>
        private void SetRippleScalars(int pulseIndex,
            AcquisitionTimeSpan timeSpan,
            PulseScalarValue topRippleV,
            PulseScalarValue topRippleW,
            bool analysisComplete)
        {
            switch (topRippleV.Status)
            {
                case PulseValueStatus.Valid:
                {
                    IScalarResult result = m_rippleCell.GetElement(pulseIndex);
                    if (result != null)
                    {
                        result.SetValue(topRippleV.Value, timeSpan, topRippleV.Units);
                    }

                    this.m_rippleCell.SetWattsValue(topRippleW.Value, timeSpan, topRippleW.Units, pulseIndex);
                }

                    break;
                case PulseValueStatus.Invalid:
                {
                    IScalarResult result = this.m_rippleCell.GetElement(pulseIndex);
                    if (result != null)
                    {
                        result.Invalidate();
                    }

                    this.m_rippleCell.InvalidateWattsValue(pulseIndex);
                }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Converts a watts level to the current analysis power units, passing it through
        /// RSAMath.SafeConvert first.
        /// </summary>
        private float ConvertOut(float val)
        {
            return (float)(float)
                AmplitudeConverter.convert(RSAMath.SafeConvert(val), UnitsType.W, this.m_powerUnits);
        }

        /// <summary>
        /// Keeps a watts value for every element beside the base cell's value. While the analysis
        /// power units are a power type, reads and text come from the watts list; otherwise they
        /// come from the base cell.
        /// </summary>
        public class RippleScalarResultArrayCell : ScalarResultArrayCell
        {
            private bool m_isPowerUnits;
            private List<double> m_valuesWatts = new List<double>();

            public RippleScalarResultArrayCell(InstrumentStateDatabase db, string cellName, UnitsType internalUnits)
                : base(db, cellName, internalUnits)
            {
            }

            public RippleScalarResultArrayCell(
                InstrumentStateDatabase db,
                string cellName,
                ResultLimitInformation info)
                : base(db, cellName, info)
            {
            }

            /// <summary>
            /// Only whether the units are power units matters. Changed is raised only when that
            /// flips, so switching between two power units raises nothing.
            /// </summary>
            public UnitsType PowerUnits
            {
                set
                {
                    using (this.ISDB.BeginImplicitTransaction())
                    { 
                        bool power = UnitsTypeHelper.IsPower(value);
                        if (power != this.m_isPowerUnits)
                        {
                            this.m_isPowerUnits = power;
                            this.Changed(ChangeReason.UserValue);
                        }
                    }
                }
            }

            /// <summary>
            /// Each base element gets a matching watts slot seeded with the same value, so index i
            /// refers to the same pulse in both.
            /// </summary>
            public override void AddElement(double val)
            {
                base.AddElement(val);
                this.m_valuesWatts.Add(val);
            }

            /// <summary>
            /// Removes the last watts slot so the list stays aligned with the base cell; an empty
            /// list is left alone.
            /// </summary>
            public override void RemoveElement()
            {
                base.RemoveElement();
                if (this.m_valuesWatts.Count > 0)
                {
                    this.m_valuesWatts.RemoveAt(this.m_valuesWatts.Count - 1);
                }
            }

            /// <summary>
            /// In power units, the value comes from the watts list and is converted to the
            /// requested units by the base cell's ConvertOut; otherwise the base value is used.
            /// </summary>
            protected override double GetValue(UnitsType units, int index)
            {
                if (this.m_isPowerUnits)
                {
                    return this.ConvertOut(this.m_valuesWatts[index], units);
                }

                return base.GetValue(units, index);
            }

            /// <summary>
            /// Writes only for an index inside the watts list, returning Valid; any other index
            /// returns NoChange.
            /// </summary>
            public SetVal SetWattsValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, int pulseIndex)
            {
                using (this.ISDB.BeginImplicitTransaction())
                { 
                    if (pulseIndex >= 0 && pulseIndex < this.m_valuesWatts.Count)
                    {
                        this.m_valuesWatts[pulseIndex] = val;
                        return SetVal.Valid;
                    }
                }

                return SetVal.NoChange;
            }

            /// <summary>
            /// Indexes outside the watts list are ignored.
            /// </summary>
            public void InvalidateWattsValue(int pulseIndex)
            {
                using (this.ISDB.BeginImplicitTransaction())
                { 
                    if (pulseIndex >= 0 && pulseIndex < this.m_valuesWatts.Count)
                    {
                        this.m_valuesWatts[pulseIndex] = ScalarResult.InvalidValue;
                    }
                }
            }

            /// <summary>
            /// An invalid watts value shown in power units becomes "--" with the base units text.
            /// Both paths then get W or V appended to the second entry, so base.ToStrings must
            /// return at least two entries.
            /// </summary>
            protected override string[] ToStrings(int index)
            {
                string[] ret = null;
                if (this.m_isPowerUnits && index >= 0 && index < this.m_valuesWatts.Count &&
                    this.m_valuesWatts[index] == ScalarResult.InvalidValue)
                {
                    ret = new string[2];
                    ret[0] = "--";
                    ret[1] = this.BaseUnits.ToString();
                }
                else
                {
                    ret = base.ToStrings(index);
                }

                this.AppendUnits(ret);

                return ret;
            }

            /// <summary>
            /// Same as the one-argument overload, except that the formatting arguments are passed
            /// to the base cell when the value is valid.
            /// </summary>
            protected override string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits, int index)
            {
                string[] ret;
                if (this.m_isPowerUnits && index >= 0 && index < this.m_valuesWatts.Count &&
                    this.m_valuesWatts[index] == ScalarResult.InvalidValue)
                {
                    ret = new string[2];
                    ret[0] = "--";
                    ret[1] = this.BaseUnits.ToString();
                }
                else
                {
                    ret = base.ToStrings(prefix, mode, numDigits, index);
                }

                this.AppendUnits(ret);

                return ret;
            }

            private void AppendUnits(string[] ret)
            {
                // append the units label to the value.
                if (this.m_isPowerUnits)
                {
                    // The suffix is appended to whatever units text is already in the second
                    // entry, not substituted for it.
                    ret[1] += "W";
                }
                else
                {
                    ret[1] += "V";
                }
            }
        }

        /// <summary>
        /// this is an average of on-and-off
        /// </summary>
        public class AverageTxResultArrayCell : ScalarResultArrayCell
        {
            public AverageTxResultArrayCell(InstrumentStateDatabase db, string cellName, UnitsType internalUnits)
                : base(db, cellName, internalUnits)
            {
            }

            public AverageTxResultArrayCell(
                InstrumentStateDatabase db,
                string cellName,
                ResultLimitInformation info)
                : base(db, cellName, info)
            {
            }

            /// <summary>
            /// Valid only when the base units are a power type and the base cell also calls the
            /// element valid, so in non-power units AvgTx always reads as invalid.
            /// </summary>
            protected override bool IsValid(int index)
            {
                return UnitsTypeHelper.IsPower(this.BaseUnits) && base.IsValid(index);
            }
        }

        /// <summary>
        /// Compressed intensity data for one fragment. Vector holds the samples, and Indexes[i]
        /// gives where slot i's run of samples starts in Vector. The four bounds are set by
        /// IntensityVectorComplete and counted from the start of the analysis.
        /// </summary>
        private class IntensityVector
        {
            public FloatArray Vector;
            public UIntArray Indexes;
            public bool Valid;
            public long FragmentStart;
            public long FragmentEnd;
            public long VectorStart;
            public long VectorEnd;

            public IntensityVector()
            {
                // Both arrays start empty and are handed out by GetIntensityVector for the
                // analysis to fill.
                this.Vector = new FloatArray();
                this.Indexes = new UIntArray();
                this.Valid = false;
            }

            /// <summary>
            /// Empties both arrays by count and clears Valid. The fragment bounds keep their old
            /// values until IntensityVectorComplete runs again.
            /// </summary>
            public void Clear()
            {
                this.Vector.Count = 0;
                this.Indexes.Count = 0;
                this.Valid = false;
            }
        }

        /// <summary>
        /// Four points per pulse that bound waveform spans. BeforeRise starts every span, and
        /// AfterFall or the next pulse's AfterRise ends it.
        /// </summary>
        private enum IntensityVectorPoint
        {
            BeforeRise,
            BeforeFall,
            AfterFall,
            AfterRise
        }

        /// <summary>
        /// Per-pulse record holding the details, the fragment location, and the four frequency and
        /// phase arrays that feed GetVector and CopyFromOtherVectors.
        /// </summary>
        private class SinglePulseDetails
        {
            public PulseDetails Details;
            public int FragmentIndex;
            public long FragmentOffset;
            public int RecordsetId;
            public FloatArray FreqDeviation;
            public FloatArray PhaseDeviation;
            public FloatArray FreqError;
            public FloatArray PhaseError;
            public SinglePulseDetails()
            {
                // All four arrays exist from construction, so GetVector and GetMemoryUsage can
                // read them before any data arrives.
                this.FreqDeviation = new FloatArray();
                this.PhaseDeviation = new FloatArray();
                this.FreqError = new FloatArray();
                this.PhaseError = new FloatArray();
            }

            /// <summary>
            /// Only Details is invalidated; the arrays and fragment location keep their contents.
            /// </summary>
            public void Invalidate()
            {
                Details.Invalidate();
            }
        }

        /// <summary>
        /// Header row: each result name is followed by two commas, matching the value-and-units
        /// pair that each data row writes per result. Both this and SaveElement enumerate
        /// m_results, so names and values come in the same order.
        /// </summary>
        private void SaveResultsHeader(CellArchive archive, SaveSubset saveWhat)
        {
            archive.Writer.WriteStartElement(ResultElementName);

            string valuesStr = string.Empty;
            foreach (PulseResultType resultType in this.m_results.Keys)
            {
                valuesStr += AttributedEnum.ToString(resultType) + ",,";
            }

            archive.Writer.WriteElementString(ValueElementName, valuesStr);

            archive.Writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one Result element per pulse, named Pulse plus the pulse number and a colon. The
        /// value string repeats value, units and a comma for each result, as in "v1,u1,v2,u2,". A
        /// result whose element is null is left out of the row.
        /// </summary>
        private void SaveElement(CellArchive archive, SaveSubset saveWhat, int pulseIndex)
        {
            int pulseNumber = this.m_firstPulseNumber + pulseIndex;
            archive.Writer.WriteStartElement(ResultElementName);
            archive.Writer.WriteAttributeString("name", "Pulse" + pulseNumber.ToString() + ":");
            string str = string.Empty;
            foreach (KeyValuePair<PulseResultType, ScalarResultArrayCell> pair in this.m_results)
            {
                IScalarResult sr = pair.Value.GetElement(pulseIndex);
                if (sr != null)
                {
                    // XmlConvert writes the number in culture-invariant form.
                    str += XmlConvert.ToString(sr.Value) + "," + sr.BaseUnits + ",";
                }
            }

            archive.Writer.WriteElementString(ValueElementName, str);
            archive.Writer.WriteEndElement();
        }

        /// <summary>
        /// Applies units, prefix, rounding mode and digit count to one result cell; the cell must
        /// exist in m_results.
        /// </summary>
        private void SetupDisplayAttributes(
            PulseResultType resultType,
            UnitsType powerUnits,
            MetricPrefix prefix,
            RoundMode rounding,
            int digits)
        {
            ScalarResultArrayCell cell = this.m_results[resultType];
            cell.SetUnits(powerUnits);
            cell.SetUnitsPrefix(prefix);
            cell.SetRoundMode(rounding);
            cell.SetNumberRoundingDigits(digits);
        }

        /// <summary>
        /// The start is always the pulse's BeforeRise point. Results that span a whole period
        /// (AvgTx, RepInt, RepRate, DutyPct and DutyRatio) end at the next pulse's start, and the
        /// rest end at this pulse's AfterFall point. Returns fragment-relative samples; on false,
        /// the outputs are not meaningful.
        /// </summary>
        private bool GetSampleIndices(PulseResultType resultType, int zeroBasedPulseIndex, out long startSample,
            out int startFragment, out long endSample, out int endFragment)
        {
            endSample = endFragment = 0;
            long dummy;

            bool got = this.GetPulseSampleIndices(
                zeroBasedPulseIndex,
                IntensityVectorPoint.BeforeRise,
                out startSample,
                out startFragment,
                out dummy);
            if (got)
            {
                switch (resultType)
                {
                    case PulseResultType.AvgTx:
                    case PulseResultType.RepInt:
                    case PulseResultType.RepRate:
                    case PulseResultType.DutyPct:
                    case PulseResultType.DutyRatio:
                        got = this.GetNextPulseStartSampleIndices(
                            zeroBasedPulseIndex, out endSample, out endFragment);
                        break;
                    default:
                        got = this.GetPulseSampleIndices(
                            zeroBasedPulseIndex,
                            IntensityVectorPoint.AfterFall,
                            out endSample,
                            out endFragment,
                            out dummy);
                        break;
                }
            }

            return got;
        }

        /// <summary>
        /// Get the next pulse's sample for (1) the average TX calculation (which includes off) 
        /// and (2) repition rate, interval.
        /// 
        /// For the last pulse, just return the after fall point calculated for this pulse.
        /// </summary>
        private bool GetNextPulseStartSampleIndices(
            int pulseIndex,
            out long sample,
            out int fragment)
        {
            // Example: with 3 valid pulses, pulse 1 ends at pulse 2's AfterRise point, while pulse
            // 2, the last, ends at its own AfterFall point.
            long accSample;

            if (pulseIndex < (this.m_numberValidPulses - 1))
            {
                return this.GetPulseSampleIndices(
                    pulseIndex + 1,
                    IntensityVectorPoint.AfterRise,
                    out sample,
                    out fragment,
                    out accSample);
            }

            return this.GetPulseSampleIndices(
                pulseIndex,
                IntensityVectorPoint.AfterFall,
                out sample,
                out fragment,
                out accSample);
        }

        /// <summary>
        /// Get actual sample or row indices,
        /// along with the sample index from the start of the analysis.
        /// The accumulated sample is not adjusted by fragment edges.
        /// </summary>
        private bool GetPulseSampleIndices(
            int pulseIndex,
            IntensityVectorPoint which,
            out long sample,
            out int fragment,
            out long accumulatedSample)
        {
            // All outputs start at -1 and stay there when the pulse index is at or beyond
            // m_numberValidPulses or the fragment has no vector.
            sample = fragment = -1;
            accumulatedSample = -1;

            bool ret = false;
            if (pulseIndex < this.m_numberValidPulses)
            {
                // First get the rise or fall sample for (vavg, avgON) data
                SinglePulseDetails details = this.m_pulseDetails[pulseIndex];

                fragment = details.FragmentIndex;
                // AfterRise and BeforeRise start from the rise index; BeforeFall and AfterFall
                // start from the fall index.
                bool useRise = (which == IntensityVectorPoint.AfterRise || which == IntensityVectorPoint.BeforeRise);
                long s = useRise ? details.Details.RiseIndex : details.Details.FallIndex;

                // convert for the fragment
                IntensityVector vector = this.m_vectors[fragment];

                // Example: with RiseIndex 100, FallIndex 600, FragmentStart 1000 and VectorStart
                // 1050, the margin is 100 and BeforeRise gives max(1100 - 100, 1050) = 1050. So
                // accumulatedSample is 1050 and sample is 50.
                int margin = (details.Details.FallIndex - details.Details.RiseIndex) / pulseMarginFractionDenominator;

                if (vector != null)
                {
                    // The rise and fall indices are relative to the fragment, so they are shifted
                    // by FragmentStart before clipping against the vector bounds.
                    s += vector.FragmentStart;

                    if (which == IntensityVectorPoint.BeforeRise || which == IntensityVectorPoint.BeforeFall)
                    {
                        // Before points never go below the first sample the fragment's vector
                        // covers.
                        s = Math.Max((s - margin), vector.VectorStart);
                    }
                    else
                    {
                        // After points never pass the last sample the vector covers.
                        s = Math.Min((s + margin), vector.VectorEnd);
                    }

                    accumulatedSample = s;
                    // sample is local to the fragment and indexes its intensity vector;
                    // accumulatedSample is absolute and is used for times.
                    sample = s - vector.FragmentStart;
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// copy from the indicies to the duration between [startSample, endSample).  That
        /// specifically copies startSample EXCLUDING endSample.
        /// </summary>
        private PulseValueStatus CopyToWaveform(long startSample, int startFragment, long endSample, int endFragment,
            ExplicitXWaveform waveform)
        {
            // Sizes the waveform to an upper bound first, then trims it to the number of points
            // actually written.
            int maxCount = this.GetMaxWaveformCount(startSample, startFragment, endSample, endFragment);
            waveform.SetCount(maxCount);
            waveform.SetYUnits(UnitsType.W);
            int count = 0;
            try
            {
                WaveformPoint newPoint;
                newPoint = new WaveformPoint();
                // -1 marks the first fragment, which never gets a gap marker.
                long lastEndSample = -1;
                for (int f = startFragment; f <= endFragment; ++f)
                {
                    IntensityVector vector = this.m_vectors[f];
                    // An empty fragment vector stops the copy and returns Invalid.
                    if (vector.Indexes.Count == 0 || vector.Vector.Count == 0)
                    {
                        // don't process futher
                        return PulseValueStatus.Invalid;
                    }

                    // last is the final slot, whose run length cannot be read from a following
                    // index.
                    int last = vector.Indexes.Count - 1;
                    // In the start and end fragments the given samples bound the range; middle
                    // fragments use their whole vector span converted to local indexes.
                    int firstIndex = (f == startFragment) ? (int)startSample : (int)(vector.VectorStart - vector.FragmentStart);
                    int lastIndex = (f == endFragment) ? (int)endSample : (int)(vector.VectorEnd - vector.FragmentStart);

                    // A gap of more than one sample between the previous fragment's end and this
                    // fragment's start inserts an invalid point, so the trace breaks instead of
                    // joining across the gap.
                    if (lastEndSample >= 0 && vector.FragmentStart - lastEndSample > 1)
                    {
                        waveform.SetPoint(count++, WaveformPoint.Invalid);
                    }

                    lastEndSample = vector.FragmentEnd;
                    // Walks slots firstIndex through lastIndex inclusive. Each slot covers one
                    // sampling interval, split evenly over its items: with Indexes [0, 1, 4, 5],
                    // slot 1 holds items 1 to 3, so at a 1 µs interval they sit 0, 1/3 and 2/3 µs
                    // after the slot's time. The last slot always counts as one item.
                    for (int i = firstIndex; i <= lastIndex; ++i)
                    {
                        // uncompress 
                        int firstTrueIndex = (int)vector.Indexes[i];
                        int itemCount = (i < last) ? (int)vector.Indexes[i + 1] - firstTrueIndex : 1;
                        double sampleInterval = this.m_samplingInterval / itemCount;
                        for (int subItem = 0; subItem < itemCount; ++subItem)
                        {
                            // Time is measured from the reference sample: (FragmentStart + i -
                            // reference) intervals plus the sub-item offset.
                            double time = ((vector.FragmentStart + i - this.m_referenceSamples) * this.m_samplingInterval)
                                          + (subItem * sampleInterval);
                            float value = vector.Vector[firstTrueIndex + subItem];
                            float convertedValue = (float)(float)AmplitudeConverter.convert(
                                RSAMath.SafeConvert(value),
                                UnitsType.W,
                                UnitsType.W);

                            // A sample whose conversion gives zero is written as an invalid point;
                            // otherwise the stored value is kept.
                            float val = (convertedValue == 0.0f) ? WaveformPoint.InvalidValue : value;
                            newPoint.x = time;
                            newPoint.yMaximum = newPoint.yMinimum = val;
                            waveform.SetPoint(count++, newPoint);
                        }
                    }
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                // Any out-of-range access empties the waveform and reports Invalid.
                waveform.SetCount(0);
                return PulseValueStatus.Invalid;
            }

            waveform.SetCount(count);
            // A waveform with one point or none is reported as Invalid.
            if (count <= 1)
            {
                return PulseValueStatus.Invalid;
            }

            return PulseValueStatus.Valid;
        }

        /// <summary>
        /// Get the maximum count
        /// </summary>
        private int GetMaxWaveformCount(
            long startSample,
            int startFragment,
            long endSample,
            int endFragment)
        {
            // Counts the same slots and items as CopyToWaveform, plus 10 spare points per fragment
            // to leave room for a gap marker.
            int ret = 0;
            for (int f = startFragment; f <= endFragment; ++f)
            {
                ret += 10; // potential invalid point
                IntensityVector vector = this.m_vectors[f];
                int last = vector.Indexes.Count - 1;
                int firstIndex = (f == startFragment) ? (int)startSample : (int)(vector.VectorStart - vector.FragmentStart);
                int lastIndex = (f == endFragment) ? (int)endSample : (int)(vector.VectorEnd - vector.FragmentStart);
                // A bound beyond the fragment's index array makes the whole count 0.
                if (firstIndex >= vector.Indexes.Count || lastIndex >= vector.Indexes.Count)
                {
                    return 0;
                }

                for (int i = firstIndex; i <= lastIndex; ++i)
                {
                    // uncompress 
                    int firstTrueIndex = (int)vector.Indexes[i];
                    int itemCount = (i < last) ? (int)vector.Indexes[i + 1] - firstTrueIndex : 1;
                    ret += itemCount;
                }
            }

            return ret;
        }


        /// <summary>
        ///  Validate index into the list of valid pulses
        /// </summary>
        private bool ValidPulseIndex(int i)
        {
            // Both limits apply: with 5 pulse slots and 3 valid pulses, index 3 is rejected even
            // though a slot exists.
            return i >= 0 && i < this.m_numberValidPulses && i < this.Count;
        }

        /// <summary>
        /// Returns false for the six frequency and phase error and deviation results, which have
        /// per-pulse arrays, and true for every other type, including Ripple and Time.
        /// </summary>
        private bool FromIntensityVector(PulseResultType resultType)
        {
            bool ret = true;
            switch (resultType)
            {
                case PulseResultType.RMSFreqErr:
                case PulseResultType.PkFreqErr:
                case PulseResultType.RMSPhaseErr:
                case PulseResultType.PkPhaseErr:
                case PulseResultType.FreqDev:
                case PulseResultType.PhaseDev:
                    ret = false;
                    break;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Save selection state, set through SaveAllPulses, ZeroBasedSaveIndex and
        /// FirstPulseNumber.
        /// </summary>
        private bool m_saveAll;
        private int m_zeroBasedSaveIndex;
        private int m_firstPulseNumber;

        /// <summary>
        /// Set by BaseUnits; it is the target units of ConvertOut and is tested by the AvgTx
        /// waveform check.
        /// </summary>
        private UnitsType m_powerUnits;
        /// <summary>
        /// Set by SetDetails when an analysis is complete, and used as the time step of every
        /// waveform.
        /// </summary>
        private double m_samplingInterval;
        /// <summary>
        /// Time-zero sample from SetReference.
        /// </summary>
        private long m_referenceSamples;
        /// <summary>
        /// Upper bound on usable pulse indexes, from SetNumberValidPulses.
        /// </summary>
        private int m_numberValidPulses;

        /// <summary>
        /// Copies only when the pulse's scalar for this type is Valid and both sample points
        /// resolve; otherwise it returns Invalid and leaves the waveform untouched.
        /// </summary>
        private PulseValueStatus CopyFromIntensityVector(PulseResultType resultType, int pulseIndex, ExplicitXWaveform waveform)
        {
            PulseValueStatus ret = PulseValueStatus.Invalid;
            long startSample = 0;
            long endSample = 0;
            int startFragment, endFragment;

            if (this.GetResult(resultType, pulseIndex).Status == ResultStatus.Valid
                && this.GetSampleIndices(resultType, pulseIndex, out startSample, out startFragment, out endSample, out endFragment))
            {
                ret = this.CopyToWaveform(
                    startSample,
                    startFragment,
                    endSample,
                    endFragment,
                    waveform);
            }

            return ret;
        }

        /// <summary>
        /// Picks the per-pulse array and its validity flag by type; the RMS and peak variants share
        /// one array. The time axis starts at FreqPhaseVectorsStartTime and steps by the sampling
        /// interval: a start of 2e-6 s with 1e-6 s steps puts point 3 at 5e-6 s. A Valid flag with
        /// an empty array still returns Invalid.
        /// </summary>
        private PulseValueStatus CopyFromOtherVectors(PulseResultType resultType, int pulseIndex, ExplicitXWaveform waveform)
        {
            PulseValueStatus ret = PulseValueStatus.Invalid;
            if (this.ValidPulseIndex(pulseIndex))
            {
                SinglePulseDetails detail = this.m_pulseDetails[pulseIndex];
                FloatArray vector = null;
                double time = detail.Details.FreqPhaseVectorsStartTime;

                switch (resultType)
                {
                    case PulseResultType.FreqDev:
                        ret = detail.Details.FreqDeviationValid;
                        vector = detail.FreqDeviation;
                        break;
                    case PulseResultType.PhaseDev:
                        ret = detail.Details.PhaseDeviationValid;
                        vector = detail.PhaseDeviation;
                        break;
                    case PulseResultType.RMSFreqErr:
                    case PulseResultType.PkFreqErr:
                        ret = detail.Details.FreqErrorValid;
                        vector = detail.FreqError;
                        break;
                    case PulseResultType.RMSPhaseErr:
                    case PulseResultType.PkPhaseErr:
                        ret = detail.Details.PhaseErrorValid;
                        vector = detail.PhaseError;
                        break;
                    // Any other type keeps Invalid, so nothing is copied.
                    default:
                        break;
                }

                if (ret == PulseValueStatus.Valid)
                {
                    // The point count equals the array length, and values are copied as stored,
                    // without unit conversion.
                    waveform.SetCount(vector.Count);
                    if (vector.Count > 0)
                    {
                        double interval = this.m_samplingInterval;

                        WaveformPoint p = new WaveformPoint();
                        for (int i = 0; i < waveform.Count; ++i)
                        {
                            p.x = time + (interval * i);
                            p.yMaximum = p.yMinimum = vector[i];
                            waveform.SetPoint(i, p);
                        }
                    }
                    else
                    {
                        // if nothing, don't return data
                        ret = PulseValueStatus.Invalid;
                    }
                }
            }

            return ret;
        }

        #endregion
    }
}
