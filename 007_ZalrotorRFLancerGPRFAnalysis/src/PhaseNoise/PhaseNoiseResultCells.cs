/*
 * Builds and exposes the phase noise measurement's result cells: two dBc/Hz waveform traces and
 * six scalar results. The constructor stores the parameter cells and then runs Initialize.
 * CreateChildren builds each cell, sets how it is displayed and adds it as a child, taking the
 * trace settings from m_parameters.Traces. Callers read the results through explicit
 * IPhaseNoiseResults properties that return the stored fields.
 */
using System;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// A named block of result cells to contain all of the measurement results.
    /// </summary>
    public class PhaseNoiseResultCells : ResultCellsBase, IPhaseNoiseResults
    {
        /// <summary>
        /// Set only by CreateChildren; null until it has run.
        /// </summary>
        WaveformCell m_trace1;
        WaveformCell m_trace2;
        PowerScalarResultCell m_carrierPower;
        ScalarResultCell m_frequencyError;
        ScalarResultCell m_phaseNoise;
        ScalarResultCell m_totalJitter;
        ScalarResultCell m_randomJitter;
        ScalarResultCell m_residualFM;

        /// <summary>
        /// Needed by CreateChildren for the per-trace parameters.
        /// </summary>
        IPhaseNoiseParameters m_parameters;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PhaseNoiseResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, PhaseNoiseParameterCells parameters)
            : base(db, name, analysis)
        {
            m_parameters = parameters;

            // Runs after m_parameters is stored, so the guarded base initialization can proceed.
            Initialize();
        }

        /// <summary>
        /// Initializes the state associated with these result cells.
        /// </summary>
        protected override void Initialize()
        {
            // If Initialize runs before m_parameters is stored, it does nothing. CreateChildren
            // reads m_parameters.Traces, so it needs the field set first.
            if (m_parameters != null)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// This method is responsible for the creation of all of the Cells in this result instance.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Each trace passes its own result index to the limit information, so their
            // limit results stay distinct.
            m_trace1 = CreateTraceCell("trace1", m_parameters.Traces.Trace1, 0);
            this.AddChild(m_trace1);

            m_trace2 = CreateTraceCell("trace2", m_parameters.Traces.Trace2, 1);
            this.AddChild(m_trace2);

            // Carrier power uses a base unit of watts and is tied to the analysis power-units
            // setting; unlike the cells below, its save subsets are left unchanged.
            m_carrierPower = new PowerScalarResultCell(this.AnalysisParameters.PowerUnits, this.ISDB, "carrierPower", UnitsType.W);
            m_carrierPower.SetDisplayAttributes("Carrier Power");
            this.AddChild(m_carrierPower);

            m_frequencyError = new ScalarResultCell(this.ISDB, "frequencyError", UnitsType.Hz);
            m_frequencyError.SetDisplayAttributes(new DisplayAttributes("Frequency Error", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));
            // The |= adds the Reports subset and keeps whatever subsets the cell already belongs
            // to.
            m_frequencyError.SaveSubsetMembership |= SaveSubset.Reports;
            this.AddChild(m_frequencyError);

            m_phaseNoise = new ScalarResultCell(this.ISDB, "phaseNoise", UnitsType.dB);
            m_phaseNoise.SetDisplayAttributes(new DisplayAttributes("Phase Noise", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 4));
            m_phaseNoise.SaveSubsetMembership |= SaveSubset.Reports;
            this.AddChild(m_phaseNoise);

            m_totalJitter = new ScalarResultCell(this.ISDB, "totalJitter", UnitsType.s);
            // Jitter is always shown in femtoseconds rather than with an automatic prefix. The
            // same applies to random jitter.
            m_totalJitter.SetDisplayAttributes(new DisplayAttributes("Total Jitter", UnitsType.s, MetricPrefix.f, RoundMode.Significant, 4));
            m_totalJitter.SaveSubsetMembership |= SaveSubset.Reports;
            this.AddChild(m_totalJitter);

            m_randomJitter = new ScalarResultCell(this.ISDB, "randomJitter", UnitsType.s);
            m_randomJitter.SetDisplayAttributes(new DisplayAttributes("Random Jitter", UnitsType.s, MetricPrefix.f, RoundMode.Significant, 4));
            m_randomJitter.SaveSubsetMembership |= SaveSubset.Reports;
            this.AddChild(m_randomJitter);

            m_residualFM = new ScalarResultCell(this.ISDB, "residualFM", UnitsType.Hz);
            m_residualFM.SetDisplayAttributes(new DisplayAttributes("Residual FM", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));
            m_residualFM.SaveSubsetMembership |= SaveSubset.Reports;
            this.AddChild(m_residualFM);
        }

        #region IPhaseNoiseResults Members

        /// <summary>
        /// Gets result Trace 1
        /// </summary>
        /// <value>result Trace 1</value>
        IWaveformResult IPhaseNoiseResults.Trace1
        {
            // Explicit implementation, so these results are reachable only through an
            // IPhaseNoiseResults reference.
            get
            {
                return m_trace1;
            }
        }

        /// <summary>
        /// Gets result Trace 2
        /// </summary>
        /// <value>result Trace 2</value>
        IWaveformResult IPhaseNoiseResults.Trace2
        {
            get
            {
                return m_trace2;
            }
        }

        /// <summary>
        /// Gets the carrier power 
        /// </summary>
        IScalarResult IPhaseNoiseResults.CarrierPower
        {
            get
            {
                return m_carrierPower;
            }
        }

        /// <summary>
        /// Gets the frequency error 
        /// </summary>
        IScalarResult IPhaseNoiseResults.FrequencyError
        {
            get
            {
                return m_frequencyError;
            }
        }

        /// <summary>
        /// Gets the phase noise 
        /// </summary>
        IScalarResult IPhaseNoiseResults.PhaseNoise
        {
            get
            {
                return m_phaseNoise;
            }
        }

        /// <summary>
        /// Gets the total jitter 
        /// </summary>
        IScalarResult IPhaseNoiseResults.TotalJitter
        {
            get
            {
                return m_totalJitter;
            }
        }

        /// <summary>
        /// Gets the random jitter 
        /// </summary>
        IScalarResult IPhaseNoiseResults.RandomJitter
        {
            get
            {
                return m_randomJitter;
            }
        }

        /// <summary>
        /// Gets the residual FM 
        /// </summary>
        IScalarResult IPhaseNoiseResults.ResidualFM
        {
            get
            {
                return m_residualFM;
            }
        }

        #endregion

        /// <summary>
        /// Create a waveform result given a trace parameter set.
        /// </summary>
        private WaveformCell CreateTraceCell(string name, IPhaseNoiseTraceParameters traceParams, int resultIndex)
        {
            // The y axis shows dBc/Hz to two significant digits, labelled with the cell name, for
            // example "trace1".
            DisplayAttributes da = new DisplayAttributes(name, UnitsType.dBcPerHz, MetricPrefix.None, RoundMode.Significant, 2);
            // The resultIndex passed in, 0 or 1, keeps each trace's limit results separate under
            // the same measurement identifier.
            ResultLimitInformation resultLimitInfo = new ResultLimitInformation(PhaseNoiseMeasurement.Info.MeasurementIdentifier, PhaseNoiseMeasurement.Info.DisplayName, resultIndex, da);

            // The trace starts from an empty waveform whose internal units are Hz on x and dBc/Hz
            // on y.
            ExplicitXWaveform empty = new ExplicitXWaveform(0, false);
            empty.XUnitsInternal = UnitsType.Hz;
            empty.YUnitsInternal = UnitsType.dBcPerHz;

            WaveformCell waveform = new PhaseNoiseWaveformCell(this.ISDB,
                name, empty, null, traceParams, resultLimitInfo);

            waveform.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 2));
            // Feature searches on the trace use the analysis marker settings.
            waveform.SearchHelper = new BasicFeatureSearch(this.AnalysisParameters.Markers);
            return waveform;
        }
    }
}
