using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum MarkerAttribute {
        /// <summary>
        /// Marker values that can be read or set.
        /// </summary>
        MarkerX,
        MarkerDeltaX,
        MarkerY,
        MarkerDeltaY
    }
}
