using System;
using System.Collections.Generic;
using System.Drawing;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
  /// <summary>
  /// Class for the CCDF measurement.
  /// </summary>
  internal class CCDFMeasurement : MeasurementBase, ICCDFMeasurement
  {
    #region Fields

    /// <summary>
    /// These static fields are filled once in the static constructor and shared by every instance.
    /// </summary>
    private static string s_measurementId;
    private static MeasurementViewInformation s_info;
    private static Type[] s_supportSources;
    private IQArray m_iq = new IQArray();
    private IsdbNotifyHelper m_notifyHelper = null;
    /// <summary>
    /// Placeholder rate until the first record provides the real sampling frequency.
    /// </summary>
    private double m_samplingFrequency = 1.0e6;
    private AcquisitionTimeSpan m_acqTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;

    // DSPL
    CCDFAnalyzerDSP m_dsplCCDF = null;      // DSPL CCDF measurement 

    // State information for CCDF accumulation in the measurement
    ExplicitXWaveform m_waveform;
    ExplicitXWaveform m_waveformGaussian;   // Auto-scaling time axis.
    private ILancerAnalysisParameters m_lancerAnalysisParams;
    private double m_actualAcqSpan;
    /// <summary>
    /// Number of leading samples to discard while the filters settle.
    /// </summary>
    private int m_filterChargeTime;         // settling time of necessary filters.
    private double m_startReference = 0;
    /// <summary>
    /// Running totals since the last reset. They are compared against m_userReqMeasTime to decide
    /// when the results are complete.
    /// </summary>
    private double m_totalCCDFAccumulatedSamples;
    private double m_totalCCDFAccumulatedTime;
    private double m_userReqMeasTime;
    private double m_sentToAnLength;
    private double m_anLengthForTotalTime;
    private double m_anLengthForSingleAndCont;
    private int m_minimumAnalysisSample;
    /// <summary>
    /// The number of samples a single record sends to the DSP. It is fractional because it comes
    /// from time × frequency.
    /// </summary>
    private double m_IQSizeToBeAccumulatedByDSPL;

    /// <summary>
    /// Set by SetupSource when the DSP rejects the span. While set, every record is ignored.
    /// </summary>
    bool m_setupFailure = false;
    double m_span;
    private IRSASystem m_system;
    private CCDFCells m_cells = null;           // The measurement's data cells.

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor for the measurement.
    /// </summary>
    public CCDFMeasurement(IRSASystem system)
      : base(system)
    {
      // Defaults: 1 ms per acquisition for Single and Continuous, 20 ms for TotalTime, and at
      // least 20 analysis samples.
      m_system = system;
      // Initialize state variables
      m_userReqMeasTime = 1.0e-3;
      m_filterChargeTime = 0;
      m_totalCCDFAccumulatedSamples = 0.0;
      m_totalCCDFAccumulatedTime = 0.0;
      m_anLengthForSingleAndCont = 1.0e-3;
      m_anLengthForTotalTime = 20.0e-3;
      m_minimumAnalysisSample = 20;

      // Create the output waveform objects. Their Y holds the DSP's probabilities in percent
      // (CCDFResultsBlk.yData); the result traces convert them to dB for the plot.
      m_waveform = new ExplicitXWaveform(0, false);
      m_waveform.XUnitsInternal = UnitsType.Percent;
      m_waveform.YUnitsInternal = UnitsType.Percent;
      m_waveformGaussian = new ExplicitXWaveform(0, false);
      m_waveformGaussian.XUnitsInternal = UnitsType.Percent;
      m_waveformGaussian.YUnitsInternal = UnitsType.Percent;
    }

    /// <summary>
    /// Runs once per type, so the id, the supported source list and the icon are shared by all
    /// instances.
    /// </summary>
    static CCDFMeasurement()
    {
      // Initialize the measurement information.
      s_measurementId = "ccdf";
      // Create LoadableType array that identifies the list of sources that are supported by this measurement
      s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };

      // The resource name has to match the embedded icon's manifest name exactly, or the icon will
      // not load.
      Icon image = GetIcon(typeof(CCDFView), "Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.CCDF.HI.ccdf.ico");
      s_info = new MeasurementViewInformation(s_measurementId, 0,
        "CCDF", image, false);
    }
    #endregion

    #region Properties

    /// <summary>
    /// Returns the information about this measurement.
    /// </summary>
    internal static MeasurementViewInformation Information
    {
      get { return s_info; }
    }

    /// <summary>
    /// Returns the measurement identifier for this measurement
    /// </summary>
    internal static string MeasId
    {
      get { return s_measurementId; }
    }

    /// <summary>
    /// Returns the information about this measurement.
    /// </summary>
    public override IMeasurementViewInformation Type
    {
      get { return Information; }
    }

    /// <summary>
    /// List of types of sources that this measurement supports
    /// </summary>
    public override Type[] SupportedSourcesSettings
    {
      get { return s_supportSources; }
    }

    /// <summary>
    /// Delta capablities supported by this measurement.
    /// </summary>
    /// <remarks>Sub classes of markers can return true to enable DeltaMarker searching capabilities</remarks>
    protected override AvailableMarkerCapabilities MarkerSearchSupport
    {
      get
      {
        return AvailableMarkerCapabilities.Delta;
      }
    }

    /// <summary>
    /// Accessor for the measurements parameters.
    /// </summary>
    public ICCDFParameters Parameters
    {
      get { return m_cells.ParameterCells; }
    }

    /// <summary>
    /// Accessor for the measurements results.
    /// </summary>
    public ICCDFResults Results
    {
      get { return m_cells.ResultCells; }
    }
    #endregion

    #region Methods
    public override void Initialize(IAnalysis analysis)
    {
      // Set statusConditions
      InitializeMeasurementStatus();
      // The DSP object and the notify helper are created here, not in the constructor.
      // CreateCells, called from base.Initialize, depends on m_notifyHelper, so this order must be
      // kept.
      MakeDisposable(m_dsplCCDF = new CCDFAnalyzerDSP());
      MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());
      base.Initialize(analysis);

      // Stays null if the analysis does not provide Lancer parameters. Later code dereferences it
      // without checking.
      m_lancerAnalysisParams = (analysis.SystemParameters) as ILancerAnalysisParameters;

    }

    /// <summary>
    /// Function that resets all Traces
    /// </summary>
    public override void ResetTraces()
    {
      base.ResetTraces();
      Results.Trace1.Invalidate();
      Results.Trace2.Invalidate();
      Results.Trace3.Invalidate();
      // true means the stored results are not cleared. The traces above were already invalidated.
      ResetCCDFAccumulation(true);
    }

    /// <summary>
    /// Called by Lancer Analysis framework when setting the measurement up based on the user's configuration.
    /// </summary>
    public override void Setup()
    {
      base.Setup();
      SetupSource();
    }

    /// <summary>
    /// Called by the framework to add sources
    /// </summary>
    public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
    {
      base.AddSource(source, sourceSettings);

      IRFInputSourceSettings rfSettings = GetRFSettings();
    }

    /// <summary>
    /// Initializes the measurement's database cells 
    /// </summary>
    protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
    {
      // The cells must exist before Parameters or Results are used, because both dereference
      // m_cells.
      m_cells = new CCDFCells(m_system, db, Analysis, this.Type.MeasurementIdentifier);
      collection.AddChild(m_cells.ParameterCells);
      collection.AddChild(m_cells.ResultCells);
      // A change to ResetAccumulating clears the accumulation and the results through
      // ResetAccumulatingChanged.
      m_notifyHelper.Add(m_cells.ParameterCells.ResetAccumulating, new EventHandler(this.ResetAccumulatingChanged));
      m_notifyHelper.Initialize();
    }

    /// <summary>
    /// Initializes the status conditions of the measurement.
    /// </summary>
    private void InitializeMeasurementStatus()
    {
      InitializeMeasurementStatusConditions(new StatusConditionInformation[0]);
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Perform the measurement
    /// </summary>
    /// <param name="dataSourceType">Type of data source</param>
    /// <param name="dataSourceIndex">Index into the data source array</param>
    /// <param name="recordSets">record collection to process.</param>
    /// <param name="recordInfo">information about the records collected.</param>
    /// <param name="singleShot">single shot acquisition mode?</param>
    /// <param name="recordSet">final processing buffer?</param>
    /// <param name="lastInRecordSet">indicates if this is the last record in the record set.</param>
    /// <returns>Enum indicating if updated results are available</returns>
    protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets,
      IRecordInformation recordInfo, Boolean singleShot, Boolean recordSet,
      out Boolean lastInRecordSet)
    {
      ProcessDataResult retVal = ProcessDataResult.MoreDataNeeded;
      lastInRecordSet = false;
      // m_span limits the extracted IQ to the measurement bandwidth.
      IIQData iqData = base.GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_span);
      if (iqData == null)
      {
        return retVal;
      }

      // Setup was rejected, so no data is analysed until the next Setup.
      if (m_setupFailure == true)
      {
        return retVal;
      }

      IRFInputDataSettings dataSettings = iqData.GetDataSettingsObject() as IRFInputDataSettings;
      if (dataSettings == null)
      {
        return retVal;
      }

      int acqLengthSamples = (int)dataSettings.AcquisitionSamples;
      m_samplingFrequency = dataSettings.SamplingFrequency;
      // A zero rate would make the 1/f sampling interval below infinite.
      if (m_samplingFrequency == 0)
      {
        return retVal;
      }

      // Setup the DSP object with the begin sampling instance
      SetupDSPL(m_samplingFrequency);

      // Setup the DSP objects
      int acqStartSamples, analysisStartSamples, analysisLengthSamples, analysisLengthSymbols;
      // acqLengthSamples is passed in as the number of samples available and is overwritten with
      // the window length.
      if (GetDataWindows(iqData, 1 / m_samplingFrequency, acqLengthSamples, out acqStartSamples,
        out acqLengthSamples, out analysisStartSamples, out analysisLengthSamples, out analysisLengthSymbols))
      {
        bool setupError = false;
        string analysisFailureMessage = null;
        try
        {
          // Send the Data to the DSPLs
          int totalNumberOfSamples = analysisStartSamples + (int)GetIQLengthForDSPLToAnalyze(1 / m_samplingFrequency, analysisLengthSamples);
          iqData.GetData(acqStartSamples, totalNumberOfSamples, m_iq);

          // A short read is skipped without any error and the totals do not advance.
          if(m_iq.Count == totalNumberOfSamples)
          {
             m_dsplCCDF.Apply(m_iq);
          }
          else
          {
             return retVal;
          }

        }
        catch (DSPLWrapperException exception)
        {
          analysisFailureMessage = exception.Message;
          setupError = true;
        }
        // Called on success too, so that an earlier DSP error condition is cleared.
        MeasurementStatusCondition(CCDFStatusInfo.DspCcdfAnalysis, setupError, analysisFailureMessage);
        if (!setupError)
        {
          // This also adds this record's size to the running totals.
          bool fullResults = StopCCDFAccumulation(m_samplingFrequency);

          // Only really valid if this is the last record in the set
          if (this.m_totalCCDFAccumulatedSamples == m_IQSizeToBeAccumulatedByDSPL)
          {
            m_acqTimeSpan.TimeReference = iqData.Timestamp;
            m_acqTimeSpan.RecordSetId = iqData.RecordSetID;
            m_acqTimeSpan.RecordId = iqData.ID;
          }
          else
          {
            m_acqTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
          }

          // Process the results and set them in the database
          ProcessResults(fullResults);

          // Only a complete accumulation marks the record set as finished and restarts for the
          // next pass.
          if (fullResults)
          {
            retVal = ProcessDataResult.ResultsUpdated;
            lastInRecordSet = true;

            // Need to reset and start accumulating for the next full results
            ResetCCDFAccumulation(fullResults);
          }
          else
          {
            retVal = ProcessDataResult.ResultsPartialUpdate;
          }
        }
      }
      return retVal;
    }

    #endregion

    #region Update Results

    /// <summary>
    /// Internal helper that calculates the final results and sets them in the database
    /// </summary>
    private void ProcessResults(bool fullResults)
    {
      double avgPower            = ScalarResult.InvalidValue;
      double avgPercent          = ScalarResult.InvalidValue;
      double peakToAvgratio      = ScalarResult.InvalidValue;
      double SixFactoryPointAt10Percent = ScalarResult.InvalidValue;
      double SixFactoryPointAt1Percent = ScalarResult.InvalidValue;
      double SixFactoryPointAt01Percent = ScalarResult.InvalidValue;
      double SixFactoryPointAt001Percent = ScalarResult.InvalidValue;
      double SixFactoryPointAt0001Percent = ScalarResult.InvalidValue;
      double SixFactoryPointAt00001Percent = ScalarResult.InvalidValue;

      CCDFResultsBlk ccdfResultsBlk = new CCDFResultsBlk();

      // get the measurement results
      this.m_dsplCCDF.GetCCDFResults(ccdfResultsBlk);

      // Set the CCDF results
      WaveformPoint point;
      point = new WaveformPoint();

      // Store to waveform the measured data
      int totalNumberOfXvalues = ccdfResultsBlk.xData.Count;
      int intTotalCCDFArrayLimit = 0;
      int valIndex = 0;

      // if the array returns the last Y value is 0 we will stop at one index previous to that.
      for(valIndex = 0; valIndex < totalNumberOfXvalues; valIndex++)
      {
         // Stops at the first probability that is zero or negative. Such points cannot be drawn on
         // a logarithmic axis, and anything after them is dropped.
         if(ccdfResultsBlk.yData[valIndex] <= 0.0)
         {
            break;
         }
         intTotalCCDFArrayLimit = intTotalCCDFArrayLimit + 1;
      }
      m_waveform.SetCount(intTotalCCDFArrayLimit);
      for (int index = 0; index < intTotalCCDFArrayLimit; index++)
      {
        point.x = ccdfResultsBlk.xData[index];
        point.yMaximum = point.yMinimum = ccdfResultsBlk.yData[index];
        m_waveform.SetPoint(index, point);
      }


      // Set the data of the Gauss measurement into the waveform with the axis auto scaled
        this.m_dsplCCDF.GetGaussianReference();
        // Init ccdfGaussResultsBlk
        CCDFGaussRefBlk ccdfGaussResultsBlk = new CCDFGaussRefBlk();

      // get the measurement results
      this.m_dsplCCDF.GetGaussRefResults(ccdfGaussResultsBlk);

      // The same truncation rule is applied to the Gaussian reference curve.
      totalNumberOfXvalues = ccdfGaussResultsBlk.xData.Count;
      intTotalCCDFArrayLimit = 0;

      // if the array returns the last Y value is 0 we will stop after reaching that index.
      for (valIndex = 0; valIndex < totalNumberOfXvalues; valIndex++)
      {
         if (ccdfGaussResultsBlk.yData[valIndex] <= 0.0)
         {
            break;
         }
         intTotalCCDFArrayLimit = intTotalCCDFArrayLimit + 1;
      }
      m_waveformGaussian.SetCount(intTotalCCDFArrayLimit);

      for (int index = 0; index < intTotalCCDFArrayLimit; index++)
      {
         point.x = ccdfGaussResultsBlk.xData[index];
         point.yMaximum = point.yMinimum = ccdfGaussResultsBlk.yData[index];
         m_waveformGaussian.SetPoint(index, point);
      }

      float measuredResult;
      measuredResult = ccdfResultsBlk.GetResultValue("Avg");
      // -999 is the DSP's "no value" marker. The result then stays at ScalarResult.InvalidValue.
      if (measuredResult != -999.0f)
      {
        avgPower = measuredResult;
      }

      measuredResult = ccdfResultsBlk.GetResultValue("avePwrProb");
      if (measuredResult != -999.0f)
      {
        avgPercent = measuredResult;
      }

      measuredResult = ccdfResultsBlk.GetResultValue("PkAvg");
      if (measuredResult != -999.0f)
      {
        peakToAvgratio = measuredResult;
      }

      // Each variable is filled from the enum member whose name counts its decades below 100%,
      // e.g. the 10% result from At1Percent. This mapping has to be kept consistent with the Tabular fields below.
      measuredResult = ccdfResultsBlk.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.CCDFSixFactoryPointAt1Percent);
      if (measuredResult != -999.0f)
      {
        SixFactoryPointAt10Percent = measuredResult;
      }

      measuredResult = ccdfResultsBlk.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.CCDFSixFactoryPointAt01Percent);
      if (measuredResult != -999.0f)
      {
        SixFactoryPointAt1Percent = measuredResult;
      }

      measuredResult = ccdfResultsBlk.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.CCDFSixFactoryPointAt001Percent);
      if (measuredResult != -999.0f)
      {
        SixFactoryPointAt01Percent = measuredResult;
      }

      measuredResult = ccdfResultsBlk.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.CCDFSixFactoryPointAt0001Percent);
      if (measuredResult != -999.0f)
      {
        SixFactoryPointAt001Percent = measuredResult;
      }

      measuredResult = ccdfResultsBlk.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.CCDFSixFactoryPointAt00001Percent);
      if (measuredResult != -999.0f)
      {
        SixFactoryPointAt0001Percent = measuredResult;
      }

      measuredResult = ccdfResultsBlk.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.CCDFSixFactoryPointAt000001Percent);
      if (measuredResult != -999.0f)
      {
        SixFactoryPointAt00001Percent = measuredResult;
      }

      // Store the back into the measurement results container. Buffered it until update is done
      using (Sys.ISDB.BeginTransaction())
      {
        // The trace is written when it is active, or when it is not frozen.
        if (this.Parameters.Traces.Trace1.Active.Value || !this.Parameters.Traces.Trace1.FreezeInView.Value)
        {
          this.Results.Trace1.SetValue(this.m_waveform, m_acqTimeSpan, fullResults);
        }
        if (this.Parameters.Traces.Trace2.Active.Value || !this.Parameters.Traces.Trace2.FreezeInView.Value)
        {
          this.Results.Trace2.SetValue(this.m_waveform, m_acqTimeSpan, fullResults);
        }

        // Store the gassuian reference data
        this.Results.Trace3.SetValue(this.m_waveformGaussian, m_acqTimeSpan, fullResults);

        this.Results.AveragePower.SetValue(avgPower, m_acqTimeSpan, UnitsType.dBm, fullResults);
        this.Results.AveragePercent.SetValue(avgPercent, m_acqTimeSpan, fullResults);
        this.Results.PeakToAverage.SetValue(peakToAvgratio, m_acqTimeSpan, fullResults);

        this.Results.Tabular10Percent.SetValue(SixFactoryPointAt10Percent, m_acqTimeSpan, fullResults);
        this.Results.Tabular1Percent.SetValue(SixFactoryPointAt1Percent, m_acqTimeSpan, fullResults);
        this.Results.Tabular0Point1Percent.SetValue(SixFactoryPointAt01Percent, m_acqTimeSpan, fullResults);
        this.Results.Tabular0Point01Percent.SetValue(SixFactoryPointAt001Percent, m_acqTimeSpan, fullResults);
        this.Results.Tabular0Point001Percent.SetValue(SixFactoryPointAt0001Percent, m_acqTimeSpan, fullResults);
        this.Results.Tabular0Point0001Percent.SetValue(SixFactoryPointAt00001Percent, m_acqTimeSpan, fullResults);
        // All results are committed in one transaction, so viewers never see a partial update.
        this.Results.ResultsAreValid.Value = true;
      }
    }

    #endregion

    #region Setup helpers

    /// <summary>
    /// Helper function that sets up the source.
    /// </summary>
    private void SetupSource()
    {
      SourceInterfaces rfSource = GetSource(typeof(IRFInputSourceSettings));
      if (rfSource != null)
      {
        IRFInputSourceSettings sourceSettings = rfSource.Settings as IRFInputSourceSettings;

        // Get the values required to setup the source. 
        double centerFreq = base.SystemParameters.MeasurementFrequency.Value;
        // The requested bandwidth; the actual acquisition span may be narrower.
        m_span = Parameters.MeasurementBandwidth.Value;
        double requestedSampleFreq = 0.0;
        double filterChargeTime;

        sourceSettings.GetSampleFreqAndSpanLimit(m_span, centerFreq,
          out requestedSampleFreq,
          out m_actualAcqSpan,
          out filterChargeTime);

        // Determine if the current span and frequency is sufficient.
        m_setupFailure = false;
        string analysisFailureMessage = null;
        // The smaller of the requested and achievable spans is passed to the DSP, which stores
        // its filter charge time, in samples, in m_filterChargeTime.
        DSPLCcdfSetupReturn result = SufficiencyOfCurrentSpanByDSPL(centerFreq, requestedSampleFreq, Math.Min(m_span, m_actualAcqSpan),
          m_span, m_filterChargeTime, analysisFailureMessage);
        if (result == DSPLCcdfSetupReturn.OutOfRange)
        {
          m_setupFailure = true;
        }
        MeasurementStatusCondition(CCDFStatusInfo.DspCcdfSetup, m_setupFailure, analysisFailureMessage);

        // Setup the length
        SetAnalysisLengthFromSamplingInterval(1 / requestedSampleFreq);

        // The source settings are still written when setup fails, so the acquisition can go on.
        sourceSettings.CenterFrequency.Value = centerFreq;
        sourceSettings.Span.Value = m_span;
        sourceSettings.MultipleAcquisitions.Value = false;
        sourceSettings.DitherControl.Value = DitherControl.On;
      }
    }

    /// <summary>
    /// Helper function that sets up the DSP object for the given sampling frequency.
    /// </summary>
    /// <param name="samplingFrequency">sampling frequency of the data.</param>
    private void SetupDSPL(double samplingFrequency)
    {
    }

    /// <summary>
    /// Helper function that determines the data windows appropriate for the record.
    /// </summary>
    /// <param name="record">record to use to determine data windows.</param>
    /// <param name="samplingInterval">Sampling interval of the data in record</param>
    /// <param name="numSamplesAvailable">how many samples are available to analyze.</param>
    /// <param name="acqStartSamples">The start sample of the acquisition window.</param>
    /// <param name="acqLengthSamples">The length of the acquisition window.</param>
    /// <param name="analysisStartSamples">The start sample of the analysis window.</param>
    /// <param name="analysisLengthSamples">The length of the analysis window.</param>
    /// <param name="analysisLengthSymbols">How many symbols to analyze.</param>
    /// <returns>true if we could determine the data window, false otherwise.</returns>
    private bool GetDataWindows(IRecord record, double samplingInterval, int numSamplesAvailable, out int acqStartSamples,
      out int acqLengthSamples, out int analysisStartSamples, out int analysisLengthSamples, out int analysisLengthSymbols)
    {
      // m_filterChargeTime samples are discarded at the start, and at least
      // m_minimumAnalysisSample samples must remain.
      bool success = false;
      int analysisStart;

      // Get how many samples we need to thow away at the beginning of anys blocks.
      int pull_in = m_filterChargeTime;

      bool overFlow;
      double acqStartTime;
      success = base.GetAnalysisWindow(record, samplingInterval, numSamplesAvailable,
        pull_in, m_minimumAnalysisSample, -1, out acqStartSamples, out acqLengthSamples,
        out analysisStartSamples, out analysisLengthSamples, out analysisStart, out analysisLengthSymbols, out overFlow, out acqStartTime);

      if (success == true)
      {
        // Save the acquisition start time so that it can be used later for the acq time span
        m_acqTimeSpan.Start = acqStartTime;

        // Save the start time in samples
        m_startReference = analysisStart * samplingInterval;
      }

      // Raised whenever the record was too short for the requested length, and cleared otherwise.
      MeasurementStatusCondition(CCDFStatusInfo.InsufficientInputForAnalysisLength, overFlow);

      return success;
    }

    /// <summary>
    /// Helper to set up length settings based on sampling interval or based on bandwidth if not inside
    /// of acquisition sample
    /// </summary>
    private void SetAnalysisLengthFromSamplingInterval(double samplingInterval)
    {
      double bitRate = m_lancerAnalysisParams.MeasurementFrequency.Value;
      double bw = Parameters.MeasurementBandwidth.Value;

      m_userReqMeasTime = this.Parameters.MeasTime.Value;

      // Single and Continuous acquire 1 ms per shot. TotalTime acquires 20 ms per shot and
      // accumulates over several shots.
      if (this.Parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.Single)
      {
        m_sentToAnLength = m_anLengthForSingleAndCont;
      }
      else if (this.Parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.Continuous)
      {
        m_sentToAnLength = m_anLengthForSingleAndCont;
      }
      else
      {
        m_sentToAnLength = m_anLengthForTotalTime;
      }

      // Extract the filter charge time
      int filterDelaySamples = m_filterChargeTime;

      // Set the length in time.
      base.SetAnalysisLength(m_sentToAnLength, filterDelaySamples * samplingInterval);
    }

    /// <summary>
    /// Helper function that resets the accumulation.
    /// </summary>
    /// <param name="stop">indicates whether to stop measurement (control).</param>
    private void ResetCCDFAccumulation(bool stop)
    {
      // Reset failures are ignored so that the counters still get cleared. OutOfMemory is the only
      // exception that escapes.
      try
      {
        this.m_dsplCCDF.Reset();
  
      }
      catch (Exception ex)
      {

        // ignore others
        if (ex is OutOfMemoryException)
        {
          throw;      // just rethrow
        }
      }
      m_totalCCDFAccumulatedSamples = 0;
      m_totalCCDFAccumulatedTime = 0;

      // This will reset and get set from the GUI if changed
      using (Sys.ISDB.BeginTransaction())
      {
        this.m_userReqMeasTime = Parameters.MeasTime.Value;
      }

      // When stop is true (a full result was just published or the traces were reset), the
      // existing results are left in place.
      if (!stop)
      {
        // Cancel any results that would have already been computed
        ClearResults();
      }
    }


    /// <summary>
    /// Helper function that determines how much IQ data to send to the DSP, based on the
    /// user requested measurement time and the time already accumulated.
    /// </summary>
    /// <param name="sampleInterval">sampling interval of the data</param>
    /// <param name="anLength">analysis length in samples</param>
    /// <returns>Returns the number of IQ samples to be accumulated.</returns>
    private double GetIQLengthForDSPLToAnalyze(double sampleInterval, double anLength)
    {
      // This function uses the total meausurment time requested by the user to setup what we
      // send to the DSP
      double bal = this.m_userReqMeasTime - this.m_totalCCDFAccumulatedTime;

      // There would be special case where the IQSize to be send to DSP
      if (bal < m_lancerAnalysisParams.AnalysisTiming.LengthActual.Value
        && this.Parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.TotalTime)
      {
        // Only the remaining time is requested on the last TotalTime acquisition. For example,
        // with 3 ms left at 1 MHz, 3000 samples are requested.
        this.m_IQSizeToBeAccumulatedByDSPL = bal * (1.0 / sampleInterval);
      }
      else
      {
        using (Sys.ISDB.BeginTransaction())
        {
          if (this.Parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.Single)
          {
            // In Single mode the readout shows the actual analysis length as the total time.
            this.Parameters.ReadoutTotalTime.Value = m_lancerAnalysisParams.AnalysisTiming.LengthActual.Value;
          }
        }
        // Every other case takes one full analysis length's worth of samples.
        this.m_IQSizeToBeAccumulatedByDSPL = m_lancerAnalysisParams.AnalysisTiming.LengthActual.Value * (1.0 / sampleInterval);
      }

      // For setting up the Time span
      if (m_IQSizeToBeAccumulatedByDSPL != anLength)
      {
        if (this.Parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.TotalTime)
        {
          this.m_acqTimeSpan.Length = this.m_IQSizeToBeAccumulatedByDSPL * sampleInterval;
        }
        else
        {
          // take it as it is
          this.m_acqTimeSpan.Length = m_lancerAnalysisParams.AnalysisTiming.LengthActual.Value;
        }
      }
      else
      {
        this.m_acqTimeSpan.Length = m_lancerAnalysisParams.AnalysisTiming.LengthActual.Value;
      }
      return this.m_IQSizeToBeAccumulatedByDSPL;
    }

    /// <summary>
    /// Helper function that checks whether to stop accumulation and keep going.
    /// </summary>
    /// <param name="sampleFreq">for sample Rate</param>
    /// <returns>Returns a boolean.</returns>
    private bool StopCCDFAccumulation(double sampleFreq)
    {
      // This must run once per processed record, because the decision to stop depends on these
      // totals.
      this.m_totalCCDFAccumulatedSamples += this.m_IQSizeToBeAccumulatedByDSPL;
      this.m_totalCCDFAccumulatedTime += (this.m_IQSizeToBeAccumulatedByDSPL * (1.0 / sampleFreq));

      // Determine if we need another acquisition
      if ((this.m_totalCCDFAccumulatedTime <= (this.m_userReqMeasTime - 1 * (1.0 / sampleFreq)))
        && (this.Parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.TotalTime))
      {
        // put at least one more acquisition with the needed IQ size so that enough IQ
        // is accumulated to satisfy the users measThresHoldTimeSecs
        this.SetNumberAcquisitionsNeeded(1);
        return false;
      }
      else if (this.Parameters.MeasTimeMethodType.Value == MeasurementTimeMethodType.Continuous)
      {
        // do not stop, go for another shot
        this.SetNumberAcquisitionsNeeded(1);
        // Continuous mode never reports a full result, so the results stay partial.
        return false;
      }
      // Got the full results and let's stop
      return true;
    }



    /// <summary>
    /// This function just tells us that the current acquisition length, sample Rate and
    /// BW user Requested are sufficient or not to CCDF accumulation 
    /// </summary>
    /// <param name="centerFreq">centerFreq</param>
    /// <param name="sampleFreq">sampleFreq</param>
    /// <param name="actualAcqSpan">actualAcqBW</param>
    /// <param name="userReqBW">userReqBW</param>
    /// <param name="filterChargeTime">filterTime</param>
    /// <param name="analysisFailureMessage">failure message</param>
    /// <returns>Returns the setup result of the DSP.</returns>
    private DSPLCcdfSetupReturn SufficiencyOfCurrentSpanByDSPL(double centerFreq, double sampleFreq, double actualAcqSpan, double userReqBW, Int32 filterChargeTime,
      string analysisFailureMessage)
    {
      DSPLCcdfSetupReturn result = DSPLCcdfSetupReturn.Unknown;
      try
      {
        // filterChargeTime is passed by ref and the DSP's value is stored in the field.
        result = m_dsplCCDF.Init(centerFreq, sampleFreq, actualAcqSpan, userReqBW, ref filterChargeTime);
        m_filterChargeTime = filterChargeTime;
      }
      catch (Exception e)
      {
        // rethow OOM, since that will get handled elsewwhere
        if (e is OutOfMemoryException)
        {
          throw;
        }
        // Any exception from the DSP other than OutOfMemory is treated as an unusable span.
        result = DSPLCcdfSetupReturn.OutOfRange;
      }

      return result;
    }
    #endregion

    #region Event handlers

    // Is called when the reset accumulating event is fired.
    private void ResetAccumulatingChanged(object sender, EventArgs e)
    {
      // false clears the displayed results as well as the totals.
      this.ResetCCDFAccumulation(false);
    }
    #endregion

  }
}
