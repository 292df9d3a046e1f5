using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Common interface for <see cref="ICTSourceSettings"/> settings objects.
    /// </summary>
    public interface ICTSourceSettings : ISourceSettings
    {
        /// <summary>
        /// Top level settings in hierarchy.  Use is to be defined.
        /// </summary>
        IEnumSetting<ContinuousTimeMode> Mode { get; }

        /// <summary>
        /// Not providing CT results.
        /// </summary>
        IBooleanSetting CTSourceInhibited { get; }

        /// <summary>
        /// Settings for <see cref="IFrequencyDPSA"/> associated with CT Source.
        /// </summary>
        IFrequencyDPSASettings FrequencyDPSA { get; }
    }

    /// <summary>
    /// Settings hierarchy for a CT mode.
    /// </summary>
    public interface ICTDataSettings
    {
        /// <summary>
        /// Data settings for FrequencyDPSA mode.
        /// </summary>
        IFrequencyDPSADataSettings FrequencyDPSADataSettings { get; }
    }

    /// <summary>
    /// Interface extesion to <see cref="IRFRecord"/>.
    /// </summary>
    public interface ICTSourceDataRecord : IRecord
    {
        /// <summary>
        /// Bits telling what types of data is available.
        /// </summary>
        DataAvailable DataTypesAvailable { get; }

        /// <summary>
        /// FrequencyDPSA data.
        /// </summary>
        IFrequencyDPSAData FrequencyDPSAData { get; }
    }

    /// <summary>
    /// Statically defines the bits used to show if FrequencyDPSA data is available.
    /// </summary>
    [Flags]
    public enum DataAvailable
    {
        /// <summary>
        /// This is a flag bit, so new data types should take further powers of two.
        /// </summary>
        FrequencyDPSA = 0x01
    }

    /// <summary>
    /// Delegate to register a source's inhibitable components with the analysis adapter.
    /// </summary>
    /// <param name="analysisId">identifier used to uniquely identify an analysis instance.</param>
    /// <param name="sourceType">name of source type, such as Spectrogram.</param>
    public delegate void AnalysisRegisterDelegate(Identifier analysisId, string sourceType);
    /// <summary>
    /// Delegate to unregister a source's inhibitable components with the analysis adapter.
    /// </summary>
    /// <param name="analysisId">identifier used to uniquely identify an analysis instance.</param>
    /// <param name="sourceType">name of source type, such as Spectrogram.</param>
    public delegate void AnalysisUnRegisterDelegate(Identifier analysisId, string sourceType);

    /// <summary>
    /// Mode of continuity.
    /// </summary>
    public enum ContinuousTimeMode
    {
        /// <summary>
        /// To be orthogonal to Fixed but generating time domain4 data.
        /// </summary>
        FrequencyDPSA,
    }

    /// <summary>
    /// The cache mode used to store the instantaneous spectra during the analysis task.
    /// </summary>
    public enum DataCacheMode
    {
        /// <summary>
        /// Always cache data to disk, but retain a pointer to in memory data cache to allow other analysis to operate
        /// on the data via the Analysis Dispatcher when necessary.
        /// </summary>
        FileWithInMemoryOperation,
        PhysicalCache = FileWithInMemoryOperation,
        DataCacheDynamic = FileWithInMemoryOperation,
        /// <summary>
        /// Cache data to disk and do not retain a pointer to in memory cache to reuse memory when processing (such as
        /// auto span) if the file cache is reliable.
        /// </summary>
        FileWithOutMemoryOperation,
        /// <summary>
        /// No disk caching allowed, all data stored in memory cache.
        /// </summary>
        InMemoryCache,
    }
}
