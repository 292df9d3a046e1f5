
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// An error vs time measurement as its view sees it.
   /// </summary>
   public interface IErrorVsTimeMeasurement
   {
      IErrorVsTimeParameters Parameters { get; }
      IErrorVsTimeResults Results { get; }
   }
}
