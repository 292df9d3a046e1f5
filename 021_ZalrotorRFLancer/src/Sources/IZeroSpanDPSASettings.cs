using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Settings of the continuous time source for zero span DPSA mode. The CT source proxy serves
    /// them itself; no zero span DPSA setting of its own is read through this view yet.
    /// </summary>
    public interface IZeroSpanDPSASettings : ISourceSettingsBase
    {
    }
}
