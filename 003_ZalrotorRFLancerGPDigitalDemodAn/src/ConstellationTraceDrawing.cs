
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// How the constellation trace is drawn.
   /// </summary>
   public enum ConstellationTraceDrawing
   {
      Vectors,
      Points
   }
}
