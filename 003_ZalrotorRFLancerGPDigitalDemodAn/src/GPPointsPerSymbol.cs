namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Result points per symbol; the value is the count handed to the demodulator.
   /// </summary>
   public enum GPPointsPerSymbol
   {
      One = 1,
      Two = 2,
      Four = 4,
      Eight = 8
   }
}
