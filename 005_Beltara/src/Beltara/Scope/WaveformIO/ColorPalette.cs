namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Color and rendering possibilities for pixel-map data.  This is
    /// mostly data duplicated from the file format description.
    /// </summary>
    public enum ColorPalette
    {
        /// <summary>
        /// The ordinal values matter if stored; append only.
        /// </summary>
        CH1,
        CH2,
        CH3,
        CH4,
        M1,
        M2,
        M3,
        M4,
        R1,
        R2,
        R3,
        R4,
        MONOGREEN,
        TEMPERATURE,
        SPECTRAL,
        ENHANCEDTEMPERATURE,
    }
}
