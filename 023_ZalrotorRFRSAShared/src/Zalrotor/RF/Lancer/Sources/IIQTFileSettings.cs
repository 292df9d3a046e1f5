/*
 * Read-only getters for an IQT file's block layout, frequencies and span.
 */
namespace Zalrotor.RF.Lancer.Sources
{
    public interface IIQTFileSettings
    {
        int GetBlockSize();
        double GetCenterFrequency();
        int GetNofSamplesInBlock();
        double GetSamplingFrequency();
        double GetSpan();
    }
}
