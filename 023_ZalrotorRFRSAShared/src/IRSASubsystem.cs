using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Represents one of several important subsystems that comprise and are used by the <em>Resource Server</em>.  These include the
    /// <c>Error</c>, <c>ServiceGlobal</c>, <c>PluginInterface</c> and the <c>StateDatabase</c>.
    /// </summary>
    public interface IRSASubsystem
    {
        /// <summary>
        /// Initializes the instance based on the passed info.
        /// </summary>
        /// <param name="system"></param>
        bool Startup(IRSASystem system);

        /// <summary>
        /// Shuts down the instance based on the passed info.
        /// </summary>
        /// <param name="system"></param>
        bool Shutdown(IRSASystem system);

        /// <summary>
        /// Indicates whether the subsystem has been started.
        /// </summary>
        bool StartupCompleted { get; }

        /// <summary>
        /// Occurs when the startup is completed.
        /// </summary>
        event EventHandler StartupCompletedChanged;

        /// <summary>
        /// Specifies the order in which this subsystem will be created. Subsystems must be created
        /// and started up in a specific order to avoid dependency issues.
        /// </summary>
        int CreationOrder { get; }

        /// <summary>
        /// This values specifies the name of this subsystem.
        /// </summary>
        string Name { get; }
    }
}
