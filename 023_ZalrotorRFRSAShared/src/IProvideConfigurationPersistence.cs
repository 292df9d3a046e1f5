/*
 * Get and Set methods pair up over three strings, the option key, serial number and nomenclature,
 * and each reports its outcome as a bool.
 */
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Reads and writes the persisted instrument configuration.
    /// </summary>
    public interface IProvideConfigurationPersistence
    {
        bool GetOptionKeyString(out string key);

        bool GetSerialNumber(out string serial);

        bool GetProductNomenclature(out string nomenclature);

        bool SetOptionKeyString(string key);

        bool SetSerialNumber(string serial);

        bool SetProductNomenclature(string nomenclature);
    }
}
