using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// The constellation measurement as its views see it.
   /// </summary>
   public interface IConstellationMeasurement
   {
      IConstellationParameters Parameters { get; }
      IConstellationResults Results { get; }
   }
}
