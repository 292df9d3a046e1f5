/// <summary>
/// The pulse library's module function that Pls_Demodulation uses.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// The length of the transform a spectrum came from; its bins are spaced by the input rate
    /// over this length.
    /// </summary>
    internal static unsafe double TransformLength(DSPL.SpectrumData* spectrum)
    {
        return spectrum->TransformLength;
    }
}
