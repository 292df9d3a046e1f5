// Stand-in for the oscilloscope that the digitizer source (005) drives: the instrument itself, one
// per process, shared by its instrument state database (ISDB) and its acquisition store
// (DataStore). Its single channel CH1 plays back the waveform file named by the environment
// variable SCOPE_WAVEFORM_FILE (.wfm, .isf or .csv, read with 005's own WaveformIO): the sample
// rate is the file's, the record length is at most the file's length, and each acquisition while
// running takes the next record of samples from the file, wrapping at its end. Without a file
// the channel has no signal and no acquisition completes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Beltara.Scope.ISDB;
using Beltara.Scope.WaveformIO;

namespace Beltara.Scope
{
	internal sealed class Instrument
	{
		public const string WaveformSetting = "SCOPE_WAVEFORM_FILE";

		private const int s_channels = 1;
		private const int s_minRecordLength = 1;
		private const int s_minAcquisitionMs = 10;

		private static Instrument s_instrument;
		private static readonly object s_create = new object();

		private readonly string m_waveformFile;
		private readonly Dictionary<string, List<ParameterBase>> m_parameters = new Dictionary<string, List<ParameterBase>>();
		private readonly double[] m_samples = new double[0];
		private readonly double m_samplingRate;
		private readonly double m_triggerPercent;
		private readonly string m_verticalUnits = "V";

		private long m_position;
		private long m_toc;
		private double[] m_record;
		private bool m_sequenceEnded;
		private DateTime m_lastAcquisition = DateTime.MinValue;

		private readonly AcqMgrRunStop m_runStop;
		private readonly AcqMgrRunStopIndicator m_runIndicator;
		private readonly LongListParameter m_recordLength;
		private readonly DoubleParameter m_horzPosition;

		public static Instrument Scope
		{
			get
			{
				// A client that connects after the setting names another file finds the scope
				// playing that file.
				lock (s_create)
				{
					string file = Environment.GetEnvironmentVariable(WaveformSetting) ?? String.Empty;
					if (s_instrument == null || s_instrument.m_waveformFile != file)
						s_instrument = new Instrument(file);
					return s_instrument;
				}
			}
		}

		private Instrument(string waveformFile)
		{
			m_waveformFile = waveformFile;
			if (!String.IsNullOrEmpty(waveformFile))
			{
				INormalizedVector v = Reader.Read(waveformFile) as INormalizedVector;
				if (v == null || v.Count <= 0 || !(v.Horizontal.Spacing > 0))
					throw new InvalidOperationException(WaveformSetting + " does not name a waveform file the scope can play: " + waveformFile);
				try
				{
					m_samples = new double[v.Count];
					for (long i = 0; i < v.Count; i++)
						m_samples[i] = v[i];
					// The rate to nine significant digits: 1 / spacing lands a step off the rate the time
					// stamps were written at (1 / 1e-9 is just below 1e9), and the records keep 1 / rate.
					m_samplingRate = double.Parse((1.0 / v.Horizontal.Spacing).ToString("G9", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
					m_triggerPercent = Math.Max(0, Math.Min(100, 100.0 * v.Horizontal.ZeroIndex / v.Count));
					if (!String.IsNullOrEmpty(v.Vertical.Units))
						m_verticalUnits = v.Vertical.Units;
				}
				finally
				{
					v.Dispose();
				}
			}
			int maxLength = (int)Math.Min(m_samples.Length, int.MaxValue);
			double maxBandwidth = m_samplingRate / 2;

			Add(new UtilityMgrScopePowerupComplete("utilityMgr.scopePowerupComplete", EnumUtilityMgrScopePowerupComplete.ScopePowerupComplete));
			Add(new StringParameter("hwAccount.Scope_serial", "STANDIN"));
			Add(new StringParameter("hwAccount.Scope_version", "1.0.0.0"));
			Add(new ShortParameter("hwAccount.Acq_numChannels", s_channels));
			Add(new AcqMgrDpoState("acqMgr.dpoState", EnumAcqMgrDpoState.Off));
			Add(new AcqMgrUIrepet("acqMgr.UIrepet", EnumAcqMgrUIrepet.ManualRepetitive));
			Add(m_runStop = new AcqMgrRunStop("acqMgr.runStop", EnumAcqMgrRunStop.Stop));
			Add(m_runIndicator = new AcqMgrRunStopIndicator("acqMgr.runStopIndicator", EnumAcqMgrRunStopIndicator.Stopped));
			Add(new AcqMgrStopAfter("acqMgr.stopAfter", EnumAcqMgrStopAfter.RunStop));
			Add(new AcqMgrFastFrameMode("acqMgr.fastFrameMode", EnumAcqMgrFastFrameMode.Off));
			Add(new DoubleListParameter("horzCmdr.mainSpectralSampleRate", m_samplingRate, m_samplingRate, m_samplingRate));
			Add(m_recordLength = new LongListParameter("horzCmdr.mainSpectralRecLength", maxLength, Math.Min(s_minRecordLength, maxLength), maxLength));
			Add(new HorzCmdrHorzModel("horzCmdr.horzModel", EnumHorzCmdrHorzModel.Spectral_XY));
			Add(new HorzCmdrAcqMode("horzCmdr.acqMode", EnumHorzCmdrAcqMode.MaxPrecision));
			Add(m_horzPosition = new DoubleParameter("tposMgr.mainHRef", m_triggerPercent, 0, 100));
			SetupMgrFactoryInit factoryInit = new SetupMgrFactoryInit("setupMgr.factoryInit", EnumSetupMgrFactoryInit.InitFactory);
			Add(factoryInit);

			for (int channel = 0; channel < s_channels; channel++)
			{
				Add(new WfmMgrState("wfmMgr.state", EnumWfmMgrState.On));
				Add(new CalFilterAllowed("calFilter.allowed", EnumCalFilterAllowed.Allowed));
				FloatParameter bandwidth = new FloatParameter("signalPathMgr.bandwidth", (float)maxBandwidth, 0, (float)maxBandwidth);
				FloatParameter bandwidthReq = new FloatParameter("signalPathMgr.bandwidthReq", (float)maxBandwidth, 0, float.MaxValue);
				bandwidthReq.Set = v => bandwidth.Value = v;
				Add(bandwidth);
				Add(bandwidthReq);
				SignalPathMgrTermination termination = new SignalPathMgrTermination("signalPathMgr.termination",
					EnumSignalPathMgrTermination.Term50, EnumSignalPathMgrTermination.Term75);
				SignalPathMgrTerminationReq terminationReq = new SignalPathMgrTerminationReq("signalPathMgr.terminationReq", EnumSignalPathMgrTerminationReq.Term50);
				terminationReq.Set = v => termination.Value = (EnumSignalPathMgrTermination)Enum.Parse(typeof(EnumSignalPathMgrTermination), v.ToString());
				Add(termination);
				Add(terminationReq);
				Add(new FloatParameter("signalPathMgr.UIgain", 0.1f, 0.001f, 10f));
				Add(new SignalPathMgrCoupling("signalPathMgr.coupling", EnumSignalPathMgrCoupling.Dc));
				Add(new StringParameter("signalPathMgr.probeType", "None"));
			}
			// The bandwidth choices of the channel, ended by an empty entry.
			Add(new LongParameter("signalPathMgr.UIbandwidth2Select", 0, 0, 0));
			Add(new StringParameter("signalPathMgr.UIbandwidth2", m_samples.Length > 0 ? FormatHertz(maxBandwidth) : String.Empty));
			Add(new StringParameter("signalPathMgr.UIbandwidth2", String.Empty));

			m_runStop.Set = v =>
			{
				m_runIndicator.Value = (v == EnumAcqMgrRunStop.Run) ? EnumAcqMgrRunStopIndicator.Runs : EnumAcqMgrRunStopIndicator.Stopped;
				lock (this)
				{
					// Stopping ends the acquisition sequence under way without new data.
					if (v == EnumAcqMgrRunStop.Stop)
						m_sequenceEnded = true;
					Monitor.PulseAll(this);
				}
			};
			factoryInit.Set = v =>
			{
				Lookup("acqMgr.dpoState", 0, p => ((AcqMgrDpoState)p).Value = EnumAcqMgrDpoState.Off);
				m_recordLength.Value = m_recordLength.MaxRange;
				m_horzPosition.Value = m_triggerPercent;
				for (int channel = 0; channel < s_channels; channel++)
				{
					Lookup("wfmMgr.state", channel, p => ((WfmMgrState)p).Value = EnumWfmMgrState.On);
					Lookup("signalPathMgr.terminationReq", channel, p => ((SignalPathMgrTerminationReq)p).Value = EnumSignalPathMgrTerminationReq.Term50);
					Lookup("signalPathMgr.bandwidthReq", channel, p => ((FloatParameter)p).Value = (float)maxBandwidth);
					Lookup("signalPathMgr.UIgain", channel, p => ((FloatParameter)p).Value = 0.1f);
				}
			};
		}

		/// <summary>
		/// The parameters of that name, by index (channel or list entry); empty when there is none.
		/// </summary>
		public IList<ParameterBase> Parameters(string name)
		{
			List<ParameterBase> list;
			return m_parameters.TryGetValue(name, out list) ? list : new List<ParameterBase>();
		}

		public string VerticalUnits
		{
			get { return m_verticalUnits; }
		}

		/// <summary>
		/// Waits for the end of the next acquisition sequence: a new record while running, or the
		/// end of the sequence when the scope stops or the sequence is restarted. False when
		/// stillWaiting says the client has gone.
		/// </summary>
		public bool WaitForSequence(Func<bool> stillWaiting)
		{
			lock (this)
			{
				while (stillWaiting())
				{
					if (m_sequenceEnded)
					{
						m_sequenceEnded = false;
						return true;
					}
					if (m_runStop.Value == EnumAcqMgrRunStop.Run && m_samples.Length > 0)
					{
						// An acquisition takes its record's time, and no less than the scope's
						// shortest acquisition cycle.
						int recordMs = (int)Math.Min(int.MaxValue, 1000.0 * m_recordLength.Value / m_samplingRate);
						TimeSpan wait = m_lastAcquisition.AddMilliseconds(Math.Max(s_minAcquisitionMs, recordMs)) - DateTime.UtcNow;
						if (wait > TimeSpan.Zero)
						{
							Monitor.Wait(this, wait);
							continue;
						}
						Acquire();
						return true;
					}
					Monitor.Wait(this);
				}
				return false;
			}
		}

		/// <summary>
		/// Ends the sequence under way, so that a waiting client goes on.
		/// </summary>
		public void EndSequence()
		{
			lock (this)
			{
				m_sequenceEnded = true;
				Monitor.PulseAll(this);
			}
		}

		public void Wake()
		{
			lock (this)
				Monitor.PulseAll(this);
		}

		/// <summary>
		/// The last acquisition of the channel, at most maxLength samples of it; null for an input
		/// that has no acquisition.
		/// </summary>
		public double[] Record(string inputId, long maxLength, out double zeroIndex, out double spacing, out long toc)
		{
			lock (this)
			{
				zeroIndex = 0;
				spacing = m_samplingRate > 0 ? 1.0 / m_samplingRate : 0;
				toc = m_toc;
				if (inputId != "CH1" || m_record == null)
					return null;
				double[] record = m_record;
				if (record.Length > maxLength)
				{
					record = new double[maxLength];
					Array.Copy(m_record, record, maxLength);
				}
				zeroIndex = m_horzPosition.Value / 100.0 * record.Length;
				return record;
			}
		}

		private void Acquire()
		{
			int length = m_recordLength.Value;
			double[] record = new double[length];
			for (int i = 0; i < length; i++)
			{
				record[i] = m_samples[m_position];
				m_position = (m_position + 1) % m_samples.Length;
			}
			m_record = record;
			m_toc++;
			m_lastAcquisition = DateTime.UtcNow;
		}

		private void Add(ParameterBase parameter)
		{
			List<ParameterBase> list;
			if (!m_parameters.TryGetValue(parameter.Name, out list))
				m_parameters[parameter.Name] = list = new List<ParameterBase>();
			list.Add(parameter);
		}

		private void Lookup(string name, int index, Action<ParameterBase> action)
		{
			action(Parameters(name)[index]);
		}

		/// <summary>
		/// A frequency as the scope shows it, for example "500 MHz" or "1.25 GHz".
		/// </summary>
		private static string FormatHertz(double hz)
		{
			if (hz >= 1e12)
				return (hz / 1e12).ToString("0.###", CultureInfo.InvariantCulture) + " THz";
			if (hz >= 1e9)
				return (hz / 1e9).ToString("0.###", CultureInfo.InvariantCulture) + " GHz";
			if (hz >= 1e6)
				return (hz / 1e6).ToString("0.###", CultureInfo.InvariantCulture) + " MHz";
			return hz.ToString("0.###", CultureInfo.InvariantCulture) + " Hz";
		}
	}
}
