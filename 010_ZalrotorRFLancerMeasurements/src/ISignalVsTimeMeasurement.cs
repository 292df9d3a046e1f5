/*
 * Declares the shared signal-versus-time measurement contract and two bool-returning abort
 * delegates. ISpectrogramLineCollection takes AbortPrepare in SetLineRange and accepts Aborting
 * through AbortingDelegate.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public delegate bool AbortPrepare();
    public delegate bool Aborting();

    public interface ISignalVsTimeMeasurement : IMeasurement, IDisposable
    {
        ISignalVsTimeParameters Parameters { get; }
        ISignalVsTimeResults Results { get; }
    }
}
