/*
 * Contract for a magnitude-versus-time measurement with its parameters and results.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface IMagnitudeVsTimeMeasurement : IMeasurement, IDisposable
    {
        IMagnitudeVsTimeParameters Parameters { get; }
        IMagnitudeVsTimeResults Results { get; }
    }
}
