namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// The error an error vs time measurement shows.
   /// </summary>
   public enum ErrorVsTimeMeasurement
   {
      EVM,
      MagnitudeError,
      PhaseError
   }
}
