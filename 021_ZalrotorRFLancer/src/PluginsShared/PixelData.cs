using System;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// A pixel color data structure representing a single RGB pixel color, ranging from [0:255].
    /// This data structure ought to be byte aligned in order that a byte array used to hold a list of pixels of limited
    /// byte size, be completely utilized.  A new struct created w/o a StructLayout, defaults to LayoutKind.Sequential,
    /// but in C# the sequential layout is only reliable if the contained type are primitive types.  This guarantee is  
    /// NOT made when non primitive types are used.  When the opaque type, Color, was used, it caused the structure to be  
    /// padded with unused space to align its size to a 4 byte boundary, which resulted in incorrectly constructing     
    /// arrays of PixelData structures through reinterpret_cast of a byte array.  To prevent padding, the StructLayout 
    /// attribute of type Pack is used to explicitly state a byte value alignment for the structure's contained types.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PixelData
    {
        /// <summary>
        /// Blue Pixel Color Value.
        /// </summary>
        public Byte blue;

        /// <summary>
        /// Green Pixel Color Value.
        /// </summary>
        public Byte green;

        /// <summary>
        /// Red Pixel Color Value.
        /// </summary>
        public Byte red;

        /// <summary>
        /// Alpha Pixel Color Value.
        /// </summary>
        public Byte alpha;
    }
}
