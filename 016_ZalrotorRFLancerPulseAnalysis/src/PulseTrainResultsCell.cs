/*
 * Holds pulse-train measurement results as a tree of instrument-state cells. One
 * PulseTrainResultsCell owns a PulseTrainResult for each pulse measurement, and each of those owns
 * max, min and avg ScalarResultCell children plus a FloatArray of per-pulse values with its x
 * step. The parent builds every child once in CreateChildren. It keeps most measurements in a
 * dictionary keyed by PulseResultType, and holds the two ripple variants and three stand-alone
 * scalars in fields. Assigning BaseUnits picks the power units and number format and pushes them
 * into the power-valued results; those units then decide which ripple variant answers a Ripple
 * query and whether average transmitted power is reported as invalid. GetFFTTraceResult copies a
 * stored per-pulse array into a waveform for a later transform.
 */
using System.Collections.Generic;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The constructor fills every field below through CreateChildren, so the lookup methods assume
    /// those fields and the dictionary entries already exist.
    /// </summary>
    public class PulseTrainResultsCell : CompositeCell, IPulseTrainResultsInternal
    {
        #region PulseTrainResult class

        /// <summary>
        /// Statistics for one measurement over the pulse train: three scalar children kept in step
        /// by the setters below, each of which forwards to all of max, min and avg. It also holds
        /// the raw per-pulse array and its x step. Subclasses change which scalar cell type is
        /// made, or add unit suffixes.
        /// </summary>
        public class PulseTrainResult : CompositeCell
        {
            #region Protected Members

            /// <summary>
            /// Units handed to each new scalar child when no limit information is given; the
            /// limit-info constructor leaves it as None.
            /// </summary>
            protected UnitsType m_internalUnits = UnitsType.None;
            /// <summary>
            /// Created in CreateChildren and null until Initialize has run, so the forwarding
            /// methods below need Initialize to have completed first.
            /// </summary>
            protected ScalarResultCell m_max;
            protected ScalarResultCell m_min;
            protected ScalarResultCell m_avg;

            #endregion

            #region Private Members

            /// <summary>
            /// In this class it is read only to build the long display names in
            /// SetDisplayAttributes.
            /// </summary>
            private PulseResultType m_resultType;

            /// <summary>
            /// Created once in Initialize; nothing in this file replaces it, so the getter returns
            /// that same instance every time.
            /// </summary>
            private FloatArray m_arrayResult;
            /// <summary>
            /// Spacing between array points along x. It starts at 0, and GetFFTTraceResult treats
            /// any value of 0 or less as no usable result.
            /// </summary>
            private float m_arrayResultXScaling;

            /// <summary>
            /// Optional limit information; when non-null, CreateResultCell builds the scalar
            /// children from it instead of from m_internalUnits.
            /// </summary>
            private ResultLimitInformation m_resultsInfo;
            #endregion

            #region Construction

            /// <summary>
            /// Builds the children with fixed internal units and no limit information.
            /// </summary>
            public PulseTrainResult(
                InstrumentStateDatabase db, string name,
                PulseResultType resultType,
                UnitsType internalUnits)
                : base(db, name)
            {
                Initialize(resultType, internalUnits, null);
            }

            /// <summary>
            /// Builds the children from limit information. Internal units are left as None because
            /// CreateResultCell ignores them when info is non-null.
            /// </summary>
            public PulseTrainResult(
                InstrumentStateDatabase db, string name,
                PulseResultType resultType, ResultLimitInformation info)
                : base(db, name)
            {
                Initialize(resultType, UnitsType.None, info);
            }

            /// <summary>
            /// Maps a statistic onto its child cell. Any StatisticsType other than Max, Min or Avg
            /// yields null, which callers must check.
            /// </summary>
            public virtual IScalarResult GetResult(StatisticsType type)
            {
                switch (type)
                {
                    case StatisticsType.Max:
                        return m_max;
                    case StatisticsType.Min:
                        return m_min;
                    case StatisticsType.Avg:
                        return m_avg;

                }
                return null;
            }
            /// <summary>
            /// Unlike the prefix and rounding setters below, this is not an override. The parent's
            /// SetupDisplayAttributes calls it together with those setters to reformat one
            /// measurement.
            /// </summary>
            public virtual void SetUnits(UnitsType units)
            {
                m_max.SetUnits(units);
                m_min.SetUnits(units);
                m_avg.SetUnits(units);
            }
            /// <summary>
            /// Marks all three statistics invalid; the per-pulse array and x step are left as they
            /// are.
            /// </summary>
            public void Invalidate()
            {
                m_max.Invalidate();
                m_min.Invalidate();
                m_avg.Invalidate();
            }
            #endregion

            #region public members
            public FloatArray ArrayResult
            {
                get
                {
                    return m_arrayResult;
                }
            }

            public float ArrayResultXScale
            {
                get
                {
                    return m_arrayResultXScaling;
                }

                set
                {
                    m_arrayResultXScaling = value;
                }
            }

            /// <summary>
            /// Reads m_resultsInfo and m_internalUnits, so it only produces the intended cells once
            /// Initialize has stored them. The children are named max, min and avg under this cell.
            /// </summary>
            public override void CreateChildren()
            {
                base.CreateChildren();

                m_max = CreateResultCell(ISDB, "max", m_resultsInfo, m_internalUnits);
                AddChild(m_max);

                m_min = CreateResultCell(ISDB, "min", m_resultsInfo, m_internalUnits);
                AddChild(m_min);

                m_avg = CreateResultCell(ISDB, "avg", m_resultsInfo, m_internalUnits);
                AddChild(m_avg);
            }

            /// <summary>
            /// Passes one converter to all three statistics. The parent does this only for the
            /// power-valued measurements and the on threshold.
            /// </summary>
            public void InitializeDynamicUnits(IUnitsConverter converter)
            {
                m_max.InitializeDynamicUnits(converter);
                m_min.InitializeDynamicUnits(converter);
                m_avg.InitializeDynamicUnits(converter);
            }

            /// <summary>
            /// Reuses the single attributes object, overwriting LongName before each child call.
            /// Each statistic gets its statistic label, a colon, then the measurement label. The
            /// caller's object is left holding the Avg name after return.
            /// </summary>
            public override void SetDisplayAttributes(DisplayAttributes attributes)
            {
                attributes.LongName = AttributedEnum.ToString(StatisticsType.Max) +
                    ": " + AttributedEnum.ToString(m_resultType);
                m_max.SetDisplayAttributes(attributes);

                attributes.LongName = AttributedEnum.ToString(StatisticsType.Min) +
                    ": " + AttributedEnum.ToString(m_resultType);
                m_min.SetDisplayAttributes(attributes);

                attributes.LongName = AttributedEnum.ToString(StatisticsType.Avg) +
                    ": " + AttributedEnum.ToString(m_resultType);
                m_avg.SetDisplayAttributes(attributes);
            }

            /// <summary>
            /// The prefix, rounding-mode and digit setters each forward their value unchanged to
            /// all three statistics.
            /// </summary>
            public override void SetUnitsPrefix(MetricPrefix prefix)
            {
                m_max.SetUnitsPrefix(prefix);
                m_min.SetUnitsPrefix(prefix);
                m_avg.SetUnitsPrefix(prefix);
            }

            public override void SetRoundMode(RoundMode mode)
            {
                m_max.SetRoundMode(mode);
                m_min.SetRoundMode(mode);
                m_avg.SetRoundMode(mode);
            }

            public override void SetNumberRoundingDigits(int numDigits)
            {
                m_max.SetNumberRoundingDigits(numDigits);
                m_min.SetNumberRoundingDigits(numDigits);
                m_avg.SetNumberRoundingDigits(numDigits);
            }

            #endregion

            #region protected members
            /// <summary>
            /// Stores the settings that CreateChildren depends on, then builds the children inside
            /// an implicit database transaction. It is virtual so RipplePulseTrainResult can
            /// postpone it until its own field is set.
            /// </summary>
            protected virtual void Initialize(
                PulseResultType resultType,
                UnitsType internalUnits,
                ResultLimitInformation info)
            {
                m_resultType = resultType;
                m_internalUnits = internalUnits;

                m_resultsInfo = info;

                m_arrayResult = new FloatArray();

                ChildrenInheritSaveSubsetMembership = true;

                // CreateChildren runs last because it reads the fields assigned above.
                using (ISDB.BeginImplicitTransaction()) CreateChildren();
            }

            /// <summary>
            /// Factory hook for each statistic cell; limit information wins over internal units
            /// when both are present. Because Initialize runs from the base constructor, an
            /// override such as AvgTxPulseTrainResult's is reached before the subclass constructor
            /// body has run, so an override must not depend on subclass fields.
            /// </summary>
            protected virtual ScalarResultCell CreateResultCell(InstrumentStateDatabase db,
                string name, ResultLimitInformation info, UnitsType internalUnits)
            {
                if (info == null)
                {
                    return new ScalarResultCell(db, name, internalUnits);
                }
                return new ScalarResultCell(db, name, info);
            }
            #endregion
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Every measurement except ripple, keyed by type. Ripple has two variants, one per unit
        /// family, held in m_rippleV and m_rippleW, so each ripple lookup branches before reaching
        /// this map.
        /// </summary>
        private Dictionary<PulseResultType, PulseTrainResult> m_results = new Dictionary<PulseResultType, PulseTrainResult>();

        /// <summary>
        /// Stand-alone scalars outside the per-measurement tree; CreateChildren marks all three as
        /// not savable.
        /// </summary>
        private ScalarResultCell m_freqError;
        private ScalarResultCell m_cumPulses;
        private ScalarResultCell m_onThreshold;

        /// <summary>
        /// Ripple measured in watts and in volts. The methods below pick one of them either from
        /// m_powerUnits or from the units a caller passes in.
        /// </summary>
        private PulseTrainResult m_rippleW;
        private PulseTrainResult m_rippleV;

        /// <summary>
        /// Power units chosen by the last BaseUnits assignment, holding the enum default until
        /// then. It decides which ripple variant GetResult and GetArrayResult pick, and whether
        /// AverageTxInvalid reports true.
        /// </summary>
        private UnitsType m_powerUnits;

        /// <summary>
        /// Returned as the x length from GetFFTTraceResult. Only SetArrayResultFullScale sets it,
        /// so it stays 0 until that is called.
        /// </summary>
        private float m_arrayResultFullScale;

        /// <summary>
        /// Null until the first BaseUnits assignment, so that first assignment always passes the
        /// change check below and applies the formatting.
        /// </summary>
        private AnalysisPowerUnits? m_analysisPowerUnits = null;

        #endregion

        #region public members

        /// <summary>
        /// Write-only. On a change, asks PowerUnitsFormatHelper for units, prefix, rounding and
        /// digits, and applies them to avg-on power, peak power, average transmitted power and the
        /// on threshold. The other results keep the formats set in CreateChildren. Assigning the
        /// current value again does nothing.
        /// </summary>
        public AnalysisPowerUnits BaseUnits
        {
            set
            {
                // One implicit transaction groups the field update and all four reformatting
                // calls.
                using (ISDB.BeginImplicitTransaction())
                {
                    if (value != m_analysisPowerUnits)
                    {
                        m_analysisPowerUnits = value;

                        MetricPrefix prefix;
                        RoundMode rounding;
                        int digits;

                        PowerUnitsFormatHelper.GetFormatParameters(value, out m_powerUnits, out prefix, out rounding, out digits);

                        SetupDisplayAttributes(PulseResultType.AvgON, m_powerUnits, prefix, rounding, digits);
                        SetupDisplayAttributes(PulseResultType.PkPower, m_powerUnits, prefix, rounding, digits);
                        SetupDisplayAttributes(PulseResultType.AvgTx, m_powerUnits, prefix, rounding, digits);
                        SetupDisplayAttributes(m_onThreshold, m_powerUnits, prefix, rounding, digits);
                    }
                }
            }
        }
        /// <summary>
        /// The flag is set before CreateChildren runs, so it is already in place as each child is
        /// added.
        /// </summary>
        public PulseTrainResultsCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            ChildrenInheritSaveSubsetMembership = true;

            using (ISDB.BeginImplicitTransaction()) CreateChildren();
        }

        /// <summary>
        /// Builds each measurement with its starting units and display format, adds it as a child,
        /// and records it in m_results. The dictionary Add throws if any type is added twice. Power
        /// measurements start in watts and get the shared converter; ratio, percentage, time,
        /// frequency and degree results get none.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // One converter instance is shared by the three power measurements and the on
            // threshold.
            IUnitsConverter converter = new AmplitudeConverter();

            PulseTrainResult cell = new PulseTrainResult(ISDB, "avgOn", PulseResultType.AvgON, UnitsType.W);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.AvgON),
                UnitsType.W, MetricPrefix.Auto, RoundMode.Significant, 4));

            cell.InitializeDynamicUnits(converter);

            AddChild(cell);
            m_results.Add(PulseResultType.AvgON, cell);

            cell = new PulseTrainResult(ISDB, "pkPower", PulseResultType.PkPower, UnitsType.W);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PkPower),
                UnitsType.W, MetricPrefix.Auto, RoundMode.Significant, 4));

            cell.InitializeDynamicUnits(converter);

            AddChild(cell);
            m_results.Add(PulseResultType.PkPower, cell);

            // Average transmitted power uses a subclass whose scalar cells show a placeholder
            // instead of a value when their base units are not a power unit.
            cell = new AvgTxPulseTrainResult(ISDB, "avgTx", PulseResultType.AvgTx, UnitsType.W);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.AvgTx),
                UnitsType.W, MetricPrefix.Auto, RoundMode.Significant, 4));

            cell.InitializeDynamicUnits(converter);

            AddChild(cell);
            m_results.Add(PulseResultType.AvgTx, cell);

            cell = new PulseTrainResult(ISDB, "dutyRatio", PulseResultType.DutyRatio, UnitsType.None);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.DutyRatio),
                UnitsType.None, MetricPrefix.None, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.DutyRatio, cell);

            cell = new PulseTrainResult(ISDB, "dutyPct", PulseResultType.DutyPct, UnitsType.Percent);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.DutyPct),
                UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.DutyPct, cell);

            cell = new PulseTrainResult(ISDB, "width", PulseResultType.Width, UnitsType.s);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Width),
                UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.Width, cell);

            cell = new PulseTrainResult(ISDB, "repRate", PulseResultType.RepRate, UnitsType.Hz);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RepRate),
                UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.RepRate, cell);

            cell = new PulseTrainResult(ISDB, "repInt", PulseResultType.RepInt, UnitsType.s);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RepInt),
                UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.RepInt, cell);

            cell = new PulseTrainResult(ISDB, "rise", PulseResultType.Rise, UnitsType.s);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Rise),
                UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.Rise, cell);

            cell = new PulseTrainResult(ISDB, "fall", PulseResultType.Fall, UnitsType.s);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Fall),
                UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.Fall, cell);

            // Two ripple variants with the same percent display; the last constructor argument
            // decides the W or V unit suffix. They are children of this cell but are not entries
            // in m_results.
            m_rippleV = new RipplePulseTrainResult(ISDB, "rippleV", PulseResultType.Ripple, UnitsType.Percent, UnitsType.V);

            m_rippleV.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Ripple),
                UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));

            AddChild(m_rippleV);

            m_rippleW = new RipplePulseTrainResult(ISDB, "rippleW", PulseResultType.Ripple, UnitsType.Percent, UnitsType.W);

            m_rippleW.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Ripple),
                UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));

            AddChild(m_rippleW);

            cell = new PulseTrainResult(ISDB, "droop", PulseResultType.Droop, UnitsType.Percent);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Droop),
                UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.Droop, cell);

            cell = new PulseTrainResult(ISDB, "ppPhase", PulseResultType.PpPhase, UnitsType.deg);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PpPhase),
                UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.PpPhase, cell);

            cell = new PulseTrainResult(ISDB, "ppFreq", PulseResultType.PpFreq, UnitsType.Hz);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PpFreq),
                UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.PpFreq, cell);

            cell = new PulseTrainResult(ISDB, "rmsFreqErr", PulseResultType.RMSFreqErr, UnitsType.Hz);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RMSFreqErr),
                UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.RMSFreqErr, cell);

            cell = new PulseTrainResult(ISDB, "pkFreqErr", PulseResultType.PkFreqErr, UnitsType.Hz);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PkFreqErr),
                UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.PkFreqErr, cell);

            cell = new PulseTrainResult(ISDB, "rmsPhsErr", PulseResultType.RMSPhaseErr, UnitsType.deg);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RMSPhaseErr),
                UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.RMSPhaseErr, cell);

            cell = new PulseTrainResult(ISDB, "pkPhsErr", PulseResultType.PkPhaseErr, UnitsType.deg);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PkPhaseErr),
                UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.PkPhaseErr, cell);

            cell = new PulseTrainResult(ISDB, "freqDev", PulseResultType.FreqDev, UnitsType.Hz);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.FreqDev),
                UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.FreqDev, cell);

            cell = new PulseTrainResult(ISDB, "phsDev", PulseResultType.PhaseDev, UnitsType.deg);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PhaseDev),
                UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));

            AddChild(cell);
            m_results.Add(PulseResultType.PhaseDev, cell);

            // Time is the only measurement using fixed rounding, and the only one given its own
            // save subset instead of the inherited one.
            cell = new PulseTrainResult(ISDB, "time", PulseResultType.Time, UnitsType.s);

            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Time),
                UnitsType.s, MetricPrefix.Auto, RoundMode.Fixed, -9));

            cell.SaveSubsetMembershipDontInherit = RSA.Shared.SaveSubset.AnalysisConfiguration;

            AddChild(cell);
            m_results.Add(PulseResultType.Time, cell);

            m_freqError = new ScalarResultCell(ISDB, "freqErr", UnitsType.Hz);
            m_freqError.Savable = false;

            AddChild(m_freqError);

            m_cumPulses = new ScalarResultCell(ISDB, "cumPls", UnitsType.None);
            m_cumPulses.Savable = false;

            AddChild(m_cumPulses);

            m_onThreshold = new ScalarResultCell(ISDB, "onThresh", UnitsType.W);
            m_onThreshold.InitializeDynamicUnits(converter);
            m_onThreshold.Savable = false;

            AddChild(m_onThreshold);
        }

        /// <summary>
        /// Same as InvalidateAll.
        /// </summary>
        public void Clear()
        {
            InvalidateAll();
        }

        /// <summary>
        /// Public form that drops the x step; returns null for a type with no stored result.
        /// </summary>
        public FloatArray GetArrayResult(PulseResultType resultType)
        {
            float temp;
            return GetArrayResult(resultType, out temp);
        }

        /// <summary>
        /// Picks the ripple variant from the units passed in rather than from the stored BaseUnits,
        /// so a caller can read either variant.
        /// </summary>
        public FloatArray GetArrayResultRipple(UnitsType units)
        {
            if (units.IsPower())
            {
                return m_rippleW.ArrayResult;
            }
            else
            {
                return m_rippleV.ArrayResult;
            }
        }

        /// <summary>
        /// Does nothing for any type missing from m_results, Ripple included; ripple steps go
        /// through SetArrayResultXScalingRipple.
        /// </summary>
        public void SetArrayResultXScaling(PulseResultType resultType, float xScale)
        {
            PulseTrainResult pulseTrainResult = null;
            if (m_results.ContainsKey(resultType))
            {
                pulseTrainResult = m_results[resultType];
            }
            if (pulseTrainResult != null)
            {
                pulseTrainResult.ArrayResultXScale = xScale;
            }
        }

        public void SetArrayResultXScalingRipple(UnitsType units, float xScale)
        {
            if (units.IsPower())
            {
                m_rippleW.ArrayResultXScale = xScale;
            }
            else
            {
                m_rippleV.ArrayResultXScale = xScale;
            }
        }

        public void SetArrayResultFullScale(float fullScale)
        {
            m_arrayResultFullScale = fullScale;
        }

        /// <summary>
        /// Like GetArrayResultRipple, this picks the variant from the argument, whereas GetResult
        /// with Ripple uses the stored m_powerUnits.
        /// </summary>
        public IScalarResult GetResultRipple(StatisticsType statisticsType,
            UnitsType powerUnits)
        {
            if (powerUnits.IsPower())
            {
                return m_rippleW.GetResult(statisticsType);
            }
            else
            {
                return m_rippleV.GetResult(statisticsType);
            }
        }

        /// <summary>
        /// Invalidates the statistics of each measurement in m_results inside one transaction.
        /// Arrays, x steps and the stand-alone scalars are untouched.
        /// </summary>
        public void InvalidateAll()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                foreach (KeyValuePair<PulseResultType, PulseTrainResult> result in m_results)
                {
                    result.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Ripple resolves through m_powerUnits to the W or V variant, and other types come from
        /// m_results. Returns null for a type not held, or for a statistic other than Max, Min or
        /// Avg.
        /// </summary>
        public IScalarResult GetResult(PulseResultType resultType,
            StatisticsType statisticsType)
        {
            PulseTrainResult res = null;
            if (resultType == PulseResultType.Ripple)
            {
                if (m_powerUnits.IsPower())
                {
                    res = m_rippleW;
                }
                else
                {
                    res = m_rippleV;
                }
            }
            else if (m_results.ContainsKey(resultType))
            {
                res = m_results[resultType];
            }
            if (res != null)
            {
                return res.GetResult(statisticsType);
            }
            return null;
        }

        /// <summary>
        /// Checks, in order: that an array and a positive x step exist, that at least two pulses
        /// were counted, that the average is valid, and that the array is not empty. Any failure
        /// returns a status and leaves the outputs at 0. On success it writes one waveform point
        /// per array value.
        /// </summary>
        public FFTTraceResultStatus GetFFTTraceResult(PulseResultType resultType,
            ImplicitXWaveform waveform,
            out double xStart,
            out double xLength)
        {
            // The outputs are zeroed first so that every early return leaves them at 0.
            xStart = xLength = 0;
            float xScale;
            FloatArray array = GetArrayResult(resultType, out xScale);

            // xScale is -1 when the type has no result and 0 until a step has been set, so both
            // cases count as invalid.
            if ((array == null) || xScale <= 0)
            {
                return FFTTraceResultStatus.InvalidResult;
            }

            // No point in performing Xform on arrays w/ < 2 pulses
            if (m_cumPulses.Value < 2)
            {
                return FFTTraceResultStatus.NotEnoughPulses;
            }

            // This uses the same lookup as the array above, so the returned cell is non-null here;
            // only its status needs checking.
            IScalarResult avgResult = GetResult(resultType, StatisticsType.Avg);

            if (avgResult.Status == ResultStatus.INVALID)
            {
                return FFTTraceResultStatus.InvalidResult;
            }

            int iArrayCnt = array.Count;

            if (iArrayCnt == 0)
            {
                return FFTTraceResultStatus.InvalidResult;
            }

            // The FFT Transform fails if there are to few points,
            // if we have only 1, we use the same value for all points
            int iTraceCount = (iArrayCnt < 2) ? 2 : iArrayCnt;

            double xstart = 0;
            // Span covered by the points. With xScale 0.001 and five points the trace runs from 0
            // to 0.004; a single value padded to two points spans one step.
            double xlength = xScale * (iTraceCount - 1);

            waveform.SetCount(iTraceCount);
            waveform.SetXScaling(xstart, xlength);

            WaveformPoint waveformPoint = new WaveformPoint();

            for (int k = 0; k < iTraceCount; k++)
            {
                // When padding, index 0 repeats the only value.
                int ptIndex = (iArrayCnt < 2) ? 0 : k;
                // Min and max are set equal because each trace point carries a single value.
                waveformPoint.yMaximum = waveformPoint.yMinimum = (float)array[ptIndex];
                waveform.SetPoint(k, waveformPoint);
            }

            xStart = xstart;
            // The reported length comes from the stored full scale, not from the span given to the
            // waveform above.
            xLength = m_arrayResultFullScale - xstart;

            return FFTTraceResultStatus.OK;
        }

        public IScalarResult FrequencyError
        {
            get
            {
                return m_freqError;
            }
        }

        public IScalarResult CumulativeNofPulses
        {
            get
            {
                return m_cumPulses;
            }
        }

        public IScalarResult OnThreshold
        {
            get
            {
                return m_onThreshold;
            }
        }

        /// <summary>
        /// True only for AvgTx while the current power units are not a power unit; every other type
        /// returns false.
        /// </summary>
        public bool AverageTxInvalid(PulseResultType resultType)
        {
            bool isInvalid = false;
            if (resultType == PulseResultType.AvgTx)
            {
                isInvalid = !m_powerUnits.IsPower();
            }
            return isInvalid;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Shared lookup behind the public array getters and GetFFTTraceResult. xScale is -1 when
        /// no result matches, which GetFFTTraceResult rejects.
        /// </summary>
        private FloatArray GetArrayResult(PulseResultType resultType, out float xScale)
        {
            PulseTrainResult res = null;
            xScale = -1;
            if (resultType == PulseResultType.Ripple)
            {
                if (m_powerUnits.IsPower())
                {
                    res = m_rippleW;
                }
                else
                {
                    res = m_rippleV;
                }
            }
            else if (m_results.ContainsKey(resultType))
            {
                res = m_results[resultType];
            }
            if (res != null)
            {
                xScale = res.ArrayResultXScale;
                return res.ArrayResult;
            }
            return null;
        }

        /// <summary>
        /// Uses the dictionary indexer, so the type must be in m_results. BaseUnits passes only
        /// AvgON, PkPower and AvgTx, all of which CreateChildren adds.
        /// </summary>
        private void SetupDisplayAttributes(PulseResultType resultType,
            UnitsType powerUnits,
            MetricPrefix prefix,
            RoundMode rounding,
            int digits)
        {
            PulseTrainResult res = m_results[resultType];

            res.SetUnits(powerUnits);

            res.SetUnitsPrefix(prefix);

            res.SetRoundMode(rounding);

            res.SetNumberRoundingDigits(digits);
        }

        /// <summary>
        /// Same steps for a single scalar cell; BaseUnits uses it for the on threshold.
        /// </summary>
        private void SetupDisplayAttributes(ScalarResultCell cell,
            UnitsType powerUnits,
            MetricPrefix prefix,
            RoundMode rounding,
            int digits)
        {
            cell.SetUnits(powerUnits);

            cell.SetUnitsPrefix(prefix);

            cell.SetRoundMode(rounding);

            cell.SetNumberRoundingDigits(digits);
        }

        #endregion

        /// <summary>
        /// Ripple result whose statistics carry a W or V suffix. Its constructors rely on C#
        /// ordering: the base constructor calls the virtual Initialize before this class has stored
        /// its units. The override skips that first call, and the constructor body then calls
        /// Initialize again once the units are known.
        /// </summary>
        public class RipplePulseTrainResult : PulseTrainResultsCell.PulseTrainResult
        {
            #region Private Members

            /// <summary>
            /// Null while the base constructor runs, because the assignment in this class's
            /// constructor body comes after the base constructor. Initialize uses that null to skip
            /// the first, premature build.
            /// </summary>
            private UnitsType? m_powerUnits = null;

            #endregion

            #region Construction

            public RipplePulseTrainResult(
                InstrumentStateDatabase db, string name,
                PulseResultType resultType,
                UnitsType internalUnits, UnitsType powerUnits)
                : base(db, name, resultType, internalUnits)
            {
                m_powerUnits = powerUnits;

                // The units are now set, so this call runs the real build and CreateChildren can
                // read them.
                Initialize(resultType, internalUnits, null);
            }

            public RipplePulseTrainResult(
                InstrumentStateDatabase db, string name,
                PulseResultType resultType, ResultLimitInformation info,
                UnitsType powerUnits)
                : base(db, name, resultType, info)
            {
                m_powerUnits = powerUnits;

                Initialize(resultType, UnitsType.None, info);
            }

            #endregion

            /// <summary>
            /// Builds only once m_powerUnits is set; the call made from the base constructor falls
            /// through and does nothing.
            /// </summary>
            protected override void Initialize(
                PulseResultType resultType,
                UnitsType internalUnits,
                ResultLimitInformation info)
            {
                if (m_powerUnits != null)
                {
                    base.Initialize(resultType, internalUnits, info);
                }
            }

            /// <summary>
            /// Creates the default children first, then tags all three with W for power units or V
            /// otherwise. Reading m_powerUnits.Value relies on Initialize having skipped the call
            /// while it was null.
            /// </summary>
            public override void CreateChildren()
            {
                base.CreateChildren();

                string suffix;
                if (m_powerUnits.Value.IsPower())
                {
                    suffix = "W";
                }
                else
                {
                    suffix = "V";
                }
                m_max.SetUnitsSuffix(suffix);
                m_min.SetUnitsSuffix(suffix);
                m_avg.SetUnitsSuffix(suffix);
            }
        }

        #region AvgTxPulseTrainResult

        /// <summary>
        /// Average transmitted power; it differs from the base only in the scalar cell type its
        /// factory makes.
        /// </summary>
        public class AvgTxPulseTrainResult : PulseTrainResultsCell.PulseTrainResult
        {
            #region Construction

            public AvgTxPulseTrainResult(
                InstrumentStateDatabase db, string name,
                PulseResultType resultType,
                UnitsType internalUnits)
                : base(db, name, resultType, internalUnits)
            {
            }

            public AvgTxPulseTrainResult(
                InstrumentStateDatabase db, string name,
                PulseResultType resultType, ResultLimitInformation info)
                : base(db, name, resultType, info)
            {
            }

            #endregion
            /// <summary>
            /// Reached from the base constructor through Initialize, which is acceptable because it
            /// uses only its arguments.
            /// </summary>
            protected override ScalarResultCell CreateResultCell(InstrumentStateDatabase db,
                string name,
                ResultLimitInformation info,
                UnitsType internalUnits)
            {
                if (info == null)
                {
                    return new AvgTxScalarResultCell(db, name, internalUnits);
                }
                return new AvgTxScalarResultCell(db, name, info);
            }

            /// <summary>
            /// Shows a value only while its BaseUnits is a power unit; otherwise both ToStrings
            /// overloads return s_invalid instead of the formatted value.
            /// </summary>
            public class AvgTxScalarResultCell : ScalarResultCell
            {
                #region Private Data Members

                /// <summary>
                /// Static placeholder of two entries, the first being "--". The same array instance
                /// is returned to every caller of either overload.
                /// </summary>
                static string[] s_invalid = new string[] { "--", string.Empty };

                #endregion

                #region Construction

                public AvgTxScalarResultCell(InstrumentStateDatabase db,
                   string name, ResultLimitInformation info)
                    : base(db, name, info)
                {
                }

                public AvgTxScalarResultCell(InstrumentStateDatabase db,
                    string name, UnitsType internalUnits)
                    : base(db, name, internalUnits)
                {
                }

                #endregion

                #region public methods

                /// <summary>
                /// Falls back to the placeholder whenever the cell's own base units are not a power
                /// unit.
                /// </summary>
                public override string[] ToStrings()
                {
                    if (BaseUnits.IsPower())
                    {
                        return base.ToStrings();
                    }
                    return s_invalid;
                }

                /// <summary>
                /// Same rule as the parameterless overload; the prefix, mode and digits are ignored
                /// when the placeholder is returned.
                /// </summary>
                public override string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits)
                {
                    if (BaseUnits.IsPower())
                    {
                        return base.ToStrings(prefix, mode, numDigits);
                    }
                    return s_invalid;
                }

                #endregion

            }
        }

        #endregion
    }
}
