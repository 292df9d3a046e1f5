using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public interface IACPRMeasurement : IMeasurement
    {
        IACPRParameters Parameters { get; }
        IACPRResults Results { get; }
    }

    /// <summary>
    /// ACPR set up from a number of adjacent pairs spaced evenly apart, each with one shared
    /// bandwidth.
    /// </summary>
    public interface IBasicACPRParameters : IACPRParameters, IDefaultable
    {
        /// <summary>
        /// Gets the number of adjacent pairs.
        /// </summary>
        INumericParameter NumberOfPairs { get; }

        /// <summary>
        /// Gets the channel spacing.
        /// </summary>
        INumericParameter ChannelSpacing { get; }

        /// <summary>
        /// Gets the channel bandwidth.
        /// </summary>
        INumericParameter ChannelBandwidth { get; }
    }
}
