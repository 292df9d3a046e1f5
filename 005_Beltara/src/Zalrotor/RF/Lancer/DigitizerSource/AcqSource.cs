using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Zalrotor.Data;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Represents the RSA 6100's digitizer acquisition system.
    /// </summary>
    public class AcqSource : RemotableObject, IAcqSource, IAcquisitionSourceInternal, IProvideAcquisitionSetupUI
    {
        public AcqSource(string initParameter)
        {
        }

        /// <summary>
        /// Nyquist is 2.0, but there's leeway in the digital downconverter, so
        /// the true Nyquist limit is slightly less than the input frequency.
        /// </summary>
        public static double NyquistPlus
        {
            get
            {
                // Returned as a fixed ratio, not the theoretical 2.0.
                return 2.5;
            }
        }

        /// <summary>
        /// digitizer bus, digitizer and acquisition control objects created here.
        /// The constructor sets the Digitizer Source properties and the  values
        /// from the specified properties. This method should be called after
        /// construction before using the other methods on the class
        /// </summary>
        public void InitializeDigitizer()
        {
            InitializeDigitizer(null);
        }

        // IAcquisitionProducerDiagnostics methods
        public IAcqControl AcqControl
        {
            get
            {
                return m_acqControl;
            }
        }

        public ITimeData DataObject
        {
            get
            {
                return m_digitizerProxy;
            }
        }

        public int SettingsVersion
        {
            get
            {
                return m_settingsVersion;
            }
        }

        public IRFInputSourceSettingsInternal Settings
        {
            get
            {
                return m_settings;
            }
        }

        /// <summary>
        /// Gets the maximum possible sample length using this source for a given span and center frequency.
        /// Not affected by external digital IF.
        /// </summary>
        /// <param name="cf">Center frequency</param>
        /// <param name="span">Span</param>
        /// <param name="digitizer_sf">Digitizer sample frequency</param>
        /// <param name="maxDigitizerRecord">Max digitizer record length</param>
        /// <returns>The maximum allowable sample length. A return value of 0 means the source does not have support information for the given parameters.</returns>
        public int GetMaxIQRecordLength(double cf, double span, double digitizer_sf, int maxDigitizerRecord)
        {
            int maxRecordLength = 0;
            if (m_dataSource != null)
            {
                maxRecordLength = m_dataSource.GetIQRecordLength(cf, digitizer_sf, span, maxDigitizerRecord);
            }

            return maxRecordLength;
        }

        public IDataSource DataSrc
        {
            get
            {
                return m_dataSource;
            }
        }

        public IAnalysis RegisteredAnalysis
        {
            get
            {
                return m_analysis;
            }
        }

        /// <summary>
        /// Setup the digital IF for current analysis with current parameters and programs the digitizer.
        /// </summary>
        public void SetupDigitalIF()
        {
            SetupAcquisition(false);
        }

        /// <summary>
        /// Gets the sample frequency and the max span for the desired span and center frequency.
        /// </summary>
        /// <param name="desiredSpan">Desired span</param>
        /// <param name="desiredCenterFreq">Desired center frequency</param>
        /// <param name="sampleFreq">Required digitizer sample rate for the current span and center frequency settings. If the settings are
        /// invalid, return 0 for the sampling frequency.</param>
        /// <param name="maxSpan">The maximum possible span based on the center frequency.</param>
        /// <param name="maxBoardSpan">Maximum possible span based on board limits.</param>
        public void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq, out double sampleFreq, out double maxSpan, out double maxBoardSpan)
        {
            sampleFreq = maxSpan = maxBoardSpan = 0;

            if (m_dataSource != null)
            {
                m_dataSource.GetSampleFreqAndSpanLimit(desiredSpan, desiredCenterFreq, out sampleFreq, out maxSpan, out maxBoardSpan);
            }
        }

        /// <summary>
        /// Gets the maximum sample frequency and maximum span for the given input frequency/span setting.
        /// </summary>
        /// <param name="span"></param>
        /// <param name="maxSamplingFrequency"></param>
        /// <param name="maxSpan"></param>
        public void GetMaxSamplingInfo(double span, out double maxSamplingFrequency, out double maxSpan)
        {
            maxSamplingFrequency = maxSpan = 0;
            if (m_dataSource != null)
            {
                m_dataSource.GetMaxSamplingInfo(span, out maxSamplingFrequency, out maxSpan);
            }
        }

        /// <summary>
        /// Gets/Sets Restoring flag. This flag becomes true
        /// for the duration of the state restore or default reset process.
        /// </summary>
        public bool Restoring
        {
            get
            {
                return m_restoring;
            }
            set
            {
                m_restoring = value;
            }
        }

        public void SetIdentifier(Identifier sourceId)
        {
            m_id = sourceId;
        }

        /// <summary>
        /// Initialize the instance
        /// </summary>
        public void Initialize()
        {
            Initialize(null);
        }

        public void Initialize(IAcqControl acqControl)
        {
            // The digitizer is created only when InitializeDigitizer has not already run.
            // m_acqControl must be set before the RunningChanged subscription below.
            if (m_digitizerProxy == null)
            {
                InitializeDigitizer(acqControl);
            }

            m_acqControl.RunningChanged += OnAcqControlRunningChanged;
            m_settings = new Settings(RSASystem.System.ISDB as InstrumentStateDatabase, "DigSource", this);
            m_settings.SettingsChanged += OnSettingsChanged;

            m_dataSource = new DataSource();
            m_dataSource.ID = Identifier.NewIdentifier();
            m_dataSource.Stopped += OnDataSourceStopped;

            m_dataSource.ParentSource = this;
            m_dataSource.Initialize();
        }

        public void SetControlHardware(bool control)
        {
            // Don't need to do anything.
        }

        public void RegisterAnalysis(IAnalysisInternal analysis)
        {
            // Only the first registered analysis is kept; later registrations are ignored until
            // UnRegisterAnalysis.
            if (m_analysis == null)
            {
                m_analysis = analysis;
                analysisHelper.Add(m_analysis.SystemParameters.Run, OnSystemRunChanged, true);
                analysisHelper.Initialize();
                m_settings.SystemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
            }
        }

        public void UnRegisterAnalysis(Identifier analysisId)
        {
            if (CheckRegistration(analysisId))
            {
                m_analysis = null;
                analysisHelper.RemoveAll();
                m_settings.SystemParameters = null;
            }
        }

        public IDataSource GetDataSourceObject(string type, int index)
        {
            // Only the first supported data source type is checked, and index must be below its
            // MaxInstances.
            IDataSourceInformation info = infotype.SupportedDataSources[0];
            if (info.SourceType == type && info.MaxInstances > index)
            {
                return m_dataSource;
            }

            return null;
        }

        public ISourceSettings GetSourceSettingsObject(Identifier analysisId)
        {
            if (CheckRegistration(analysisId))
            {
                return m_settings;
            }

            return null;
        }

        public bool GetControlHardware()
        {
            return true;
        }

        public void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat)
        {
            if (CheckRegistration(analysisId)) {
                using (RSASystem.System.ISDB.BeginTransaction())
                {
                    var arch = new CellArchive();

                    arch.SaveCells(writer, m_settings, saveWhat);
                }
            }
        }

        public void Restore(Identifier analysisId, XmlReader reader, SaveSubset restoreWhat)
        {
            if (CheckRegistration(analysisId)) {
                try {
                    Restoring = true;

                    using (RSASystem.System.ISDB.BeginTransaction())
                    {
                        var path = new FindSpec(FindSpec.PathSeparator, m_settings.Name);

                        CellArchive arch = new CellArchive();
                        arch.RestoreCell(reader, m_settings, path, restoreWhat);

                        // The NoNotify bit suppresses the change notification. Without it, Touch
                        // fires SettingsChanged, which reprograms the digitizer.
                        if (0 == (restoreWhat & SaveSubset.NoNotify))
                        {
                            m_settings.Touch();
                        }
                    }
                } finally {
                    Restoring = false;
                }
            }
        }

        public void Default(Identifier analysisId)
        {
            // Passing a null reader restores values only, used as the default-reset path.
            Restore(analysisId, null, SaveSubset.ValuesOnly);
        }

        public bool Run(Identifier analysisId, bool resume)
        {
            if (CheckRegistration(analysisId))
            {
                // Runs are refused while a restore or default reset is in progress, because the
                // settings may be half applied.
                if (Restoring)
                {
                    return false;
                }

                // After the analysis system stops, the digitizer is fully reprogrammed before the
                // next run. A plain resume skips this.
                if (m_systemStopped)
                {
                    SetupAcquisition(true);
                    m_systemStopped = false;
                }

                RunInternal();

                if (RunStarted != null)
                {
                    RunStarted(this, EventArgs.Empty);
                }

                return true;
            }

            return false;
        }

        public bool Stop(Identifier analysisId, bool abort)
        {
            if (CheckRegistration(analysisId))
            {
                StopInternal(abort);
                return true;
            }

            return false;
        }

        public bool Running
        {
            get
            {
                return m_running;
            }
        }

        /// <summary>
        /// Returns the ID of the hardware associated with the source (e.g. Serial Number of an RSA, health info from ADp).
        /// </summary>
        /// <returns>Hardware ID string</returns>
        public string HardwareIdentifier
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Raised when the acquisition occuring.
        /// </summary>
        public event EventHandler RunStarted;

        /// <summary>
        /// Raised when the acquisition source has finished processing.
        /// </summary>
        public event EventHandler RunStopped;

        public Identifier ID
        {
            get
            {
                return m_id;
            }
        }

        public IAcquisitionSourceInformation Info
        {
            get
            {
                return infotype;
            }
        }

        #region IProvideAcquisitionSetupUI Members

        public override void Dispose()
        {
            base.Dispose();

            // Guards against a second Dispose. base.Dispose still runs every time.
            if (!m_disposed)
            {
                m_disposed = true;

                analysisHelper.Dispose();
                if (m_dataSource != null)
                {
                    m_dataSource.Dispose();
                }
                if (m_acqControl != null)
                {
                    m_acqControl.RunningChanged -= OnAcqControlRunningChanged;
                    // Run is set back to true before disposal, so the hardware is not left
                    // stopped.
                    m_acqControl.Run = true;
                    m_acqControl.Dispose();
                }
            }
        }

        public Control CreateAcquisitionSetupUI(Identifier analysisId)
        {
            ILancerAnalysisParameters sysParms = m_analysis.SystemParameters as ILancerAnalysisParameters;
            return new AcquisitionSetupControl(m_settings.AcquisitionSettings, m_settings, sysParms.RFReferenceLevel);
        }

        #endregion

        private void InitializeDigitizer(IAcqControl acqControl)
        {
            m_digitizerProxy = new DigitizerProxy(acqControl, null);
            // The proxy serves both as the data object and as the acquisition control.
            m_acqControl = m_digitizerProxy;

            m_acqControl.Initialize();
        }

        private void StopInternal(bool abort)
        {
            m_stop = true;
            if (abort)
            {
                m_dataSource.Abort();
            }
            m_acqControl.Run = false;
        }

        private void RunInternal()
        {
            m_stop = false;
            m_acqControl.Run = true;
            m_dataSource.Run = true;
            m_running = true;
        }

        /// <summary>
        /// Updates the state of the acquisition system when the analysis
        /// system changes state.
        /// </summary>
        private void OnSystemRunChanged(object sender, EventArgs e)
        {
            if (m_analysis != null && !m_analysis.SystemParameters.Run.Value)
            {
                m_systemStopped = true;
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

        private void OnDataSourceStopped(object sender, EventArgs e)
        {
            if (m_pendingSettingsChange)
            {
                // Readers of SettingsVersion see a new value only once the old run has stopped, so
                // old records are never tagged with the new settings.
                m_settingsVersion++;
                m_pendingSettingsChangeEvent.Set();
            }
            else
            {
                if (RunStopped != null)
                {
                    RunStopped(this, EventArgs.Empty);
                }

                m_running = false;
            }
        }

        private void OnSettingsChanged(object sender, EventArgs e)
        {
            if (m_dataSource.Run)
            {
                // Set before stopping so OnDataSourceStopped and OnAcqControlRunningChanged treat
                // this stop as a reconfigure: RunStopped is not raised and m_running stays true.
                m_pendingSettingsChange = true;
                StopInternal(true);
                // A settings change during a run aborts the data source and waits up to 2000 ms
                // for its Stopped event, which raises the settings version and sets this event. On
                // timeout the reconfigure proceeds anyway.
                m_pendingSettingsChangeEvent.WaitOne(2000, false);
                SetupAcquisition(true);

                // Cleared only after setup completes, so a hardware running change seen during
                // setup does not trigger another stop.
                m_pendingSettingsChange = false;
                RunInternal();
            }
            else
            {
                // When idle, the version is raised here directly because no Stopped event follows.
                m_settingsVersion++;
                SetupAcquisition(true);
            }
        }

        private void SetupAcquisition(bool setupDigitizerSettings)
        {
            if (m_acqControl == null)
            {
                throw new InvalidOperationException("Acquisition Control object is null");
            }

            double acqLength;
            double preAcqLength;
            double postAcqLength;
            double span;
            double cf;
            double refLevel;
            InputTermination term;
            int selectedInput;
            bool controlSampleRate;
            bool controlVertParms;
            bool controlAcqParms;
            bool resetDigitizer;

            // All settings are read inside one database transaction so they form one consistent
            // snapshot.
            using (RSASystem.System.ISDB.BeginTransaction())
            {
                acqLength = m_settings.AcquisitionSettings.AcquisitionLength.Value;
                preAcqLength = m_settings.PreAcquisitionLength;
                postAcqLength = m_settings.PostAcquisitionLength;
                span = m_settings.AcquisitionSettings.AcquisitionSpan.Value;
                cf = m_settings.CenterFrequency.Value;
                refLevel = m_settings.ReferenceLevel.Value;
                term = m_settings.Termination.Value;
                selectedInput = RSAMath.RoundInt(m_settings.SelectedInput.Value);

                controlSampleRate = m_settings.AcquisitionSettings.ControlSampleRate.Value;
                controlVertParms = m_settings.AcquisitionSettings.ControlVerticalParameters.Value;
                controlAcqParms = m_settings.AcquisitionSettings.ControlAcquisitionParameters.Value;
                resetDigitizer = m_settings.AcquisitionSettings.ResetDigitizerToDefaults.Value;
            }

            if (setupDigitizerSettings)
            {
                if (resetDigitizer)
                {
                    m_acqControl.SetToDefaultSettings();
                    // One-shot flag: cleared after the defaults are applied so the next setup does
                    // not reset again.
                    m_settings.AcquisitionSettings.ResetDigitizerToDefaults.Value = false;
                }
                m_digitizerProxy.ControlSamplingFrequency = controlSampleRate;
                m_digitizerProxy.ControlVertParameters = controlVertParms;
                m_digitizerProxy.ControlAcqParameters = controlAcqParms;
                m_digitizerProxy.InputSelected = selectedInput;
                m_acqControl.VerticalScale = GetVerticalScale(refLevel);
                m_acqControl.Termination = term;
            }

            // Ask the datasource what its sampling freq would be given the span and center freq, but with a minimum record length.
            double tempSampleFreq;
            int tempRecordLength;
            double tempActualSpan;
            double digSampleFreq = m_acqControl.SamplingFrequency;
            m_dataSource.SetDigitalIFParameters(cf, digSampleFreq, span, 0, out tempSampleFreq, out tempRecordLength, out tempActualSpan);

            // Now ask the source to setup for the requested record length.
            int recordLength = RSAMath.RoundInt((acqLength + preAcqLength + postAcqLength) * tempSampleFreq);
            m_dataSource.SetDigitalIFParameters(cf, digSampleFreq, span, recordLength, out tempSampleFreq, out tempRecordLength, out tempActualSpan);

            // Finally, ask the datasource to cache the data settings and tell the digitizer to prepare for a run.
            if (setupDigitizerSettings)
            {
                // A record length of 0 or less means the data source rejected the parameters, so
                // the digitizer keeps its previous record length.
                if (tempRecordLength > 0)
                {
                    m_acqControl.RecordLength = tempRecordLength;
                }

                // The proxy must finish its setup changes before the data source caches settings,
                // so the cache matches the programmed hardware.
                m_digitizerProxy.FinishedWithSetupChanges();

                m_dataSource.CacheSettings(tempRecordLength);
            }
        }

        private void OnAcqControlRunningChanged(object sender, EventArgs e)
        {
            // Stops on its own only when the hardware stopped without a requested stop and outside
            // a settings change. m_stop is set by StopInternal and cleared when the next run
            // starts.
            if (!m_acqControl.Running && !m_stop && !m_pendingSettingsChange)
            {
                StopInternal(true);
            }
        }

        private double GetVerticalScale(double refLevel)
        {
            return (m_settings.SignalPathObject as IRFInputSourceSignalPathInternal).GetVerticalScale(refLevel);
        }

        private double GetReferenceLevel(double verticalScale)
        {
            return (m_settings.SignalPathObject as IRFInputSourceSignalPathInternal).GetReferenceLevel(verticalScale);
        }

        private Identifier m_id;
        private Settings m_settings;
        private IAnalysisInternal m_analysis;
        private DataSource m_dataSource;
        private DigitizerProxy m_digitizerProxy;
        private IAcqControl m_acqControl;
        private bool m_disposed;
        private int m_settingsVersion;
        private bool m_running;
        private bool m_stop;
        private bool m_pendingSettingsChange;
        private bool m_systemStopped;
        private bool m_restoring;
        private AutoResetEvent m_pendingSettingsChangeEvent = new AutoResetEvent(false);
        private IsdbNotifyHelper analysisHelper = new IsdbNotifyHelper();

        private static string[] interfaces;
        public static AcqSourceInfo infotype;
        static AcqSource()
        {
            interfaces = new[] { "IRFInputSourceSettings" };
            var sourceTypes = new[] { DataSource.s_dataInfoType };

            infotype = new AcqSourceInfo(null,
                                         "Zalrotor.RF.Lancer.Sources.RFInputSource",
                                         "RF Input",
                                         null,
                                         interfaces,
                                         sourceTypes,
                                         false,
                                         RSA6100DataFile.FileExtension,   // DefaultExportExtension
                                         "Acquisition data (with Setup)", // DefaultExportDescription
                                         "csv" + "|" + "mat",
                                         "Acquisition data export (CSV)" + "|" + "Acquisition data export (MAT)",
                                         RSA6100DataFile.FileExtension + "|" + "wfm",
                                         "Acquisition data (with Setup)" + "|" + "Scope waveform (wfm)");
        }
    }
}
