using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// The trace of an error vs time measurement.
   /// </summary>
   public interface IErrorVsTimeTraces
   {
      ITraceParameters Trace { get; }
   }
}
