
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// A digital demod measurement: it reads the analysis' shared demod settings.
   /// </summary>
   public interface IGPDigitalDemodMeasurementBase
   {
      IGPDigitalDemodParameters SharedParameters { get; }
   }
}
