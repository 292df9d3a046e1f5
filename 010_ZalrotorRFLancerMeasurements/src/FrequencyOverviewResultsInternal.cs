/*
 * Declares an internal marker contract with a validity flag, line number and timestamp, and a
 * mapping between long spectrogram line numbers and int display lines.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface IMarkerLineInternal
    {
        IMeasurementMarkerParameter Marker { get; }
        bool Valid { get; set; }
        long LineNumber { get; set; }
        TimeStamp Timestamp { get; }
    }

    public interface IMapSpectrogramLine
    {
        /// <summary>
        /// Converts in both directions between the two numbering schemes.
        /// </summary>
        int MapSpectrogramLineToDisplayLine(long line);
        long MapDisplayLineToSpectrogramLine(int line);
    }
}
