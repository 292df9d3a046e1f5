namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Descriptor sub-object of a waveform object dealing with the
    /// horizontal dimension.  Waveform object are the abstract object.
    /// Descriptor objects are:
    /// 
    ///   1. horizontal - This describes waveform such things as
    ///      pre-charge, and post-charge.  These are buffers that
    ///      may surround the usable data buffer.  These buffers are
    ///      not described in the vertical descriptor.
    ///      
    ///    2. vertical - This describes the units, offset, and possibly
    ///      other parameters for the scale of the Y-values in the waveform
    ///      
    ///    data - This describes the actual Y-values themselves.  the
    ///    safeguards that surround the greater buffer should not be part
    ///    of this, and as such are not described in the horizontal descriptor
    /// </summary>
    public interface INormalizedHorizontal
    {
        /// <summary>
        /// IndexToValue and ValueToIndex are inverses; with Spacing 1e-6 and zero index 0, index 5
        /// maps to 5e-6.
        /// </summary>
        double IndexToValue(double index);
        double ValueToIndex(double hv);

        /// <summary>
        /// Units, e.g. "s", or "Hz", or "V"
        /// </summary>
        string Units { get; set; }

        /// <summary>
        /// Spacing, e.g., 1/Fs, where Fs is sampling frequency
        /// </summary>
        double Spacing { get; set; }

        /// <summary>
        /// Pre-charge count in samples/elements
        /// </summary>
        long PrechargeCount { get; set; }

        /// <summary>
        /// Post-charge count in samples/elements
        /// </summary>
        long PostchargeCount { get; set; }

        /// <summary>
        /// zero index value as double
        /// </summary>
        double ZeroIndex { get; set; }

        /// <summary>
        /// Zero index as integer-only part
        /// </summary>
        int IntegerZeroIndex { get; set; }

        /// <summary>
        /// Fractional part of zero index.  The sum of
        /// the integer and fractions parts are the zero
        /// index.
        /// </summary>
        double FractionalZeroIndex { get; set; }
    }
}
