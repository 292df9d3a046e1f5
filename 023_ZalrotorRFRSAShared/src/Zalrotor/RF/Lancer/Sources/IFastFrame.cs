/*
 * Groups the fast frame settings: an adjustable enable, a requested count and an interval, plus a
 * read-only availability flag and the actual count.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Fast frame acquisition settings.
    /// </summary>
    public interface IFastFrame
    {
        IBooleanSetting Enable { get; }
        IReadOnlyBooleanSetting Available { get; }
        INumericSetting RequestedFastFrames { get; }
        IReadOnlyNumericSetting ActualFastFrames { get; }
        INumericSetting FastFrameInterval { get; }
    }
}
