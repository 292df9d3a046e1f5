/*
 * Builds measurement views once Initialize has handed it the system, and lists the views it
 * supports; it is disposable.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Creates views for measurements.
    /// </summary>
    public interface IOutputFactory : IDisposable
    {
        void Initialize(IRSASystem system);

        RSAView CreateMeasurementView(IMeasurement measurement, int viewIdentifier);

        IMeasurementViewInformation[] SupportedMeasurementViews { get; }
    }
}
