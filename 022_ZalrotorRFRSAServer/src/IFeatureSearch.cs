/*
 * Marker peak searches on a waveform; each reports success as bool and the found X through
 * newXPosition.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public interface IFeatureSearch
    {
        bool LocalPeakSearch(IWaveform wfm, double position, double searchWidth, out double newXPosition);
        bool PeakSearch(IWaveform wfm, out double newXPosition);
        bool NextPeak(MarkerNextPeakMode mode, IWaveform wfm, double position, out double newXPosition);
    }
}
