using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Settings of the continuous time source for zero span mode. The CT source proxy serves them
    /// itself; no zero span setting of its own is read through this view yet.
    /// </summary>
    public interface IZeroSpanSettings : ISourceSettingsBase
    {
    }
}
