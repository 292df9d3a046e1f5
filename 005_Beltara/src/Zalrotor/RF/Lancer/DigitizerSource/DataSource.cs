/*
 * Turns digitizer time records into IQ records on a state-machine thread. It stores them in record
 * sets and announces each one to a single registered analysis; it also rebuilds IQ records from
 * saved files or scope waveforms and writes stored records back out. The parent's data object
 * raises OnDataAvailable, which sets m_dataIsAvailable and reruns the machine: WaitForAcquisition
 * moves to GetData, GetAcqData feeds the samples through the m_dif downconverter in chunks and
 * fires DataReady, and WaitForAcknowledge holds until FinishedWithData. Stop, Abort, Run and the
 * digitizer's RunningChanged event only set the shared m_stop, m_abort and m_running flags and
 * reschedule the machine. ParentSource must be set before MeasInit, which takes the data object
 * that Register and CacheSettings then use.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.Data;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
	/// <summary>
	/// Other threads act on this class only through flags and ScheduleRerunStateMachine, while the
	/// state handlers run on the machine's own thread and read those flags on each pass.
	/// </summary>
	public class DataSource : ThreadStateMachine, IDataSource, IRestoreIQData, ISaveIQData
	{
		#region enum State
		/// <summary>
		/// Each value doubles as the row index into m_stateTbl, because StateTableEntry casts the
		/// state to int and indexes the table directly, so the numbers and the table order must
		/// stay in step.
		/// </summary>
		public enum State
		{
			None = 0,
			Init = 1,
			Exit = 2,
			Stopped = 3,
			/// <summary>
			/// Entered from Stopped once m_running is set, and left for GetData as soon as
			/// m_dataIsAvailable is true, unless a stop or exit request comes first.
			/// </summary>
			WaitForAcquisition = 4,	//Armed
			GetData = 5,
			WaitForAcknowledge = 6,
			/// <summary>
			/// Entered after Init and on every stop; it waits here until the digitizer's
			/// RunningChanged event clears m_digitizerRunning.
			/// </summary>
			WaitForDigitizerStop = 7
		}
		#endregion

		#region Member Variables
		/// <summary>
		/// Copied into the ScalingFactor of each live record header, and from there into the
		/// data-sets header of saved files.
		/// </summary>
		private const double s_scalingFactor = 10E-09;							//defined by system
		/// <summary>
		/// Set by OnDataAvailable and cleared only by AcknowledgeAndClearDataAvailable, so it stays
		/// true through GetData and WaitForAcknowledge until the block is handed back to m_data.
		/// </summary>
		private bool m_dataIsAvailable = false;
		/// <summary>
		/// Cleared just before each DataReady is fired and set again by FinishedWithData or by an
		/// acknowledge; WaitForAcknowledge advances to WaitForAcquisition on it.
		/// </summary>
		private bool m_finishedWithData = false;
		/// <summary>
		/// Backing field of Run; OnEnterStoppedState and MeasInit clear it, and NextStoppedState
		/// starts a run when it is set.
		/// </summary>
		private bool m_running = false;
		/// <summary>
		/// Set by Stop, Abort, clearing Run and the digitizer stopping; it sends WaitForAcquisition
		/// and WaitForAcknowledge to WaitForDigitizerStop, and entering Stopped clears it.
		/// </summary>
		private bool m_stop = false;
		/// <summary>
		/// Besides stopping the run, it makes GetAcqData and RestoreRecord return at their next
		/// check, and WaitForAcquisition and WaitForAcknowledge release the data object while it is
		/// set.
		/// </summary>
		private bool m_abort = false;
		/// <summary>
		/// Set on entering WaitForAcquisition and cleared only by OnDigitizerRunningChanged, so
		/// WaitForDigitizerStop waits until the digitizer reports that it has stopped.
		/// </summary>
		private bool m_digitizerRunning = false;
		private Identifier m_id;
		private IAcqSource m_parent;
		private int m_reanalysisCount = 0;

		// Data source state machine information
		private State m_curState, m_prevState;
		/// <summary>
		/// Rows are looked up by (int)state in StateTableEntry.
		/// </summary>
		private StateTbl[] m_stateTbl;
		
		/// <summary>
		/// Set once, by the first Register call; later calls keep the first analysis.
		/// </summary>
		private IAnalysis m_analysis;
		private DataSourceEvents m_eventObject;
		/// <summary>
		/// ConvertToIQ appends into it at offset iqProduced across the chunks of one transfer
		/// block, and CopyToTransferBuffer then copies it into the transfer buffer.
		/// </summary>
		private IQArray m_iqBuffer;
		private RecordSets m_recordSets;
		/// <summary>
		/// Shared by m_recordSets and every IQRecord made in CreateEmptyIQRecord.
		/// </summary>
		private DataCache m_dataCache;
		/// <summary>
		/// Converter that does the actual downconversion; its parameters are set by
		/// SetDigitalIFParametersInternal and it is flushed at the start of each record.
		/// </summary>
		private DigitalIQDownconverterDSP m_dif;
		/// <summary>
		/// Separate converter used only for parameter queries, so that asking for rates or sample
		/// counts leaves m_dif's settings untouched during a conversion.
		/// </summary>
		private DigitalIQDownconverterDSP m_queryDif;
		/// <summary>
		/// Obtained in Register; while it is null, every StatusCondition call does nothing.
		/// </summary>
		private IStatusConditions m_statusConditions;
		/// <summary>
		/// Filtered to this source's ID and to the source operation-error group in Register.
		/// </summary>
		private IFilteredStatusConditions m_sourceConditions;
		private List<IStatusCondition> m_statusConditionList;
		/// <summary>
		/// Snapshot of m_statusConditionList, rebuilt on each add and remove; headers take this
		/// array, so a snapshot already handed out does not change afterwards.
		/// </summary>
		private IStatusCondition[] m_localStatusConditionArray;
		private Object m_dataCacheLock;

		/// <summary>
		/// The parent's data object, assigned in MeasInit; GetAcqData may instead be handed a
		/// TimeData wrapper when restoring a waveform.
		/// </summary>
		private ITimeData m_data;
		/// <summary>
		/// ID of the pending block, handed back to m_data in AcknowledgeAndClearDataAvailable.
		/// </summary>
		private long m_currentDataId = 0;
		/// <summary>
		/// Stamped into each live header and then incremented; CacheSettings resets it to 1 when
		/// the parent's settings version changes.
		/// </summary>
		private int m_fastFrameId = 1;
		private long m_numSamples = 0;
		private bool m_multiAcqFirstRecord = false;
		/// <summary>
		/// True only after the most recent SetParameters on m_dif succeeded and, on the paths that
		/// check it, the frequency limits passed.
		/// </summary>
		private bool m_difParametersValid = false;
		/// <summary>
		/// Set after a successful restore and cleared on entering WaitForAcquisition; while it is
		/// set, live blocks are not converted, and RecalledData answers from the stored record.
		/// </summary>
		private bool m_recalledData = false;
		/// <summary>
		/// True between PrepForNewData(true) and FinishNewData; live GetAcqData calls return at
		/// once during that time.
		/// </summary>
		private bool m_restoring = false;
		/// <summary>
		/// While a scope waveform is being restored, GetSampleFreqAndSpanLimit takes the next
		/// field's rate instead of the digitizer's current rate.
		/// </summary>
		private bool m_restoringDigitizerData = false;
		private double m_restoringDigitizerDataSamplingFrequency = 0;
        /// <summary>
        /// Data conditions managed by DataStatusCondition and added to every record in
        /// SetupRecordHeader.
        /// </summary>
        private List<IStatusCondition> m_dataConditions;
		/// <summary>
		/// Holds one chunk of digitizer samples converted to float for ConvertToIQ.
		/// </summary>
		private FloatArray m_realArray;

		//combined settings, captured settings
		private double m_cf = 0;
		private double m_span = 0;
		private double m_srcPrechargeSamples = 0;
		/// <summary>
		/// IQ rate stored only when a parameter set left destSamples above zero; while it is still
		/// 0, GetDataHeader falls back to span * 1.2.
		/// </summary>
		private double m_destSamplingFreq = 0;
		/// <summary>
		/// Counts consecutive multiple-acquisition blocks whose length differs from m_recordLength;
		/// any block that matches resets it to 0.
		/// </summary>
		private int m_multiAcqRetryCount = 0;
		/// <summary>
		/// Outside multiple acquisitions, a change in the IQ sample count from one record to the
		/// next clears all cached record sets.
		/// </summary>
		private int m_previousDestSamples = 0;
		/// <summary>
		/// Pre- and post-acquisition lengths in seconds from CacheSettings; GetDataHeader turns
		/// them into sample counts at the header's rate.
		/// </summary>
		private double m_preChargeTime;
		private double m_postChargeTime;
		/// <summary>
		/// Starts at -1 so that the first CacheSettings adopts the parent's version and resets
		/// FastFrame numbering; every live DataReady carries it.
		/// </summary>
		private int m_settingsVersion = -1;
		/// <summary>
		/// Expected digitizer record length for multiple acquisitions; CacheSettings keeps the
		/// previous value when it is passed zero or less.
		/// </summary>
		private int m_recordLength = 0;
		/// <summary>
		/// While a Save runs, GetAcqData drops incoming blocks, so the record sets being written do
		/// not change.
		/// </summary>
		private bool m_saving = false;
		private bool m_multiAcq = false;
		/// <summary>
		/// Computed in AdjustAcquisition on external calls and published as DigitizerMinLF.
		/// </summary>
		private double m_maxLF_ToAvoidImage = 0;
		/// <summary>
		/// Signalled by OnSettingsChanged and waited on in ForceAndWaitForNewSettings.
		/// </summary>
		private AutoResetEvent m_settingsChanged;
		#endregion
		/// <summary>
		/// Returned by Info.
		/// </summary>
		public static DataSourceInfo s_dataInfoType = new DataSourceInfo("RFInputSource.RF", "RF", null, false,1);
		/// <summary>
		/// Written as the Version of every saved data-sets header.
		/// </summary>
		private static string s_IQDataSaveRestoreVersion = "0";

		#region Constructor
		/// <summary>
		/// Builds the state table, whose rows sit at the index of their State value, and the
		/// converter and buffers a record passes through.
		/// </summary>
		public DataSource()
		{
			// To add a state, add a row at the position matching its new enum value; None has no
			// entry handler.
			m_stateTbl = new StateTbl[]
			{
				//state                         onEntry                                 handler                                 onExit                                  nextstate
				new StateTbl(State.None,                 null,                                   OnWhileNoneState,                       OnExitNoneState,                        NextNoneState),
				new StateTbl(State.Init,                 OnEnterInitState,                       OnWhileInitState,                       OnExitInitState,                        NextInitState),
				new StateTbl(State.Exit,                 OnEnterExitState,                       OnWhileExitState,                       OnExitExitState,                        NextExitState),
				new StateTbl(State.Stopped,              OnEnterStoppedState,                    OnWhileStoppedState,                    OnExitStoppedState,                     NextStoppedState),
				new StateTbl(State.WaitForAcquisition,   OnEnterWaitForAcquisitionState,         OnWhileWaitForAcquisitionState,         OnExitWaitForAcquisitionState,          NextWaitForAcquisitionState),
				new StateTbl(State.GetData,              OnEnterGetDataState,                    OnWhileGetDataState,                    OnExitGetDataState,                     NextGetDataState),
				new StateTbl(State.WaitForAcknowledge,   OnEnterWaitForAcknowledgeState,         OnWhileWaitForAcknowledgeState,         OnExitWaitForAcknowledgeState,          NextWaitForAcknowledgeState),
				new StateTbl(State.WaitForDigitizerStop, OnEnterWaitForDigitizerStopState,       OnWhileWaitForDigitizerStopState,       OnExitWaitForDigitizerStopState,        NextWaitForDigitizerStopState),
			};
			m_dif = new DigitalIQDownconverterDSP();
			m_queryDif = new DigitalIQDownconverterDSP();
			m_iqBuffer = new IQArray();
			m_realArray = new FloatArray();
			m_dataCacheLock = new Object();
			m_settingsChanged = new AutoResetEvent(false);
			m_statusConditionList = new List<IStatusCondition>();
			// Starts as an empty array rather than null, so a header built before any condition is
			// raised still gets an array.
			m_localStatusConditionArray = m_statusConditionList.ToArray();
			m_dataConditions = new List<IStatusCondition>();
		}
		#endregion
		
		#region Public Interface
		/// <summary>
		/// Aborts data source prematurely.  
		/// </summary>
		public void Abort()
		{
			// Both flags are set before the converter is aborted, so a conversion interrupted
			// inside m_dif finds m_abort set at GetAcqData's next check and returns.
			m_stop = true;
			m_abort = true;
			m_dif.Abort();

			ScheduleRerunStateMachine();
		}

		/// <summary>
		/// Stops data source
		/// </summary>
		public void Stop(bool abort)
		{
			m_stop = true;
			// With abort false the data object is not aborted and the converter keeps running, but
			// WaitForAcquisition and WaitForAcknowledge still leave for WaitForDigitizerStop on
			// m_stop.
			m_abort = abort;
			if (abort)
			{
				m_dif.Abort(); //call DSPL abort
			}
			ScheduleRerunStateMachine();
		}

		/// <summary>
		/// True if data source is running.
		/// </summary>
		public bool Run
		{
			get
			{
				return m_running;
			}
			set
			{
				// Acts only on a change, so setting the same value again neither clears a pending
				// stop nor reschedules the machine.
				if (value != m_running)
				{
					m_running = value;
					// Clearing Run is a graceful stop: the current data is acknowledged and not
					// aborted. Setting it drops the stop requests made before it; one made after it
					// is kept, and stops the run as soon as the machine has left the stopped state.
					m_stop = !m_running;
					m_abort = false;
					ScheduleRerunStateMachine();
				}
			}
		}
		/// <summary>
		/// Sets the digital IF parameters
		/// </summary>
		/// <param name="cf">The desired center frequency</param>
		/// <param name="srcSampleRate">The source (Digitizer) sample rate</param>
		/// <param name="span">The desired span</param>
		/// <param name="destSamples">The desired destination (I/Q) samples</param>
		/// <param name="destSampleRate">The destination (I/Q) sample rate</param>
		/// <param name="srcSamples">The source (Digitizer) samples</param>
		/// <param name="srcPreChargeSamples">The source (Digitizer) pre-charge samples</param>
		public void SetDigitalIFParameters(double cf, double srcSampleRate, double span, int destSamples, out double destSampleRate, out int srcSamples, out double srcPreChargeSamples)
		{
			SetDigitalIFParametersInternal(cf, srcSampleRate, span, destSamples, false, out destSampleRate, out srcSamples, out srcPreChargeSamples);
		}

        /// <summary>
        /// Sets the digital IF parameters internally.
        /// </summary>
        /// <param name="cf">The set center freq.</param>
        /// <param name="srcSampleRate">The src sample rate.</param>
        /// <param name="span">The span.</param>
        /// <param name="destSamples">The dest samples.</param>
        /// <param name="internalCall">if set to <c>true</c> [internal call].</param>
        /// <param name="destSampleRate">The actual dest sample rate.</param>
        /// <param name="srcSamples">The src samples.</param>
        /// <param name="srcPreChargeSamples">The src pre charge samples.</param>
		private void SetDigitalIFParametersInternal(double cf, double srcSampleRate, double span, int destSamples, bool internalCall, out double destSampleRate, out int srcSamples, out double srcPreChargeSamples)
		{
			// Outputs start at zero, so a converter that throws leaves zero rate and sample
			// counts.
			destSampleRate = 0;
			srcSamples = 0;
			srcPreChargeSamples = 0;
			m_cf = cf;
			m_span = span;
			m_difParametersValid = false;
			// Any exception from SetParameters is swallowed and shows only as m_difParametersValid
			// staying false.
			try
			{
				m_dif.SetParameters(m_cf, srcSampleRate, m_span, destSamples, !internalCall, out destSampleRate, out srcSamples, out srcPreChargeSamples);
				m_difParametersValid = true;
			}
			catch 
			{ 
			}

			//Check Valid File
			bool invalidStartFreq = false;
			bool invalidStopFreq = false;
			// Limits are checked only when the converter accepted the parameters; otherwise both
			// invalid flags stay false.
			if (m_difParametersValid && ValidateParameters(m_cf, srcSampleRate, destSampleRate, m_span, out invalidStartFreq, out invalidStopFreq))
			{
				if (!internalCall)
				{
					// Only external calls may move cf and span: when AdjustAcquisition changes
					// them, the converter is set again with the adjusted m_cf and m_span, and the
					// outputs are overwritten.
					if (AdjustAcquisition(destSampleRate, ref m_cf, ref m_span, internalCall))
					{
						m_difParametersValid = false;
						try
						{
							m_dif.SetParameters(m_cf, srcSampleRate, m_span, destSamples, !internalCall, out destSampleRate, out srcSamples, out srcPreChargeSamples);
							m_difParametersValid = true;
						}
						catch
						{
						}
					}
				}
			}
			else
			{
				// Zeroing destSamples skips the recording of the rate and pre-charge below.
				destSamples = 0;
				m_difParametersValid = false;
			}

			// Traced: converter throws → both flags false → invalidIQSamples true; start below
			// zero only → invalidIQSamples false, freqAdj true; stop above fs/2 → invalidIQSamples
			// true, freqAdj false.
			bool invalidIQSamples = invalidStopFreq || !invalidStartFreq && !invalidStopFreq && !m_difParametersValid;
			bool freqAdj = invalidStartFreq && !invalidStopFreq;
			StatusCondition(2048, invalidIQSamples);
			StatusCondition(2051, freqAdj);
			
			// Reached with destSamples above zero only when the converter accepted the parameters
			// and the limits passed.
			if (destSamples > 0)
			{
				//Record these for later use, need it to get data source recommended settings for display OnPaint()
				//If they're not valid, we can use the digitizer sample rate and digitizer records\span with freq set to 0
				m_destSamplingFreq = destSampleRate;
				m_srcPrechargeSamples = srcPreChargeSamples;
			}
		}

		public void QueryIQParameters(double cf, double srcSampleRate, double span, out double iqSampleRate)
		{
			int inputSamples;
			// Passes zero output samples because only the rate is wanted; the input-sample count
			// is discarded.
			QueryIQParameters(cf, srcSampleRate, span, 0, out iqSampleRate, out inputSamples);
		}

		/// <summary>
		/// Uses m_data, so it must come after MeasInit.
		/// </summary>
		public void CacheSettings(int digitizerRecordLength)
		{
			m_preChargeTime = m_parent.Settings.PreAcquisitionLength;
			m_postChargeTime = m_parent.Settings.PostAcquisitionLength;
			if (digitizerRecordLength > 0)
			{
				m_recordLength = digitizerRecordLength;
			}
			m_multiAcq = m_parent.Settings.MultipleAcquisitions.Value;
			// A new settings version restarts FastFrame numbering at 1.
			if (m_parent.SettingsVersion != m_settingsVersion)
			{
				m_settingsVersion = m_parent.SettingsVersion;
				m_fastFrameId = 1;
			}
			IRFInputSourceSettingsInternal settings = m_parent.Settings;
			int selected = (int)settings.SelectedInput.Value;
			// The data object's source is updated only when the selected index lies within the
			// input list; otherwise it keeps its previous value.
			if (selected < settings.Inputs.Count)
			{
				m_data.DataSource = settings.SelectedInputID.Value;
			}
		}

		/// <summary>
		/// Gets the record length of digitizer (I/Q) samples 
		/// </summary>
		/// <param name="cf">The set center freq.</param>
		/// <param name="sf">The src sample rate.</param>
		/// <param name="span">The span.</param>
		/// <param name="digitizerSamples">The digitizer samples.</param>
		/// <returns>The record length of digitizer (I/Q) samples</returns>
		public int GetIQRecordLength(double cf, double sf, double span, int digitizerSamples)
		{
			int iqSamples;
			try
			{
				// Any exception yields 0, which GetAcqData and RestoreScope treat as a combination
				// that cannot be downconverted.
				m_dif.GetIQSamples(cf, sf, span, digitizerSamples, out iqSamples);
				return iqSamples;
			}
			catch
			{
				return 0; //Invalid
			}
		}

		public void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq, out double sampleFreq, out double maxSpan, out double maxBoardSpan)
		{
			// These defaults are returned unchanged when recalled data has no stored settings, or
			// when there is no AcqControl.
			sampleFreq = desiredSpan * AcqSource.NyquistPlus;
			maxSpan = desiredSpan;
			maxBoardSpan = desiredSpan;
			// Recalled data answers from the latest stored record's settings, not from the
			// hardware.
			if (RecalledData)
			{
				IRFInputDataSettings settings = GetLatestRecordDataSettings();
				if (settings != null)
				{
					sampleFreq = settings.SamplingFrequency;
					maxBoardSpan = maxSpan = settings.AcquisitionBandwidth;
				}
			}
			else
			{
				if (m_parent.AcqControl != null)
				{
					double digitizerFs;
					if (m_restoringDigitizerData)
					{
						digitizerFs = m_restoringDigitizerDataSamplingFrequency;
					}
					else
					{
						digitizerFs = m_parent.AcqControl.SamplingFrequency;
					}
					// maxBoardSpan is the span the digitizer rate supports; a desired span wider
					// than that is kept, and digitizerFs is raised to match it before the IQ rate
					// query.
					maxBoardSpan = digitizerFs / AcqSource.NyquistPlus;
					if (desiredSpan > maxBoardSpan)
					{
						maxBoardSpan = desiredSpan;
						maxSpan = desiredSpan;
						digitizerFs = desiredSpan * AcqSource.NyquistPlus;
					}
					else
					{
						maxSpan = Math.Min(desiredSpan, maxBoardSpan);
					}
					// Runs on m_queryDif, so it does not disturb the live converter.
					QueryIQParameters(desiredCenterFreq, digitizerFs, maxSpan, out sampleFreq);
				}
			}
		}

		public void GetMaxSamplingInfo(double span, out double maxSamplingFrequency, out double maxSpan)
		{
			maxSamplingFrequency = span * AcqSource.NyquistPlus;
			maxSpan = span;
			if (RecalledData)
			{
				IRFInputDataSettings settings = GetLatestRecordDataSettings();
				if (settings != null)
				{
					maxSamplingFrequency = settings.SamplingFrequency;
					maxSpan = settings.AcquisitionBandwidth;
				}
			}
			else
			{
				// Unlike GetSampleFreqAndSpanLimit, it does not check AcqControl for null and
				// always queries at the full board span and the configured center frequency.
				double digitizerFs = m_parent.AcqControl.SamplingFrequency;
				maxSpan = digitizerFs / AcqSource.NyquistPlus;
				QueryIQParameters(m_parent.Settings.CenterFrequency.Value, digitizerFs, maxSpan, out maxSamplingFrequency);
			}
		}
		#endregion

		#region State Machine
		public event EventHandler Stopped;

		private AnState OnEnterStoppedState(AnState state)
		{
			// Any pending block is handed back before the flags are reset, so the data object is
			// not left waiting once the machine stops.
			AcknowledgeAndClearDataAvailable();

			m_running = false;
			// Clears both requests so that the next Run = true starts cleanly.
			m_stop = false;
			m_abort = false;

			m_data.Run = false;

			m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Stopped;

			// Raised on the machine thread after the acquisition state has been published as
			// Stopped.
			if (Stopped != null)
				Stopped(this, System.EventArgs.Empty);

			MeasOnEnterState((AnState)State.Stopped);
			
			return (AnState)State.Stopped;
		}

		private AnState OnWhileStoppedState()
		{
			// Blocks that arrive while stopped are handed back at once.
			AcknowledgeAndClearDataAvailable();
			
			return NextStoppedState();
		}

		private void OnExitStoppedState()
		{
			MeasOnExitState((AnState)State.Stopped);
		}

		private AnState NextStoppedState()
		{
			// An exit request is checked ahead of m_running, so a pending Run cannot keep the
			// thread alive.
			if (ExitRcvFlag)
			{
				return (AnState)State.Exit;
			}
			else if (m_running)
			{
				return (AnState)State.WaitForAcquisition;
			}
			else
			{
				return (AnState)State.Stopped;
			}
		}

		private AnState OnEnterWaitForAcquisitionState(AnState state)
		{
			// Live data replaces recalled data, so GetAcqData converts again from here on.
			m_recalledData = false;

			AcknowledgeAndClearDataAvailable();
			
			// Must be set before the digitizer can report stopping; WaitForDigitizerStop later
			// waits for OnDigitizerRunningChanged to clear it.
			m_digitizerRunning = true;

			m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Acquiring;

			m_data.Run = true;

			MeasOnEnterState((AnState)State.WaitForAcquisition);
			
			return (AnState)State.WaitForAcquisition;
		}

		private AnState OnWhileWaitForAcquisitionState()
		{
			// On each pass while aborting, the data object is told to abandon its pending
			// acquisition.
			if (m_abort)
			{
				m_data.Abort();
			}

			return NextWaitForAcquisitionState();
		}

		private void OnExitWaitForAcquisitionState()
		{
			MeasOnExitState((AnState)State.WaitForAcquisition);
		}

		private AnState NextWaitForAcquisitionState()
		{
			// Stop and exit requests win over a block that is already waiting.
			if (ExitRcvFlag || m_stop)
			{
				return (AnState)State.WaitForDigitizerStop;
			}
			else if (m_dataIsAvailable)
			{
				return (AnState)State.GetData;
			}
			else
			{
				return (AnState)State.WaitForAcquisition;
			}

		}

		private AnState OnEnterGetDataState(AnState state)
		{
			m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Transferring;

			MeasOnEnterState((AnState)State.GetData);
			return (AnState)State.GetData;
		}

		private AnState OnWhileGetDataState()
		{
			// Rate and length are taken from the block's first record before conversion, so they
			// are published even when GetAcqData drops the block.
			RecordSourceDataProperties(1.0 / this.m_data.GetData(0, 0).SamplingInterval, m_data.Count);
			
			// The same lock is held by both restores, so a restore and a live conversion never
			// fill m_recordSets at once.
			lock(m_dataCacheLock)
			{
				GetAcqData(m_data, false);
			}
			
			return NextGetDataState();
		}	
	
		private void OnExitGetDataState()
		{
			MeasOnExitState((AnState)State.GetData);
		}

		private AnState NextGetDataState()
		{
			// Always waits for acknowledgement, even when GetAcqData returned without firing
			// DataReady.
			return (AnState)State.WaitForAcknowledge;
		}

		private AnState OnEnterWaitForAcknowledgeState(AnState state)
		{
			m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.WaitingForAnalysis;

			MeasOnEnterState((AnState)State.WaitForAcknowledge);
			return (AnState)State.WaitForAcknowledge;
		}

		private AnState OnWhileWaitForAcknowledgeState()
		{
			// During an abort the block is handed back without waiting for the analysis, which
			// also sets m_finishedWithData.
			if (m_abort)
			{
				AcknowledgeAndClearDataAvailable();
			}

			return NextWaitForAcknowledgeState();
		}

		private void OnExitWaitForAcknowledgeState()
		{
			MeasOnExitState((AnState)State.WaitForAcknowledge);
		}

		private AnState NextWaitForAcknowledgeState()
		{
			// Clearing Run leaves through WaitForDigitizerStop too, so the block is handed back on
			// entering Stopped rather than WaitForAcquisition.
			if (ExitRcvFlag || m_stop || !m_running)
			{
				return (AnState)State.WaitForDigitizerStop;
			}
			else if (m_finishedWithData)
			{
				// The block itself is handed back by OnEnterWaitForAcquisitionState's acknowledge.
				return (AnState)State.WaitForAcquisition;
			}
			else
			{
				return (AnState)State.WaitForAcknowledge;
			}
		}

		private AnState OnEnterWaitForDigitizerStopState(AnState state)
		{
			MeasOnEnterState((AnState)State.WaitForDigitizerStop);

			// A digitizer that is already idle goes straight to Stopped.
			if (m_parent.AcqControl.Running)
			{
				return (AnState)State.WaitForDigitizerStop;
			}
			else
			{
				return (AnState)State.Stopped;
			}
		}

		private AnState OnWhileWaitForDigitizerStopState()
		{
			return NextWaitForDigitizerStopState();
		}

		private void OnExitWaitForDigitizerStopState()
		{
			MeasOnExitState((AnState)State.WaitForDigitizerStop);
		}

		private AnState NextWaitForDigitizerStopState()
		{
			// Both checks lead to Stopped; nothing here commands the digitizer to stop.
			if (ExitRcvFlag || !m_digitizerRunning)
			{
				return (AnState)State.Stopped;
			}
			else
			{
				return (AnState)State.WaitForDigitizerStop;
			}
		}
		#endregion

		#region IDataSource Members

		public IDataSourceEvents Register(IAnalysisInternal analysis)
		{
			// Null is rejected before any state changes.
			if (analysis == null)
			{
				throw new ArgumentException("analysis must not be null");
			}

			if (m_analysis != null)
			{
				// Later calls, whatever their ID, return the event object made for the first
				// analysis; the CheckRegistration result is not used.
				CheckRegistration(analysis.ID);
			}
			else
			{
				m_analysis = analysis;

				m_eventObject = new DataSourceEvents(this, analysis.ID);
				
				// m_data is assigned in MeasInit, so Register needs MeasInit to have run.
				m_data.Analysis = analysis;
				
				m_statusConditions = m_analysis.SystemParameters.StatusManager.GetInterfaceForSourceConditions(ID);
				m_sourceConditions = m_analysis.SystemParameters.StatusManager.GetFilteredConditionsInterface();
				// Filters the conditions interface to this source's ID and to its source
				// operation-error group.
				m_sourceConditions.SetSourceFilter(ID);
				m_sourceConditions.SetGroupFilter(DeviceErrorGroup.OperationError, DeviceErrorCategory.Source);
			}

			return m_eventObject;
		}
			
		public void UnRegister(Identifier ID)
		{
		}
			
		public IRecordSetCollection GetDataSetObject()
		{
			return m_recordSets;
		}

		public void FinishedWithData(Identifier ID)
		{
			// The ID is not checked; any call counts as the acknowledgement.
			m_finishedWithData = true;
			ScheduleRerunStateMachine();
		}

		public void BeginRecordSet(Identifier ID, string measurementId, int recordSetSize, bool multipleAcquisitionsFirstRecord)
		{
			m_multiAcqFirstRecord = multipleAcquisitionsFirstRecord;
			m_recordSets.BeginRecordSet(recordSetSize, measurementId);
		}
		
		public void EndRecordSet(Identifier ID, int recordSetNumber)
		{
			m_recordSets.EndRecordSet(recordSetNumber);
		}

		public IDataSourceEvents GetEventsObject(Identifier id)
		{
			IDataSourceEvents events = null;
			// Unregistered IDs get null.
			if (CheckRegistration(id))
			{
				events = m_eventObject;
			}

			return events;
		}

		public bool Active
		{
			get
			{
				return true;
			}
		}

		public Identifier ID
		{
			set
			{
				m_id = value;
			}

			get
			{
				return m_id;
			}
		}

		public IAcquisitionSource ParentSource
		{
			set
			{
				// A value that is not an IAcqSource leaves m_parent null, and the next line then
				// throws; each assignment adds another RunningChanged subscription.
				m_parent = value as IAcqSource;
				m_parent.AcqControl.RunningChanged += new EventHandler(OnDigitizerRunningChanged);

			}

			get
			{
				return m_parent;
			}
		}

		public IDataSourceInformation Info
		{
			get
			{
				return s_dataInfoType;
			}
		}

		public int InstanceNumber
		{
			get
			{
				return 0;
			}
		}

		public int ReanalysisCount
		{
			get
			{
				return m_reanalysisCount;
			}
			set
			{
				m_reanalysisCount = value;
			}
		}

		public event EventHandler ActiveChanged;

		#endregion

		#region IRestoreIQData members
		public void Restore(Data.RSA6100DataFile dataFile, DataFile.SaveFormat format, SourceRecordsetRange[] sources)
		{
			// Saved files from this source hold one data-sets block, so any other count is
			// refused.
			if (dataFile.NumberDataSets != 1)
			{
				throw new ArgumentException("Multiple DataSets not supported");
			}
			try
			{
				lock (m_dataCacheLock)
				{
					// Clears the cache and marks the restore, so live blocks are dropped until
					// FinishNewData.
					PrepForNewData(true);
					//we need to clear out our status conditions since we are going to recall files here and they will add status conditions
					ClearStatusConditions(); 
					if (!RestoreRecords(dataFile))
					{
						throw new ApplicationException("Error in restoring data");
					}
					m_recalledData = true;
				}

			}
			finally
			{
				// Runs even when the restore throws, so the acquisition state returns to Stopped.
				FinishNewData();
			}
		}

		private bool SourceTypeCompatabile(string sourceType)
		{
			// Exact string match against the "Source" element written by BuildDataSetsHeader.
			return sourceType == m_parent.Info.SourceType;
		}
		
		public void Restore(Beltara.Scope.WaveformIO.INormalizedVector vector, SourceRecordsetRange[] sources)
		{
			try
			{
				lock (m_dataCacheLock)
				{
					// Same locking and flag handling as the file restore, except that status
					// conditions are kept.
					PrepForNewData(true);
					if (!RestoreScope(vector))
					{
						throw new ApplicationException("Current settings not compatabile with sampling frequency of recalled data");
					}
					m_recalledData = true;
				}
			}
			finally
			{
				FinishNewData();
			}
		}

		private bool RestoreScope(Beltara.Scope.WaveformIO.INormalizedVector vector)
		{
			bool success = true;
			TimeData data = new TimeData(vector);
			try
			{
				// The waveform's rate is the reciprocal of its sample spacing, e.g. 10 ns spacing
				// gives 100 MHz.
				m_restoringDigitizerDataSamplingFrequency = 1 / data.SamplingInterval;
				double digitizerSampleRateBefore = m_restoringDigitizerDataSamplingFrequency;
				m_restoringDigitizerData = true;
				//We need to force new settings that match this acquision and wait for the new settings.
				//Querying aquisition system state is going to resest the q series card if any parameters have changed.
				//this is going to put it in an unknowing state.  This mirrors the call to Reset() in AcqSource.AcquireData(out IAquisition acquisition)
				m_recalledData = false;
				ForceAndWaitForNewSettings();
				RecordSourceDataProperties(digitizerSampleRateBefore, data.Count);

				double currentSpan = m_parent.Settings.Span.Value;
				double currentCenterFreq = m_parent.Settings.CenterFrequency.Value;
				// The current span and center frequency are applied to the waveform's rate; zero
				// means the pair cannot be reached from that rate.
				int desiredIQSamples = GetIQRecordLength(currentCenterFreq, digitizerSampleRateBefore, currentSpan, (int)data.Count);
				if (desiredIQSamples == 0)
				{
					throw new InvalidOperationException("Recalled data with sampling rate " + m_parent.Settings.AcquisitionSettings.DigitizerDataSampleRate.ToString() + " \ncannot be downconverted to Acq BW bandwidth of " + m_parent.Settings.Span.ToString());
				}
				else
				{
					double iqSampleRateActual;
					double preChargeSamples;
					int iqRecordLength;
					// The public entry point may move cf and span through AdjustAcquisition and
					// publishes DigitizerMinLF, as for a live set-up.
					SetDigitalIFParameters(currentCenterFreq, digitizerSampleRateBefore, currentSpan, desiredIQSamples, out iqSampleRateActual, out iqRecordLength, out preChargeSamples);

					if (m_difParametersValid) // If success, we'll go with the desired IQ Samples.
					{
						m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Transferring;
						try
						{
							// calledFromRestore lets GetAcqData run although m_restoring is set.
							GetAcqData(data, true);
						}
						finally
						{
							m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Stopped;
						}
					}
					else
					{
						throw new InvalidOperationException("Current Freq/Acq BW not supported with recalled data sampling rate of " + m_parent.Settings.AcquisitionSettings.DigitizerDataSampleRate.ToString());
					}
				}
			}
			finally
			{
				// Runs on every exit, so later limit queries return to the digitizer's rate.
				m_restoringDigitizerData = false;
			}
			return success;
		}

		private void ForceAndWaitForNewSettings()
		{
			// Subscribes before triggering the refresh, so a change raised during the trigger is
			// not missed.
			m_parent.Settings.SettingsChanged += new EventHandler(OnSettingsChanged);
			m_parent.Settings.AppearChanged();
			m_parent.RegisteredAnalysis.SystemParameters.RefreshHardwareSettings.Value = true;
			// Waits at most two seconds and carries on without the new settings if none arrive.
			m_settingsChanged.WaitOne(2000, false);
			// A new delegate for the same handler removes the earlier subscription.
			m_parent.Settings.SettingsChanged -= new EventHandler(OnSettingsChanged);
		}

		private void OnSettingsChanged(object sender, EventArgs e)
		{
			m_settingsChanged.Set();
		}
		#endregion

		#region ISaveIQData members
		public void Save(RSA6100DataFile df, DataFile.SaveFormat saveFormat, SourceRecordsetRange[] sources)
		{
			try
			{
				// Blocks live conversion while records are read, and is cleared in finally even
				// when saving fails.
				m_saving = true;
				df.NumberDataSets = 1; //Hardcoded UFP does not have multiple data sets.
				// Only the first range is used; an empty array throws here.
				SourceRecordsetRange sourceRecordSetRange = sources[0];
				int startRecordSetID;
				int endRecordSetID;
				if (!DetermineRecordSetRange(sourceRecordSetRange, out startRecordSetID, out endRecordSetID))
				{
					throw new InvalidOperationException("No data to save");
				}
				DataSetsHeader dataSetsHeader = null;
				decimal recordTimestampForTriggerPositionInSeconds = 0;
				// First pass: the first record fills the shared data-sets header and supplies the
				// base timestamp from which every record's offset is measured.
				for (int i = startRecordSetID; i <= endRecordSetID; i++)
				{
					IQRecord record = GetRecord(i);
					if (dataSetsHeader == null)
					{
						dataSetsHeader = df.GetDataSetsHeader(0);
						recordTimestampForTriggerPositionInSeconds = BuildDataSetsHeader(dataSetsHeader, record);
					}
					dataSetsHeader.AddDataSet(BuildDataSetHeader(record, recordTimestampForTriggerPositionInSeconds));
				}
				// Second pass writes the samples in the same order as the headers, so header and
				// data positions line up; IDs are walked as consecutive integers, and a missing
				// one throws in GetRecord.
				for (int i = startRecordSetID; i <= endRecordSetID; i++)
				{
					IQRecord record = GetRecord(i);
					if (record == null)
					{
						throw new InvalidOperationException("There is no acquisition data");
					}
					if (!record.WriteData(df))
					{
						throw new InvalidOperationException("There is no acquisition data");
					}
				}
				
			}
			finally
			{
				m_saving = false;
			}
		}

		public void Save(VSAFileWriterWrapper dataFile, Data.DataFile.SaveFormat format, SourceRecordsetRange[] sources)
		{
			try
			{
				m_saving = true;
				SourceRecordsetRange sourceRecordSetRange = sources[0];
				int startRecordSetID;
				int endRecordSetID;
				if (!DetermineRecordSetRange(sourceRecordSetRange, out startRecordSetID, out endRecordSetID))
				{
					throw new InvalidOperationException("No data to save");
				}
				// This format takes one record, so a range that spans more than one set is
				// refused.
				if (startRecordSetID != endRecordSetID)
				{
					throw new ArgumentException("Export in this format does not support more than one record");
				}
				IQRecord record = GetRecord(startRecordSetID);
				if (record == null)
				{
					throw new InvalidOperationException("There is no acquisition data");
				}
				if (!record.WriteData(dataFile))
				{
					throw new InvalidOperationException("There is no acquisition data");
				}
			}
			finally
			{
				m_saving = false;
			}
		}
		#endregion

		#region Protected Methods

		public override string Name
		{
			get
			{
				// Includes the base class Index, so each instance's thread gets its own name.
				return "DigSrcWorker" + this.Index.ToString();
			}
		}

		protected override AnState NextInitState()
		{
			// Startup, like MeasInit and StartedState, goes through WaitForDigitizerStop; with
			// m_digitizerRunning still false it moves on to Stopped.
			return (AnState)State.WaitForDigitizerStop;
		}

		public override AnState CurState
		{
			set
			{
				m_curState = (State)value;
			}
			get
			{
				return (AnState)m_curState;
			}
		}

		public override AnState PrevState
		{
			set
			{
				m_prevState = (State)value;
			}
			get
			{
				return (AnState)m_prevState;
			}
		}

		protected override StateTbl StateTableEntry(AnState state)
		{
			// No range check; the state must be one of the table's eight values.
			return m_stateTbl[(int)state];
		}

		public override string CurStateName
		{
			get
			{
				return m_curState.ToString();
			}
		}

		public override string PrevStateName
		{
			get
			{
				return m_prevState.ToString();
			}
		}

		public override string StateName(AnState state)
		{
			return ((State)state).ToString();
		}

		public override bool IsWaitState(AnState state)
		{
			State x = (State)state;
			switch (x)
			{
				case State.Init:
					// Init counts as a wait state only until initialization has completed.
					if (InitializationCompleteFlag)
						return false;
					else
						return true;
				case State.Stopped:
				case State.WaitForAcquisition:
				case State.WaitForAcknowledge:
				case State.WaitForDigitizerStop:
					return true;
				default:
					return false;
			}
		}

		protected override bool InitializeThread()
		{
			bool success = false;
			if (base.InitializeThread())
			{
				try
				{
					// On failure the exception is wrapped in an Error and the thread is closed,
					// and false is returned.
					RSASystem.System.ISDB.RegisterForNotifies();
					success = true;
				}
				catch (Exception e)
				{
					new Error(e, LocalMesg.ErrorClosingThread);
					CloseAnalysisThread();
				}
			}
			return success;
		}

		protected override void CloseAnalysisThread()
		{
			base.CloseAnalysisThread();
			// Undoes the registration made in InitializeThread, after the base has closed the
			// thread.
			RSASystem.System.ISDB.UnregisterForNotifies();
		}

		protected override void Disposing()
		{
			base.Disposing();
			if (m_recordSets != null)
			{
				m_recordSets.Dispose();
			}
			if (m_data != null)
			{
				m_data.Dispose();
			}
			if (m_dif != null)
			{
				// m_queryDif is built together with m_dif in the constructor, so it is disposed
				// under the same check.
				m_dif.Dispose();
				m_queryDif.Dispose();
			}
		}
		#endregion	

		#region Private Methods
		protected override AnState MeasInit()
		{
			base.MeasInit();
			// Takes over the parent's data object, so ParentSource must be set first; its
			// DataAvailable event drives the machine from here on.
			m_data = m_parent.DataObject;
			m_data.Initialize();
			m_data.DataAvailable += new DataAvailableDelegate(OnDataAvailable);
			m_dataCache = new DataCache();
			// Record sets share the cache with every IQRecord made by CreateEmptyIQRecord.
			m_recordSets = new RecordSets(m_dataCache, 10000000);	//10MB Max per Record

			AcknowledgeAndClearDataAvailable();
			m_finishedWithData = false;

			m_running = false;
			// Forces the next CacheSettings to adopt the parent's version and restart FastFrame
			// numbering.
			m_settingsVersion = -1;
			// Commands the digitizer to stop, so that the machine starts from a known idle
			// digitizer.
			m_parent.AcqControl.Run = false;
			return (AnState)State.WaitForDigitizerStop;
		}

		protected override AnState StartedState { get { return (AnState)State.WaitForDigitizerStop; } }

		private bool ValidateParameters(double cf, double srcSampleRate, double destSampleRate, double span, out bool invalidStartFreq, out bool invalidStopFreq)
		{
			//Test: lowest and highest IF set possible in DSPL
			double iqBandwidth = span / 2;
			// The band cf ± span/2 must lie inside 0..srcSampleRate/2. Example: fs 100 MHz, cf 30
			// MHz, span 40 MHz gives 10..50 MHz, valid because 50 is not above 50; cf 35 MHz gives
			// 55 MHz, an invalid stop.
			invalidStopFreq = (cf + iqBandwidth) > srcSampleRate / 2;
			invalidStartFreq = (cf - iqBandwidth) < 0;
			// A start below zero returns false before the stop is considered, but both out flags
			// are already set.
			if (invalidStartFreq)
			{
				return false;
			}
			return !invalidStopFreq;
		}

		private bool AdjustAcquisition(double fs, ref double cf, ref double span, bool internalCall)
		{
			bool adjusted = false;
			//Validated
			double fsover2 = fs / 2;
			// DigitizerMinLF is published only for external calls: fs/10 below fs/2, shrinking
			// linearly to zero between fs/2 and 0.6·fs, and zero above that, e.g. fs 100, cf 55
			// gives 10 − 5 = 5.
			if (!internalCall)
			{
				if (cf < fsover2)
				{
					m_maxLF_ToAvoidImage = 0.1 * fs;
				}
				else
				{
					if (cf < 0.6 * fs)
					{
						m_maxLF_ToAvoidImage = .1 * fs - (cf - fsover2);
					}
					else
					{
						m_maxLF_ToAvoidImage = 0;
					}
				}
			}
			//check LF
			if (cf < fsover2)
			{
				adjusted = true;
				double bandstart = cf - span / 2;
				span = (fsover2 - bandstart) * 2;
				double bandstop = fsover2 + span / 2;
				// When the widened band would pass 0.9·fs, the span is capped at 0.8·fs. Example:
				// fs 100, cf 10, span 20 gives span 100 and stop 100, overage 10, so cf 40 and
				// span 80, and the minimum LF is 60 − 40 = 20.
				if (bandstop > fs * 0.9)
				{
					double overage = bandstop - fs * 0.9;
					cf = fsover2 - overage;
					span = fs * 0.8;
					if (!internalCall)
					{
						m_maxLF_ToAvoidImage = 0.6 * fs - cf;
					}
				}
				else
				{
					cf = fsover2;
				}
			}
			if (!internalCall)
			{
				m_parent.Settings.AcquisitionSettings.DigitizerMinLF.SetValue(m_maxLF_ToAvoidImage, AcquisitionTimeSpan.InvalidTimeSpan);
			}
			return adjusted;
		}
			 
		private void AcknowledgeAndClearDataAvailable()
		{
			// Guarded by the flag, so calling it again does not hand the same block back twice.
			if (m_dataIsAvailable)
			{
				m_finishedWithData = true;
				m_dataIsAvailable = false;
				m_data.FinishedWithData(m_currentDataId);
			}
		}

		private void OnDataAvailable(long dataId, long numSamples)
		{
			// A block still pending is marked finished, and its ID is replaced by the new one;
			// only the new ID is handed back later.
			if (m_dataIsAvailable)
			{
				m_finishedWithData = true;
				m_dataIsAvailable = false;
			}

			m_currentDataId = dataId;
			m_numSamples = numSamples;
			m_dataIsAvailable = true;

			ScheduleRerunStateMachine();
		}

		private void GetAcqData(ITimeData data, bool calledFromRestore)
		{
			// Blocks are dropped while aborting, saving, restoring or showing recalled data; a
			// restore passes calledFromRestore to get past the last two checks.
			if (m_abort)
			{
				return;
			}
			else if (m_saving)
			{
				return;
			}
			else if (!calledFromRestore && m_restoring)
			{
				return;
			}
			else if (m_recalledData && !calledFromRestore)
			{
				return;
			}

			bool retry = false;
			bool ignoreAcquisition = false;
			bool maxRecordLength = false;
			bool ddcCompatabilityIssue = false;
			bool bufferMemoryAcquisitionIssue = false;
			bool transferError = false;
			string transferErrorMessage = null;
		
			try
			{
				//Update transfer progress to 0
				m_parent.Settings.AcquisitionSettings.TransferProgress.Value = 0;

				int digSamples = (int)data.Count;
				//MultiAcq
				if (m_multiAcq)
				{
					// With ControlAcquisitionParameters off, only a condition is raised in
					// finally; the block is still converted.
					if (!m_parent.Settings.AcquisitionSettings.ControlAcquisitionParameters.Value)
					{
						ignoreAcquisition = true;
					}
					else if (digSamples != m_recordLength)
					{
						//Silently go into paused mode, note that settings we get above will be resused.
						m_parent.AcqControl.RecordLength = m_recordLength;
						m_multiAcqRetryCount++;
						retry = m_multiAcqRetryCount > 3;
						if (retry)
						{	//our source is broken so lets flag.
							digSamples = 0;
						}
						else
						{	//our source is not broken so just bail and retry.
							FinishedWithData(m_analysis.ID);
							return;
						}
					}
					else
					{
						m_multiAcqRetryCount = 0;
					}
				}
				else
				{
					m_multiAcqRetryCount = 0;
				}

				double fsA;
				ITimeDataRecord aqRecord = data.GetData(0, 0);
				fsA = 1.0 / aqRecord.SamplingInterval;

				// Zero from GetIQRecordLength marks a record too long or unconvertible, unless the
				// zero came from the retry path above.
				int desiredIQSamples = digSamples > 0 ? GetIQRecordLength(m_cf, fsA, m_span, digSamples) : 0;
				maxRecordLength = (desiredIQSamples == 0) && !retry;
				if (maxRecordLength)
				{
					digSamples = desiredIQSamples = 0;	//This prevents divde by zero and empty records in multi-acq
				}

				double iqSampleRateActual;
				double preChargeSamples = 0;
				int iqRecordLength ;

				if (desiredIQSamples > 0)
				{
					// internalCall true converts at the stored m_cf and m_span without adjusting
					// them or publishing a minimum LF.
					SetDigitalIFParametersInternal(m_cf, fsA, m_span, desiredIQSamples, true, out iqSampleRateActual, out iqRecordLength, out preChargeSamples);
					if (!m_difParametersValid)
					{
						digSamples = desiredIQSamples = 0;
					}
				}
				
				// Digitizer samples per IQ sample, truncated: 1,000,000 / 80,000 gives 12. The
				// largest chunk is at least 5,000,000 samples, or 20 ratios plus the pre-charge if
				// that is larger.
				int digChunkSamples = desiredIQSamples > 0 ? (int)((double)digSamples / (double)desiredIQSamples) : 1;
				int extraDigitizerSamples = (int)(digChunkSamples * 20 + preChargeSamples);
				int maxDigitizerChunk = Math.Max(5000000, extraDigitizerSamples);
				// The trigger moves earlier by the pre-charge time: 1000 samples at 100 MHz is 10
				// µs.
				double triggerOffset = aqRecord.TriggerPosition - (preChargeSamples / fsA);
				// A chunk larger than the data object's window becomes an empty record rather than
				// a read.
				bufferMemoryAcquisitionIssue = maxDigitizerChunk > m_data.MaximumDataWindow;
				if (bufferMemoryAcquisitionIssue)
				{
					digSamples = desiredIQSamples = 0;
				}

				//Saving this info for display 
				if (!m_multiAcq && desiredIQSamples != m_previousDestSamples)
				{
					ClearCache();
				}
				m_previousDestSamples = desiredIQSamples;

				IQRecord @record = CreateEmptyIQRecord();
			
				SourceRecordSet iqDataSet = null;
				using (RecordSets.IRecordTransfer iqTransfer = m_recordSets.BeginAddRecord(@record))
				{
					int[] transferBuffer;
					int transferBufferCapacity, transferChunk;
					int iqSamplesRemaining = desiredIQSamples;
					int digSamplesRemaining = digSamples;

					// Capacity is counted in IQ samples; CopyToTransferBuffer needs two ints per
					// sample.
					iqTransfer.PrepareForDataTransfer(iqSamplesRemaining, out transferBuffer, out transferBufferCapacity, out transferChunk);
					int totalValidIQSamples = 0;
					long possibleTotalDigitizerSamples = 0;
					int iqProduced;
					do
					{
						if (m_abort)
						{
							return;
						}

						int digitizerSamplesToGet;
						int iqSamplesToGet;
						// If the rest fits, all remaining digitizer samples are used; otherwise
						// m_queryDif reports how many digitizer samples yield a full buffer.
						if (iqSamplesRemaining <= transferBufferCapacity)
						{
							iqSamplesToGet = iqSamplesRemaining;
							digitizerSamplesToGet = digSamplesRemaining;
						}
						else
						{
							iqSamplesToGet = transferBufferCapacity;
							QueryIQParameters(m_cf, fsA, m_span, iqSamplesToGet, out iqSampleRateActual, out digitizerSamplesToGet);
						}

						int dataDigSamples = digitizerSamplesToGet;
						int dataIQSamples = 0;
						iqProduced = 0;

						while (dataDigSamples > 0)
						{
							if (m_abort)
							{
								return;
							}

							int digitalIFSamples = dataDigSamples > maxDigitizerChunk ? maxDigitizerChunk : dataDigSamples;
							// Stops before reading past the block's sample count.
							if (possibleTotalDigitizerSamples + digitalIFSamples > digSamples) // The original code did this check because the acq system transfered more samples than we asked for.
							{
								break;
							}
							aqRecord = data.GetData(possibleTotalDigitizerSamples, digitalIFSamples);

							GetTimeDataFromDigitizer(aqRecord, digitalIFSamples, m_realArray);
							if (m_abort)
							{
								return;
							}
							int iqCount = 0;
							try
							{
								// Only the block's first chunk flushes the converter; later
								// chunks, including those of later buffers, continue without a
								// flush and append at iqProduced.
								iqCount = ConvertToIQ(m_realArray, m_iqBuffer, iqProduced, possibleTotalDigitizerSamples == 0);
							}
							catch (Exception e)
							{
								// Both failures stop the block through Abort and stop the
								// digitizer; out-of-memory also forces a collection.
								if (e is OutOfMemoryException)
								{
									ddcCompatabilityIssue = true;
									GC.Collect();
								}
								else
								{
									transferError = true;
									transferErrorMessage = e.Message;
								}
								Abort();
								m_parent.AcqControl.Run = false; //Stop digitizer
							}

							possibleTotalDigitizerSamples += digitalIFSamples;
							dataIQSamples += iqCount;
							iqProduced += iqCount;
							dataDigSamples -= digitalIFSamples;

							// Leaving here keeps the loop from spinning when input remains but no
							// IQ comes out.
							if (iqCount <= 0 && dataDigSamples > 0)
							{
								//The DSPL is not producing any IQ even though we gave it as much as it wanted
								//This really shouldn't happen, ever, but when it does we need to abort to avoid spinning
								return;
							}
							// desiredIQSamples is above zero here because the zero cases set
							// digSamples to zero and skip this loop.
							m_parent.Settings.AcquisitionSettings.TransferProgress.Value = 100.0 * (totalValidIQSamples + iqProduced) / desiredIQSamples ;
						}

						// Scales by 1E+08 into ints; if the buffer is too small, the record is
						// dropped without DataReady.
						if (!CopyToTransferBuffer(m_iqBuffer, transferBuffer, iqProduced, 1E+08))
						{
							return;
						}
					
						iqTransfer.TransferData(totalValidIQSamples, iqProduced);

						totalValidIQSamples += iqProduced;
						iqSamplesRemaining -= iqProduced;
						digSamplesRemaining -= digitizerSamplesToGet;

					} while (iqProduced != 0 && iqSamplesRemaining != 0 && iqSamplesRemaining > 0);
					
					StatusCondition(2054, ddcCompatabilityIssue);
					StatusCondition(2055, transferError, transferErrorMessage, false);

					// A zero-length request still completes an empty record, so the analysis gets
					// a record carrying the raised conditions; a non-zero request that produced
					// nothing completes no record.
					if (totalValidIQSamples > 0 || desiredIQSamples == 0)
					{
						iqDataSet = iqTransfer.RecordSet;
						IQDataHeader header = GetDataHeader(totalValidIQSamples, triggerOffset);
						
						SetupRecordHeader(@record, header, data.Timestamp);
						@record.Completed = true;
						
					}
				}
				if (@record.Completed)
				{
					// Fired after the transfer has been disposed.
					FireDataReady(iqDataSet, m_settingsVersion, @record, DataReadyReason.NewRecord | DataReadyReason.RecordSetComplete);
				}
			}
			finally
			{
				//This exception handling is done primarily to clear the out of memory status conditions. 
				//Now that we've attempted to read, we should clear them
				StatusCondition(2049, retry, false);
				StatusCondition(2052, ignoreAcquisition, false);
				StatusCondition(2049, maxRecordLength, false);
				StatusCondition(2050, bufferMemoryAcquisitionIssue);
			}
		}
		
		private IQDataHeader GetDataHeader(int samples, double triggerPosition)
		{
			// Falls back to span * 1.2 until a parameter set has stored a rate.
			double desiredSampleRate = m_destSamplingFreq == 0 ? (m_span * 1.2) : m_destSamplingFreq;

			IQDataHeader header = new IQDataHeader();
			header.AcquisitionBandwidth = m_span;
			header.Attenuation = 0;
			header.CenterFrequency = m_cf;
			header.DitherOn = false;
			header.MaxBoardSamplingFrequency = desiredSampleRate;
			header.MaxBoardSpan = m_parent.AcqControl.Bandwidth;
			header.NumSamples = samples;
			// Seconds times rate, rounded: 10 µs at 50 MHz gives 500 samples.
			header.PostAcqSamples = RSAMath.RoundInt(m_postChargeTime * desiredSampleRate);
			header.PreAcqSamples = RSAMath.RoundInt(m_preChargeTime * desiredSampleRate);
			header.Preamp = false;
			header.ReferenceLevel = m_parent.Settings.ReferenceLevel.Value;
			header.SamplingFrequency = desiredSampleRate;
			header.ScalingFactor = s_scalingFactor;
			header.Span = m_span;
			// Post-increment, so the first header after a version change carries 1.
			header.FastFrameID = m_fastFrameId++;
			header.RealTime = !m_parent.Settings.MultipleAcquisitions.Value;    //false if multiple acq is true.
			// Passes the live snapshot; SetupRecordHeader copies it before attaching it to the
			// record.
			header.StatusConditions = m_localStatusConditionArray;
			header.TriggerPosition = RSAMath.SafeConvert(triggerPosition);
			return header;
		}

		private IQRecord CreateEmptyIQRecord()
		{
			IQRecord @record = new IQRecord(m_dataCache);
			return @record;
		}

		private void SetupRecordHeader(IQRecord @record, IQDataHeader header, TimeStamp ts)
		{
			@record.ID = 0;
			// Copies the conditions, so the record keeps them as they were at this point.
			@record.AddStatusConditions(Copy(header.StatusConditions));
			// Lengths in seconds are samples over rate: 500 samples at 50 MHz is 10 µs.
			@record.Length = header.NumSamples / header.SamplingFrequency;
			@record.PreAcquisitionLength = header.PreAcqSamples / header.SamplingFrequency;
			@record.PostAcquisitionLength = header.PostAcqSamples / header.SamplingFrequency;
			@record.TriggerPosition = header.TriggerPosition;
			@record.Timestamp = ts;
			@record.FastFrameID = header.FastFrameID;
			@record.NumberRecordsInFastFrame = header.NumRecordsInFastFrame;
			@record.FastFrameRecordID = header.FastFrameRecordID;
			@record.ScalingFactor = header.ScalingFactor;
			@record.RealTime = header.RealTime;

			//Add data status conditions
			if (m_dataConditions.Count > 0)
			{
				@record.AddStatusConditions(m_dataConditions.ToArray());
			}
			//Setup the settings for this record
			DataSettings dataSettings = @record.GetDataSettingsObject() as DataSettings;
			dataSettings.AcquisitionSamples = (uint)header.NumSamples;
			dataSettings.PreAcquisitionSamples = (uint)header.PreAcqSamples;
			dataSettings.PostAcquisitionSamples = (uint)header.PostAcqSamples;
			dataSettings.Attenuation = header.Attenuation;
			dataSettings.CenterFrequency = header.CenterFrequency;
			dataSettings.DitherOn = header.DitherOn;
			dataSettings.Preamp = header.Preamp;
			dataSettings.ReferenceLevel = header.ReferenceLevel;
			dataSettings.Span = header.Span;
			dataSettings.SamplingFrequency = header.SamplingFrequency;
			dataSettings.AcquisitionBandwidth = header.AcquisitionBandwidth;
			dataSettings.MaxBoardSamplingFrequency = header.MaxBoardSamplingFrequency;
			dataSettings.MaxBoardSpan = header.MaxBoardSpan;
			dataSettings.MultipleAcquisitions = false;  // always false.
		}

		private IStatusCondition[] Copy(IStatusCondition[] src)
		{
			IStatusCondition[] copy = null;
			// Null or empty input returns null; each element is cloned with the StatusCondition
			// copy constructor.
			if (src != null && src.Length > 0)
			{
				copy = new IStatusCondition[src.Length];
				int index = 0;
				foreach (IStatusCondition condition in src)
				{
					copy[index++] = new RSA.Shared.StatusCondition(condition as RSA.Shared.StatusCondition);
				}
			}
			return copy;
		}

		private void FireDataReady(SourceRecordSet recordSet, int curSV, IRecord @record, DataReadyReason reason)
		{
			// With no analysis registered nothing is fired, and m_finishedWithData is left
			// unchanged.
			if (m_eventObject != null)
			{
				SrcDataReadyEventArgs args;
				
				if (@record != null)
				{
					args = new SrcDataReadyEventArgs(this, curSV, recordSet.ID, @record.ID, reason, @record.Length, @record.PreAcquisitionLength, @record.PostAcquisitionLength, @record.TriggerPosition, @record.Timestamp);
				}
				else
				{
					// Without a record the event carries record ID -1, zero lengths and a zero
					// timestamp.
					args = new SrcDataReadyEventArgs(this, curSV, recordSet.ID, -1, reason, 0, 0, 0, 0, new TimeStamp(0));
				}
				
				// Any DataReady reopens the wait for acknowledgement; FinishedWithData must be
				// called again before the next acquisition (reopened before firing, so an
				// acknowledgement made during the event is kept).
				m_finishedWithData = false;
				this.m_eventObject.FireDataReady(args);

				if ((reason & DataReadyReason.RecordSetComplete) != 0)
				{
					// Marks the set so that its completion is recorded as announced.
					recordSet.RecordSetReadyFired = true;
				}
			}
		}

		private bool CheckRegistration(Identifier id)
		{
			if (m_analysis != null && m_analysis.ID == id)
			{
				return true;
			}

			return false;
		}
		
		private bool GetTimeDataFromDigitizer(ITimeDataRecord src, long numSamples, FloatArray dest)
		{
			try
			{
				// The float array is resized to the chunk first; any exception while reading gives
				// false.
				dest.Count = (int)numSamples;
				for (int i = 0; i < numSamples; i++)
				{
					dest[i] = (float)src[i];
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private int ConvertToIQ(FloatArray src, IQArray dest, int destOffset, bool firstTime)
		{
			if (firstTime)
			{
				m_dif.Flush();
			}

			int iqCount;
			// Any error code counts as zero IQ samples, which makes GetAcqData stop the block if
			// input remains.
			DSPLErrorCode err = m_dif.Apply(src, dest, destOffset, out iqCount);
			if (err != DSPLErrorCode.ErrNone)
			{
				iqCount = 0; //Invalid
			}
			return iqCount;
		}

		private bool CopyToTransferBuffer(IQArray src, int[] dest, int srcCount, double scaling)
		{
			int dstCount = dest != null ? dest.Length : 0;
			// Fails when dest is null or holds fewer than two ints per IQ sample.
			if (dstCount < srcCount * 2)
			{
				return false;
			}
			IQ iqval = new IQ();
			float scalar = (float)scaling;
			for (int index = 0; index < srcCount; index++)
			{
				iqval = src[index];
				dest[index * 2] = (int)(iqval.I * scalar);
				dest[index * 2 + 1] = (int)(iqval.Q * scalar);
			}
			return true;
		}

		private void OnDigitizerRunningChanged(object sender, EventArgs e)
		{
			bool running = m_parent.AcqControl.Running;
			// Only a stop is acted on; a start is ignored, since m_digitizerRunning is set on
			// entering WaitForAcquisition.
			if (!running)
			{
				m_stop = true;
				m_digitizerRunning = false;
				ScheduleRerunStateMachine();
			}
		}

		private void StatusCondition(int errorNum, bool add, string additionalMsg, bool retainForMultiacq)
		{
			if (m_statusConditions != null)
			{
				// Adds to both the manager and the local list, or removes the error number from
				// both; the local list keeps one entry per number.
				if (add)
				{
					StatusConditionInformation info = new StatusConditionInformation(errorNum);
					info.RetainForMultiAcq = retainForMultiacq;
					m_statusConditions.AddStatusCondition(info, additionalMsg);
					AddToLocalList(info);
				}
				else
				{
					m_statusConditions.RemoveStatusCondition(errorNum);
					RemoveFromLocalList(errorNum);
				}
			}
		}

		private void ClearStatusConditions()
		{
			if (m_localStatusConditionArray != null && m_localStatusConditionArray.Length > 0)
			{
				// Iterates a copy, since each removal replaces m_localStatusConditionArray.
				IStatusCondition[] conditions = new IStatusCondition[m_localStatusConditionArray.Length];
				m_localStatusConditionArray.CopyTo(conditions, 0);
				foreach (IStatusCondition condition in conditions)
				{
					StatusCondition(condition.ErrorInformation.ErrorNumber, false);
				}
			}
		}

		private void StatusCondition(int errorNum, bool add, bool retainForMultiacq)
		{
			StatusCondition(errorNum, add, null, retainForMultiacq);
		}

		private void StatusCondition(int errorNum, bool add)
		{
			// Defaults to keeping the condition across multiple acquisitions.
			StatusCondition(errorNum, add, null, true);
		}

		private void AddToLocalList(StatusConditionInformation info)
		{
			// Duplicates by number are skipped, and a rebuilt snapshot leaves arrays already
			// handed out unchanged.
			if (FindInLocalList(info.PIErrorNumber) == null)
			{
				StatusCondition condition = new StatusCondition();
				condition.SetSourceCondition(info, ID, null);
				m_statusConditionList.Add(condition);
				m_localStatusConditionArray = m_statusConditionList.ToArray();
			}
		}

		private void RemoveFromLocalList(int errorNum)
		{
			IStatusCondition err = FindInLocalList(errorNum);
			if (err != null)
			{
				m_statusConditionList.Remove(err);
				m_localStatusConditionArray = m_statusConditionList.ToArray();
			}
		}

		private IStatusCondition FindInLocalList(int errorNum)
		{
			IStatusCondition conditionToReturn = null;
			//Check CompletedList
			foreach (IStatusCondition condition in m_statusConditionList)
			{
				if (condition.ErrorInformation.ErrorNumber == errorNum)
				{
					conditionToReturn = condition;
					break;
				}
			}
			return conditionToReturn;
		}

		private void DataStatusCondition(int errorNum, bool add, string additionalMsg)
		{
			// Matches by number only, so a second add with a different message is ignored.
			IStatusCondition match = FindStatusCondition(errorNum, additionalMsg);
			if (add && match == null)
			{
				StatusCondition condition = new StatusCondition();
				StatusConditionInformation info = new StatusConditionInformation(errorNum);
				condition.SetDataCondition(info, String.Empty, additionalMsg);
				m_dataConditions.Add(condition);
			}
			else if (!add && match != null)
			{
				m_dataConditions.Remove(match);
			}
		}

		private IStatusCondition FindStatusCondition(int errorNum, string additionalMsg)
		{
			IStatusCondition conditionToReturn = null;
			//Check CompletedList
			foreach (IStatusCondition condition in m_dataConditions)
			{
				if (condition.ErrorInformation.ErrorNumber == errorNum)
				{
					conditionToReturn = condition;
					break;
				}
			}
			return conditionToReturn;
		}

		private void PrepForNewData(bool restoring)
		{
			// Clears any abort so that the restore loops run, and drops the live records before
			// the recalled ones are added.
			m_abort = false;
			ClearCache();
			if (restoring)
			{
				m_restoring = true;
				m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Transferring;
			}
		}
		private void FinishNewData()
		{
			// Acts only for restores, so a call without PrepForNewData(true) leaves the state
			// alone.
			if (m_restoring)
			{
				m_parent.Settings.AcquisitionSettings.AcqState.Value = AcquisitionState.Stopped;
				m_restoring = false;
			}
		}

		/// <summary>
		/// Queries only, on a converter of their own, with no effect on m_dif, which a record may be
		/// converting with, nor on m_difParametersValid. If the converter throws, the result is
		/// span * NyquistPlus with zero input samples.
		/// </summary>
		private void QueryIQParameters(double cf, double srcSampleRate, double span, int outputSamples, out double iqSampleRate, out int inputSamples)
		{
			// Defaults used when the converter throws.
			iqSampleRate = span * AcqSource.NyquistPlus;
			inputSamples = 0;
			
			try
			{
				double srcPreChargeSamples;
				m_queryDif.SetParameters(cf, srcSampleRate, span, outputSamples, true, out iqSampleRate, out inputSamples, out srcPreChargeSamples);
			}
			catch { }
		}

		private void ClearCache()
		{
			m_recordSets.Clear();
		}
		
		private IRFInputDataSettings GetLatestRecordDataSettings()
		{
			IRFInputDataSettings settings = null;
			IRecordSet recordSet = m_recordSets.GetLatestRecordSet();
			if (recordSet != null)
			{
				// Settings come from the first record of the newest set; null when there is none
				// or when its settings object does not implement the interface.
				IRecord record = recordSet.GetRecord(0);
				if (record != null)
				{
					settings = record.GetDataSettingsObject() as IRFInputDataSettings;
				}
			}
			return settings;
		}

		private void RecordSourceDataProperties(double sf, long recordLength)
		{
			// A non-positive rate invalidates both values instead of storing it.
			if (sf > 0)
			{
				m_parent.Settings.AcquisitionSettings.DigitizerDataSampleRate.SetValue(sf, AcquisitionTimeSpan.InvalidTimeSpan);
				m_parent.Settings.AcquisitionSettings.DigitizerDataRecordLength.SetValue(recordLength, AcquisitionTimeSpan.InvalidTimeSpan);
			}
			else
			{
				m_parent.Settings.AcquisitionSettings.DigitizerDataSampleRate.Invalidate();
				m_parent.Settings.AcquisitionSettings.DigitizerDataRecordLength.Invalidate();
			}
		}

		private bool RecalledData
		{
			get
			{
				bool recalledData = false;
				// Recalled data counts only while reanalysis is not cancelled.
				if (m_recalledData && m_parent.Settings.Reanalysis != ReanalysisState.Cancel)
				{
					recalledData = true;
				}
				return recalledData;
			}
		}
		#endregion

		#region Shared private methods
		private bool DetermineRecordSetRange(SourceRecordsetRange src, out int startRecordsetId, out int endRecordsetId)
		{
			startRecordsetId = src.StartRecordsetId;
			endRecordsetId = src.EndRecordsetId;

			bool isRangeValid = false;
			// Reversed ranges and empty caches are refused.
			if (src.StartRecordsetId > src.EndRecordsetId)
			{
				return false;
			}
			if (m_recordSets == null || m_recordSets.GetLatestRecordSet() == null || m_recordSets.NumRecordSets < 1)
			{
				return false;
			}
			// A negative end selects the newest set alone.
			if (startRecordsetId < 0 || endRecordsetId < 0)
			{
				IRecordSet record = m_recordSets.GetLatestRecordSet();
				if (record != null)
				{
					startRecordsetId = endRecordsetId = record.ID;
					isRangeValid = true;
				}
			}
			else if (m_recordSets.GetRecordSet(startRecordsetId) != null && m_recordSets.GetRecordSet(endRecordsetId) != null)
			{
				isRangeValid = true;
			}
			return isRangeValid;
		}

		private IQRecord GetRecord(int recordSetID)
		{
			if (recordSetID < 0)
			{
				throw new ArgumentException("There is no acquisition data");
			}
			IRecordSet record = m_recordSets.GetRecordSet(recordSetID);
			if (record == null || record.NumRecords == 0)
			{
				throw new InvalidOperationException("There is no acquisition data");
			}
			// Only single-record, real-time sets can be saved; multiple-acquisition records have
			// RealTime false and are refused.
			if (record.NumRecords > 1)
			{
				throw new InvalidOperationException("Unable to save data in swept mode");
			}
			IQRecord sourceRecord = record.GetLatestRecord() as IQRecord;
			if (sourceRecord == null)
			{
				throw new InvalidOperationException("There is no acquisition data");
			}

			if (!sourceRecord.RealTime)
			{
				throw new ArgumentException("Unable to save data in swept mode");
			}
			return sourceRecord;
		}

		private decimal BuildDataSetsHeader(DataSetsHeader dataSetsHeader, IQRecord record)
		{
			DataSettings settings = record.GetDataSettingsObject() as DataSettings;
			if (settings == null)
			{
				throw new ApplicationException("Unable to save data");
			}
			dataSetsHeader.Version = s_IQDataSaveRestoreVersion;
			dataSetsHeader.SamplingFrequency = settings.SamplingFrequency;
			dataSetsHeader.NumberSamples = (int)settings.AcquisitionSamples;
			dataSetsHeader.SampleType = DataSamplesType.IQ;
			dataSetsHeader.NumberFormat = DataNumberFormat.Int32;
			dataSetsHeader.Endian = DataNumberEndian.Little;
			dataSetsHeader.Scaling = record.ScalingFactor;
			dataSetsHeader.Timestamp = record.Timestamp.Time;
			dataSetsHeader.ProductSpecificIdentifer = RSASystem.System.ProductNomenclature;
			// The first record's time becomes the base that BuildDataSetHeader subtracts from each
			// record's time.
			decimal timestampInSeconds = record.Timestamp.Seconds;
			IRSASystemInternal system = RSASystem.System as IRSASystemInternal;
			// "Source" is the element SourceTypeCompatabile checks on restore.
			dataSetsHeader.AddProductSpecificElement("Source", ((IAcquisitionSource)m_parent).Info.SourceType, Units.None);
			dataSetsHeader.AddProductSpecificElement("SerialNumber", RSASystem.System.SerialNumber, Units.None);
			dataSetsHeader.AddProductSpecificElement("FirmwareVersion", "1.3.576", Units.None);
			dataSetsHeader.AddProductSpecificElement("OptionKey", system.OptionKey, Units.None);
			dataSetsHeader.AddProductSpecificElement("Frequency", settings.CenterFrequency, Units.Hz);
			dataSetsHeader.AddProductSpecificElement("AcquisitionBandwidth", settings.Span, Units.Hz);
			dataSetsHeader.AddProductSpecificElement("MaxBoardSpan", settings.MaxBoardSpan, Units.Hz);
			dataSetsHeader.AddProductSpecificElement("MaxBoardSamplingFrequency", settings.MaxBoardSamplingFrequency, Units.Hz);
			dataSetsHeader.AddProductSpecificElement("MaxSpan", settings.Span, Units.Hz); //Replaced by Span
			dataSetsHeader.AddProductSpecificElement("HighResolutionMode", false, Units.None);
			// Stored as seconds; SetupRecordHeader multiplies by the file's rate to get sample
			// counts back.
			dataSetsHeader.AddProductSpecificElement("PreAcquisitionLength", settings.PreAcquisitionSamples / settings.SamplingFrequency, Units.Seconds);
			dataSetsHeader.AddProductSpecificElement("PostAcquisitionLength", settings.PostAcquisitionSamples / settings.SamplingFrequency, Units.Seconds);
			//always 0 in UFP
			dataSetsHeader.AddProductSpecificElement("RFAttenuation", 0, Units.dB);
			dataSetsHeader.AddProductSpecificElement("DitherOn", false, Units.None);
			dataSetsHeader.AddProductSpecificElement("Preamp", false, Units.None);
			dataSetsHeader.AddProductSpecificElement("ReferenceLevel", settings.ReferenceLevel, Units.dBm);
			//always 0 in UFP
			dataSetsHeader.AddProductSpecificElement("TriggerOutputOffset", 0, Units.Seconds);
			dataSetsHeader.AddProductSpecificElement("Status", (decimal)system.UniqueId, Units.None);
			
			return timestampInSeconds;
		}

		private DataSetHeader BuildDataSetHeader(IQRecord record, decimal baseRecordTimeStampInSeconds)
		{
			if (record == null)
			{
				return null;
			}
			// Each record stores its trigger and its offset from the base time; restore adds the
			// offset back.
			DataSetHeader dataHeader = new DataSetHeader(record.TriggerPosition, record.Timestamp.Seconds - baseRecordTimeStampInSeconds);
			if (record.StatusConditions != null)
			{
				for (int i = 0; i < record.StatusConditions.Length; i++)
				{
					StatusCondition condition = record.StatusConditions[i] as StatusCondition;
					if (condition != null)
					{
						dataHeader.AddError(condition.ConditionIdentifier, condition.Message);
					}
				}
			}
			return dataHeader;
		}

		#endregion

		#region Restoring Source
		private bool RestoreRecords(RSA6100DataFile dataFile)
		{
			if (dataFile == null)
			{
				return false;
			}
			DataSetsHeader dataSetsHeader = dataFile.GetDataSetsHeader(0);
            // One to 65535 data sets are accepted; anything else is a restore error.
            if (dataSetsHeader == null || dataSetsHeader.DataSets == null || dataSetsHeader.DataSets.Length < 1 || dataSetsHeader.DataSets.Length > 65535)
			{
				throw new InvalidOperationException("Restore error");
			}
			Units units;
			string sourceType;
			if (!dataSetsHeader.GetProductSpecificElement("Source", out sourceType, out units))
			{
				throw new InvalidOperationException("Restore error");
			}
			if (!SourceTypeCompatabile(sourceType))
			{
				throw new InvalidOperationException("Source type in file (" + sourceType + ") is not valid");
			}
			
			m_parent.Settings.AcquisitionSettings.TransferProgress.Value = 0;
			for (int recordCount = 0; recordCount < dataSetsHeader.DataSets.Length; recordCount++)
			{
				// Sets are read from the file one after another, each as its own record.
				if (RestoreRecord(dataFile, dataSetsHeader, recordCount) == null)
				{
					throw new InvalidOperationException("Restore error");
				}
			}
			return true;
		}

		private IQRecord RestoreRecord(RSA6100DataFile dataFile, DataSetsHeader dataSetsHeader, int recordNum)
		{
			if (dataSetsHeader == null || dataSetsHeader.DataSets[recordNum] == null)
			{
				return null;
			}
			SourceRecordSet recall = null;

			IQRecord @record = CreateEmptyIQRecord();
	
			using (RecordSets.IRecordTransfer transfer = m_recordSets.BeginAddRecord(@record))
			{
				int[] sampleBuffer;
				int chunk;
				int bufferCapacity;
				// Every set expects the data-sets header's sample count.
				int samplesNeeded = dataSetsHeader.NumberSamples;
				transfer.PrepareForDataTransfer(samplesNeeded, out sampleBuffer, out bufferCapacity, out chunk);
				int totalSamples = 0;

				while (samplesNeeded > 0)
				{
					if (m_abort)
					{
						return null;
					}

					int samplesToGet;
					if (samplesNeeded <= bufferCapacity)
					{
						samplesToGet = samplesNeeded;
					}
					else
					{
						samplesToGet = bufferCapacity;
					}
					
					// ReadSamples counts ints, two per IQ sample, hence the doubling and halving.
					int dataRead = dataFile.ReadSamples(sampleBuffer, 0,  samplesToGet * 2) / 2;
					// A short file ends the set early with the samples read so far.
					if (dataRead <= 0)
					{
						//we are done reading, dataset is smaller than expected.
						break;
					}
					transfer.TransferData(totalSamples, dataRead);

					totalSamples += dataRead;
					samplesNeeded -= dataRead;
					
					//Update transfer progress
					m_parent.Settings.AcquisitionSettings.TransferProgress.Value = 100.0 * totalSamples / dataSetsHeader.NumberSamples;
				}

				// A record completes with any samples, or when none were expected.
				if (totalSamples > 0 || dataSetsHeader.NumberSamples == 0)
				{
					recall = transfer.RecordSet;

					DataSetHeader dsHdr = dataSetsHeader.DataSets[recordNum];
					
					SetupRecordHeader(dataSetsHeader, dsHdr, recordNum, @record, totalSamples);
					@record.Completed = true;
				}
			}
			if (@record.Completed)
			{
				// Version -1 marks a recalled record; the digitizer properties are then
				// invalidated, since no digitizer data lies behind it.
				FireDataReady(recall, -1, @record, DataReadyReason.NewRecord | DataReadyReason.RecordSetComplete); //NewRecord to ensure analysis initializes after start
				m_parent.Settings.AcquisitionSettings.DigitizerDataSampleRate.Invalidate();
				m_parent.Settings.AcquisitionSettings.DigitizerDataRecordLength.Invalidate();
			}

			return @record;
		}

		private void SetupRecordHeader(DataSetsHeader dataSetsHeader, DataSetHeader dsHdr, int recordNum, IQRecord iqRecord, int numSamples)
		{
			double valueDouble;
			bool valueBoolean;
			Units units;
			IQDataHeader headerInfo = new IQDataHeader();
			headerInfo.RealTime = true;
			// The return values are not checked, so a missing element leaves whatever its out
			// value was set to.
			dataSetsHeader.GetProductSpecificElement("AcquisitionBandwidth", out valueDouble, out units);
			headerInfo.AcquisitionBandwidth = valueDouble;
			dataSetsHeader.GetProductSpecificElement("RFAttenuation", out valueDouble, out units);
			headerInfo.Attenuation = valueDouble;
			dataSetsHeader.GetProductSpecificElement("Frequency", out valueDouble, out units);
			headerInfo.CenterFrequency = valueDouble;
			dataSetsHeader.GetProductSpecificElement("DitherOn", out valueBoolean, out units);
			headerInfo.DitherOn = valueBoolean;
			dataSetsHeader.GetProductSpecificElement("MaxBoardSamplingFrequency", out valueDouble, out units);
			headerInfo.MaxBoardSamplingFrequency = valueDouble;
			dataSetsHeader.GetProductSpecificElement("MaxBoardSpan", out valueDouble, out units);
			headerInfo.MaxBoardSpan = valueDouble;
			headerInfo.NumSamples = numSamples;
			headerInfo.SamplingFrequency = dataSetsHeader.SamplingFrequency;
			dataSetsHeader.GetProductSpecificElement("PreAcquisitionLength", out valueDouble, out units);
			headerInfo.PreAcqSamples = RSAMath.RoundInt(valueDouble * headerInfo.SamplingFrequency);
			dataSetsHeader.GetProductSpecificElement("PostAcquisitionLength", out valueDouble, out units);
			headerInfo.PostAcqSamples = RSAMath.RoundInt(valueDouble * headerInfo.SamplingFrequency);
			dataSetsHeader.GetProductSpecificElement("Preamp", out valueBoolean, out units);
			headerInfo.Preamp = valueBoolean;
			dataSetsHeader.GetProductSpecificElement("ReferenceLevel", out valueDouble, out units);
			headerInfo.ReferenceLevel = valueDouble;
			headerInfo.ScalingFactor = dataSetsHeader.Scaling;
			headerInfo.Span = headerInfo.AcquisitionBandwidth;
			headerInfo.StatusConditions = BuildDataStatusConditions(dsHdr.Errors);
			headerInfo.TriggerPosition = dsHdr.TriggerPosition;
			// FastFrame fields are set only when the file holds more than one set.
			if (dataSetsHeader.DataSets.Length > 1)
			{
				headerInfo.FastFrameID = 1;
				headerInfo.FastFrameRecordID = recordNum;
				headerInfo.NumRecordsInFastFrame = dataSetsHeader.DataSets.Length;
			}
			// Base time plus this set's offset, the inverse of BuildDataSetHeader.
			TimeStamp ts = new TimeStamp(dataSetsHeader.Timestamp, dsHdr.TimestampOffset);
			SetupRecordHeader(iqRecord, headerInfo, ts);
		}

		private IStatusCondition[] BuildDataStatusConditions(ErrorInformation[] errors)
		{
			// No errors gives null; identifiers of zero or less are skipped.
			if (errors.Length == 0)
			{
				return null;
			}
			List<IStatusCondition> conditions = new List<IStatusCondition>();
			foreach (ErrorInformation dataError in errors)
			{
				StatusCondition condition = new StatusCondition();
				if (dataError.Identifier > 0)
				{
					condition.SetDataCondition(new StatusConditionInformation(dataError.Identifier), String.Empty, String.Empty);
					conditions.Add(condition);
				}
			}
			return conditions.ToArray();
		}

		/// <summary>
		/// Presents a scope waveform as both the data object and its record, so GetAcqData can
		/// convert it like a live block.
		/// </summary>
		private class TimeData : ITimeData, ITimeDataRecord
		{
			#region Private Methods
			public TimeData(Beltara.Scope.WaveformIO.INormalizedVector vector)
			{
				m_vector = vector;
			}
			public void InitClass()
			{

			}
			public void Initialize()
			{
				//nop
			}

			public IAnalysis Analysis
			{
				get
				{
					return null;
				}
				set
				{
					//nop
				}
			}

			public void FinishedWithData(long dataID)
			{
				//nop
			}

			public ITimeDataRecord GetData(long offset, long length)
			{
				// The length is ignored and only the offset is kept; because the same object is
				// returned each time, a later call moves the offset for earlier references too.
				m_offset = offset;
				return this;
			}

			public void Abort()
			{
				//nop
			}

			public void Dispose()
			{
				//nop
			}
			#endregion


			#region Public Interface
			public string DataSource
			{
				get
				{
					return m_dataSource;
				}
				set
				{
					m_dataSource = value;
				}
			}

			public event DataAvailableDelegate DataAvailable;

			public int MaximumDataWindow
			{
				get
				{
					// GetAcqData compares its chunk size with this window.
					return m_vector.WindowSize;
				}
			}

			public long Count
			{
				get
				{
					return m_vector.Count;
				}
			}

			public bool Run
			{
				get
				{
					return false;
				}
				set
				{
					//nop
				}
			}
			public TimeStamp Timestamp
			{
				get
				{
					return TimeStamp.Invalid;
				}
			}
			public IAcqControl Control
			{
				set
				{
					//nop
				}
			}
			#endregion

			#region ITimeDataRecord
			public double this[long index]
			{
				get
				{
					// Reads relative to the offset from the last GetData call.
					return m_vector[index + m_offset];
				}
			}

			public double SamplingInterval
			{
				get
				{
					return m_vector.Horizontal.Spacing;
				}
			}

			public double TriggerPosition
			{
				get
				{
					// Time of the waveform's zero index in seconds: index 1000 at 10 ns spacing
					// gives 10 µs.
					return m_vector.Horizontal.ZeroIndex * m_vector.Horizontal.Spacing;
				}
			}

			#endregion

			private Beltara.Scope.WaveformIO.INormalizedVector m_vector;
			private string m_dataSource;
			private long m_offset;
		}
		#endregion
	}
}
