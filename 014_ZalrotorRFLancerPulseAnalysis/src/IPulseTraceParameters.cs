using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// An interface for measurement parameters used by the pulse trace measurement.
    /// </summary>
    public interface IPulseTraceParameters : IDefaultable
    {
        /// <summary>
        /// Graph level parameters.
        /// </summary>
        IGraphParameters Graph { get; }
        /// <summary>
        /// Trace level parameters.
        /// </summary>
        IPulseTraceTraces Traces { get; }
        
        /// <summary>
        /// A place for child cells to live. 
        /// Needed for some infrastructure code. 
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }

        /// <summary>
        /// Horizontal span of the displayed plot.
        /// </summary>
        INumericParameter   HorizontalScale { get; }
        /// <summary>
        /// Time displayed at the left edge of the plot.
        /// </summary>
        INumericParameter   HorizontalOffset { get; }
        /// <summary>
        /// Horizontal window parameters.
        /// </summary>
        IBooleanParameter   HorizontalAutoScale { get; }
        /// <summary>
        /// Reset request for the horizontal axis; the axis window is exposed separately.
        /// </summary>
        IBooleanParameter   HorizontalResetScale { get;  }
        IAxisWindow         HorizontalAxisWindow { get; }

        /// <summary>
        /// Reference level for converting power plots to dBm.
        /// </summary>
        INumericParameter ReferenceLevel  { get; }
        /// <summary>
        /// Vertical units.
        /// </summary>
        IEnumParameter<AnalysisPowerUnits>   PowerUnits { get;    }
        /// <summary>
        /// Vertical window parameters.
        /// </summary>
        IBooleanParameter   VerticalAutoScale { get; }
        /// <summary>
        /// Vertical reset request, grouped with the other vertical window settings below.
        /// </summary>
        IBooleanParameter   VerticalResetScale { get; }
        /// <summary>
        /// Upper and lower limits of the plotted vertical range; the statistics plot sets YMax and
        /// YMin from the equivalent parameters.
        /// </summary>
        INumericParameter   TopOfGraph { get; }
        INumericParameter   BottomOfGraph { get; }
        /// <summary>
        /// Alternative descriptions of the same vertical window: centre, per-division and total
        /// scale.
        /// </summary>
        INumericParameter   MidGraph { get; }
        INumericParameter   dBPerDiv { get; }
        INumericParameter   VerticalScale { get; }
        IAxisWindow         VerticalAxisWindow { get; }

        /// <summary>
        /// Plot point display settings.
        /// </summary>
        IBooleanParameter ShowPoints { get; }

        /// <summary>
        /// Pulse trace settings.
        /// </summary>
        IEnumParameter<PulsePulseTraceFullScaleType> FullScaleType { get; }
        /// <summary>
        /// Pulse trace result settings.
        /// </summary>
        IEnumParameter<PulseResultType> ResultType { get;}
        /// <summary>
        /// Vertical offset mode.
        /// </summary>
        OffsetMode VerticalScalingOffsetMode { get; }
        /// <summary>
        /// Used together with VerticalScalingOffsetMode.
        /// </summary>
        INumericParameter VerticalOffset { get; }

    }
}
