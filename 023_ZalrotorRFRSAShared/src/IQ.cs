using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// An in-phase and quadrature sample pair in single precision.
    /// </summary>
    [Serializable]
    public struct IQ
    {
        /// <summary>
        /// In-phase component.
        /// </summary>
        public float I;
        /// <summary>
        /// Quadrature component.
        /// </summary>
        public float Q;
    }

    /// <summary>
    /// An in-phase and quadrature sample pair in double precision.
    /// </summary>
    [Serializable]
    public struct IQDouble
    {
        /// <summary>
        /// In-phase component.
        /// </summary>
        public double I;
        /// <summary>
        /// Quadrature component.
        /// </summary>
        public double Q;
    }
}
