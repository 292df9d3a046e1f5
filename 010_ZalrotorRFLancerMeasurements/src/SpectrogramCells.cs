namespace Zalrotor.RF.Lancer.Measurements
{
  using System;

  using Zalrotor.RF.RSA.Shared;
  using Zalrotor.RF.RSA.Server;
  using Zalrotor.RF.Lancer.PluginsShared;


  //-------------------------------------------------------------------------
  /// <summary>
  /// Holder class for all measurement specific ISDB Cells
  /// </summary>
  //-------------------------------------------------------------------------
  public class SpectrogramCells : IDisposable
  {
    /// <summary>
    /// Measurement parameter cells.
    /// </summary>
    private SpectrogramParameterCells m_paramCells = null;

    /// <summary>
    /// Measurement result cells.
    /// </summary>
    private SpectrogramResultCells m_resultCells = null;

    /// <summary>
    /// Rsa System.
    /// </summary>
    private IRSASystem m_system;

    /// <summary>
    /// Created here, but this class never reads or disposes it.
    /// </summary>
    private CellArchive m_cellArchive = new CellArchive();

    //-------------------------------------------------------------------------
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="sys">Rsa System.</param>
    /// <param name="db">Instrument State Manager database.</param>
    /// <param name="analysis">Analysis group.</param>
    /// <param name="name">Name of the measurement</param>
    /// <param name="sharedCells">Shared Cells</param>
    //-------------------------------------------------------------------------
    public SpectrogramCells(IRSASystem sys,
      InstrumentStateDatabase db,
      IAnalysis analysis,
      string name,
      MeasurementsSharedCells sharedCells)
    {
      this.m_system = sys;

      // The db argument is unused; both cell sets take sys.ISDB cast to InstrumentStateDatabase,
      // which is null if the ISDB has another type.
      this.m_paramCells = new SpectrogramParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, sharedCells);

      // Parameter cells must exist first, because the result cells take them in their constructor.
      this.m_resultCells = new SpectrogramResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, this.m_paramCells, sharedCells);

      // Back-link from parameters to results, set only after both exist so each side can reach the
      // other.
      this.m_paramCells.ResultCells = this.m_resultCells;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Gets the measurement parameter ISDB Cells
    /// </summary>
    //-------------------------------------------------------------------------
    public SpectrogramParameterCells ParameterCells
    {
      get
      {
        return this.m_paramCells;
      }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Gets the measurement results ISDB Cells
    /// </summary>
    //-------------------------------------------------------------------------
    public SpectrogramResultCells ResultCells
    {
      get
      {
        return this.m_resultCells;
      }
    }

    #region IDisposable members
    //-------------------------------------------------------------------------
    /// <summary>
    /// Dispose function
    /// </summary>
    //-------------------------------------------------------------------------
    public void Dispose()
    {
      if (this.m_paramCells != null)
      {
        this.m_paramCells.Dispose();
      }
      if (this.m_resultCells != null)
      {
        this.m_resultCells.Dispose();
      }
    }
    #endregion
  }
}
