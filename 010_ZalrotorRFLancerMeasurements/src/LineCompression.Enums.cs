/*
 * Both enums use implicit values, so default(T) is the first member: None and In.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public enum LineCompressionMethod
    {
        None,
        MaxHold,
        MinHold,
        Average,
        Undefined
    }

    public enum ZoomMode
    {
        In,
        Out,
        None,
        Undefined
    }

}
