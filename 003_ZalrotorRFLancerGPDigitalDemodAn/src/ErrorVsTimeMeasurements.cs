#region Using directives
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;
#endregion

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Implements Phase Error Vs Time measurement results
    /// </summary>
    internal class PhaseErrorVsTimeMeasurement : ErrorVsTimeMeasBase
    {
        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="system">IRSASystem</param>
        public PhaseErrorVsTimeMeasurement(IRSASystem system)
            : base(system, new PhaseErrorInformation())
        {
        }
        #endregion
    }
    /// <summary>
    /// Magnitude Error Vs Time measurement results
    /// </summary>
    internal class MagnitudeErrorVsTimeMeasurement : ErrorVsTimeMeasBase
    {
        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="system">IRSASystem</param>
        public MagnitudeErrorVsTimeMeasurement(IRSASystem system)
            : base(system, new MagnitudeErrorInformation())
        {
        }
        #endregion
    }
    /// <summary>
    /// Implements EVM Vs Time
    /// </summary>
    internal class EVMVsTimeMeasurement : ErrorVsTimeMeasBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="system">IRSASystem</param>
        public EVMVsTimeMeasurement(IRSASystem system)
            : base(system, new EVMVsTimeInformation())
        {
        }
    }
}
