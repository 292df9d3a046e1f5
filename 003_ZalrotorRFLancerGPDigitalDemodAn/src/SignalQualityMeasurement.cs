/*
 * Signal quality measurement built on the GP digital demodulation measurement. The static
 * constructor registers its view information (id, title and icon). Initialize finds the
 * demodulation measurement and analysis parameters before base initialization, and CreateCells
 * adds the parameter and result cells that Results reads. When processing completes or results
 * become available, ProcessResults copies the demodulation scalar results, derives dB forms and
 * peak locations in seconds, and writes everything to the result cells in one ISDB transaction,
 * tagged with an acquisition time span covering the demodulated data. Any other result state
 * passes through untouched.
 */
using System;
using System.Drawing;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis {
	//============================================================================
	// SignalQualityMeasurement
	//
	class SignalQualityMeasurement : GPDigitalDemodMeasurementBase,
		ISignalQualityMeasurement {
		
		const int samples = 1024;

    /// <summary>
    /// Identifier used for the view information and exposed through MeasId.
    /// </summary>
    static string s_measurementId = "signalquality";
    static MeasurementViewInformation s_info;

    static Type[] s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };
		
    IRSASystem m_system;

    SignalQualityCells m_cells;
    IQArray m_iq = new IQArray();
    GPDigitalDemodMeasurement m_demodMeasurement;
    IGPDigitalDemodParameters m_demodAnalysisParams;

    /// <summary>
    /// Buffer that GetScalarResults fills in place on each processing pass.
    /// </summary>
    GPDemodScalarResults m_scalarResults = new GPDemodScalarResults();
		
    //========================================================================
    // Constructors
    //
    public SignalQualityMeasurement(IRSASystem system) : base(system) {
      m_system = system;
    }
		
    //========================================================================
    // Public Properties
    //
    static internal MeasurementViewInformation Information { get{ return s_info; } }
    static internal string MeasId { get { return s_measurementId; } }
    public override IMeasurementViewInformation Type { get { return Information; } }
    protected override AvailableMarkerCapabilities MarkerSearchSupport {
      // Only delta marker support is offered for this measurement.
      get { return AvailableMarkerCapabilities.Delta; }
    }

    public ISignalQualityResults Results { get { return m_cells.ResultCells; } }
    //========================================================================
    // Public Methods
    //
    public override void Initialize( IAnalysis analysis ) {
      // The as cast gives null for any other implementation type, and ProcessResults checks for
      // null before reading results.
      m_demodMeasurement = Implementation as GPDigitalDemodMeasurement;
      m_demodAnalysisParams = MeasurementsFactory.GetGPDigitalDemodParameters(analysis);

      // Both fields are assigned before base.Initialize runs.
      base.Initialize(analysis);
    }

    protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
    {
      // Results returns m_cells.ResultCells, so it is only usable after this method has created
      // the cells.
      m_cells = new SignalQualityCells(m_system, db, Analysis, Type.MeasurementIdentifier, m_demodMeasurement);
      collection.AddChild(m_cells.ParameterCells);
      collection.AddChild(m_cells.ResultCells);
    }

    //========================================================================
    // Static Constructor
    //
    static SignalQualityMeasurement() {
      
      Icon icon = null;

      icon = PluginsShared.MeasurementBase.GetIcon(
        typeof(SignalQualityView), "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI.signalquality.ico");
      s_info = new MeasurementViewInformation(s_measurementId, 0,
        "Signal Quality", icon, false);
    }
		
    //========================================================================
    // Protected Methods
    //
    protected override ProcessDataResult ProcessResults(ProcessDataResult result)
    {
      // Only Completed and ResultsAvailable update the result cells, and the incoming result is
      // returned unchanged either way.
      if ((result == ProcessDataResult.Completed) || (result == ProcessDataResult.ResultsAvailable))
      {
        IGPDemodResults demodResults = null;
        if( m_demodMeasurement != null ) {
          demodResults = m_demodMeasurement.Results;
          demodResults.GetScalarResults(m_scalarResults);

          double userRmsEVM = m_scalarResults.RmsEVM;
          // Percent is converted to dB as 20·log10(value/100), e.g. 1% gives 0.01 and -40 dB,
          // while 0% gives negative infinity.
          double userRmsEvmDb = Math.Log10(userRmsEVM / 100.0) * 20.0;

          double userPeakEVM = m_scalarResults.PeakEVM;
          double userPeakEVMDb = Math.Log10(userPeakEVM / 100.0) * 20.0;
          // The symbol index divided by the symbol frequency gives seconds after TimeOffset, e.g.
          // index 50 at 25 000 symbols/s is 0.002 s.
          double userPeakEVMLoc = m_demodMeasurement.TimeOffset + m_scalarResults.PeakEVMIndex / (m_scalarResults.SymbolFrequency);
      
          // MER is already in dB and is passed through without conversion.
          double userRmsMERdB = m_scalarResults.RmsMER;

          double userMagError = m_scalarResults.RmsMag;
          // Magnitude errors use the same percent-to-dB conversion as EVM.
          double userMagErrDb = Math.Log10(userMagError / 100.0) * 20.0;
          double userPeakMagError = m_scalarResults.PeakMag;
          double userPeakMagErrorDb = Math.Log10(userPeakMagError / 100.0) * 20.0;
          double userPeakMagErrLoc = m_demodMeasurement.TimeOffset + m_scalarResults.PeakMagIndex / (m_scalarResults.SymbolFrequency);

          double userPhaseError = m_scalarResults.RmsPhase;
          // Phase errors have no dB form, and only the peak location is converted to seconds.
          double userPeakPhaseError = m_scalarResults.PeakPhase;
          double userPeakPhaseErrLoc = m_demodMeasurement.TimeOffset + m_scalarResults.PeakPhaseIndex / (m_scalarResults.SymbolFrequency);
      
          double userFrequencyError = m_scalarResults.FrequencyError;
      
          double userIqGainImbalance = m_scalarResults.IQGainImbalance;
          // A raw value of 999 is replaced with ScalarResult.InvalidValue, and the quadrature
          // error below gets the same treatment.
          if (m_scalarResults.IQGainImbalance == 999.0f)
            userIqGainImbalance = ScalarResult.InvalidValue;
          double userIqQuadratureError = m_scalarResults.IQQuadratureError;
          if (m_scalarResults.IQQuadratureError == 999.0f)
            userIqQuadratureError = ScalarResult.InvalidValue;
          double rho = (double)m_scalarResults.Rho;
          double userOriginOffset = (double)m_scalarResults.OriginOffsetIndB;
          
          AcquisitionTimeSpan atSpan;
          // Every result cell is written inside this single transaction.
          using( ITransaction m_trans = Sys.ISDB.BeginTransaction()) {
            // Span length is DataLength × PointsPerSymbol × SecondsPerResultPoint, e.g. 500
            // symbols × 4 points × 10 µs gives 0.02 s starting at TimeOffset.
            atSpan = new AcquisitionTimeSpan(
              m_demodMeasurement.TimeSpan.TimeReference,
              m_demodMeasurement.TimeOffset,
              m_demodMeasurement.ScalarResults.DataLength * m_demodMeasurement.ScalarResults.PointsPerSymbol
                * m_demodMeasurement.SecondsPerResultPoint,
              m_demodMeasurement.TimeSpan.RecordId,
              m_demodMeasurement.TimeSpan.RecordSetId);
        
            this.Results.RMSEVM.SetValue(userRmsEVM, atSpan);
            this.Results.RMSEVMDB.SetValue(userRmsEvmDb, atSpan);
            this.Results.PeakEVM.SetValue(userPeakEVM, atSpan);
            this.Results.PeakEVMDB.SetValue(userPeakEVMDb, atSpan);
            // The three location results are stored with seconds as their unit.
            this.Results.PeakEVMLocation.SetValue( userPeakEVMLoc, atSpan, UnitsType.s);
            this.Results.RMSMERDB.SetValue(userRmsMERdB, atSpan);
        
            this.Results.RMSMagnitudeError.SetValue(userMagError, atSpan);
            this.Results.RMSMagnitudeErrorDB.SetValue(userMagErrDb, atSpan);
            this.Results.PeakMagnitudeError.SetValue(userPeakMagError, atSpan);
            this.Results.PeakMagnitudeErrorDB.SetValue(userPeakMagErrorDb, atSpan);
            this.Results.PeakMagnitudeErrorLocation.SetValue(userPeakMagErrLoc, atSpan, UnitsType.s);
        
            this.Results.RMSPhaseError.SetValue(userPhaseError, atSpan);
            this.Results.PeakPhaseError.SetValue(userPeakPhaseError, atSpan);
            this.Results.PeakPhaseErrorLocation.SetValue(userPeakPhaseErrLoc, atSpan, UnitsType.s);
        
            this.Results.FrequencyError.SetValue(userFrequencyError, atSpan);
            // The frequency error type is copied from the analysis parameters without a time span.
            this.Results.FrequencyErrorType.SetValue(this.m_demodAnalysisParams.FrequencyErrorType.Value);
        
            this.Results.GainImbalance.SetValue(userIqGainImbalance, atSpan);
            this.Results.QuadratureError.SetValue(userIqQuadratureError, atSpan);
            this.Results.RHO.SetValue(rho, atSpan);
            this.Results.CarrierFeedthrough.SetValue(userOriginOffset, atSpan);
		  }
        }
      }
      return result;
    }	
	}
}
