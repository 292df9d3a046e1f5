using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Settings of the constellation measurement.
   /// </summary>
   public interface IConstellationParameters
   {
      IConstellationTraces TraceSettings { get; }
      IGraphParameters Graph { get; }
      ITraceParametersCollection GenericTraces { get; }
   }
}
