/*
 * Phase-versus-time contract, whose results use the shared signal-versus-time type.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface IPhaseVsTimeMeasurement : IMeasurement, IDisposable
    {
        IPhaseVsTimeParameters Parameters { get; }
        ISignalVsTimeResults Results { get; }
    }
}
