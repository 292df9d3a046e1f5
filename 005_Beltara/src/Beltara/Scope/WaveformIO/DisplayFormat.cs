namespace Beltara.Scope.WaveformIO
{
    // DisplayFormat takes values from 1 to 3 (DSP_FORMAT_YT, DSP_FORMAT_XY and DSP_FORMAT_XYZ). It takes other values only when the Y-axis does not contain data (WFMDATA_SCALAR_CONST for instance).
    internal enum DisplayFormat
    {
        /// <summary>
        /// INVALID is 0, so YT to XYZ are 1 to 3 as the note says.
        /// </summary>
        DSP_FORMAT_INVALID,
        DSP_FORMAT_YT,
        DSP_FORMAT_XY,
        DSP_FORMAT_XYZ
    }
}
