namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Symbol coding: plain, or each symbol as the change from the one before.
   /// </summary>
   public enum GPSymbolCoding
   {
      None,
      Differential
   }
}
