using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Marker search on a trace of decoded symbols: the features are the trace points that stand on
   /// a symbol. A peak is the symbol point farthest from the origin; next right and left step to the
   /// neighbouring symbol point.
   /// </summary>
   public class MarkerFeatureSearch : IFeatureSearch
   {
      private ISymbolResult m_symbols;

      public MarkerFeatureSearch(ISymbolResult symbols)
      {
         m_symbols = symbols;
      }

      #region IFeatureSearch Members

      public bool LocalPeakSearch(IWaveform wfm, double position, double searchWidth, out double newXPosition)
      {
         int start = wfm.GetIndexOfClosestPoint(position - (searchWidth / 2.0));
         int stop = wfm.GetIndexOfClosestPoint(position + (searchWidth / 2.0));
         return RangePeakSearch(wfm, Math.Max(0, start), Math.Min(wfm.Count - 1, stop), out newXPosition);
      }

      public bool PeakSearch(IWaveform wfm, out double newXPosition)
      {
         return RangePeakSearch(wfm, 0, wfm.Count - 1, out newXPosition);
      }

      public bool NextPeak(MarkerNextPeakMode mode, IWaveform wfm, double position, out double newXPosition)
      {
         newXPosition = 0.0;
         int step;
         switch (mode)
         {
            case MarkerNextPeakMode.Right:
               step = 1;
               break;
            case MarkerNextPeakMode.Left:
               step = -1;
               break;
            default:
               // Larger and smaller have no meaning between symbols.
               return false;
         }

         int symbolNumber;
         for (int i = wfm.GetIndexOfClosestPoint(position) + step; i >= 0 && i < wfm.Count; i += step)
         {
            if (m_symbols.GetSymbolNumber(i, out symbolNumber))
            {
               newXPosition = wfm[i].x;
               return true;
            }
         }
         return false;
      }

      #endregion

      /// <summary>
      /// The symbol point in [start, stop] with the largest magnitude of its two y values.
      /// </summary>
      private bool RangePeakSearch(IWaveform wfm, int start, int stop, out double newXPosition)
      {
         newXPosition = 0.0;
         bool found = false;
         double largest = 0.0;
         int symbolNumber;
         for (int i = start; i <= stop; i++)
         {
            if (m_symbols.GetSymbolNumber(i, out symbolNumber))
            {
               WaveformPoint pt = wfm[i];
               if (pt.yMaximum == WaveformPoint.InvalidValue)
               {
                  continue;
               }
               double magnitude = Math.Sqrt(((double)pt.yMaximum * pt.yMaximum) + ((double)pt.yMinimum * pt.yMinimum));
               if (!found || magnitude > largest)
               {
                  largest = magnitude;
                  newXPosition = pt.x;
                  found = true;
               }
            }
         }
         return found;
      }
   }
}
