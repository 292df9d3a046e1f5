/*
 * Public results expose the spectrogram and three line ranges, each with a change event. The
 * internal contract adds setters for those ranges.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface IFrequencyOverviewResults
    {
	ISpectrogramResult SpectrogramResult { get; }
	LineRange AnalysisTimeRange { get; }
	LineRange SpectrumTimeRange { get; }
	LineRange ResultsTimeRange { get; }

	event EventHandler AnalysisTimeRangeChanged;
	event EventHandler SpectrumTimeRangeChanged;
	event EventHandler ResultsTimeRangeChanged;
    }

    /// <summary>
    /// Lets code that owns the results update each range, with each setter matching one of the
    /// events above.
    /// </summary>
    public interface IFrequencyOverviewResultsInternal : IFrequencyOverviewResults
    {
	void SetAnalysisTimeRange(LineRange range);
	void SetSpectrumTimeRange(LineRange range);
	void SetResultsTimeRange(LineRange range);
    }
}
