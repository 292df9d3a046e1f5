/*
 * Holds the parameter cells for an error-versus-time view: trace, graph, generic-trace and
 * vertical-axis cells, created as children and exposed through the IErrorVsTimeParameters
 * properties. The constructor stores the measurement and looks up the shared demodulation cells
 * before calling Initialize, which runs base initialization only when a measurement is present.
 * CreateChildren dereferences the measurement for its vertical limits, and CreateDependencies then
 * links the vertical cells to the generic traces. The settings-changed check combines these cells
 * with the shared demodulation cells, and both restore and default reset finish by resetting
 * autoscale.
 */
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis {
  public class ErrorVsTimeParameterCells : ParameterCellsBase, IErrorVsTimeParameters  {
    ErrorVsTimeTracesCells m_traceCells;
    GraphCells m_graphCells;
    TraceParametersCollection m_traceParameters;
    VerticalCells m_verticalCells;
    GPDemodCells m_sharedCells;
    IErrorVsTimeMeasurementInformation m_measurement;
    
    internal ErrorVsTimeParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, IErrorVsTimeMeasurementInformation measurement)
      : base(db, name, analysis) {
      m_measurement = measurement;
      // The as cast gives null if the factory returns another type, and m_sharedCells is
      // dereferenced later in ParametersForSettingsChanged and RestoreAutoScale.
      m_sharedCells = MeasurementsFactory.GetGPDigitalDemodParameters(analysis) as GPDemodCells;
      Initialize();
    }

    public IGraphParameters Graph { get { return m_graphCells; } }
    public INumericParameter VerticalOffset { get { return m_verticalCells.BottomOfGraphCell; } }
    public INumericParameter TopOfGraph { get { return m_verticalCells.TopOfGraphCell; } }
    public INumericParameter VerticalScale { get { return m_verticalCells.ScaleCell; } }
    public IBooleanParameter VerticalAutoScale { get { return m_verticalCells.AutoScaleCell; } }
    public IAxisWindow VerticalAxisWindow { get { return m_verticalCells.VerticalAxisWindow; } }
    
    public IErrorVsTimeTraces Traces { get { return m_traceCells; } }

    public ITraceParametersCollection GenericTraces { get { return m_traceParameters; } }
    
    protected override void Initialize() {
      if (m_measurement != null)
        base.Initialize();
    }

    public override void CreateChildren() {
      base.CreateChildren();
      m_traceCells = new ErrorVsTimeTracesCells(ISDB, "traceParams", Analysis);
      // Clearing only the StateFile flag keeps the trace cells out of state-file saves while their
      // other save subsets stay set.
      m_traceCells.SaveSubsetMembership &= ~SaveSubset.StateFile;
      AddChild(m_traceCells);

      m_graphCells = new GraphCells(ISDB);
      AddChild(m_graphCells);

      m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
      AddChild(m_traceParameters);

      // The span limits passed in are ten times the per-division limits, e.g. a maximum of 5 units
      // per division gives a 50-unit maximum span.
      m_verticalCells = new VerticalCells(ISDB, 
        m_measurement.MinVerticalStart,
        m_measurement.MaxVerticalStart,
        m_measurement.MinVerticalPerDiv * 10,
        m_measurement.MaxVerticalPerDiv * 10,
        m_measurement.VerticalUnits,
        OffsetMode.PercentRange );
      AddChild(m_verticalCells);
    }

    public override void CreateDependencies() {
      base.CreateDependencies();
      // Needs CreateChildren to have run first, since both m_verticalCells and m_traceParameters
      // must already exist.
      m_verticalCells.ResultParameters = m_traceParameters.Traces;
    }

    public override void SetPrimaryMeasurement(bool primary) {}

    public override bool ParametersForSettingsChanged {
      get {
        bool d, s;
        // Both flags are read under one implicit transaction, and the result is true when either
        // this object's cells or the shared demodulation cells report a change.
        using (ITransaction tans = ISDB.BeginImplicitTransaction()) {
          d = base.ParametersForSettingsChanged;
          s = m_sharedCells.ParameterCells.ParametersForSettingsChanged;
          return d || s;
        } // End using tans
      }
    }

    public override string SaveTraceFileExtension
    {
      get { return m_measurement.SaveTraceFileExtension; }
    }

    public override string RecallTraceFileExtension
    {
      // Recall uses the save extension, so recall looks for the same file type this view saves.
      get { return m_measurement.SaveTraceFileExtension; }
    }

    public override void Restore(CellArchive archive, SaveSubset restoreWhat) {
      base.Restore(archive, restoreWhat);
      RestoreAutoScale();
    }

    public override void MakeDefaultCurrent() {
      base.MakeDefaultCurrent();
      RestoreAutoScale();
    }

    public ErrorVsTimeResultCells ResultCells
    {
      // Write-only, and it makes the result trace the single waveform the vertical cells work
      // from.
      set { m_verticalCells.Results = new IWaveformResult[] { value.Trace }; }
    }

    /// <summary>
    /// During a setup restore the pending autoscale is dropped so the restored vertical settings
    /// stay, otherwise both the shared time-scale reset and vertical autoscale are requested.
    /// </summary>
    private void RestoreAutoScale() {
      if( RestoringSetup ) {
        m_verticalCells.RemovePendingAutoscale();
      }
      else {
        m_sharedCells.ResetTimeScale.Value = true;
        m_verticalCells.AutoScaleCell.Value = true;
      }
    }    
  }
}
