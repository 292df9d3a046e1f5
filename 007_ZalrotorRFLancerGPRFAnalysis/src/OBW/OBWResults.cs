/*
 * Builds the result cells of an occupied bandwidth measurement and exposes them through the
 * IOBWResults and IBWResult interfaces. OBWResultCells creates a spectrum trace, two BWResults
 * groups (OBW and x dB bandwidth), a frequency error cell and an actual RBW cell in
 * CreateChildren, and adds each one as a child. Each BWResults builds eight scalar cells whose
 * result ids run from its base to base+7. Both classes make Initialize do nothing until the
 * constructor has stored a field that child creation reads. The top-level collection depends on
 * the parameter cells' Reset and invalidates itself when Reset changes with a Start reason.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// A collection of result cells
    /// </summary>
    public class OBWResultCells : ResultCellsBase, IOBWResults
    {
        #region private attributes

        private PowerWaveformCell m_trace;
        private BWResults m_OBWResults;
        private BWResults m_xDBBWResults;
        private ScalarResultCell m_freqError;
        /// <summary>
        /// Supplies the trace parameters and the Reset parameter used for dependency and
        /// invalidation.
        /// </summary>
        private OBWParameterCells m_paramCells;
        private ScalarResultCell m_actualRbw;

        #endregion

        #region interface implementation

        /// <summary>
        /// These getters return the fields set in CreateChildren and give null before it has run.
        /// </summary>
        public IWaveformResult Trace { get { return m_trace; } }
        public IBWResult OBW { get { return m_OBWResults; } }
        public IBWResult xDBBW { get { return m_xDBBWResults; } }
        public IScalarResult FrequencyError { get { return m_freqError; } }
        public IScalarResult ActualResolutionBandwidth { get { return m_actualRbw; } }
        #endregion

        #region Constructor

        public OBWResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, OBWParameterCells parameters)
            : base(db, name, analysis)
        {
            m_paramCells = parameters;

            Initialize();
        }

        /// <summary>
        /// A null m_paramCells means the constructor body has not stored the parameters yet, as in
        /// any call made while the base constructor runs. Skipping base.Initialize then defers
        /// setup to the constructor's own call, because CreateChildren and CreateDependencies both
        /// read m_paramCells.
        /// </summary>
        protected override void Initialize()
        { 
            if (m_paramCells != null)
                base.Initialize();
        }

        #endregion

        #region Public Methods

        public override void CreateChildren()
        {
            base.CreateChildren();
            // Only the first trace parameter set is used, so Traces must hold at least one entry.
            // The trace takes result id 0.
            m_trace = CreateTraceCell("OBWTrace", m_paramCells.Traces.Traces[0], 0);
            AddChild(m_trace);

            // Each BWResults takes ids from its base up to base+7. With bases 1 and 10, OBW uses 1
            // to 8 and x dB BW uses 10 to 17. These stay clear of the trace (0) and the frequency
            // error (20). Keep these gaps if you add results.
            m_OBWResults = new BWResults(ISDB, "OBW", 1, Analysis);
            AddChild(m_OBWResults);

            m_xDBBWResults = new BWResults(ISDB, "x dB BW", 10, Analysis);
            AddChild(m_xDBBWResults);

            // Frequency error takes result id 20, above the 1 to 17 range of the two BWResults
            // groups. It shows four significant digits with an automatic metric prefix.
            ResultLimitInformation dAttr = new ResultLimitInformation(
                OBWMeasurement.Info.MeasurementIdentifier,
                OBWMeasurement.Info.DisplayName,
                20,
                new DisplayAttributes("Freq Error",
                    UnitsType.Hz,
                    MetricPrefix.Auto,
                    RoundMode.Significant,
                    4
            ));
            m_freqError = new ScalarResultCell(ISDB, "fErr", dAttr);
            // The |= keeps any save subsets the cell already has and adds OpaqueData.
            m_freqError.SaveSubsetMembership |= SaveSubset.OpaqueData;
            AddChild(m_freqError);

            // This cell is built without ResultLimitInformation, so unlike the others it gets no
            // result id; only a display name is set.
            m_actualRbw = new ScalarResultCell(ISDB, "actualRBW");
            m_actualRbw.SetDisplayAttributes("Actual RBW");
            AddChild(m_actualRbw);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Registers Reset as a dependency. Update then checks that same parameter's change
            // reason.
            MakeDependentOn(m_paramCells.Reset);
        }

        public override void Update()
        {
            base.Update();

            // Invalidate runs only when the database reports that Reset changed with a reason that
            // includes Start. Changes with other reasons leave the results as they are.
            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.Reset, ChangeReason.Start))
            {
                Invalidate();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds a dBm spectrum trace whose result id is resultIndex. The Y values are shown with
        /// no decimals, and the X axis is in Hz.
        /// </summary>
        private PowerWaveformCell CreateTraceCell(string name, ITraceParameters traceParams, int resultIndex)
        {
            DisplayAttributes dAttr = new DisplayAttributes(name,
                UnitsType.dBm,
                MetricPrefix.None,
                RoundMode.Decimal,
                0);

            ResultLimitInformation limits = new ResultLimitInformation(
                OBWMeasurement.Info.MeasurementIdentifier,
                OBWMeasurement.Info.DisplayName,
                resultIndex,
                dAttr);

            // X values are implicit, starting empty. The real frequency axis is set on the
            // waveform when data arrives.
            ImplicitXSpectrumWaveform waveform = new ImplicitXSpectrumWaveform(0, false);
            // The Y units are dynamic, starting in dBm, with an AmplitudeConverter for the
            // amplitude values.
            waveform.InitializeDynamicYUnits(new AmplitudeConverter(),
                UnitsType.dBm);
            waveform.XUnitsInternal = UnitsType.Hz;

            // The cell receives the analysis power units, the trace parameters and the limits.
            // MarkerX.Frequency sets the marker X quantity.
            PowerWaveformCell trace = new PowerWaveformCell(
                AnalysisParameters.PowerUnits,
                this.ISDB,
                name,
                waveform,
                MarkerX.Frequency,
                traceParams,
                limits);

            // The X axis is shown in Hz with an automatic prefix, no rounding mode and an empty
            // label.
            trace.SetXDisplayAttributes(new DisplayAttributes(string.Empty,
                UnitsType.Hz,
                MetricPrefix.Auto,
                RoundMode.None,
                0));

            // Marker searches on this trace go through BasicFeatureSearch, which is built on the
            // analysis marker settings.
            trace.SearchHelper = new BasicFeatureSearch(this.AnalysisParameters.Markers);

            return trace;
        }

        #endregion
    }

    /// <summary>
    /// A collection of result cells
    /// </summary>
    public class BWResults : ResultCellsBase, IBWResult
    {
        private ScalarResultCell m_bw;
        private PowerScalarResultCell m_refPwr;
        private ScalarResultCell m_leftFreq;
        private ScalarResultCell m_rightFreq;
        private PowerScalarResultCell m_leftLvlAbs;
        private PowerScalarResultCell m_rightLvlAbs;
        private ScalarResultCell m_leftLvlRel;
        private ScalarResultCell m_rightLvlRel;

        string m_displayName;
        /// <summary>
        /// -1 means the base is not yet set. Field initializers run before the base constructor, so
        /// any Initialize call made from there sees a negative value and is skipped.
        /// </summary>
        int m_resultIdBase = -1;

        /// <summary>
        /// name goes to the base constructor and into m_displayName, which begins each display
        /// label, for example "OBW Ref Power" or "x dB BW Bandwidth".
        /// </summary>
        public BWResults(InstrumentStateDatabase db, string name, int resultIdBase, IAnalysis analysis)
            : base(db, name, analysis)
        {
            m_resultIdBase = resultIdBase;
            m_displayName = name;

            Initialize();
        }

        protected override void Initialize()
        {
            // base.Initialize runs only after the constructor has stored a non-negative base. If a
            // negative resultIdBase is passed in, it never runs.
            if (m_resultIdBase >= 0)
                base.Initialize();
        }

        #region Public Methods

        /// <summary>
        /// Creates eight cells with ids base+0 through base+7 in this order: bandwidth, reference
        /// power, left and right frequency, left and right relative level, then left and right
        /// absolute level. With base 10, the bandwidth is id 10 and the right absolute level is id
        /// 17.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();
            ResultLimitInformation dAttr = new ResultLimitInformation(
                OBWMeasurement.Info.MeasurementIdentifier,
                OBWMeasurement.Info.DisplayName,
                m_resultIdBase,
                new DisplayAttributes(m_displayName + " Bandwidth",
                UnitsType.Hz,
                MetricPrefix.Auto,
                RoundMode.Significant,
                3
            ));
            // Bandwidth is shown with three significant digits and an automatic prefix.
            m_bw = new ScalarResultCell(ISDB, Name + "_bw", dAttr);
            m_bw.SaveSubsetMembership |= SaveSubset.OpaqueData;
            AddChild(m_bw);

            dAttr = new ResultLimitInformation(
                OBWMeasurement.Info.MeasurementIdentifier,
                OBWMeasurement.Info.DisplayName,
                m_resultIdBase+1,
                new DisplayAttributes(m_displayName + " Ref Power",
                UnitsType.dBm,
                MetricPrefix.None,
                RoundMode.Decimal,
                1
            ));
            // The display attributes give dBm with one decimal. The cell also receives
            // AnalysisParameters.PowerUnits.
            m_refPwr = new PowerScalarResultCell(AnalysisParameters.PowerUnits, ISDB, Name + "_refPwr", dAttr);
            m_refPwr.SaveSubsetMembership |= SaveSubset.OpaqueData;

            AddChild(m_refPwr);

            dAttr = new ResultLimitInformation(
                OBWMeasurement.Info.MeasurementIdentifier,
                OBWMeasurement.Info.DisplayName,
                m_resultIdBase + 2,
                new DisplayAttributes(m_displayName + " Frequency left",
                UnitsType.Hz,
                MetricPrefix.None,
                RoundMode.Significant,
                4
            ));
            // Edge frequencies are shown with four significant digits and no metric prefix.
            m_leftFreq = new ScalarResultCell(ISDB, Name + "_lFreq", dAttr);
            m_leftFreq.SaveSubsetMembership |= SaveSubset.OpaqueData;
            AddChild(m_leftFreq);

            dAttr = new ResultLimitInformation(
                OBWMeasurement.Info.MeasurementIdentifier,
                OBWMeasurement.Info.DisplayName,
                m_resultIdBase + 3,
                new DisplayAttributes(m_displayName + " Frequency right",
                UnitsType.Hz,
                MetricPrefix.None,
                RoundMode.Significant,
                4
            ));
            m_rightFreq = new ScalarResultCell(ISDB, Name + "_rFreq", dAttr);
            m_rightFreq.SaveSubsetMembership |= SaveSubset.OpaqueData;
            AddChild(m_rightFreq);

            dAttr = new ResultLimitInformation(
                OBWMeasurement.Info.MeasurementIdentifier,
                OBWMeasurement.Info.DisplayName,
                m_resultIdBase+4,
                new DisplayAttributes(m_displayName + " Level left",
                UnitsType.Percent,
                MetricPrefix.None,
                RoundMode.Decimal,
                1
            ));
            // Relative levels are in percent with one decimal. The absolute levels at base+6 and
            // base+7 use the same "Level left" and "Level right" labels, but in dBm.
            m_leftLvlRel = new ScalarResultCell(ISDB, Name + "_lLvlRel", dAttr);
            m_leftLvlRel.SaveSubsetMembership |= SaveSubset.OpaqueData;
            AddChild(m_leftLvlRel);

            dAttr = new ResultLimitInformation(
                OBWMeasurement.Info.MeasurementIdentifier,
                OBWMeasurement.Info.DisplayName,
                m_resultIdBase + 5,
                new DisplayAttributes(m_displayName + " Level right",
                UnitsType.Percent,
                MetricPrefix.None,
                RoundMode.Decimal,
                1
            ));
            m_rightLvlRel = new ScalarResultCell(ISDB, Name + "_rLvlRel", dAttr);
            m_rightLvlRel.SaveSubsetMembership |= SaveSubset.OpaqueData;
            AddChild(m_rightLvlRel);

            dAttr = new ResultLimitInformation(
                OBWMeasurement.Info.MeasurementIdentifier,
                OBWMeasurement.Info.DisplayName,
                m_resultIdBase + 6,
                new DisplayAttributes(m_displayName + " Level left",
                UnitsType.dBm,
                MetricPrefix.None,
                RoundMode.Decimal,
                1
            ));
            // The absolute-level cell names are literal strings with no Name prefix. OpaqueData is
            // assigned to SaveSubsetMembershipDontInherit here, rather than OR'd into
            // SaveSubsetMembership as for the cells above.
            m_leftLvlAbs = new PowerScalarResultCell(AnalysisParameters.PowerUnits, ISDB, "_lLvlAbs", dAttr);
            m_leftLvlAbs.SaveSubsetMembershipDontInherit = SaveSubset.OpaqueData;
            AddChild(m_leftLvlAbs);

            dAttr = new ResultLimitInformation(
                OBWMeasurement.Info.MeasurementIdentifier,
                OBWMeasurement.Info.DisplayName,
                m_resultIdBase + 7,
                new DisplayAttributes(m_displayName + " Level right",
                UnitsType.dBm,
                MetricPrefix.None,
                RoundMode.Decimal,
                1
            ));
            m_rightLvlAbs = new PowerScalarResultCell(AnalysisParameters.PowerUnits, ISDB, "_rLvlAbs", dAttr);
            m_rightLvlAbs.SaveSubsetMembershipDontInherit = SaveSubset.OpaqueData;
            AddChild(m_rightLvlAbs);

            
        }

        #endregion


        #region IBWResult Members

        /// <summary>
        /// These getters return the cells created in CreateChildren and give null before it runs.
        /// </summary>
        public IScalarResult Bandwidth { get { return m_bw; } }
        public IScalarResult ReferencePower { get { return m_refPwr; } }

        public IScalarResult LeftFrequency { get { return m_leftFreq; } }
        public IScalarResult RightFrequency { get { return m_rightFreq; } }

        public IScalarResult LeftLevelAbsolute { get { return m_leftLvlAbs; } }
        public IScalarResult RightLevelAbsolute { get { return m_rightLvlAbs; } }

        public IScalarResult LeftLevelRelative { get { return m_leftLvlRel; } }
        public IScalarResult RightLevelRelative { get { return m_rightLvlRel; } }

        #endregion
    }
}
