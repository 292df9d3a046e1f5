/*
 * Describes an X domain: its units, text, default value, ID and value formatting.
 */
namespace Zalrotor.RF.RSA.Shared {
    public interface IXDomainDescription {
        UnitsType Units { get; }
        string Description { get; }
        double DefaultValue { get; }
        int DomainID { get; }
        string[] ToStrings(double val);
    }
}
