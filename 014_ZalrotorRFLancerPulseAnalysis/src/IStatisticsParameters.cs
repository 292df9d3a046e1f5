using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// An interface for measurement parameters used by the statistics measurement.
    /// </summary>
    public interface IStatisticsParameters : IDefaultable
    {
        /// <summary>
        /// Graph level parameters.
        /// </summary>
        IGraphParameters Graph { get; }
        /// <summary>
        /// Trace level parameters.
        /// </summary>
        IStatisticsTraces Traces { get; }
        /// <summary>
        /// A place for child cells to live. 
        /// Needed for some infrastructure code. 
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }

        /// <summary>
        /// Horizontal span of the displayed graph.
        /// </summary>
        INumericParameter   HorizontalScale { get; }
        /// <summary>
        /// Time displayed at the left edge of the graph.
        /// </summary>
        INumericParameter   HorizontalOffset { get; }
        /// <summary>
        /// Horizontal window parameters.
        /// </summary>
        IBooleanParameter   HorizontalAutoScale { get; }
        /// <summary>
        /// Horizontal reset request; the axis window below is what the statistics plot applies.
        /// </summary>
        IBooleanParameter   HorizontalResetScale { get;  }
        IAxisWindow         HorizontalAxisWindow { get; }

        /// <summary>
        /// Reference level for converting power plots to dBm.
        /// </summary>
        INumericParameter ReferenceLevel { get; }
        /// <summary>
        /// Vertical units.
        /// </summary>
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }
        /// <summary>
        /// Vertical window parameters.
        /// </summary>
        IBooleanParameter   VerticalAutoScale { get; }
        IBooleanParameter   VerticalResetScale { get; }
        /// <summary>
        /// The statistics plot binds these two to its Y limits and updates when either changes.
        /// </summary>
        INumericParameter   TopOfGraph { get; }
        INumericParameter   BottomOfGraph { get; }
        INumericParameter   MidGraph { get; }
        INumericParameter   dBPerDiv { get; }
        INumericParameter   VerticalScale { get; }
        IAxisWindow         VerticalAxisWindow { get; }

        /// <summary>
        /// Trace level settings.
        /// </summary>
        IEnumParameter<PulseStatisticsPlotType> PlotType { get; }
        /// <summary>
        /// The statistics plot rebinds its scales when this changes.
        /// </summary>
        IEnumParameter<PulseResultType> ResultType { get; }
        /// <summary>
        /// Vertical offset mode.
        /// </summary>
        OffsetMode VerticalScalingOffsetMode { get; }
        INumericParameter VerticalOffset { get; }
  
    }

}
