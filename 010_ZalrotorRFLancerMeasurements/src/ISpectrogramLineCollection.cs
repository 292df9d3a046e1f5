/*
 * Declares the store that turns I/Q records into spectrogram lines and serves them by number or
 * timestamp. Callers supply DSP objects, timing, zoom and overlap parameters and delegates through
 * setters. They then feed data with NewRecord and read with GetLine.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISpectrogramLineCollection : IDisposable
    {
	int MaxNumberFrames { set; }
	long Count { get; }
	long MaxCount { get; }
	ZoomMode ZoomFactorMode { get; set; }
	DSPLWrapper.DetectorType Detector { get; set; }
        INumericParameter ZoomInParameter { set; }
        INumericParameter ZoomOutParameter { set; }
	int ZoomFactor { get; set; }
	int AnalysisLength { get; }
	void SetZoomFactorRange();
	int MaxZoomIn { get; }
	int MaxZoomOut { get; }
	DSPLWrapper.SteppedSpectrumMCpp SpectrumDSP { set; }
        DSPLWrapper.SteppedSpectrumMCpp DSPForSettings { set; }
        IBooleanParameter OverlapEnableParameter { set; }
	double SamplingFrequency { get; set; }
	IAnalysisTimingParameters TimingParameters { set; }
	int FrameLength { get; set; }
        INumericParameter OverlapAmountParameter { set; }
	SetStatusCondition StatusConditionDelegate { get; set; }
	bool MultiAcq { get; set; }
        void SetOverlapAmount();
	int NumberLinesPerRecord { get; }
	/// <summary>
	/// The returned status reports the outcome, and the line comes back through the out parameter.
	/// </summary>
	LinesStatus GetLine(long lineNumber, out SpectrogramLine line);
	long GetLineNumber(TimeStamp timestamp);
	/// <summary>
	/// Returns the new line count and the actual analysis length through out parameters.
	/// </summary>
	LinesStatus NewRecord(IIQData record, int segmentIndex, bool segmentValid, int cisprPieceIndex, int numCisprPieces, out int numberNewLines, out int actualAnalysisLength);
	SpectrogramLine GetIncompleteLatestLine();
	/// <summary>
	/// Takes an AbortPrepare delegate that can return true to stop preparation.
	/// </summary>
	LinesStatus SetLineRange(LineRange lineRange, AbortPrepare abortDelegate);
	void Clear();
	LineRange CurrentLineRange { get; }
	TimeStamp LatestTimestamp { get; }
	TimeStamp EarliestTimestamp { get; }
        IRecordSetCollection RecordSets { get; set; }
        Aborting AbortingDelegate { set; }
	void SetAnalysisWindow(int analysisStart, int analysisLength);
	int GetAutoScaleZoomOut(int numberLines);
    }

    /// <summary>
    /// Folds an added spectrum into a running line, with a count of the lines added.
    /// </summary>
    public interface ISpectrogramLineCompression
    {
	void AddLine(FloatArray addedSpectrum, SpectrogramLine cumulativeLine, int numberAdded);
    }
}
