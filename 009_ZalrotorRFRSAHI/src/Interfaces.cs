using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// Values are explicit, so reordering the members leaves their numbers unchanged.
  /// </summary>
  public enum RenderingPlaneType
  {
    Graticule = 0,
    Background = 1,
    Data = 2,
    Overlay = 3,
    Readout = 4,
    // Other names that callers use for the planes above.
    rpGraphBackground = Background,
    PlotBackground = Background,
    Static = Background,
    Graph = Graticule,
    SelectedPlane = Graticule,
    Bitmap = Data,
    Consumer = Overlay,
    SubplotDecorations = Overlay,
    PlaneFront = Overlay,
    TopOnly = Readout,
    TransparentForeground = Readout,
  }
  /// <summary>
  /// Interface defining able to provide a reference plot.
  /// </summary>
  public interface IProvideReferencePlot
  {
    /// <summary>
    /// Gets the reference plot.
    /// </summary>
    Plot ReferencePlot { get;}
  }
}
