/*
 * A two-way choice between allowing and exhibiting empty points data.
 */
namespace Zalrotor.RF.RSA.Shared {
    public enum InitialPointsDataType {
        AllowEmptyPointsData,
        ExhibitEmptyPointsData,
    }
}
