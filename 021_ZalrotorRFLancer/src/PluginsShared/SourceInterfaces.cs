using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Groups a source with its settings and a cached settings type.
    /// </summary>
    public class SourceInterfaces
    {
        /// <summary>
        /// Holds the current IAcquisitionSourceInternal Interface
        /// </summary>
        public IAcquisitionSourceInternal AcqSource = null;

        /// <summary>
        /// Holds the current ISourceSettings interface
        /// </summary>
        public ISourceSettings Settings;

        /// <summary>
        /// The type of the source settings, cached for performance.
        /// </summary>
        public Type TypeOfSourceSettings;

        /// <summary>
        /// Constructor with the common parameters
        /// </summary>
        /// <param name="acqSource">The Source</param>
        /// <param name="settings">The Settings with which the source is operated</param>
        /// <param name="typeOfSourceSettings"></param>
        public SourceInterfaces(IAcquisitionSourceInternal acqSource, ISourceSettings settings, Type typeOfSourceSettings)
        {
            // Save off the settings
            AcqSource = acqSource;
            Settings = settings;
            TypeOfSourceSettings = typeOfSourceSettings;
        }
    }
}
