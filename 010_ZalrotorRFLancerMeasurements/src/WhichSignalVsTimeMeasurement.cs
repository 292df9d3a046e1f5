/*
 * Implicit values run 0 to 3, so Phase is the default.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public enum WhichSignalVsTimeMeasurement
    {
        Phase,
        Frequency,
        Magnitude,
        IQ
    }
}
