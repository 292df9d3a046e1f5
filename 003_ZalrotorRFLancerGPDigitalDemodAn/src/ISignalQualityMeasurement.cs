
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// The signal quality measurement as its view sees it.
   /// </summary>
   public interface ISignalQualityMeasurement
   {
      ISignalQualityResults Results { get; }
   }
}
