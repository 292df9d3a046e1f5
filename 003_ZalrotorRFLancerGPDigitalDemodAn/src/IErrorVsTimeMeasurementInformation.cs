using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// What sets one error vs time measurement apart: its error kind, names, units and limits.
   /// </summary>
   public interface IErrorVsTimeMeasurementInformation
   {
      ErrorVsTimeMeasurement Measurement { get; }
      string Name { get; }
      string SaveTraceFileExtension { get; }
      decimal MinVerticalStart { get; }
      decimal MaxVerticalStart { get; }
      decimal MinVerticalPerDiv { get; }
      decimal MaxVerticalPerDiv { get; }
      UnitsType VerticalUnits { get; }
      ResultLimitInformation TraceInfo { get; }
      ResultLimitInformation PeakInfo { get; }
      ResultLimitInformation RMSInfo { get; }
      MeasurementViewInformation MeasViewInformation { get; }
   }
}
