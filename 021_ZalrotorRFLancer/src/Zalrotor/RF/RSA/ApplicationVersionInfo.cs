using Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.RSA {

    /// <summary>
    /// This class provides versioning information for the application.
    /// </summary>
    internal class ApplicationVersionInfo {
        /// <summary>
        /// Version string reported for the application by this build.
        /// </summary>
        public const string Version = "1.3.576";

        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationVersionInfo() {}

    }
}
