/*
 * Holds one shared setting, the maximum number of trace points, as a child cell of this parameter
 * composite. The cell is built only in CreateChildren, so MaxTracePointsCell returns null until
 * that has run.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
  public class SignalVsTimeSharedParameterCells : ParameterCellsBase
  {
    private EnumCell<MaxTracePoints> m_maxTracePoints;

    public SignalVsTimeSharedParameterCells(InstrumentStateDatabase db,
      string name, IAnalysis analysis)
      : base(db, name, analysis)
    {

    }

    public EnumCell<MaxTracePoints> MaxTracePointsCell
    {
      get { return m_maxTracePoints; }
    }

    // from CompositeCell
    public override void CreateChildren()
    {
      base.CreateChildren();

      //For data reduction
      m_maxTracePoints = new EnumCell<MaxTracePoints>(ISDB, "maxTracePoints", MaxTracePoints.OneHundredK, MaxTracePoints.OneHundredK);
      // Limits the choices to these four values; the OneHundredK default given just above is one
      // of them.
      m_maxTracePoints.Range = new MaxTracePoints[] { MaxTracePoints.OneK, MaxTracePoints.TenK, MaxTracePoints.OneHundredK, MaxTracePoints.NoLimit };
      m_maxTracePoints.SetDisplayAttributes("Max trace points");
      AddChild(m_maxTracePoints);
    }
  }
}
