namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Implemented by classes that actually do units converions - possible making use of the
    /// needed group of associated classes, each of which holds a couple of piece of information for
    /// converting ie dB and dBm in one class because conversions between them depend on
    /// impedance but only dBm has an absolute reference.
    /// </summary>
    public interface IUnitsConverter
    {
        /// <summary>
        /// Converts x from originalUnits to targetUnits. Decimal arithmetic avoids double rounding
        /// across conversions.
        /// </summary>
        decimal Convert(decimal x,
                UnitsType originalUnits, UnitsType targetUnits);
    }
}
