/*
 * Holds the frequency overview's results: a spectrogram waveform cell and three time ranges
 * (analysis, spectrum and results) stored as LineRange values. Each range has a setter and an
 * event. The setter stores the value and calls Changed with that range's reason, and the event's
 * add and remove register handlers against the same reason. Setup is deferred until the parameter
 * cells are known, because the spectrogram cell is built from their spectrogram trace.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
	using System;

	using RSA = Zalrotor.RF.RSA.Server;
	using RSAS = Zalrotor.RF.RSA.Shared;


    public class FrequencyOverviewResultCells :
        Zalrotor.RF.Lancer.PluginsShared.ResultCellsBase,
        IFrequencyOverviewResultsInternal
    {
        /// <summary>
        /// Each member is a single distinct bit, so the three reasons can be told apart or
        /// combined. They are cast to RSA.ChangeReason wherever they are used.
        /// </summary>
        [Flags]
        public enum changeReason
        {
            AnalysisTimeRangeChanged = 0x20,
            SpectrumTimeRangeChanged = 0x40,
            ResultsTimeRangeChanged = 0x80,
        }

        FrequencyOverviewParameterCells m_paramCells;
        SpectrogramWaveformCell m_spectrogram;


        /// <summary>
        /// These hold the default LineRange until the matching Set method is first called.
        /// </summary>
        LineRange rangeAnalysis;
        LineRange rangeSpectrum;
        LineRange rangeResults;



        internal FrequencyOverviewResultCells(RSA.InstrumentStateDatabase db, string name, RSAS.IAnalysis analysis, FrequencyOverviewParameterCells paramCells)
            : base(db, name, analysis)
        {
            m_paramCells = paramCells;
            Initialize();
        }

        protected override void Initialize()
        {
            // The base constructor calls Initialize before m_paramCells is set; CreateChildren
            // reads m_paramCells.Traces, so setup waits for this constructor.
            if (m_paramCells != null)
            {
                base.Initialize();
            }
        }

        public ISpectrogramResult SpectrogramResult
        {
            get { return m_spectrogram; }
        }

        public LineRange AnalysisTimeRange
        {
            get { return this.rangeAnalysis; }
        }

        public LineRange SpectrumTimeRange
        {
            get { return this.rangeSpectrum; }
        }

        public LineRange ResultsTimeRange
        {
            get { return this.rangeResults; }
        }

        public event EventHandler AnalysisTimeRangeChanged
        {
            // The handler is registered only for the analysis reason, so it is tied to
            // SetAnalysisTimeRange and not to the other two setters.
            add { addEvent(value, (RSA.ChangeReason)changeReason.AnalysisTimeRangeChanged); }
            remove { removeEvent(value, (RSA.ChangeReason)changeReason.AnalysisTimeRangeChanged); }
        }

        public event EventHandler SpectrumTimeRangeChanged
        {
            add { addEvent(value, (RSA.ChangeReason)changeReason.SpectrumTimeRangeChanged); }
            remove { removeEvent(value, (RSA.ChangeReason)changeReason.SpectrumTimeRangeChanged); }
        }

        public event EventHandler ResultsTimeRangeChanged
        {
            add { addEvent(value, (RSA.ChangeReason)changeReason.ResultsTimeRangeChanged); }
            remove { removeEvent(value, (RSA.ChangeReason)changeReason.ResultsTimeRangeChanged); }
        }

        public void SetAnalysisTimeRange(LineRange range)
        {
            // Storing the range and raising the change happen inside one implicit transaction on
            // the state database. The other two setters follow the same pattern.
            using (ISDB.BeginImplicitTransaction())
            {
                this.rangeAnalysis = range;
                Changed((RSA.ChangeReason)changeReason.AnalysisTimeRangeChanged);
            }
        }

        public void SetSpectrumTimeRange(LineRange range)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                this.rangeSpectrum = range;
                Changed((RSA.ChangeReason)changeReason.SpectrumTimeRangeChanged);
            }
        }

        public void SetResultsTimeRange(LineRange range)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                this.rangeResults = range;
                Changed((RSA.ChangeReason)changeReason.ResultsTimeRangeChanged);
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // Set after base.CreateChildren so this value is what stays in place. It puts these
            // result cells in no save subset.
            SaveSubsetMembership = Zalrotor.RF.RSA.Shared.SaveSubset.None;
            // This reads m_paramCells, which is why Initialize skips setup until the constructor
            // has assigned it.
            m_spectrogram = new SpectrogramWaveformCell(ISDB, "frequencyOverview", FrequencyOverviewMeasurement.MeasId, m_paramCells.Traces.SpectrogramTrace);
            AddChild(m_spectrogram);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
        }

    }
}
