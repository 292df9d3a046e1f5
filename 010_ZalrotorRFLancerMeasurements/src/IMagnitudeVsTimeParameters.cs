/*
 * Magnitude-versus-time settings: level, units, scale, bandwidth method and traces. SourceSettings
 * is the only member with a setter.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    [Serializable]
    public enum BandwidthMethodType
    {
        Span,
        TimeDomainBW
    }

    public interface IMagnitudeVsTimeParameters : ISignalVsTimeParameters, IDefaultable
    {
        INumericParameter ReferenceLevel { get; }
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }
        IBooleanParameter VerticalResetScale { get; }
        INumericParameter dBPerDiv { get; }
        IEnumParameter<BandwidthMethodType> BandwidthMethod { get; }
        /// <summary>
        /// TimeDomainBW is the value that is asked for, and ActualTimeDomainBW is a separate
        /// parameter beside it.
        /// </summary>
        INumericParameter TimeDomainBW { get; }
        INumericParameter ActualTimeDomainBW { get; }
        INumericParameterEx MeasurementBandwidth { get; }
        IMagnitudeVsTimeTraces Traces { get; }
        IBooleanParameter ShowTriggerLevel { get; }
        IRFInputSourceSettings SourceSettings { get; set; }
    }
}
