/*
 * Serializable choice of saved image format: PNG, JPEG or BMP.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ImageFileFormat {
        Png,
        Jpg,
        Bmp
    }
}
