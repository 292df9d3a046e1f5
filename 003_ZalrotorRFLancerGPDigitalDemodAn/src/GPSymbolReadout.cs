namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// How symbol values are shown.
   /// </summary>
   public enum GPSymbolReadout
   {
      Binary,
      Hex
   }
}
