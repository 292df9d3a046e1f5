using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// The traces of the constellation measurement.
   /// </summary>
   public interface IConstellationTraces
   {
      IConstellationTraceParameters ConstellationTrace { get; }
   }
}
