using System.Drawing;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// The ideal symbol positions a constellation graticule marks.
   /// </summary>
   public interface IGraticuleLandingPoints
   {
      PointF[] GetLandingPoints();
   }
}
