/*
 * Contract for a spectrogram measurement with its parameters and results.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISpectrogramMeasurement : IMeasurement, IDisposable
    {
        ISpectrogramParameters Parameters { get; }
        ISpectrogramResults Results { get; }
    }
}
