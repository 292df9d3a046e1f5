using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Trace for spectrum corresponding to PXI.  The different instances <see cref="IExplicitFrequencySpectrumTrace"/>
    /// and <see cref="IImplicitFrequencySpectrumTrace"/> will correspond to different
    /// implementations of the way that acquisition applies to the result.
    /// </summary>
    public interface ISpectrumTrace
    {
        // Associated RSA result norm.
        IWaveformResult Result { get; set;}

        // Trace processing mode.
        TraceProcessing MultiTraceProcessing { set; }

        // Trace processing parameters.
        IProcessedTraceParameters Parameters { set; }

        // Trace Detection type.
        TraceDetection Detection { get; set; }

        // Process min and max values.
        bool MinMax { set; }

        // Enabled is true when trace processing is occurring for a current measurement.
        bool Enabled { get; }

        // The number of traces have been acquired.
        bool FullResultsComplete { get; }
    }
}
