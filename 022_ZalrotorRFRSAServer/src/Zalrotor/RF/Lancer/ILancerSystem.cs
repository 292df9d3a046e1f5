using Zalrotor.RF.RSA.Shared;
using Identifier = Zalrotor.RF.RSA.Shared.Identifier;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Provides the parameters that are used by individual systems within the main displayedParameter
    /// system.  This parameter must provide service for all subsystems, and it must be accessible
    /// without an object reference.  Thus, for now it will be defined as a global variable.
    /// </summary>
    public interface ILancerSystem : IRSASystem, IRSASystemInternal
    {
        /// <summary>
        /// Gets or sets the state database
        /// </summary>
        new Zalrotor.RF.RSA.Shared.IStateDatabase ISDB { set; get; }

        /// <summary>
        /// Gets or sets the error system
        /// </summary>
        new Zalrotor.RF.RSA.Shared.IErrorSystem Error { set; get; }

        /// <summary>
        /// Gets or sets the analysis plugins
        /// </summary>
        new Zalrotor.RF.RSA.Shared.IAnalysisPlugins Analyses { set; get; }

        /// <summary>
        /// Gets or sets the acqusition source plugins
        /// </summary>
        new Zalrotor.RF.RSA.Shared.IAcquisitionSourcePlugins Sources { set; get; }

        /// <summary>
        /// Gets or sets the analysis chains parameter
        /// </summary>
        new Zalrotor.RF.RSA.Shared.IAnalysisChainsParameter AnalysisChains { set; get; }

        /// <summary>
        /// Gets or sets the shutdown handler
        /// </summary>
        new Zalrotor.RF.RSA.Shared.ISystemShutdown Shutdown { set; get; }

        /// <summary>
        /// Gets or sets the global HI parameters
        /// </summary>
        IGlobalHIParameters GlobalHIParameters { set; get; }

        /// <summary>
        /// Gets or sets the global PI parameters
        /// </summary>
        IGlobalPIParameters GlobalPIParameters { set; get; }
    }
}
