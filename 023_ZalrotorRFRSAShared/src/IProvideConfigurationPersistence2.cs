namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Reads the persisted instrument configuration including the option mask.
    /// </summary>
    public interface IProvideConfigurationPersistence2
    {
        /// <summary>
        /// Reads the serial number; returns false on failure.
        /// </summary>
        bool GetSerialNumber(out string serial);

        /// <summary>
        /// Reads the product nomenclature; returns false on failure.
        /// </summary>
        bool GetProductNomenclature(out string nomenclature);

        /// <summary>
        /// Returns the option mask as an object, whose type is set by the implementer.
        /// </summary>
        bool GetOptionMask(out object optionMaskObject);
    }
}
