/// <summary>
/// The managed members of the module class that the wrappers use; the native glue of Module1.cs
/// stays out of the build.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// A float that holds no number.
    /// </summary>
    public static readonly float NotANumber = float.NaN;
}
