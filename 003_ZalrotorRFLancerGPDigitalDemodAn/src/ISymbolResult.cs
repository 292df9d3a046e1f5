namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Marks the result cells that hold decoded symbols (constellation, symbol table).
   /// </summary>
   public interface ISymbolResult
   {
   }
}
