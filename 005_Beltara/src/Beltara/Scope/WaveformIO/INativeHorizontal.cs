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
    public interface INativeHorizontal : INormalizedHorizontal
    {
        /// <summary>
        /// These redeclare the INormalizedHorizontal members, so implementations serve both views.
        /// </summary>
        double ZeroIndex { get; set; }
        string Units { get; set; }
        double Spacing { get; set; }
        long PrechargeCount { get; set; }
        long PostchargeCount { get; set; }
        /// <summary>
        /// The integer and fractional parts should add up to ZeroIndex, e.g. 12 and 0.25 give
        /// 12.25.
        /// </summary>
        int IntegerZeroIndex { get; set; }
        double FractionalZeroIndex { get; set; }
    }
}
