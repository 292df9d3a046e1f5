using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// A support class for CISPRDetector.  This class infers (through statistics) the "state" or mode of a recipe by
	/// tracking parameters that are common to all CISPR detectors.  Some CISPR detectors have more than one dataset (or 
	/// "segments")
	/// per tuning and others have just one.  The client cannot easily keep track of this because (though similar) the
	/// various detectors differ in how they behave from one to another.
	/// This class abstracts away the details and gives the client simple measures of progress
	/// </summary>
  /// <udbmap type="internal"/>
	public abstract class CISPRSequencer
	{
		// Returns the number of records that are in the CISPR data set
		/// <udbmap type="internal"/>
		public abstract int NumberCISPRDatasets { get; }

		// Returns the number of tunings that are in the tuning set
		/// <udbmap type="internal"/>
		public abstract int NumberTuningsInTuningSet { get; }

		// Returns the number of tuning sets
		/// <udbmap type="internal"/>
		public abstract int NumberTuningSets { get; }
		
		// Returns the full dwell time for a single tuning in seconds
		/// <udbmap type="internal"/>
		public abstract double T1 { get; }

		// Returns the full dwell time for a single tuning in seconds
		/// <udbmap type="internal"/>
		public abstract double T2 { get; }

		///<udbmap type="internal"/>
		public bool UsingFastFrame
		{
			get
			{
				var b = false;
				var t2 = T2;
				// Fast frame applies only with several datasets and a positive T2 (which also
				// avoids dividing by zero), and only when T1/T2 is below 0.8. For example, T1 =
				// 0.1 s and T2 = 0.2 s gives 0.5, so fast frame is used.
				if (NumberCISPRDatasets > 1 && t2 > 0)
				{
					if (T1 / t2 < 0.8)
					{
						b = true;
					}
				}
				return b;
			}
		}

		///<udbmap type="internal"/>
		public int CISPRDataSetIndex
		{
			get
			{
				return m_currentDatasetIndex;
			}
		}

		///<udbmap type="internal"/>
		public int TuningIndex
		{
			get
			{
				return m_currentTuningIndex;
			}
		}

		///<udbmap type="internal"/>
		public int TuningSetIndex
		{
			get
			{
				return m_currentTuningSetIndex;
			}
		}

		/// <summary>
		/// This routine returns the number of acquisitions required for the current detector
		/// </summary>
		/// <param name="samplingFrequency"></param>
    /// <udbmap type="internal"/>
		public int GetAcquisitionLength(double samplingFrequency)
		{
			var acqLength = 0;

			// The rate is stored for later use. This getter has a side effect.
			m_samplingFrequency = samplingFrequency;

			if (UsingFastFrame)
			{
				acqLength = RSAMath.RoundInt(T1 * m_samplingFrequency);
			}
			else
			{
				var T1Length = RSAMath.RoundInt((T1 * m_samplingFrequency));
				var T2Length = RSAMath.RoundInt((T2 * m_samplingFrequency));

				// Without fast frame, one long acquisition holds every dataset: each one starts T2
				// after the one before, and the last runs a full T1. For example, 3 datasets, T1 =
				// 100 samples and T2 = 40 samples gives 2*40 + 100 = 180.
				acqLength = (NumberCISPRDatasets - 1) * T2Length + T1Length;
			}

			return acqLength;
		}

		///<udbmap type="internal"/>
		public bool IsNewTuning
		{
			get
			{
				return CISPRDataSetIndex == 0;
			}
		}

		///<udbmap type="internal"/>
		public bool IsNewTuningSet
		{
			get
			{
				// BE CAREFUL:  reversing the following order of tests causes errors when run test compression
				// is set on.  The reason is that the test point number in such a situation may be larger than
				// the number of actual tunings, and the below condition won't modulo to "0" as it should.
				return m_currentTuningIndex == 0 && IsNewTuning;
			}
		}

		///<udbmap type="internal"/>
		public bool IsFirstTuning
		{
			get
			{
				return TuningSetIndex == 0 && TuningIndex == 0 && CISPRDataSetIndex == 0;
			}
		}

		///<udbmap type="internal"/>
		public bool IsLastCISPRDataSet
		{
			get
			{
				var limit = ActualNumberCISPRDataSets;
				// With one piece or none, every dataset counts as the last.
				var lastOne = limit <= 1 || CISPRDataSetIndex >= limit - 1;
				return lastOne;
			}
		}

		///<udbmap type="internal"/>
		public bool IsFirstTuningSet
		{
			get
			{
				return m_currentTuningSetIndex == 0;
			}
		}

		///<udbmap type="internal"/>
		public bool MultiAcquisition
		{
			get
			{
				return NumberTuningSets > 1 || NumberTuningsInTuningSet > 1;
			}
		}

		///<udbmap type="internal"/>
		public virtual int PercentComplete
		{
			get
			{
				// At index (0,0,0), a wrapped scan reports as finished, not as 0%.
				if (IsFirstTuning)
				{
					return 100;
				}
				var numCisprDataSets = ActualNumberCISPRDataSets;
				var numberTunings = NumberTuningsInTuningSet;
				var numberTuningSets = NumberTuningSets;
				var totalCount = numCisprDataSets * numberTunings * numberTuningSets;
				// This is a flat position, taking 1 off for the dataset in progress. For example,
				// with 2 datasets, 3 tunings and 1 set, position (0,1,1) gives 1*2+1-1 = 2 of 6,
				// which rounds to 33%.
				var currCount = m_currentTuningSetIndex * numberTunings * numCisprDataSets +
					m_currentTuningIndex * numCisprDataSets + m_currentDatasetIndex - 1;
				var retval = RSAMath.RoundInt(100.0 * currCount / totalCount);
				return retval;
			}
		}

		///<udbmap type="internal"/>
		public bool GetProgressMessage(out String msg)
		{
			var retval = false;
			msg = null;
			if (NumberCISPRDatasets > 1)
			{
				var elapsed = DateTime.Now - m_lastProgressUpdate;
				var pc = PercentComplete;
				// At 100% the return is true but msg stays null. Callers must treat that as "clear
				// the message".
				if (pc == 100)
				{
					retval = true;
				}
				else if (pc != m_lastPercent && elapsed.TotalSeconds > m_progressUpdateIntervalSeconds)
				{
					msg = "Analyzing: " + pc + "%";
					m_lastPercent = pc;
					m_lastProgressUpdate = DateTime.Now;
					m_progressUpdateIntervalSeconds = 5;
					retval = true;
				}
			}
			return retval;
		}

		///<udbmap type="internal"/>
		public bool GetWaitForDataMessage(bool removeOnFirstTuning, out String msg)
		{
			msg = null;
			var retval = true;
			if (NumberCISPRDatasets > 1)
			{
				retval = false;
				if (removeOnFirstTuning && IsFirstTuning)
				{
					retval = true;
				}
				if (!(removeOnFirstTuning && IsFirstTuning))
				{
					if (!UsingFastFrame)
					{
						msg = "Receiving data...";
						retval = true;
					}
				}
			}
			// The flag is set only when a message was actually handed out, so
			// RemoveWaitForDataMessage tells callers whether there is anything to take down.
			m_showingWaitForDataMessage = retval && msg != null;
			return retval;
		}

		///<udbmap type="internal"/>
		public bool RemoveWaitForDataMessage()
		{
			var retval = m_showingWaitForDataMessage;
			m_showingWaitForDataMessage = false;
			return retval;
		}

		///<udbmap type="internal"/>
		private int m_currentDatasetIndex;
		///<udbmap type="internal"/>
		private int m_currentTuningIndex;
		///<udbmap type="internal"/>
		private int m_currentTuningSetIndex;
		///<udbmap type="internal"/>
		private int m_lastPercent;
		///<udbmap type="internal"/>
		private DateTime m_lastProgressUpdate;
		///<udbmap type="internal"/>
		private double m_progressUpdateIntervalSeconds;
		///<udbmap type="internal"/>
		private double m_samplingFrequency;
		///<udbmap type="internal"/>
		private int m_actualNumberCisprPieces = 1;
		///<udbmap type="internal"/>
		private bool m_showingWaitForDataMessage;


		///<udbmap type="internal"/>
		public event VoidDelegate ResetOccurred
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				resetOccurred += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				resetOccurred -= value;
			}
		}
		/// <udbmap type="internal"/>
		public delegate void VoidDelegate();

		/// <summary>
		/// Returns the "state" of the recipe after the "current" record is completed
		/// </summary>
		/// <param name="record"></param>
		/// <param name="beginNewTuningSet"></param>
		/// <param name="beginFirstTuningSet"></param>
		/// <param name="newTuning"></param>
		/// <param name="done"></param>
    /// <udbmap type="internal"/>
		public virtual void NextData(IRecord record, out bool beginNewTuningSet, out bool beginFirstTuningSet, out bool newTuning, out bool done)
		{
			NextData(record, false, out beginNewTuningSet, out beginFirstTuningSet, out newTuning, out done);
		}

		/// <udbmap type="internal"/>
		public virtual void Reset()
		{
			m_currentTuningSetIndex = 0;
			m_currentTuningIndex = 0;
			m_currentDatasetIndex = 0;
			// -1 can never equal a real percent, so the first progress value after a reset always
			// counts as changed.
			m_lastPercent = -1;
			m_progressUpdateIntervalSeconds = 2;
			m_lastProgressUpdate = DateTime.Now;
			if (resetOccurred != null)
			{
				resetOccurred();
			}
		}

		/// <udbmap type="internal"/>
		private VoidDelegate resetOccurred;

		/// <summary>
		/// Returns the analysis window parameters taking into account which dataset we're on and the type of detector.  If 
		/// the argument value notEnoughSamplesError is returned as true, the data should be compromised.  The args are
		/// returned with what are hopefully reasonable values.
		/// </summary>
		/// <param name="dataSettings"></param>
		/// <param name="acqStart"></param>
    /// <param name="analysisLength"></param>
    /// <param name="analysisStartTime"></param>
    /// <param name="notEnoughSamplesError"></param>
    /// <udbmap type="internal"/>
		public bool GetAnalysisWindow(IRFInputDataSettings dataSettings, ref int acqStart, ref int analysisLength, ref double analysisStartTime, out bool notEnoughSamplesError)
		{
			var retval = true;
			notEnoughSamplesError = false;
			if (!UsingFastFrame && NumberCISPRDatasets > 1)
			{
				var startSpec = RSAMath.RoundInt((T1 * dataSettings.SamplingFrequency));
				var t2Length = RSAMath.RoundInt((T2 * dataSettings.SamplingFrequency));
				// The next line must use the variable m_currentDatasetIndex and not ActualNumberCISPRDataSets.
				// This is because in a Peak detector, the last dataset index = 0
				// but is less than (0 + dwellTime) beyond startSpec.  This effect of not subtracting one from the
				// actual number of datasets shows up especially in our CISPR signals as in off by a data point
				// errors.
				acqStart += (int)(t2Length * m_currentDatasetIndex);
				// The window starts one T2 step per dataset already done, and its length is T1.
				// The flag is raised when the window runs past the captured samples.
				notEnoughSamplesError = (acqStart + startSpec) > dataSettings.AcquisitionSamples;
				analysisLength = startSpec;
			}
			return retval;
		}

		/// <udbmap type="internal"/>
		public virtual int GetActualCisprPieces(IRecord record, IRFInputDataSettings dataSettings, int analysisOffset)
		{
			int retval = 1;
			if (NumberCISPRDatasets > 1)
			{
				if (UsingFastFrame)
				{
					retval = record.NumberRecordsInFastFrame;
				}
				else
				{
					var acqStart = analysisOffset;
					var startSpec = RSAMath.RoundInt((T1 * dataSettings.SamplingFrequency));
					var t2Length = RSAMath.RoundInt((T2 * dataSettings.SamplingFrequency));
					// The number of whole T2 steps that still leave a full T1 window, plus the
					// first window. For example, 1000 samples, T1 = 200, T2 = 100 and offset 0
					// gives (800/100) + 1 = 9.
					if (t2Length > 0)
					{
						retval = (int)(((long)(uint)dataSettings.AcquisitionSamples - startSpec - acqStart) / t2Length) + 1;
					}
				}
			}

			// Later index checks are capped by this value through ActualNumberCISPRDataSets.
			m_actualNumberCisprPieces = retval;

			return retval;
		}

		///<udbmap type="internal"/>
		protected int ActualNumberCISPRDataSets
		{
			// The count is never more than the configured number of datasets, even when the
			// acquisition would hold more.
			get { return Math.Min(m_actualNumberCisprPieces, NumberCISPRDatasets); }
			set { m_actualNumberCisprPieces = value; }
		}

		/// <summary>
		/// Configure fast frame for CISPR-type peak analysis.  FastFrame is optional hardware so we need to work for cases
		/// in which it is not present.
		/// </summary>
		/// <param name="fastFrameControl"></param>
		/// <param name="fastFrameInUseError"></param>
		/// <param name="insufficientFastFramesError"></param>
    /// <udbmap type="internal"/>
		public bool SetupFastFrame(IFastFrame fastFrameControl, out bool fastFrameInUseError, out bool insufficientFastFramesError)
		{
			bool retval = false;

      fastFrameInUseError = insufficientFastFramesError = false;
			var ffWillbeUsed = UsingFastFrame;

			var canUseFastFrame = true;

			if (fastFrameControl == null)
			{
				// Without a fast frame control, setup succeeds only when fast frame is not needed.
				// With a control, this method always returns false, and the result is reported
				// through the error flags.
				retval = !ffWillbeUsed;
			}
			else
			{
				fastFrameControl.Enable.Value = ffWillbeUsed;
				if (ffWillbeUsed)
				{
					canUseFastFrame = fastFrameControl.Available.Value;
					fastFrameControl.FastFrameInterval.Value = T2;
					fastFrameControl.RequestedFastFrames.Value = NumberCISPRDatasets;
					// This is read after the request is made, so the hardware's granted count is
					// compared with the number needed.
					if (fastFrameControl.ActualFastFrames.Value < NumberCISPRDatasets)
					{
						insufficientFastFramesError = true;
					}
				}
				// retval stays false;
			}

			var ffUnavailable = ffWillbeUsed && !canUseFastFrame;
			fastFrameInUseError = ffUnavailable;
			return retval;

		}

		/// <summary>
		/// This routine is meant to be called after each acquisition completes
		/// </summary>
		/// <param name="record"></param>
		/// <param name="useCISPRDataSets"></param>
    /// <param name="beginNewTuningSet"></param>
    /// <param name="beginFirstTuningSet"></param>
    /// <param name="newTuning"></param>
    /// <param name="done"></param>
    /// <udbmap type="internal"/>
		protected void NextData(IRecord record, bool useCISPRDataSets, out bool beginNewTuningSet, out bool beginFirstTuningSet, out bool newTuning, out bool done)
		{
			beginNewTuningSet = beginFirstTuningSet = newTuning = false;
			done = true;

			// The dataset index moves first, then the tuning, then the tuning set, like digits of
			// a counter. After the last set it wraps to zero and reports beginFirstTuningSet.
			if (useCISPRDataSets && m_currentDatasetIndex + 1 < ActualNumberCISPRDataSets)
			{
				++m_currentDatasetIndex;
			}
			else
			{
				newTuning = true;
				m_currentDatasetIndex = 0;
				if (m_currentTuningIndex + 1 < NumberTuningsInTuningSet)
				{
					++m_currentTuningIndex;
				}
				else
				{
					beginNewTuningSet = true;
					m_currentTuningIndex = 0;
					if (m_currentTuningSetIndex + 1 < NumberTuningSets)
					{
						++m_currentTuningSetIndex;
					}
					else
					{
						m_currentTuningSetIndex = 0;
						beginFirstTuningSet = true;
					}
				}
			}

			// In fast frame, every record is a complete step. Otherwise a step is complete only
			// when a tuning finishes.
			done = UsingFastFrame ? true : newTuning;

			return;
		}

		///<udbmap type="internal"/>
		protected void ClearCISPRDataSetIndex()
		{
			m_currentDatasetIndex = 0;
		}

    /// <udbmap type="internal"/>
		[Conditional("DEBUG_FILE")]
    protected void DebugWrite(String msg)
		{
			DebugFile.dfile.Write(msg);
		}
	}
}
