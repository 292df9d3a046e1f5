/*
 * Declares time overview settings as parameter objects covering graph and traces, horizontal and
 * acquisition timing, vertical scale and power units. It also has a control selector, a trigger
 * level display flag and a maximum trace points setting. SourceSettings is the only settable
 * member. DecimationFactor is exposed as a read-only numeric setting rather than a parameter.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ITimeOverviewParameters : IDefaultable
    {
        #region Graph
        IGraphParameters Graph { get; }
        ITimeOverviewTraces Traces { get; }
        ITraceParametersCollection GenericTraces { get; }
        #endregion

        /// <summary>
        /// Its enum chooses among analysis length and offset, spectrum length and offset, and RBW.
        /// </summary>
        IEnumParameter<OverviewControl> ControlParameter { get; }

        #region Horizontal
        INumericParameter HorizontalStart { get; }
        INumericParameter HorizontalScale { get; }

        INumericParameter AcquisitionStart { get; }
        INumericParameter AcquisitionLength { get; }

        IBooleanParameter ResetTimeScale { get; }
        IAxisWindow HorizontalAxisWindow { get; }
        #endregion

        #region Vertical
        INumericParameter ReferenceLevel { get; }

        INumericParameter dBPerDiv { get; }
        INumericParameter VerticalScale { get; }
        INumericParameter TopOfGraph { get; }
        INumericParameter BottomOfGraph { get; }

        IBooleanParameter VerticalAutoScale { get; }
        IBooleanParameter VerticalResetScale { get; }

        IAxisWindow VerticalAxisWindow { get; }
        #endregion

        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        IBooleanParameter ShowTriggerLevel { get; }

        IRFInputSourceSettings SourceSettings { get; set; }

        /// <summary>
        /// Holds an enum index, not a point count: OneK is 0 and NoLimit is 4.
        /// </summary>
        IEnumParameter<MaxTracePoints> MaximumTracePoints { get; }

        IReadOnlyNumericSetting DecimationFactor { get; }
    }
}
