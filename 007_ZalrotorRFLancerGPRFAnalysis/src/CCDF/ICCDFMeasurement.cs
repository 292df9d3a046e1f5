using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// The CCDF measurement, exposing its parameters and results.
    /// </summary>
    public interface ICCDFMeasurement : IMeasurement
    {
        /// <summary>
        /// Parameters
        /// </summary>
        ICCDFParameters Parameters { get;}

        /// <summary>
        /// Results
        /// </summary>
        ICCDFResults Results { get;}
    }

    /// <summary>
    /// Parameters of the CCDF measurement. TotalTime and ReadoutTotalTime must be in the same
    /// units.
    /// </summary>
    public interface ICCDFParameters : IDefaultable
    {
        /// <summary>
        /// MeasurementBandwidth 
        /// </summary>
        INumericParameterEx MeasurementBandwidth { get;}
        #region Single, Total Time, Continuous
        /// <summary>
        /// Measurement time accumulation method-- single sweep, total specified time or continuous.
        /// </summary>
        IEnumParameter<MeasurementTimeMethodType> MeasTimeMethodType { get;}

        /// <summary>
        /// Total Time:  Total time method  
        /// </summary>
        INumericParameter TotalTime { get;}

        /// <summary>
        /// Total Time:  Total time  value to be used when reading out - must be same units
        /// </summary>
        INumericParameter ReadoutTotalTime { get;}

        /// <summary>
        /// #Continuous - When accumulating continuously, MeasTime is read-only and consistent with RBW.
        /// </summary>
        INumericParameter MeasTime { get;}       

        /// <summary>
        /// Reset of the accumulated data.
        /// </summary>
        IBooleanParameter ResetAccumulating { get; }
        #endregion
        /// <summary>
        /// Graph parameter for how graphs should look.
        /// </summary>
        IGraphParameters Graph { get;}

        /// <summary>
        /// Trace parameters
        /// </summary>
        ICCDFTraces Traces { get;}

        /// <summary>
        /// Collection of trace parameters that are accessible to the system infrastructure
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }

        /// <summary>
        /// The readout position on the X axis used in the CCDF calculation.
        /// </summary>
        INumericParameter ReadoutX { get;}
    }

    /// <summary>
    /// CCDF results. The Tabular values give the power at fixed probabilities, from 10% down to
    /// 0.0001%.
    /// </summary>
    public interface ICCDFResults
    {
        /// <summary>
        /// Trace1
        /// </summary>
        IWaveformResult Trace1 { get;}
        
        /// <summary>
        /// Trace2
        /// </summary>
        IWaveformResult Trace2 { get;}
        
        /// <summary>
        /// Trace3
        /// </summary>
        IWaveformResult Trace3 { get;}

        /// <summary>
        /// % at the Y position - 0 is the maximum amplitude value.
        /// </summary>
        IWaveformResult TracePercent { get; }

        /// <summary>
        /// AveragePower
        /// </summary>
        IScalarResult AveragePower { get;}

        /// <summary>
        /// The average percent at which the signal power exceeded.
        /// </summary>
        IScalarResult AveragePercent { get; }

        /// <summary>
        /// PeakToAverage
        /// </summary>
        IScalarResult PeakToAverage { get;}       
        
        /// <summary>
        /// Tabular10Percent
        /// </summary>
        IScalarResult Tabular10Percent { get;}

        /// <summary>
        /// Tabular1Percent
        /// </summary>
        IScalarResult Tabular1Percent { get; }

        /// <summary>
        /// Tabular0Point1Percent
        /// </summary>
        IScalarResult Tabular0Point1Percent { get;}
        
        /// <summary>
        /// Tabular0Point01Percent
        /// </summary>
        IScalarResult Tabular0Point01Percent { get;}

        /// <summary>
        /// Tabular0Point001Percent
        /// </summary>
        IScalarResult Tabular0Point001Percent { get;}

        /// <summary>
        /// Tabular0Point0001Percent
        /// </summary>
        IScalarResult Tabular0Point0001Percent { get;}
        
        /// <summary>
        /// An indicator of whether the results are valid.
        /// </summary>
        IBooleanParameter ResultsAreValid { get;}

        /// <summary>
        /// The readout of the trace at the readout threshold.
        /// </summary>
        IScalarResult ReadoutY { get; }

        /// <summary>
        /// The percent at which the position y crosses the trace.
        /// </summary>
        IScalarResult ReadoutYPosition { get; }
    }

    /// <summary>
    /// Parameters for the three CCDF traces. Their numbering matches the Trace1 to Trace3 results.
    /// </summary>
    public interface ICCDFTraces
    {
        /// <summary>
        /// TraceData1
        /// </summary>
        ICCDFTraceParameters Trace1 { get;}
        
        /// <summary>
        /// TraceData2
        /// </summary>
        ICCDFTraceParameters Trace2 { get;}
        
        /// <summary>
        /// TraceData3
        /// </summary>
        ICCDFTraceParameters Trace3 { get; }
    }
        
	/// <summary>
	/// How long the CCDF accumulates: one acquisition, a set total time, or without stopping.
	/// </summary>
	[Serializable]
	public enum MeasurementTimeMethodType
	{
		Single = 0,
		TotalTime ,
		Continuous,
	}
}
