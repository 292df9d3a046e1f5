namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Result cells that hold decoded symbols (constellation, symbol table): maps a trace point
   /// to the symbol it stands on.
   /// </summary>
   public interface ISymbolResult
   {
      /// <summary>
      /// False (symbolNumber -1) when the trace point is not on a decoded symbol.
      /// </summary>
      bool GetSymbolNumber(int traceIndex, out int symbolNumber);
   }
}
