/*
 * Lists the results one constellation run publishes: the decoded symbols and the constellation
 * points as waveforms, with the points per symbol and the peak, peak location and RMS scalars.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Results of the constellation measurement.
   /// </summary>
   public interface IConstellationResults
   {
      IWaveformResult DecodedSymbols { get; }
      IWaveformResult Constellation { get; }
      IScalarResult PointsPerSymbol { get; }
      IScalarResult Peak { get; }
      IScalarResult PeakLocation { get; }
      IScalarResult RMS { get; }
   }
}
