namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Marks a measurement that computes spectra. The analysis timing follows the first such
    /// measurement for the spectrum offset and length, and such a measurement takes those instead
    /// of the analysis ones while the spectrum time mode is Custom.
    /// </summary>
    public interface ISpectrumMeasurement
    {
    }
}
