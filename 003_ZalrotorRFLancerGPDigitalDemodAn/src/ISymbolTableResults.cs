/*
 * Exposes the decoded symbols waveform, the sync word's position and length, and a query that
 * places a measurement marker on a result point.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Results of the symbol table measurement.
   /// </summary>
   public interface ISymbolTableResults
   {
      IWaveformResult Symbols { get; }
      bool GetMarkerLocationQuantizedToResultPoints(IMeasurementMarkerParameter measMarker, out double xValue, out bool onSym);
      IScalarResult SyncWordPosition { get; }
      IScalarResult SyncWordLength { get; }
   }
}
