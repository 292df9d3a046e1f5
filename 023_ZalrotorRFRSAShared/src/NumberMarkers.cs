/*
 * Marker counts from 4 to 128, doubling each step, valued 0 to 5.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum NumberMarkers {
        Num_4,
        Num_8,
        Num_16,
        Num_32,
        Num_64,
        Num_128
    }
}
