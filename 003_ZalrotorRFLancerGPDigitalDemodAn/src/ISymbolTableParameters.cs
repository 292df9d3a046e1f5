using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Settings of the symbol table measurement.
   /// </summary>
   public interface ISymbolTableParameters
   {
      IGraphParameters Graph { get; }
   }
}
