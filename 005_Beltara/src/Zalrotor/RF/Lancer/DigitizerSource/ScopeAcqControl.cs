/*
 * Exposes an instrument's parameter database as a digitizer acquisition control. It looks up named
 * parameters through an ISDBReflection built from a new ISDB, reads and writes them for sample
 * rate, record length, run state and the selected channel's vertical settings, and turns the
 * database's change notifications into .NET events. Initialize must run before the properties are
 * used, because it fills the parameter fields, and WaitForStartup can block until power-up is
 * reported complete. Acquisition-wide parameters are watched through one notify helper, and the
 * selected channel's parameters through a second helper that is emptied and refilled on each input
 * change.
 */
using System.Runtime.InteropServices;
using Beltara.Scope.ISDB;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Options;
using beltara.api.gpib;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
	/// <summary>
	/// Getters read each parameter's current value rather than the last value written, so they
	/// return whatever the database now holds.
	/// </summary>
	public class ScopeAcqControl : RemotableObject, IAcqControl
	{
		/// <summary>
		/// Raised from OnRawSampleRateChanged only when the rate read differs from the cached
		/// m_samplingRate.
		/// </summary>
		public event EventHandler SamplingFrequencyChanged;

		public event EventHandler MaxSamplingFrequencyChanged;

		public event EventHandler MinSamplingFrequencyChanged;

		/// <summary>
		/// Not raised when the new length equals the requested length or is one sample off from it
		/// during an abort step.
		/// </summary>
		public event EventHandler RecordLengthChanged;

		public event EventHandler MaxRecordLengthChanged;

		public event EventHandler MinRecordLengthChanged;

		public event EventHandler RunningChanged;

		public event EventHandler BandwidthChanged;

		/// <summary>
		/// Raised when a probe-type change makes the recomputed maximum bandwidth differ from
		/// m_maxBw.
		/// </summary>
		public event EventHandler MaxBandwidthChanged;

		public event EventHandler CouplingChanged;

		public event EventHandler SupportedTerminationsChanged;

		/// <summary>
		/// Raised on every termination notification for the selected channel, without comparing old
		/// and new values.
		/// </summary>
		public event EventHandler TerminationChanged;

		public event EventHandler TriggerPositionPercentChanged;

		/// <summary>
		/// Shared by vertical-scale changes, acquisition parameters when m_controlAcq is set, and
		/// channel display or other vertical parameters.
		/// </summary>
		public event EventHandler InternalParameterChanged;

		/// <summary>
		/// Windows API: returns the same message id in every process that registers the same
		/// string, so the id can be broadcast and recognised elsewhere.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern uint RegisterWindowMessage(string lpString);

		/// <summary>
		/// Posts without waiting for the receiver; ShutdownScope uses it with the broadcast handle.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool PostMessage(IntPtr hWnd, uint Msg,
		        IntPtr wParam, IntPtr lParam);

		private const string scopeShutDownMsg = "HDMESSAGE_SCOPE_SHUTTING_DOWN";
		/// <summary>
		/// Record lengths at or above this get the shrink-and-restore step on stop, and the same
		/// cutoff decides whether a one-sample difference is ignored in OnRecordLengthChanged.
		/// </summary>
		private const int s_recordLengthAbortThreshold = 1000000;
		/// <summary>
		/// Math and reference input counts are fixed and set the size and layout of the array built
		/// by GetAvailableInputs.
		/// </summary>
		private const int s_numberAnalyzers = 4;
		private const int s_numberRefs = 4;

		/// <summary>
		/// Every parameter lookup in this class goes through this object.
		/// </summary>
		private ISDBReflection m_isdb;
		/// <summary>
		/// Set by OnPowerUpCompleted and waited on by WaitForStartup; an AutoResetEvent stays set
		/// until a wait consumes it, so a completion that arrives before the wait is not lost.
		/// </summary>
		private AutoResetEvent m_started = new AutoResetEvent(false);
		/// <summary>
		/// Holds the acquisition-wide registrations made in WaitForStartup and LookupParameters.
		/// </summary>
		private ScopeIsdbNotifyHelper m_helper = new ScopeIsdbNotifyHelper();
		/// <summary>
		/// Holds only the selected channel's registrations; LookupChannelParameters empties it
		/// before registering a new channel.
		/// </summary>
		private ScopeIsdbNotifyHelper m_channelHelper = new ScopeIsdbNotifyHelper();
		private bool m_initialized;
		/// <summary>
		/// These flags are stored by FinishedWithSetupChanges and gate which notifications become
		/// InternalParameterChanged and what AbortAcquisition restores.
		/// </summary>
		private bool m_controlAcq;
		private bool m_controlVert;
        private bool m_controlSF;
        private InstGpibBus m_myBoard;
        private GpibDevice m_gpibDevice;
        /// <summary>
        /// Once set in Dispose, the Run setter ignores further requests.
        /// </summary>
        private bool m_disposing;

		private AcqMgrDpoState m_dpoState;
		private DoubleListParameter m_rawSampleRate;
		private LongListParameter m_recordLength;
		private AcqMgrUIrepet m_samplingMode;
		private HorzCmdrHorzModel m_horzMode;
		private AcqMgrRunStop m_runStop;
		private AcqMgrRunStopIndicator m_runIndicator;
		private AcqMgrStopAfter m_singleShot;
		private UtilityMgrScopePowerupComplete m_powerUp;
		private SetupMgrFactoryInit m_setupToDefaults;
		private DoubleParameter m_horzPosition;
		private AcqMgrDpoState m_fastAcq;
		private HorzCmdrAcqMode m_acqMode;
		private AcqMgrFastFrameMode m_fastFrame; 

		private CalFilterAllowed m_DSPFilterEnable;
		private FloatParameter m_bwParam;
		private FloatParameter m_bwRequest;
		private SignalPathMgrTermination m_termination;
		private SignalPathMgrTerminationReq m_terminationReq;
		private FloatParameter m_verticalScale;
		private SignalPathMgrCoupling m_coupling;
		private WfmMgrState m_channelDisplay;
		private StringParameter m_probeType; 
		private LongParameter m_bwSelect; 

		/// <summary>
		/// Last vertical scale seen; SetupChannelParameters writes it to a newly selected channel.
		/// </summary>
		private float m_cachedVerticalScale = 0.0f;
        /// <summary>
        /// Last termination seen, starting at 50 ohm; translated into a request when the input
        /// changes.
        /// </summary>
        private EnumSignalPathMgrTermination m_cachedTermination = EnumSignalPathMgrTermination.Term50;

		/// <summary>
		/// Starts at 0, so the first nonzero bandwidth notification raises BandwidthChanged.
		/// </summary>
		private double m_bw;
		/// <summary>
		/// Computed once while it is 0 or less, then updated only by OnProbeTypeChanged.
		/// </summary>
		private double m_maxBw;

		private int m_numChannels;
		/// <summary>
		/// Set to the first available input in LookupParameters and replaced by
		/// ChangeInputSelection.
		/// </summary>
		private SourceOfData m_selectedInput;
		/// <summary>
		/// Filled the first time a hardware channel is looked up; null until then.
		/// </summary>
		private InputTermination[] m_supportedTerminations;
		private ISourceOfData[] m_availableInputs; 

		/// <summary>
		/// The -1 starting values make the first range notification differ from a real range, so
		/// min and max events fire on first report.
		/// </summary>
		private int m_maxRecordLength = -1;
		private int m_minRecordLength = -1;
		private double m_maxSamplingRate = -1;
		private double m_minSamplingRate = -1;
		private double m_samplingRate = -1;

		/// <summary>
		/// Full long value of the last RecordLength write; used to recognise the abort step and to
		/// restore the length after an abort when m_controlAcq is set.
		/// </summary>
		private long m_requestedRecordLength;

		private string m_nomenclature = String.Empty;
		private string m_sn = String.Empty;
		/// <summary>
		/// -100 lies outside 0..100, so the first horizontal-position notification raises
		/// TriggerPositionPercentChanged; TriggerPositionPercent returns -100 until then.
		/// </summary>
		private int m_lastHorzPosition = -100;

		/// <summary>
		/// True only when DetermineConfiguration parsed a four-part firmware version that is new
		/// enough.
		/// </summary>
		private bool m_abortable;

		/// <summary>
		/// Null until Initialize runs DetermineConfiguration.
		/// </summary>
		private OptionMaskWrapper m_optionMask;

		public ScopeAcqControl():base()
		{
			// The constructor does no lookups; parameters are found later in WaitForStartup and
			// Initialize.
			ISDB isdb = new ISDB();
			m_isdb = new ISDBReflection();
			m_isdb.Reflect(isdb);
		}

		#region IAcqControl Members

		public string DigitizerType
		{
			get
			{
				return "scope";
			}

		}

		/// <summary>
		/// Requires Initialize; until then m_rawSampleRate is null and every accessor here throws.
		/// </summary>
		public double SamplingFrequency
		{
			get
			{
				return m_rawSampleRate.Value;
			}
			set
			{
				// Any resulting change comes back through OnRawSampleRateChanged, which decides
				// whether SamplingFrequencyChanged fires.
				m_rawSampleRate.Value = value;
			}
		}

		public double MaxSamplingFrequency
		{
			get
			{
				return m_rawSampleRate.MaxRange;
			}
		}

		public double MinSamplingFrequency
		{
			get
			{
				return m_rawSampleRate.MinRange;
			}

		}

		public long RecordLength
		{
			get
			{
				return m_recordLength.Value;
			}
			set
			{
				// The requested long is kept before narrowing to int, so the sanity comparison and
				// the abort restore use what the caller asked for.
				m_requestedRecordLength = value;
				m_recordLength.Value = (int)value;
			}
		}

		public long MaxRecordLength
		{
			get
			{
				return m_recordLength.MaxRange;
			}

		}

		public long MinRecordLength
		{
			get
			{
				return m_recordLength.MinRange;
			}

		}

		public bool Run
		{
			set
			{
				if (m_disposing)
					return;
                try
                {
                    m_runStop.Value = value ? EnumAcqMgrRunStop.Run : EnumAcqMgrRunStop.Stop;
                }
                catch
                {
                    // If FA firmware is killed, this won't work
                    return;
                }

				if (!value)   // if we're stopping
				{
					// Writing Stop comes first; AbortAcquisition then does its record-length step
					// only when abortable and the length is at least one million.
					AbortAcquisition();
				}
			}
		}
		public bool Running
		{
			get
			{
				// Any indicator value other than Runs reads as not running.
				return (m_runIndicator.Value == EnumAcqMgrRunStopIndicator.Runs);
			}
		}

		public double Bandwidth
		{
			get
			{
				// m_bwParam is null when the selected input is not a hardware channel, so math and
				// reference inputs report 0.
				if (m_bwParam != null)
				{
					return m_bwParam.Value;
				}
				return 0;
			}
		}

		public double MaximumBandwidth
		{
			get
			{
				return m_maxBw;
			}
		}

		public string InputDescription
		{
			get
			{
				return "Channel";
			}
		}

		public ISourceOfData[] InputsAvailable
		{
			get
			{
				// Layout is channels, then four math inputs, then four references;
				// SetInputSelected and IsSourceHardware index into this array.
				return m_availableInputs;
			}
		}

		public int InputSelected
		{
			get
			{
				// Returns -1 if the selected input's ID is not found in the array.
				return GetInput(m_selectedInput);
			}
		}

		public void SetInputSelected(int index, bool controlVert)
		{
			// An index outside the array throws; choosing an input with the current ID does
			// nothing; controlVert decides whether cached vertical settings are copied and DSP and
			// bandwidth reset.
			SourceOfData selected = m_availableInputs[index] as SourceOfData;
			if ((selected != null) && selected.ID != m_selectedInput.ID)
			{
				ChangeInputSelection(selected, controlVert);
			}
		}

		public bool IsSourceHardware(int index)
		{
			return m_availableInputs[index].IsHardwareSource;
		}

		public double VerticalScale
		{
			get
			{
				if(m_verticalScale != null)
				{ 
					// The parameter holds one tenth of the exposed scale: a stored 0.1 reads as
					// 1.0, and setting 1.0 writes 0.1.
					return (double)m_verticalScale.Value * 10.0; 
				}
				return 0; 
			}
			set
			{
                if (m_verticalScale != null)
                {
                    m_verticalScale.Value = (float)(value / 10.0);
                }
            }
		}

		public string Coupling
		{
			get
			{
				if (m_coupling != null)
				{
					// An unlisted coupling value gives "??", while a missing coupling parameter
					// gives an empty string.
					switch (m_coupling.Value)
					{
						case EnumSignalPathMgrCoupling.Ac:
							return "AC";
						case EnumSignalPathMgrCoupling.Dc:
							return "DC";
						case EnumSignalPathMgrCoupling.Gnd:
							return "GND";
						case EnumSignalPathMgrCoupling.DcReject:
							return "DCREJ";
						default:
							return "??";
					}
				}
				return String.Empty;
			}
		}

		public InputTermination Termination
		{
			get
			{
				if(m_termination != null)
				{ return GetTermination(m_termination.Value); }
				// Undefined when no hardware channel is selected.
				return InputTermination.Undefined;
			}
			set
			{
				if (m_terminationReq != null)
				{
					// Only three terminations map to requests; Undefined or Other is ignored
					// without writing anything.
					switch (value)
					{
						case InputTermination.FiftyOhms:
							m_terminationReq.Value = EnumSignalPathMgrTerminationReq.Term50; 
							break;
						case InputTermination.OneMegOhms:
							m_terminationReq.Value = EnumSignalPathMgrTerminationReq.Term1Meg; 
                            break;
						case InputTermination.SeventyFiveOhms:
							m_terminationReq.Value = EnumSignalPathMgrTerminationReq.Term75; 
                            break;
					}
				}
			}
		}

		public InputTermination[] SupportedTerminations
		{
			get
			{
				return m_supportedTerminations;
			}
		}

		public double TriggerPositionPercent
		{
			get
			{
				// Returns the cached integer percentage from OnHorizPositionChanged, not a live
				// reading.
				return (double)m_lastHorzPosition;
			}
		}

		public void FinishedWithSetupChanges(bool controlSF, bool controlAcq, bool controlVert)
		{
			// The flags are stored only after the reset, so a handler that reads m_controlAcq or
			// m_controlVert before this returns still sees the previous values.
			ResetParameters(controlSF, controlAcq, controlVert);
			m_controlAcq = controlAcq;
			m_controlVert = controlVert;
            m_controlSF = controlSF;
		}

		public bool WaitForStartup()
		{
			// Only the first call does any work; later calls return true at once.
			if (m_powerUp == null)
			{
				m_powerUp = LookupParameter("utilityMgr.scopePowerupComplete", typeof(UtilityMgrScopePowerupComplete)) as UtilityMgrScopePowerupComplete;
				// Registering before reading the value means a completion landing between the
				// check and the wait still sets m_started and ends the wait.
				m_helper.Add(m_powerUp, new NotifyOnEvent(OnPowerUpCompleted), false);

				// Waits at most 120000 ms, two minutes, and the method still returns true after a
				// timeout.
				if (m_powerUp.Value != EnumUtilityMgrScopePowerupComplete.ScopePowerupComplete)
					m_started.WaitOne(120000, false);
			}
			return true;
		}

		public void Initialize()
		{
			// A second call does nothing; a lookup failure throws InvalidOperationException before
			// m_initialized is set, so a later call tries again.
			if (!m_initialized)
			{
				DetermineConfiguration();
				LookupParameters();
				m_initialized = true;
			}
		} 

		public void SetToDefaultSettings()
		{
			// Writes only the factory-init request; cached fields here are refreshed only through
			// later notifications.
			m_setupToDefaults.Value = EnumSetupMgrFactoryInit.InitFactory;
		}

		public bool GetConfiguration(out string nomenclature, out string sn, out OptionMaskWrapper optionMask)
		{
			// Before Initialize the strings are empty and the mask is null; the result is true in
			// every case.
			nomenclature = m_nomenclature;
			sn = m_sn;
			optionMask = m_optionMask;
			return true;
		}

		public double GetVerticalScaleMargin()
		{
			// Fixed margin, independent of the selected channel or any setting.
			return 0.2828;
		}
		#endregion

		#region IDisposable Members

        public override void Dispose()
		{
            // Helpers are disposed before GPIB is closed and the shutdown message is posted, so no
            // database notifications reach the handlers during teardown.
            base.Dispose();
            m_disposing = true;
			m_helper.Dispose();
			m_channelHelper.Dispose();
            TerminateGPIBDevice();
            ShutdownScope();
		}

		#endregion

        #region Parameter Event Handlers

		private void OnPowerUpCompleted(System.Collections.ArrayList list)
		{
			// The helper passes the list of changed parameters; m_started is set only when
			// power-up is in the list and has reached complete, so other values keep
			// WaitForStartup waiting.
			if (list.Contains(m_powerUp))
			{
				if (m_powerUp.Value == EnumUtilityMgrScopePowerupComplete.ScopePowerupComplete)
					m_started.Set();
			}
		}

		private void OnRunIndicatorChanged(System.Collections.ArrayList list)
		{
			// Raises on every run-indicator notification without comparing values.
			if (list.Contains(m_runIndicator) && RunningChanged != null)
				RunningChanged(this, EventArgs.Empty);
		}

		private void OnBWChanged(System.Collections.ArrayList list)
		{
            if (m_bwParam != null)
            {
                if (list.Contains(m_bwParam))
                {
                    double bw = m_bwParam.Value;
                    // Comparing with m_bw keeps repeated notifications of the same bandwidth from
                    // raising the event.
                    if (m_bw != bw)
                    {
                        m_bw = bw;

                        if (this.BandwidthChanged != null)
                            this.BandwidthChanged(this, EventArgs.Empty);
                    }
                }
            }
		} 

        private void OnVertScaleChanged(System.Collections.ArrayList list)
        {
            if (m_verticalScale != null)
            {
                if (list.Contains(m_verticalScale))
                {
                    float scale = m_verticalScale.Value;
                    // There is no dedicated scale event; a change is reported as
                    // InternalParameterChanged, once per distinct value.
                    if (m_cachedVerticalScale != scale)
                    {
                        m_cachedVerticalScale = scale;
                        if (this.InternalParameterChanged != null)
                            InternalParameterChanged(this, EventArgs.Empty);
                    }
                }
            }
        } 

		private void OnCouplingChanged(System.Collections.ArrayList list)
		{
            if (m_coupling != null)
            {
                if (list.Contains(m_coupling) && this.CouplingChanged != null)
                    this.CouplingChanged(this, EventArgs.Empty);
            }
		}

		private void OnTerminationChanged(System.Collections.ArrayList list)
		{
			if (m_termination != null)
			{
				if (list.Contains(m_termination))
				{
					// The cache is updated even with no subscriber, so SetupChannelParameters has
					// the last termination when the input changes.
					m_cachedTermination = m_termination.Value;

					if (this.TerminationChanged != null)
						this.TerminationChanged(this, EventArgs.Empty);
				}
			}
		}

		private void OnRecordLengthChanged(System.Collections.ArrayList list)
		{
			if (list.Contains(m_recordLength))
			{
				// Range changes are compared against cached values, so each range event fires once
				// per new bound.
				if (m_minRecordLength != m_recordLength.MinRange)
				{
					m_minRecordLength = m_recordLength.MinRange;
					if (this.MinRecordLengthChanged != null)
						this.MinRecordLengthChanged(this, EventArgs.Empty);
				}

				if (m_maxRecordLength != m_recordLength.MaxRange)
				{
					m_maxRecordLength = m_recordLength.MaxRange;
					if (this.MaxRecordLengthChanged != null)
						this.MaxRecordLengthChanged(this, EventArgs.Empty);
				}

                int actualLength = m_recordLength.Value;

                //
                // If we're running under SanityMode, then our record length will have
                // been changed. We need check for this condition, but won't notify the
                // application if the change came from SanityMode
                //
                int sanChange = RecordLengthAbortChange;
                // With m_abortable set and a length of 1,000,000 or more, sanChange is 1: for a
                // request of 2,000,000, readings of 1,999,999, 2,000,000 and 2,000,001 are silent
                // while 1,500,000 raises RecordLengthChanged; below the threshold only the exact
                // request is silent.
                bool sanityMode = (actualLength == (m_requestedRecordLength)) ||
                                  (actualLength == (m_requestedRecordLength + sanChange)) ||
                                  (actualLength == (m_requestedRecordLength - sanChange));

                if (!sanityMode)
                {
                    if (this.RecordLengthChanged != null)
                    {
                        this.RecordLengthChanged(this, EventArgs.Empty);
                    }
                }
			}
		} 

		private void OnRawSampleRateChanged(System.Collections.ArrayList list)
		{
			if (list.Contains(m_rawSampleRate))
			{
				if (m_rawSampleRate.Value != m_samplingRate)
				{
					m_samplingRate = m_rawSampleRate.Value;
                    // The cache is updated before this test, so when DPO state is On, the
                    // horizontal model isn't Spectral_XY and m_controlAcq is set, the change
                    // raises nothing and the same rate is not reported later.
                    if ((m_dpoState.Value == EnumAcqMgrDpoState.On) && (m_horzMode.Value != EnumHorzCmdrHorzModel.Spectral_XY) && m_controlAcq)
						return;

					// Range events are reached only when the rate itself changed; a range change
					// with an unchanged rate is not reported here.
					if (m_minSamplingRate != m_rawSampleRate.MinRange)
					{
						m_minSamplingRate = m_rawSampleRate.MinRange;
						if (this.MinSamplingFrequencyChanged != null)
							this.MinSamplingFrequencyChanged(this, EventArgs.Empty);
					}

					if (m_maxSamplingRate != m_rawSampleRate.MaxRange)
					{
						m_maxSamplingRate = m_rawSampleRate.MaxRange;
						if (this.MaxSamplingFrequencyChanged != null)
							this.MaxSamplingFrequencyChanged(this, EventArgs.Empty);
					}

					if (this.SamplingFrequencyChanged != null)
						this.SamplingFrequencyChanged(this, EventArgs.Empty);
				}
			}
		}

		private void OnProbeTypeChanged(System.Collections.ArrayList list)
		{
			if (m_probeType != null)
			{
				if (list.Contains(m_probeType) && m_selectedInput != null)
				{
					// get the probe max bw which changes with the probe type
					double bw = GetMaxBW(m_selectedInput);
					// GetMaxBW briefly drives vertical scale to its maximum and termination to 50
					// ohm before restoring them, so this handler can block for up to about ten
					// seconds.
					if (bw != m_maxBw)
					{
						m_maxBw = bw;
						if (this.MaxBandwidthChanged != null)
							this.MaxBandwidthChanged(this, EventArgs.Empty);
					}
				}
			}
		} 

		private void OnHorizPositionChanged(System.Collections.ArrayList list)
		{
			if (m_horzPosition != null)
			{
				if (list.Contains(m_horzPosition))
				{
					double percent = m_horzPosition.Value;
					// Readings under 0.99 snap to 0 and over 99.01 to 100 whatever the rounding
					// gives: 0.8 becomes 0 and 99.5 becomes 100, while 50.4 keeps RoundInt's
					// result.
					int newPos = RSAMath.RoundInt(percent);

					if (percent < 0.99) // set to zero
						newPos = 0;
					else if (percent > 99.01)
						newPos = 100; // set to 100

					if (m_lastHorzPosition != newPos)
					{
						m_lastHorzPosition = newPos;
						if (this.TriggerPositionPercentChanged != null)
						{
							this.TriggerPositionPercentChanged(this, EventArgs.Empty);
						}
					}
				}
			}
		}

		private void OnAcqParameterChanged(System.Collections.ArrayList list)
		{
			// Shared by all six acquisition parameters; an empty list is ignored and the event
			// fires only when m_controlAcq is set.
			if (list.Count > 0)
			{
				// only send notification for parameters that we can control 
				if ((m_controlAcq) && this.InternalParameterChanged != null)
					this.InternalParameterChanged(this, EventArgs.Empty);
            }
		}

		private void OnVerticalParameterChanged(System.Collections.ArrayList list)
		{
			if (list.Count > 0)
			{
                // Display-state changes are always reported; DSP filter and bandwidth-select
                // changes only when m_controlVert is set.
                if (list.Contains(m_channelDisplay) || m_controlVert)
                {
                    if (this.InternalParameterChanged != null)
                        InternalParameterChanged(this, EventArgs.Empty);
                }
			}
		} 

        #endregion 

        //
        ///determine the configuration of the scope
		///source of signal
		///options
		///bandwidth
        //
		private void DetermineConfiguration()
		{
            //
            // Get the serial number
            //
            StringParameter sn = LookupParameter("hwAccount.Scope_serial", typeof(StringParameter)) as
				StringParameter;

            if (sn != null)
				m_sn = sn.Value;

            //
            // Get the firmware version - we'll use this to decide if we can use Abort
			// in cases where it won't fit in the E2 timeout
            //
            m_abortable	= false;
            // The version decides m_abortable, which AbortAcquisition and RecordLengthAbortChange
            // both read.
            StringParameter version = LookupParameter("hwAccount.Scope_version", typeof(StringParameter)) as
                StringParameter;

            if (version != null)
            {
                string str = version.Value;
                string[] parts = str.Split('.');
                // Any part count other than four leaves m_abortable false; a non-numeric part
                // makes Convert.ToInt32 throw FormatException out of Initialize.
                if (parts.Length == 4)
                {
                    int a1 = Convert.ToInt32(parts[0]);
                    int a2 = Convert.ToInt32(parts[1]);
                    int a3 = Convert.ToInt32(parts[2]);
                    int a4 = Convert.ToInt32(parts[3]);

                    //
                    // A valid firmware version will have four parts. Abort is
                    // supported from firmware version 4.2.90.46 on.
                    //
                    if (a1 > 4)
                    {
                        m_abortable = true;
                    }
                    else if (a1 == 4 && a2 > 2)
                    {
                        m_abortable = true;
                    }
                    else if (a1 == 4 && a2 == 2 && a3 > 90)
                    {
                        m_abortable = true;
                    }
                    else if (a1 == 4 && a2 == 2 && a3 == 90 && a4 >= 46)
                    {
                        m_abortable = true;
                    }
                }
            }
            //
            // determine which options are enabled - query the scope
            // options over gpib
            //
            m_optionMask = new OptionMaskWrapper();
            // The mask bit set for each query uses the same number sent in that query; after the
            // queries, bits 2 and 7 are set whatever the instrument answers.
            GetEnabledOptions(m_optionMask);

            //
            // Tell scope what it's got to work with.
            // This needs to come from the firmware.
            //
            m_optionMask.Set(2, true);
            (RSASystem.System as IRSASystemInternal).EnableHardwareOption((int)LancerHardwareOptions.ExtendedAcqMemory);

            // 
            // Enable Time Domain option for Digitizer
            //
            m_optionMask.Set(7, true);
        }

        private void GetEnabledOptions(OptionMaskWrapper mask)
        {
            // The device is opened, queried for 80, 82 and 81 in that order with 100 ms pauses,
            // then closed again.
            InitGPIBDevice();
            GetEnabledOption(mask, 80);
            System.Threading.Thread.Sleep(100);
            GetEnabledOption(mask, 82);
            System.Threading.Thread.Sleep(100);
            GetEnabledOption(mask, 81);
            TerminateGPIBDevice();
        }

        private void GetEnabledOption(OptionMaskWrapper mask, int num)
        {
            string query = "HWA:STATUS? " + num;
            string reply = GetGPIBDevice().getReplyForQuery(query);
            // A reply starting with "PER" sets bit num; any other reply leaves the bit as it was
            // rather than clearing it.
            if (reply.Substring(0,3).Equals("PER"))
            {
                mask.Set(num, true);
            }
        }

        private void InitGPIBDevice()
        {
            // Created lazily on board index 0 at primary address 2; a second call reuses the
            // existing device.
            if (m_gpibDevice == null)
            {
                m_myBoard = new InstGpibBus(0);
                int primaryAddress = 2;
                m_gpibDevice = new GpibDevice(m_myBoard, primaryAddress);
            }
        }

        private GpibDevice GetGPIBDevice()
        {
            // Reopens the device if TerminateGPIBDevice has closed it.
            InitGPIBDevice();
            return m_gpibDevice;
        }

        private void TerminateGPIBDevice()
        {
            // Both fields are cleared, so a second call does nothing and the next InitGPIBDevice
            // creates a new device.
            if (m_myBoard != null)
            {
                m_myBoard.gpibClose();
                m_myBoard = null;
                m_gpibDevice = null;
            }
        }

		private void LookupParameters()
		{
			// acq params
			m_dpoState = LookupParameter("acqMgr.dpoState", typeof(AcqMgrDpoState)) as AcqMgrDpoState;
			m_rawSampleRate = LookupParameter("horzCmdr.mainSpectralSampleRate", typeof(DoubleListParameter)) as DoubleListParameter;
			m_recordLength = LookupParameter("horzCmdr.mainSpectralRecLength", typeof(LongListParameter)) as LongListParameter;
			m_samplingMode = LookupParameter("acqMgr.UIrepet", typeof(AcqMgrUIrepet)) as AcqMgrUIrepet;
			m_horzMode = LookupParameter("horzCmdr.horzModel", typeof(HorzCmdrHorzModel)) as HorzCmdrHorzModel;
			m_runStop = LookupParameter("acqMgr.runStop", typeof(AcqMgrRunStop)) as AcqMgrRunStop;
			m_runIndicator = LookupParameter("acqMgr.runStopIndicator", typeof(AcqMgrRunStopIndicator)) as AcqMgrRunStopIndicator;
			m_singleShot = LookupParameter("acqMgr.stopAfter", typeof(AcqMgrStopAfter)) as AcqMgrStopAfter;
			m_setupToDefaults = LookupParameter("setupMgr.factoryInit", typeof(SetupMgrFactoryInit)) as SetupMgrFactoryInit;
			m_horzPosition = LookupParameter("tposMgr.mainHRef", typeof(DoubleParameter)) as DoubleParameter;
			m_fastAcq = LookupParameter("acqMgr.dpoState", typeof(AcqMgrDpoState)) as AcqMgrDpoState;
			m_acqMode = LookupParameter("horzCmdr.acqMode", typeof(HorzCmdrAcqMode)) as HorzCmdrAcqMode;
			m_fastFrame = LookupParameter("acqMgr.fastFrameMode", typeof(AcqMgrFastFrameMode)) as AcqMgrFastFrameMode;

			// The channel count must be read first, because GetAvailableInputs sizes and fills its
			// array from m_numChannels.
			m_numChannels = GetNumberChannels(); 

			m_availableInputs = GetAvailableInputs();
			// With at least one channel this is CH1; with zero channels it would be MATH1.
			m_selectedInput = m_availableInputs[0] as SourceOfData;
			// m_selectedInput must be set first because LookupChannelParameters reads its channel
			// number.
			LookupChannelParameters();

            // Seeds the caches from the first selected channel so SetupChannelParameters has
            // values on the first input switch.
            if (m_termination != null)
            {
                m_cachedTermination = m_termination.Value;
            }
            if (m_verticalScale != null)
            {
                m_cachedVerticalScale = m_verticalScale.Value;
            }
			// register for notifications
			m_helper.Add(m_runIndicator, new NotifyOnEvent(OnRunIndicatorChanged), false);
			m_helper.Add(m_recordLength, new NotifyOnEvent(OnRecordLengthChanged), false);
			m_helper.Add(m_rawSampleRate, new NotifyOnEvent(OnRawSampleRateChanged), false);
			m_helper.Add(m_horzPosition, new NotifyOnEvent(OnHorizPositionChanged), true);
			//     acq specific
			m_helper.Add(m_samplingMode, new NotifyOnEvent(OnAcqParameterChanged), false);
			m_helper.Add(m_singleShot, new NotifyOnEvent(OnAcqParameterChanged), false);
			m_helper.Add(m_horzMode, new NotifyOnEvent(OnAcqParameterChanged), false);
			m_helper.Add(m_fastAcq, new NotifyOnEvent(OnAcqParameterChanged), false);
			m_helper.Add(m_acqMode, new NotifyOnEvent(OnAcqParameterChanged), false);
			m_helper.Add(m_fastFrame, new NotifyOnEvent(OnAcqParameterChanged), false);

			// Initialize runs after all registrations are added.
			m_helper.Initialize();
		} 
        
        private void LookupChannelParameters()
		{
			m_channelDisplay = null;
			int channel = m_selectedInput.ChannelNumber;
			// Channel numbers from GetAvailableInputs are array indices, so math and reference
			// inputs look up display state at index m_numChannels or above.
			if (channel >= 0)
			{
				// The previous channel's registrations are removed before the new channel's are
				// added.
				m_channelHelper.RemoveAll();

				m_channelDisplay = LookupParameter("wfmMgr.state", (long)channel, typeof(WfmMgrState)) as WfmMgrState;
				m_channelHelper.Add(m_channelDisplay, new NotifyOnEvent(OnVerticalParameterChanged));

				if (m_selectedInput.IsHardwareSource)
				{
                    // We'll still want to lookup parameters here because we might
                    // be in a hardware state
					m_DSPFilterEnable = LookupParameter("calFilter.allowed", (long)channel, typeof(CalFilterAllowed)) as CalFilterAllowed;
					m_bwParam = LookupParameter("signalPathMgr.bandwidth", (long)channel, typeof(FloatParameter)) as FloatParameter;
					m_bwRequest = LookupParameter("signalPathMgr.bandwidthReq", (long)channel, typeof(FloatParameter)) as FloatParameter;
					m_termination = LookupParameter("signalPathMgr.termination", (long)channel, typeof(SignalPathMgrTermination)) as SignalPathMgrTermination;
					m_terminationReq = LookupParameter("signalPathMgr.terminationReq", (long)channel, typeof(SignalPathMgrTerminationReq)) as SignalPathMgrTerminationReq;
					m_verticalScale = LookupParameter("signalPathMgr.UIgain", (long)channel, typeof(FloatParameter)) as FloatParameter;
					m_coupling = LookupParameter("signalPathMgr.coupling", (long)channel, typeof(SignalPathMgrCoupling)) as SignalPathMgrCoupling;
					m_probeType = LookupParameter("signalPathMgr.probeType", (long)channel, typeof(StringParameter)) as StringParameter;
					m_bwSelect = LookupParameter("signalPathMgr.UIbandwidth2Select", (long)channel, typeof(LongParameter)) as LongParameter;

					// Computed from the first hardware channel only; later channels reuse the same
					// array and raise no event.
					if (m_supportedTerminations == null)
					{
						m_supportedTerminations = GetSupportedTerminations();
                        if (m_supportedTerminations != null && this.SupportedTerminationsChanged != null)
                        { 
                            this.SupportedTerminationsChanged(this, EventArgs.Empty);
                        }
                    }

					// Computed once; afterwards only OnProbeTypeChanged updates it.
					if (m_maxBw <= 0.0)
					{
						m_maxBw = GetMaxBW(m_selectedInput); 
					} 
 
					m_channelHelper.Add(m_bwParam, new NotifyOnEvent(OnBWChanged), true);
					m_channelHelper.Add(m_verticalScale, new NotifyOnEvent(OnVertScaleChanged), false);
					m_channelHelper.Add(m_coupling, new NotifyOnEvent(OnCouplingChanged), true);
					m_channelHelper.Add(m_termination, new NotifyOnEvent(OnTerminationChanged), false);
					m_channelHelper.Add(m_probeType, new NotifyOnEvent(OnProbeTypeChanged), true);
					m_channelHelper.Add(m_DSPFilterEnable, new NotifyOnEvent(OnVerticalParameterChanged), false);
					m_channelHelper.Add(m_bwSelect, new NotifyOnEvent(OnVerticalParameterChanged), false);

					// Initialize runs after all channel registrations are added.
					m_channelHelper.Initialize(); 
				}
				else
				{
					// For non-hardware inputs the channel references are nulled, so Bandwidth and
					// VerticalScale return 0, Coupling returns an empty string and Termination
					// returns Undefined.
					m_channelHelper.RemoveAll();
					m_DSPFilterEnable = null;
					m_bwParam = null;
					m_bwRequest = null;
					m_termination = null;
					m_terminationReq = null;
					m_verticalScale = null;
					m_coupling = null;
					m_probeType = null;
				}
			}
		}

		private void ChangeInputSelection(SourceOfData input, bool controlVert)
		{
			if (m_selectedInput.ID != input.ID)
			{
				m_selectedInput = input;
                // The old display must be turned off while m_channelDisplay still points at the
                // previous input; LookupChannelParameters replaces it, so swapping these calls
                // would turn off the new channel.
                ResetOldChannelParameters(controlVert);
				LookupChannelParameters();
                SetupChannelParameters(controlVert);
			}
		}

		private void ResetParameters(bool controlSF, bool controlAcq, bool controlVert)
		{
            if (controlAcq)
            {
                // The six acquisition parameters are forced to fixed values only when the caller
                // controls acquisition.
                m_samplingMode.Value = EnumAcqMgrUIrepet.ManualRepetitive;
                m_singleShot.Value = EnumAcqMgrStopAfter.RunStop;
                m_horzMode.Value = EnumHorzCmdrHorzModel.Spectral_XY;
                m_fastAcq.Value = EnumAcqMgrDpoState.Off;
                m_acqMode.Value = EnumHorzCmdrAcqMode.MaxPrecision;
                m_fastFrame.Value = EnumAcqMgrFastFrameMode.Off;
            }

            if (controlSF)
            {
			    // Sample rate is set to the top of its current range when the caller controls it.
			    m_rawSampleRate.Value = m_rawSampleRate.MaxRange;
            }

			ResetChannelParameters(controlVert, false);
		} 
      
        private void ResetOldChannelParameters(bool controlVert)
        {
            if (m_channelDisplay != null)
            {
                m_channelDisplay.Value = EnumWfmMgrState.Off;
            }
        }

		private void ResetChannelParameters(bool controlVert, bool channelChanged)
		{
            if (controlVert)
            {
                if (m_DSPFilterEnable != null)
                {
                    m_DSPFilterEnable.Value = EnumCalFilterAllowed.Allowed;
                }
                if (m_bwRequest != null)
                {
                    m_bwRequest.Value = 1e15f;
                }
            }
            if (m_channelDisplay != null)
            {
                // The display is turned on whether or not controlVert is set.
                m_channelDisplay.Value = EnumWfmMgrState.On;
            }
		} 
        
        private void SetupChannelParameters(bool controlVert)
        {
            ResetChannelParameters(controlVert, true);

            if (controlVert)
            {
                if (m_terminationReq != null)
                {
                    // The caches hold the last values seen, which on an input switch come from the
                    // previous channel, so the new channel takes on its termination and scale; an
                    // unmapped termination becomes a 50-ohm request.
                    m_terminationReq.Value = GetTerminationRequest(m_cachedTermination);
                }
                if (m_verticalScale != null)
                {
                    m_verticalScale.Value = m_cachedVerticalScale;
                }
            }
        }

		private object LookupParameter(string name, Type t)
		{
			// The database returns an array and only its first element is used; a missing or
			// wrongly typed parameter throws InvalidOperationException naming it.
			object[] results = (object[])m_isdb.Lookup(name); 
			object param = results[0];
			if (param == null)
				throw new System.InvalidOperationException("parameter " + name + " not found");
			if (!t.IsInstanceOfType(param))
				throw new System.InvalidOperationException("parameter " + name + " is not a " + t.Name);
			return param;
		}

		private object LookupParameter(string name, long index, Type t)
		{
			// The indexed form returns a single object for the given channel index.
			object param = m_isdb.Lookup(name, index);
			if (param == null)
				throw new System.InvalidOperationException("parameter " + name + " not found");
			if (!t.IsInstanceOfType(param))
				throw new System.InvalidOperationException("parameter " + name + " is not a " + t.Name);
			return param;
		}

		private int GetNumberChannels()
		{
			ShortParameter param = LookupParameter("hwAccount.Acq_numChannels", typeof(ShortParameter)) as ShortParameter;
			return param.Value; 
		}

		private ISourceOfData[] GetAvailableInputs()
		{
			// For 4 channels the array has 12 entries: CH1 to CH4 at 0 to 3, MATH1 to MATH4 at 4
			// to 7, and REF1 to REF4 at 8 to 11.
			ISourceOfData[] input = new ISourceOfData[m_numChannels + s_numberAnalyzers + s_numberRefs]; // reference is hard coded to four references, analyzers four

			for (int i = 0; i < m_numChannels; i++)
			{
				string id = "CH" + (i + 1).ToString();
				input[i] = new SourceOfData(id, id, i, true);
			}

			for (int i = 0; i < s_numberAnalyzers; i++)
			{
				string id = "MATH" + (i + 1).ToString();
				string descr = "Math" + (i + 1).ToString();
				// Each entry's ChannelNumber equals its array index; only channels are marked as
				// hardware.
				input[i + m_numChannels] = new SourceOfData(descr, id, i + m_numChannels, false);
			}

			for (int i = 0; i < s_numberRefs; i++)
			{
				string id = "REF" + (i + 1).ToString();
				string descr = "Ref" + (i + 1).ToString();
				input[i + m_numChannels + s_numberAnalyzers] = new SourceOfData(descr, id, i + m_numChannels + s_numberAnalyzers, false);
			}

			return input; 
		}

		private double GetBW()
		{
			return m_rawSampleRate.Value / AcqSource.NyquistPlus;
		} 

		// this will return the max bw for each channel
		private double GetMaxBW(SourceOfData selectedChannel)
		{
			// set vert scale to max - get ISDB to then invoke the coupling bw change
			float cachedScale = m_verticalScale.Value;
			m_verticalScale.Value = m_verticalScale.MaxRange;

			// Termination is switched to 50 ohm and the previous request returned for restoring;
			// this can block for up to about ten seconds.
			EnumSignalPathMgrTerminationReq cachedTermination = SetTerminationForMaxBW();

			double max = InternalGetMaxBW(selectedChannel);

			m_verticalScale.Value = cachedScale;

			// Restored even when termination was already 50 ohm, in which case cachedTermination
			// is Term50.
			m_terminationReq.Value = cachedTermination;

			return max;
		}

		private int GetInput(SourceOfData input)
		{
			// Returns -1 when no entry has the same ID.
			int ret = -1;
			for (int i = 0; i < m_availableInputs.Length; i++)
			{
				if (input.ID == m_availableInputs[i].ID)
				{
					ret = i;
					break;
				}
			}
			return ret; 
		} 
     
		private double InternalGetMaxBW(SourceOfData selected)
		{
			double bw = 0;

			if (selected.IsHardwareSource)
			{
				Type type = typeof(StringParameter);

				// Walks the bandwidth-list entries from m_bwSelect.MinRange upward until one reads
				// as an empty string.
				int index = m_bwSelect.MinRange;

				while (true)
				{
					StringParameter param = LookupParameter("signalPathMgr.UIbandwidth2", (long)index, type) as StringParameter;
					string str = param.Value;

					if (str == String.Empty)
					{
						break;
					} 

					// Entries containing "HW" are skipped; the first entry whose first token
					// starts with a digit and whose second token contains "Hz" gives the result:
					// "4 GHz" yields 4e9 and "500 MHz" yields 5e8, while an H or unknown prefix
					// uses multiplier 1.
					if (!str.Contains("HW"))
					{
						// TrimStart with an empty character array trims leading white space.
						str = str.TrimStart(new char[0]);
						string[] parts = str.Split(new char[] { ' ' });
						if (Char.IsDigit(parts[0][0]))
						{
							if (parts[1].Contains("Hz"))
							{
								char firstchar = parts[1][0];
								double mult = 1;
								switch (firstchar)
								{
									case 'M':
										mult = 1e6;
										break;
									case 'G':
										mult = 1e9;
										break;
									case 'T':
										mult = 1e12;
										break;
									case 'H':
									default:
										break;
								}
								bw = Convert.ToDouble(parts[0]) * mult;
								// This break leaves the while loop; the earlier breaks only leave
								// the switch.
								break;
							}
						}

					} 

					index++;
				} 
			}  

			// 0 for non-hardware inputs or when the list ends without a usable numeric entry.
			return bw;
		} 

		private EnumSignalPathMgrTerminationReq SetTerminationForMaxBW()
		{
			// Returns the request matching the current termination so GetMaxBW can restore it; it
			// stays Term50 when termination is already 50 ohm, a parameter is missing, or the
			// value is neither 1 megohm nor 75 ohm.
			EnumSignalPathMgrTerminationReq ret = EnumSignalPathMgrTerminationReq.Term50;

			if (m_termination != null && m_terminationReq != null)
			{
				if (m_termination.Value != EnumSignalPathMgrTermination.Term50)
				{
					EnumSignalPathMgrTermination oldTerm = m_termination.Value;

					switch (m_termination.Value)
					{
						case EnumSignalPathMgrTermination.Term1Meg:
							ret = EnumSignalPathMgrTerminationReq.Term1Meg;
							break;
						case EnumSignalPathMgrTermination.Term75:
							ret = EnumSignalPathMgrTerminationReq.Term75;
							break;
					}

					m_terminationReq.Value = EnumSignalPathMgrTerminationReq.Term50; 

					// This waits, polling up to 100 times, until the reported termination leaves
					// its old value. If the hardware never applies the 50-ohm request, it moves on.
					int retryCount = 0;
					// Bounded at 100 polls of 100 ms, about ten seconds.
					while ((oldTerm == m_termination.Value) && (retryCount < 100))
					{
						Thread.Sleep(100);
						retryCount++;
					} 
				}
			} 
			return ret;
		} 

		private InputTermination[] GetSupportedTerminations()
		{
			List<InputTermination> enumList = null;
			if (m_termination != null)
			{
				enumList = new List<InputTermination>();

				// Only enabled items are kept; each item's value string is parsed by name with
				// Enum.Parse, which throws ArgumentException on no match, and values outside the
				// three known terminations map to Other.
				foreach (IEnumerationItem item in m_termination.EnumItems)
				{
					if (item.Enabled)
					{
						EnumSignalPathMgrTermination term = (EnumSignalPathMgrTermination)Enum.Parse(typeof(EnumSignalPathMgrTermination), item.Value.ToString()); 
						enumList.Add(GetTermination(term));
					}
				}
			}
			if (enumList != null)
			{
				return enumList.ToArray();
			}
			// Null when no termination parameter is looked up.
			return null;
		}

		private InputTermination GetTermination(EnumSignalPathMgrTermination term)
		{
			switch (term)
			{
				case EnumSignalPathMgrTermination.Term1Meg:
					return InputTermination.OneMegOhms;
				case EnumSignalPathMgrTermination.Term50:
					return InputTermination.FiftyOhms;
				case EnumSignalPathMgrTermination.Term75:
					return InputTermination.SeventyFiveOhms;
				default:
					return InputTermination.Other;
			}
		}

		private EnumSignalPathMgrTerminationReq GetTerminationRequest(EnumSignalPathMgrTermination term)
		{
			switch (term)
			{
				case EnumSignalPathMgrTermination.Term1Meg:
					return EnumSignalPathMgrTerminationReq.Term1Meg;
				case EnumSignalPathMgrTermination.Term50:
					return EnumSignalPathMgrTerminationReq.Term50;
				case EnumSignalPathMgrTermination.Term75:
					return EnumSignalPathMgrTerminationReq.Term75;
				default: //undefined
					return EnumSignalPathMgrTerminationReq.Term50;
			}
		}

		private void AbortAcquisition()
		{
            //
            // If we're asked to stop, and our record length is large enough that it will
            // take enough time to stop.  If Abort is supported, then we'll change the record
            // length slightly.
            //
            if (m_abortable && (m_recordLength.Value >= s_recordLengthAbortThreshold))
            {
                // Traced for 2,000,000: write 1,999,999, poll up to 100 times at 20 ms, about two
                // seconds, then write 2,000,000 or m_requestedRecordLength when m_controlAcq is
                // set, and poll again; a timeout just moves on.
                int origValue = m_recordLength.Value;
                int changeValue = origValue - 1;

                m_recordLength.Value = changeValue;
                int retryCount = 0;
                while ((m_recordLength.Value != (changeValue)) && (retryCount < 100))
                {
                    Thread.Sleep(20);
                    retryCount++;
                }

                // Set value back to the original
                int newValue = (m_controlAcq) ? ((int)m_requestedRecordLength) : origValue;
                m_recordLength.Value = newValue;
                retryCount = 0;
                while ((m_recordLength.Value != (newValue)) && (retryCount < 100))
                {
                    Thread.Sleep(20);
                    retryCount++;
                }
            }
		}

        private int RecordLengthAbortChange
        {
            get
            {
                // 1 only when abortable and the current length is at least 1,000,000, matching the
                // one-sample step in AbortAcquisition; otherwise 0.
                return ((!m_abortable || (m_recordLength.Value < s_recordLengthAbortThreshold)) ? 0 : 1);
            }
        }

        // We need to shut down the scope if it isn't running standalone,
        private void ShutdownScope()
        {
            // 0xffff is the Windows broadcast handle, so the posted message goes to all top-level
            // windows.
            IntPtr HWND_BROADCAST = new System.IntPtr(0xffff);
            Process[] beltaraScopeProcesses = Process.GetProcessesByName("tekscope");

            // The broadcast happens only when no process has the first name and at least one
            // process named scope is running; otherwise nothing is sent.
            if (beltaraScopeProcesses.Length == 0)
            {
                Process[] scopeProcesses = Process.GetProcessesByName("scope");
                if (scopeProcesses.Length > 0)
                {
                    uint WM_SCOPE_SHUTTING_DOWN = RegisterWindowMessage(scopeShutDownMsg);
                    PostMessage(HWND_BROADCAST, WM_SCOPE_SHUTTING_DOWN, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }

		/// <summary>
		/// Read-only record set once in the constructor; ChannelNumber doubles as the entry's index
		/// in the inputs array.
		/// </summary>
		private class SourceOfData : ISourceOfData
		{
			private string descr;
			private string id;
			private int channelNumber;
			private bool isHW;

			public SourceOfData(string descr, string id, int channelNumber, bool isHW)
			{
				this.descr = descr;
				this.id = id;
				this.channelNumber = channelNumber;
				this.isHW = isHW; 
			}

			#region ISourceOfData Members

			public int ChannelNumber
			{
				get
				{
					return this.channelNumber;
				}
			}

			public string Description
			{
				get
				{
					return this.descr;
				}
			}

			public string ID
			{
				get
				{
					return this.id;
				}
			}

			public bool IsHardwareSource
			{
				get
				{
					return this.isHW;
				}
			}

			#endregion
		}
	}
}
