/*
 * Serializable color schemes. BinaryCyan gets the display text "Binary Cyan" from its
 * ValueDescription.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum IntensityColor {
        Red,
        Green,
        Blue,
        Cyan,
        [ValueDescription("Binary Cyan")]
        BinaryCyan,
        Yellow,
        Magenta,
        Gray,
        Temperature,
        Spectral
    }
}
