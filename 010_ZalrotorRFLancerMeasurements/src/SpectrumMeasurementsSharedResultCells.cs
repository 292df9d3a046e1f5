/*
 * Builds the array result for this shared results group: a power-versus-frequency trace for the
 * spectrogram line chosen by the shared parameter cells. The constructor stores those parameter
 * cells before calling Initialize, and Initialize does nothing while they are unset.
 * CreateChildren reads them to label the result and to tie the waveform cell to the selected
 * trace's parameters.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrumMeasurementsSharedResultCells : ResultCellsBase
    {
        private PowerWaveformCell m_selectedSpectrogramResult;

        private SpectrumMeasurementsSharedParameterCells m_paramCells = null;

        internal SpectrumMeasurementsSharedResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, SpectrumMeasurementsSharedParameterCells paramCells)
            : base(db, name, analysis)
        {
            m_paramCells = paramCells;
            Initialize();
        }

        public PowerWaveformCell SelectedSpectrogramTrace
        {
            get { return m_selectedSpectrogramResult; }
        }

        /// <summary>
        /// Any call made before the constructor assigns m_paramCells is skipped, which leaves
        /// initialization to the explicit call in the constructor.
        /// </summary>
        protected override void Initialize()
        {
            if (m_paramCells != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The result label is the selected trace parameters' short description. The axes span
            // 0 to 100e9 Hz in frequency and -100 to 100 dBm in power, and the limit info reuses
            // the y axis bounds.
            DisplayAttributes z = new DisplayAttributes(m_paramCells.SelectedSpectrogramTraceParameters.ShortDescription, UnitsType.dBm,
                 MetricPrefix.None, RoundMode.None, 0);
            ArrayResultDomain xAxis = new ArrayResultDomain(DomainAxis.Xaxis, "Frequency", UnitsType.Hz, 0, 100e9, MetricPrefix.Auto, RoundMode.None, 0, ReferencePosition.Left);
            ArrayResultDomain yAxis = new ArrayResultDomain(DomainAxis.Yaxis, "Power", UnitsType.dBm, -100, 100, MetricPrefix.None, RoundMode.Decimal, 2, ReferencePosition.Right);
            ResultLimitInformation info = new ResultLimitInformation(SpectrumAnalyzerMeasurement.MeasId, // measurement ID
                            SpectrumAnalyzerMeasurement.DisplayName, // measurement display name
                            1*10,	            // result number
                            z,			// result display attribute
                            ArrayLimitType.PowerVsFrequency,
                            yAxis.MinimumValue,  // y axis minimum
                            yAxis.MaximumValue, // y axis maximum
                            0,                  // default highlight status
                            xAxis, yAxis);
            // The waveform has implicit x values in Hz, and its y values start in dBm and go
            // through an AmplitudeConverter, so its y units can change with the power units
            // setting.
            ImplicitXSpectrumWaveform arrayData = new ImplicitXSpectrumWaveform(0, false);

            arrayData.InitializeDynamicYUnits(new AmplitudeConverter(), UnitsType.dBm);

            arrayData.XUnitsInternal = UnitsType.Hz;

            // The cell is named spectrogramTrace, places markers by frequency and takes the same
            // selected trace parameters that supplied the label.
            m_selectedSpectrogramResult = new PowerWaveformCell(AnalysisParameters.PowerUnits,
                                                                ISDB, "spectrogramTrace", arrayData, MarkerX.Frequency,
                                                                m_paramCells.SelectedSpectrogramTraceParameters,
                                                                info);
            m_selectedSpectrogramResult.SetXDisplayAttributes(new DisplayAttributes(string.Empty,
                UnitsType.Hz, MetricPrefix.Auto, RoundMode.Fixed, 0));
            // attach the FeatureSearch helper
            m_selectedSpectrogramResult.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(m_selectedSpectrogramResult);
        }
    }
}
