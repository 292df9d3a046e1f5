/*
 * Builds the pulse statistics traces from the results of the companion pulse measurement: a trend
 * with one value of the selected result per pulse, or an FFT of that result taken from the pulse
 * train results. ProcessResults stores the latest status and calls InternalProcessResults. That
 * method reads the pulse results, fills one of two waveforms and raises status conditions, then
 * writes readouts, traces and scaling inside a single ISDB transaction. Changes to result type,
 * pulse number, plot type or power units only set a flag, and the next Setup reprocesses with the
 * stored status. CreateCells relies on m_pulseMeasurement and m_notifyHelper, which Initialize
 * assigns before calling base.Initialize.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;
using PulseWrapperDLL = Zalrotor.RF.Lancer.PulseAnalysis;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// A measurement subsystem
    /// This provides all of the UI and processing controls for this measurement
    /// </summary>
    public class StatisticsMeasurement : PulseMeasurementBase, IStatisticsMeasurement
    {
        /// <summary>
        /// Set once in the static constructor; it is returned by MeasId and also used as the
        /// identifier inside s_info.
        /// </summary>
        static string s_measurementId;
        static MeasurementViewInformation s_info;

        /// <summary>
        /// Array of supported source types by this measurement
        /// </summary>
        private static Type[] s_supportSources = new Type[] { typeof( IRFInputSourceSettings ) };

        /// <summary>
        /// Kept only so CreateCells can pass it to the StatisticsCells constructor.
        /// </summary>
        IRSASystem m_system;

        /// <summary>
        /// Created in CreateCells; Parameters and Results dereference it, so they can only be used
        /// after CreateCells has run.
        /// </summary>
        StatisticsCells m_cells;
        PulseMeasurement m_pulseMeasurement;
        IPulseParameters m_pulseParameters;
        /// <summary>
        /// One-element array holding the FFT trace, built by SetMarkerTraces.
        /// </summary>
        IMarkerTrace[] m_markerTraces;
        /// <summary>
        /// Registered for disposal with MakeDisposable; each callback it drives only sets
        /// m_reprocessNeeded.
        /// </summary>
        IsdbNotifyHelper m_notifyHelper;
        /// <summary>
        /// Trend waveform, reused across records and resized with SetCount each time a trend is
        /// built.
        /// </summary>
        ImplicitXWaveform m_waveform;
        /// <summary>
        /// FFT waveform, filled in place by GetFFTTraceResult.
        /// </summary>
        ImplicitXWaveform m_fftWaveform;
        /// <summary>
        /// The result of the most recent ProcessResults call, kept as Invalid until the first
        /// record arrives; OK once a stop has completed the analysis.
        /// </summary>
        ProcessDataResult m_lastResult = ProcessDataResult.Invalid;
        /// <summary>
        /// Set by OnParamsForResultChanged and cleared in Setup after the reprocess has run.
        /// </summary>
        bool m_reprocessNeeded = false;
        /// <summary>
        /// Stays true until the first normally processed record, so that record always requests
        /// autoscaling.
        /// </summary>
        bool m_firstRecord = true;
        bool m_autoScaleNeeded = true;
        /// <summary>
        /// Nullable so the first Setup always counts as a result type change.
        /// </summary>
        PulseResultType? m_resultType = null;
        bool m_resultTypeChanged = false;
        PulseStatisticsPlotType m_plotType;
        /// <summary>
        /// Starts true so the first processed record autoscales even if Setup saw no plot type
        /// change.
        /// </summary>
        bool m_plotTypeChanged = true;

        internal static String MeasId
        {
            get { return s_measurementId; }
        }

        /// <summary>
        /// Static constructor
        /// </summary>
        static StatisticsMeasurement()
        {
            s_measurementId = "pulsestatistics";
            Icon icon = MeasurementBase.GetIcon( typeof( StatisticsView ),
                                           "Zalrotor.RF.Lancer.PulseAnalysis.Measurements.Statistics.HI.statistics.ico" );
            s_info = new MeasurementViewInformation( s_measurementId, 0, "Pulse Statistics", icon, false );
        }

        /// <summary>
        /// The information about the measurement.
        /// </summary>
        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        /// <summary>
        /// Initializes a new instance of the StatisticsMeasurement class.
        /// </summary>
        /// <param name="system"></param>
        public StatisticsMeasurement( IRSASystem system ) :
            base( system )
        {
            m_system = system;
            // Both waveforms start with zero points; InternalProcessResults or the FFT call sizes
            // them.
            m_waveform = new ImplicitXWaveform( 0, false );
            m_waveform.YUnitsInternal = UnitsType.None;

            m_fftWaveform = new ImplicitXWaveform( 0, false );
            m_fftWaveform.YUnitsInternal = UnitsType.None;
        }

        public IStatisticsParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public IStatisticsResults Results
        {
            get { return m_cells.ResultCells; }
        }

        /// <summary>
        /// We are enabled when pulse measurement is in normal mode
        /// </summary>
        public bool Enabled
        {
            // Depends only on the pulse measurement filter; m_pulseMeasurement is assigned in
            // Initialize, so this must not be read before then.
            get { return m_pulseMeasurement.Parameters.MeasurementFilter.Value == PulseMeasurementFilter.NoFilter; }
        }

        public override void ClearResults()
        {
            base.ClearResults();
            // Running with Invalid skips all result reading: the phase and Tx conditions are
            // cleared, trend readouts are set to -1, and both traces are invalidated. m_lastResult
            // is left as it was.
            this.InternalProcessResults( ProcessDataResult.Invalid, false );
        }

        /// <summary>
        /// This calls the controls internal Initialize method and then
        /// subscribes out to the ISDB change event
        /// </summary>
        /// <param name="analysis">The IAnalysis interface that contains this measurement</param>
        public override void Initialize( IAnalysis analysis )
        {
            // The as cast yields null when Implementation is not a PulseMeasurement, and
            // InternalProcessResults then returns at once.
            m_pulseMeasurement = this.Implementation as PulseMeasurement;
            MakeDisposable( m_notifyHelper = new IsdbNotifyHelper() );

            // Fetched before base.Initialize so the pulse parameters are available for the
            // subscriptions below.
            m_pulseParameters = MeasurementsFactory.GetPulseParameters( analysis );

            base.Initialize( analysis );

            // Changes to either the pulse result type or the pulse number only mark the trace for
            // reprocessing at the next Setup.
            m_notifyHelper.Add( m_pulseParameters.ResultType, OnParamsForResultChanged, false );
            m_notifyHelper.Add( m_pulseParameters.ZeroBasedPulseNumber, OnParamsForResultChanged, false );
            m_notifyHelper.Initialize();
        }

        protected override void CreateCells( InstrumentStateDatabase db, CompositeCell collection )
        {
            // Type.MeasurementIdentifier is the static "pulsestatistics" id, taken from s_info.
            m_cells = new StatisticsCells( m_system, db, Analysis, Type.MeasurementIdentifier, m_pulseMeasurement );
            collection.AddChild( m_cells.ParameterCells );
            collection.AddChild( m_cells.ResultCells );
            // The marker traces are taken from the result cells just created, so Traces stays null
            // until this runs.
            SetMarkerTraces( m_cells.ResultCells );

            // Plot type and power units use the same flag-only callback as the pulse parameters.
            m_notifyHelper.Add( m_cells.ParameterCells.PlotType, OnParamsForResultChanged, false );
            m_notifyHelper.Add( m_cells.ParameterCells.PowerUnits, OnParamsForResultChanged, false );
            m_notifyHelper.Initialize();
        }

        protected override ProcessDataResult ProcessResults( ProcessDataResult result )
        {
            // Stored so ReprocessResults and EnteringStoppedState can rebuild the trace later; the
            // status is returned unchanged.
            m_lastResult = result;
            InternalProcessResults( result, false );
            return result;
        }

        /// <summary>
        /// True indicates this measurement is primary
        /// </summary>
        public override bool Primary
        {
            get
            {
                return base.Primary;
            }
            set
            {
                base.Primary = value;
                // Becoming primary switches the pulse measurement to train results and turns off
                // all-pulses mode; clearing Primary changes neither setting.
                if( value )
                {
                    m_pulseMeasurement.Parameters.AllPulses.Value = false;
                    m_pulseMeasurement.Parameters.TrainResults.Value = true;
                }
            }
        }

        /// <summary>
        /// An array of marker traces
        /// </summary>
        public override IMarkerTrace[] Traces
        {
            get
            {
                return m_markerTraces;
            }
        }

        public override IMeasurementViewInformation Type
        {
            get { return StatisticsMeasurement.Information; }
        }

        public override void Setup()
        {
            base.Setup();

            PulseStatisticsPlotType plotType;
            PulseResultType resultType;
            // Reading both values inside one transaction gives a consistent pair of plot type and
            // result type.
            using( Sys.ISDB.BeginTransaction() )
            {
                plotType = m_cells.ParameterCells.PlotType.Value;
                resultType = m_cells.ParameterCells.ResultType.Value;
            }
            if( plotType != m_plotType )
            {
                m_plotTypeChanged = true;
            }

            m_plotType = plotType;
            // For example, the first Setup has m_resultType null, so it always flags a change;
            // later calls flag one only when the stored value differs.
            if( m_resultType == null || resultType != m_resultType.Value )
            {
                m_resultTypeChanged = true;
            }
            m_resultType = resultType;
            // The trend plot offers only minimum and maximum marker search, while other plot types
            // offer all capabilities.
            if( m_plotType == PulseStatisticsPlotType.Trend )
            {
                this.SetMarkerSearchSupport( AvailableMarkerCapabilities.MinimumMaximum );
            }
            else
            {
                this.SetMarkerSearchSupport( AvailableMarkerCapabilities.All );
            }

            // The reprocess runs after the cached types and change flags are updated, so it draws
            // the new plot type and the change flags trigger autoscaling.
            if( m_reprocessNeeded )
            {
                ReprocessResults();
                m_reprocessNeeded = false;
            }
        }

        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();

            // Stopping before analysis completes can leave a partial record, so the trace is
            // rebuilt from what is available: the stop completed the analysis.
            if( m_pulseMeasurement != null && m_pulseMeasurement.StopBeforeAnalysisComplete )
            {
                m_lastResult = ProcessDataResult.OK;
                ReprocessResults();
            }
        }

        private void SetMarkerTraces( IStatisticsResults results )
        {
            // Only the FFT trace is offered for markers; the as cast leaves the entry null if
            // TraceFft is not an IMarkerTrace.
            m_markerTraces = new IMarkerTrace[1];
            m_markerTraces[ 0 ] = results.TraceFft as IMarkerTrace;
        }

        private void InternalProcessResults( ProcessDataResult result, bool reprocess )
        {
            if( this.m_pulseMeasurement == null )
            {
                return;
            }
            // The out-of-memory condition is updated before the skip check, so it is refreshed
            // even for skipped records.
            MeasurementStatusCondition( (int)LancerPIErrors.PulseOutOfMemory, m_pulseMeasurement.OutOfMemory );

            //bool skip needs to be checked before any nested transactions or a deadlock can occur, if its called after
            if( m_pulseMeasurement.SkipThisRecord && !reprocess )
            {
                return;
            }

            // These defaults are what gets written when no trend data is built: -1 for both
            // readout pulse numbers and 0 for the trace result type.
            int pulseNumber = -1;
            int zeroPulseNumber = -1;
            AcquisitionTimeSpan ats = AcquisitionTimeSpan.InvalidTimeSpan;
            PulseResultType traceResultType = 0;
            double xMinimum = 0;
            double xScale = 0;
            bool runNormally = false;
            bool phaseInvalid = false;
            bool txInvalid = false;
            bool fftInvalid = false;
            bool fftFailed = false;

            // Index of the pulse whose time is nearest the trigger; it stays null when no pulse
            // has a time result.
            int? triggerPosition = null;

            if( result != ProcessDataResult.Invalid )
            {
                // Only OK and IncompleteRecord read pulse results; any other valid status keeps
                // the defaults.
                if( result == ProcessDataResult.OK || result == ProcessDataResult.IncompleteRecord )
                {
                    ats = m_pulseMeasurement.Results.AllPulsesTimeWindow.TimeSpan;

                    IPulseTrainResults trainResults = m_pulseMeasurement.Results.TrainResults;
                    ISinglePulseResultCollection resultArray = m_pulseMeasurement.Results.SinglePulseResultsArray;
                    int numOfResults = (int)m_pulseMeasurement.Results.TotalNumOfPulses.ValueDecimal;

                    phaseInvalid = resultArray.PulsePulsePhaseInvalid( m_pulseMeasurement.ResultType,
                                                                       m_pulseMeasurement.ZeroBasedPulseNumber );
                    // The pulse at zero-based number 0 is never flagged for a phase measurement
                    // location error.
                    if( m_pulseMeasurement.ZeroBasedPulseNumber == 0 )
                    {
                        phaseInvalid = false;
                    }
                    txInvalid = trainResults.AverageTxInvalid( m_pulseMeasurement.ResultType );

                    // Trend readouts are filled whenever there are pulses, even for an incomplete
                    // record or invalid Tx results.
                    if( m_plotType == PulseStatisticsPlotType.Trend && numOfResults > 0 )
                    {
                        pulseNumber = m_pulseMeasurement.PulseNumber;
                        zeroPulseNumber = m_pulseMeasurement.ZeroBasedPulseNumber;
                    }

                    // Traces are built only for a complete record with at least one pulse and
                    // valid Tx results; otherwise runNormally stays false.
                    if( !txInvalid && numOfResults > 0 && result == ProcessDataResult.OK )
                    {
                        runNormally = true;

                        switch( m_plotType )
                        {
                            case PulseStatisticsPlotType.Trend:
                                int pulseNumberMin = m_pulseMeasurement.PulseNumberMinimum;
                                // Example: PulseNumberMinimum 10 and 4 pulses give xMin 10 and
                                // xMax 13, so xScale is 3, which is the span rather than the
                                // spacing between points.
                                int count = numOfResults;

                                // With a single pulse, count 2 gives xMin 5 and xMax 6 for a
                                // minimum of 5, and both points take pulse index 0.
                                if( numOfResults == 1 )
                                {
                                    //Since ILANCE-873 fix, for discontinuous data on chart
                                    //we need to add an invalid data
                                    count = 2;
                                }

                                double xMin = pulseNumberMin;
                                double xMax = pulseNumberMin + ( count - 1 );

                                if( count >= 2 && xMin != xMax )
                                {
                                    m_waveform.SetCount( count );
                                    m_waveform.SetXScaling( xMin, xMax );

                                    WaveformPoint wp = new WaveformPoint();
                                    double dist = double.MaxValue;

                                    for( int i = 0; i < count; i++ )
                                    {
                                        int index = i;
                                        if( numOfResults == 1 )
                                        {
                                            index = 0;
                                        }

                                        // Fix problem accessing result when there is no Result object,
                                        // but Status says OK.                                       
                                        IScalarResult time = resultArray.GetResult( PulseResultType.Time, index );
                                        if( time != null )
                                        {
                                            // The strict less-than keeps the earlier index when
                                            // two pulse times are equally close to the trigger.
                                            double d = Math.Abs( m_pulseMeasurement.TriggerPosition - time.Value );
                                            if( d < dist )
                                            {
                                                triggerPosition = index;
                                                dist = d;
                                            }
                                        }

                                        IScalarResult scalar = resultArray.GetResult( m_pulseMeasurement.ResultType, index );
                                        // A missing or invalid scalar becomes
                                        // WaveformPoint.InvalidValue, which leaves a gap at that
                                        // pulse.
                                        float value = ( scalar == null || scalar.Status == ResultStatus.Invalid ) ? WaveformPoint.InvalidValue : (float) scalar.Value;
                                        // Minimum and maximum are set equal because each point
                                        // holds one value.
                                        wp.yMaximum = wp.yMinimum = value;
                                        m_waveform.SetPoint( i, wp );
                                    }

                                    xMinimum = xMin;
                                    xScale = xMax - xMin;
                                    m_cells.ParameterCells.ResultCells = m_cells.ResultCells;
                                    traceResultType = m_pulseMeasurement.ResultType;
                                }
                                break;

                            case PulseStatisticsPlotType.FFT:
                                // The call fills m_fftWaveform and outputs the x minimum and
                                // scale; any status other than the three handled leaves both FFT
                                // flags false.
                                FFTTraceResultStatus status = trainResults.GetFFTTraceResult( m_pulseMeasurement.ResultType, m_fftWaveform, out xMinimum, out xScale );
                                switch( status )
                                {
                                    case FFTTraceResultStatus.OK:
                                        m_cells.ParameterCells.ResultCells = m_cells.ResultCells;
                                        traceResultType = m_pulseMeasurement.ResultType;
                                        fftInvalid = false;
                                        fftFailed = false;
                                        break;
                                    case FFTTraceResultStatus.NotValid:
                                        fftFailed = false;
                                        fftInvalid = true;
                                        break;
                                    case FFTTraceResultStatus.Failed:
                                        fftFailed = true;
                                        fftInvalid = false;
                                        break;
                                }
                                break;
                        }
                    }
                }
            }

            // The phase condition is updated for every status, while the two FFT conditions change
            // only on OK and otherwise keep their previous state.
            MeasurementStatusCondition( (int)LancerPIErrors.PulsePhaseMeasLocErr, phaseInvalid );

            if( result == ProcessDataResult.OK )
            {
                MeasurementStatusCondition( (int)LancerPIErrors.PulseNoFFT, fftInvalid );
                MeasurementStatusCondition( (int)LancerPIErrors.PulseFFTNotEnoughPulses, fftFailed );
            }
            MeasurementStatusCondition( (int)LancerPIErrors.AvgTxNotValidForVoltsUnits, txInvalid );

            // All cell writes happen in one transaction, after the skip check noted above.
            using( Sys.ISDB.BeginTransaction() )
            {
                // Only set the pulse number if the plot type is a pulse trend
                if( m_plotType == PulseStatisticsPlotType.Trend )
                {
                    Results.ReadoutPulseNumber.SetValue( pulseNumber );
                    Results.ZeroBasedReadoutPulseNumber.SetValue( zeroPulseNumber );
                }

                Results.TraceResultType.SetValue( traceResultType );

                if( runNormally )
                {
                    if( triggerPosition.HasValue )
                    {
                        // The stored index is relative to the first pulse, so PulseNumberMinimum
                        // is added back; for example, index 2 with a minimum of 10 gives 12.
                        m_cells.ResultCells.TriggerPosition.SetValue( triggerPosition.Value +
                                                            m_pulseMeasurement.PulseNumberMinimum, ats );
                    }
                    else
                    {
                        m_cells.ResultCells.TriggerPosition.Invalidate();
                    }

                    Results.Trace.SetValue( m_waveform, ats );
                    if( result == ProcessDataResult.OK )
                    {
                        if( fftInvalid == false && fftFailed == false )
                        {
                            Results.TraceFft.SetValue( m_fftWaveform, ats );
                        }
                        else
                        {
                            Results.TraceFft.Invalidate();
                        }
                    }

                    // A first record or a change of plot type or result type requests autoscaling,
                    // and the request persists until an OK record performs it.
                    if( m_firstRecord || m_resultTypeChanged || m_plotTypeChanged )
                    {
                        m_autoScaleNeeded = true;
                    }
                    // Horizontal full scale is set only when a positive span was produced.
                    if( xScale > 0 )
                    {
                        m_cells.ParameterCells.SetHorizontalFullScale( xMinimum, xScale, true );
                    }
                    if( result == ProcessDataResult.OK && m_autoScaleNeeded )
                    {
                        m_cells.ParameterCells.VerticalAutoScale.Value = true;
                        m_cells.ParameterCells.HorizontalAutoScale.Value = true;

                        m_autoScaleNeeded = false;
                    }
                    m_firstRecord = false;
                    m_plotTypeChanged = false;
                    m_resultTypeChanged = false;

                }
                else
                {
                    // An incomplete record keeps the previous traces visible, while any other
                    // status clears them.
                    if( result != ProcessDataResult.IncompleteRecord )
                    {
                        Results.Trace.Invalidate();
                        Results.TraceFft.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Reprocess the trace results, used when the stop before analysis complete condition.
        /// </summary>
        private void ReprocessResults()
        {
            // Processes the results as the last record left them and bypasses SkipThisRecord.
            this.InternalProcessResults( m_lastResult, true );
            Results.ResultsReprocessed.Value = true;
        }

        private void OnParamsForResultChanged( object sender, EventArgs e )
        {
            // Only sets a flag; the reprocess itself happens in the next Setup.
            m_reprocessNeeded = true;
        }
    }
}
