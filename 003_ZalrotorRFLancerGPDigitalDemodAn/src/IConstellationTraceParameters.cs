using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// The constellation trace: a trace drawn as points or as vectors between them.
   /// </summary>
   public interface IConstellationTraceParameters : ITraceParameters
   {
      IEnumParameter<ConstellationTraceDrawing> ConstellationDrawing { get; }
   }
}
