namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Descriptor sub-object of a waveform object dealing with the
    /// vertical dimension.  Waveform object are the abstract object.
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
    public interface INativeVertical<T> : INormalizedVertical
    {
        /// <summary>
        /// Redeclares Position and Units from INormalizedVertical and adds Offset and Increment for
        /// scaling raw T values.
        /// </summary>
        double Position { get; set; }
        double Offset { get; set; }
        double Increment { get; set; }
        string Units { get; set; }
    }
}
