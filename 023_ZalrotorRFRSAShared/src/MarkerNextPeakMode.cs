using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum MarkerNextPeakMode {
        /// <summary>
        /// Direction or size rule used to find the next peak.
        /// </summary>
        Right,
        Left,
        Larger,
        Smaller
    }
}
