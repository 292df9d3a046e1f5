/*
 * Exposes the constellation results of a general-purpose digital demodulation measurement as cells
 * in an instrument state database: a constellation waveform, a decoded-symbols waveform, and
 * scalar results for symbol increment, peak EVM, its location and RMS EVM. The results cell set is
 * built with a parameter cell set, whose constellation trace settings are attached to the
 * constellation waveform when the children are created. After children exist, the dependency step
 * subscribes to the symbol readout parameter. Each update then re-raises a limit change on the
 * constellation trace whenever that readout changed for that reason. Trace indices are mapped to
 * decoded symbols through the points-per-symbol value.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
  public class ConstellationResultCells : GPDemodResultCellsBase, IConstellationResults, ISymbolResult
  {
    private WaveformCell   m_trace;
    private WaveformCell   m_decodedSymbols;
    private ScalarResultCell   m_pointsPerSymbol;
    private ScalarResultCell   m_peak;
    private ScalarResultCell m_peakLocation;
    private ScalarResultCell m_rms;
    private ConstellationParameterCells m_paramCells;
    private IEnumParameter<GPSymbolReadout> m_readout;

    /// <summary>
    /// The parameter cells are stored before Initialize runs because CreateChildren dereferences
    /// m_paramCells.TraceSettings, so they must not be null by then.
    /// </summary>
    internal ConstellationResultCells( InstrumentStateDatabase db, string name, IAnalysis analysis, GPDigitalDemodMeasurement measurement,
                                        ConstellationParameterCells paramCells)
      :base( db, name, analysis, measurement)
    {
      m_paramCells = paramCells;
      Initialize();
    }

    /// <summary>
    /// Maps a constellation trace index to a decoded symbol number only when the index falls
    /// exactly on a symbol point. For example, with 4 points per symbol, index 8 gives r = 2.0 and
    /// returns symbol 2. Index 9 gives r = 2.25, which rounds to 2 but differs by 0.25, so the
    /// method returns false with -1.
    /// </summary>
    public bool GetSymbolNumber( int constellationTraceIndex, out int symbolNumber)
    {
      symbolNumber = -1;
      bool retVal = false;
      int num = DecodedSymbols.Count;

      if( num > 0)
      {
        double r = (double)constellationTraceIndex / (double)m_pointsPerSymbol.Value;
        int newSymbolNumber = RSAMath.RoundInt( r);

        // The Epsilon comparison amounts to an exact-integer test on r, and the result must also
        // index an existing decoded symbol.
        if( Math.Abs( r - newSymbolNumber) <= double.Epsilon && 0 <= newSymbolNumber && newSymbolNumber <= DecodedSymbols.Count - 1)
        {
          symbolNumber = newSymbolNumber;
          retVal = true;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Returns false and leaves symbol at 0 when the number is outside the decoded-symbol range.
    /// </summary>
    internal bool GetSymbol( int symbolNumber, out short symbol)
    {
      bool retVal = false;
      symbol = 0;

      if( 0 <= symbolNumber && symbolNumber <= DecodedSymbols.Count - 1)
      {
        try
        {
          // The symbol value is read as the waveform point's yMaximum, truncated to short. Any
          // exception while reading is swallowed, so the method returns false with symbol 0.
          symbol = (short)DecodedSymbols[symbolNumber].yMaximum;
          retVal = true;
        }
        catch { }
      }

      return retVal;
    }
    #region IConstellationResults Members

    public IWaveformResult DecodedSymbols
    {
      get { return m_decodedSymbols;}
    }

    public IWaveformResult Constellation
    {
      get { return m_trace; }
    }

    public IScalarResult PointsPerSymbol
    {
      get { return m_pointsPerSymbol; }
    }

    public IScalarResult Peak
    {
      get { return m_peak; }
    }

    public IScalarResult PeakLocation
    {
      get { return m_peakLocation; }
    }

    public IScalarResult RMS
    {
      get { return m_rms; }
    }
    #endregion

    #region DSPL Overrides
    public override void CreateChildren()
    {
      base.CreateChildren();

      // The constellation waveform has unitless Y values shown with 3 decimals, and its X axis is
      // displayed in samples.
      ImplicitXWaveform newTrace = new ImplicitXWaveform( 0, true);
      newTrace.YUnitsInternal = UnitsType.None;
      m_trace = new WaveformCell( ISDB, "trace", newTrace, MarkerX.Time, m_paramCells.TraceSettings.ConstellationTrace);
      m_trace.SetYDisplayAttributes( new DisplayAttributes( string.Empty, UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 3));
      m_trace.SetXDisplayAttributes( new DisplayAttributes( string.Empty, UnitsType.Samples, MetricPrefix.None, RoundMode.Significant, 2));
      m_trace.SearchHelper = new MarkerFeatureSearch(this);
      AddChild( m_trace);

      m_pointsPerSymbol = new ScalarResultCell( ISDB, "ptsPerSym");
      m_pointsPerSymbol.SetDisplayAttributes( "Symbol Increment");
      AddChild( m_pointsPerSymbol);

      m_peak = new ScalarResultCell( ISDB, "peak");
      m_peak.SetDisplayAttributes( new DisplayAttributes( "Peak EVM", UnitsType.Percent, MetricPrefix.Auto, RoundMode.Significant, 3));
      AddChild( m_peak);

      m_peakLocation = new ScalarResultCell( ISDB, "peakLoc", UnitsType.s);
      m_peakLocation.SetDisplayAttributes( new DisplayAttributes( "Peak Location"));
      AddChild( m_peakLocation);

      m_rms = new ScalarResultCell( ISDB, "rms");
      m_rms.SetDisplayAttributes( new DisplayAttributes( "RMS EVM", UnitsType.Percent, MetricPrefix.Auto, RoundMode.Significant, 3));
      AddChild( m_rms);

      // The decoded-symbols waveform gets its own trace cells rather than the parameter cells'
      // trace settings.
      newTrace = new ImplicitXWaveform( 0, false);
      TraceCells cells = new TraceCells( ISDB, "decodedSymbolsTrace", "Decoded Symbols Trace", TraceSelection.Trace1, false, true);
      m_decodedSymbols = new WaveformCell( ISDB, "decodedSyms", newTrace, MarkerX.Time, cells);

      AddChild( m_decodedSymbols);

      // The adaptor is built from the measurement's time-units, symbol-rate and symbol-offset
      // cells, and it is given only the constellation trace and the peak location, so their time
      // display follows those settings.
      EnumCell<AnalysisTimeUnits> timeUnits = Measurement.Parameters.TimeUnits as EnumCell<AnalysisTimeUnits>;
      NumericCell symbolRate = Measurement.Parameters.SymbolRate as NumericCell;
      TimeDynamicUnitsCellAdaptor dynamicTimeAdaptor = new TimeDynamicUnitsCellAdaptor( ISDB, timeUnits, symbolRate, Measurement.ResultCells.SymbolOffset, false);
      dynamicTimeAdaptor.Add(m_trace);
      dynamicTimeAdaptor.Add(m_peakLocation);
      AddChild( dynamicTimeAdaptor);
    }

    public override void CreateDependencies()
    {
      base.CreateDependencies();
      // m_readout is assigned here, so Update depends on CreateDependencies having run first.
      m_readout = MeasurementsFactory.GetGPDigitalDemodParameters(Analysis).SymbolReadout;
      MakeDependentOn( m_readout);
    }

    public override void Update()
    {
      base.Update();

      // Only a symbol readout change flagged as a limit change is forwarded, and it is forwarded
      // to the constellation trace alone.
      if (ISDB.ParameterChangeReasonIncludes (m_readout, ChangeReason.LimitChange))
      {
        m_trace.WaveformChanged( ChangeReason.LimitChange);
      }
    }
    #endregion

  }

  /// <summary>
  /// Groups the constellation trace settings, graph parameters and a generic trace collection under
  /// one parameter cell set.
  /// </summary>
  public class ConstellationParameterCells : ParameterCellsBase, IConstellationParameters
  {
    private ConstellationTracesCells m_traceCells;
    private GraphCells m_graphCells;
    private TraceParametersCollection m_traceParameters;

    internal ConstellationParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
      : base( db, name, analysis)
    {
    }

    #region IConstellationParameters Members

    public IConstellationTraces TraceSettings
    {
      get { return m_traceCells; }
    }

    public IGraphParameters Graph
    {
      get { return m_graphCells;}
    }

    public ITraceParametersCollection GenericTraces
    {
      get { return m_traceParameters; }
    }
    #endregion
    public override void CreateChildren()
    {
      base.CreateChildren();

      m_traceCells = new ConstellationTracesCells( ISDB, "traceParams");
      AddChild( m_traceCells);

      m_graphCells = new GraphCells( ISDB);
      AddChild( m_graphCells);

      // The generic trace collection wraps m_traceCells.Traces, so the trace cells must be created
      // before it.
      m_traceParameters = new TraceParametersCollection( ISDB, m_traceCells.Traces);
      AddChild( m_traceParameters);
    }
  }
}
