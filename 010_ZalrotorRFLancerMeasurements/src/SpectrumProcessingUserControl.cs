/*
 * Supplies the display metadata for three signal-versus-time measurements (phase, frequency and RF
 * I/Q) through ISignalVsTimeMeasurementInformation: trace names, vertical offset and scale limits,
 * units, result formatting and the view entry with its icon. Each information class fills its
 * shared result array and view entry once, in its static constructor, and its getters only read
 * from them. SignalVsTimeControlPanel binds a measurement parameter object and the system analysis
 * parameters into four settings tabs. MagnitudePowerVerticalControl adds a bandwidth knob that,
 * whenever the bandwidth method parameter changes, is rebound to either the span or the
 * time-domain bandwidth parameter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    ///   Information implementation for Phase measurement information 
    /// </summary>
    internal class PhaseVsTimeInformation : ISignalVsTimeMeasurementInformation
    {
        /// <summary>
        /// Identifier stamped into each ResultLimitInformation and into the view entry built by the
        /// static constructor, so the results and the view are tied to the same measurement.
        /// </summary>
        public static string MeasurementId = "phaseVsTime";
        /// <summary>
        /// Slot numbers into s_resultInfos; each is also passed to its ResultLimitInformation as
        /// that entry's own index, so a slot and its entry's index must stay equal and stay below
        /// the array length of 3.
        /// </summary>
        private static int TraceIndex = 0;
        private static int MaxIndex = 1;
        private static int MinIndex = 2;
        /// <summary>
        /// Shared by every instance; built once in the static constructor and never reassigned
        /// afterwards.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos;
        private static MeasurementViewInformation s_info;

        /// <summary>
        /// Returns the shared array itself rather than a copy, so a caller writing into it changes
        /// what every instance reports.
        /// </summary>
        public static ResultLimitInformation[] ResultsInfo
        {
            get { return s_resultInfos; }
        }

        public static MeasurementViewInformation Information
        {
            get { return s_info; }
        }
        
        #region ISignalVsTimeMeasurementInformation Members
        public WhichSignalVsTimeMeasurement Measurement
        {
            get
            {
                return WhichSignalVsTimeMeasurement.Phase;
            }
        }

        public string Name
        {
            get { return "Phase vs Time"; }
        }

        public string Trace1Name
        {
            get { return "Phase"; }
        }

        /// <summary>
        /// Phase is drawn as a single trace, so trace slots 2 to 4 return null here and their
        /// matching Info getters return null as well.
        /// </summary>
        public string Trace2Name
        {
            get { return null; }
        }

        public string Trace3Name
        {
            get { return null; }
        }

        public string Trace4Name
        {
            get { return null; }
        }

        public string SaveTraceFileExtension
        {
            get { return "PhaseVsTime"; }
        }

        public string MathSaveTraceFileExtension
        {
            get { return null; }
        }

        /// <summary>
        /// Offset limits of ±5e11 degrees and scale limits of 1 to 1e12 degrees; unlike the
        /// frequency measurement, these are fixed and no setter can change them.
        /// </summary>
        public decimal MinVerticalOffset
        {
            get { return -500000000000; }
        }

        public decimal MaxVerticalOffset
        {
            get { return 500000000000; }
        }

        public decimal MinVerticalScale
        {
            get { return 1; }
        }

        public decimal MaxVerticalScale
        {
            get { return 1000000000000; }
        }

        public Zalrotor.RF.RSA.Shared.UnitsType VerticalUnits
        {
            get { return UnitsType.deg; }
        }

        /// <summary>
        /// Trace, Max and Min read slots 0, 1 and 2 of the shared array; there is no average entry,
        /// which is why AverageInfo returns null.
        /// </summary>
        public ResultLimitInformation TraceInfo
        {
            get { return s_resultInfos[TraceIndex]; }
        }

        public ResultLimitInformation Trace2Info
        {
            get { return null; }
        }

        public ResultLimitInformation Trace3Info
        {
            get { return null; }
        }

        public ResultLimitInformation Trace4Info
        {
            get { return null; }
        }

        public ResultLimitInformation MaxInfo
        {
            get { return s_resultInfos[MaxIndex]; }
        }

        public ResultLimitInformation MinInfo
        {
            get { return s_resultInfos[MinIndex]; }
        }

        public ResultLimitInformation AverageInfo
        {
            get { return null; }
        }

        public RSA.Shared.MeasurementViewInformation MeasViewInformation
        {
            get { return s_info; }
        }
        #endregion

        /// <summary>
        /// Runs once, before the first static member access or instance creation, so ResultsInfo,
        /// Information and every instance getter always see the filled array and view entry.
        /// </summary>
        static PhaseVsTimeInformation()
        {
            // set up result information
            s_resultInfos = new ResultLimitInformation[3];
            // The trace value is shown with RoundMode.Significant and 3 digits, while Max and Min use
            // RoundMode.Significant and 4 digits. Degrees always use MetricPrefix.None, so no kilo or
            // milli prefix is applied.
            s_resultInfos[TraceIndex] = new ResultLimitInformation(MeasurementId, "Phase", TraceIndex,
                new DisplayAttributes("Phase", UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 3));
            // Max and Min are stored in slots 1 and 2 through the same index fields that MaxInfo
            // and MinInfo read.
            s_resultInfos[MaxIndex] = new ResultLimitInformation(MeasurementId, "Max Phase", MaxIndex,
                new DisplayAttributes("Max Phase", UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));
            s_resultInfos[MinIndex] = new ResultLimitInformation(MeasurementId, "Min Phase", MinIndex,
                new DisplayAttributes("Min Phase", UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));
            
            // set up measurement view information
            Icon icon = MeasurementBase.GetIcon(typeof(PhaseVsTimeView), "Zalrotor.RF.Lancer.Measurements.Measurements.SignalVsTime.HI.phase.ico");
            // The view entry reuses MeasurementId and the display name returned by Name, with the
            // icon loaded just above.
            s_info = new MeasurementViewInformation(MeasurementId, 0, "Phase vs Time", icon, true);
        }
    }

    /// <summary>
    ///   Information implementation for frequency measurement information
    /// </summary>
    internal class FrequencyVsTimeInformation : ISignalVsTimeMeasurementInformation
    {
        public static string MeasurementId = "frequencyVsTime";
        private static int TraceIndex = 0;
        private static int MaxIndex = 1;
        private static int MinIndex = 2;
        private static ResultLimitInformation[] s_resultInfos;
        private static MeasurementViewInformation s_info;

        /// <summary>
        /// Per-instance upper bound for the vertical scale in Hz; the default equals int.MaxValue,
        /// and both offset limits are derived from it, so by default the offset range is
        /// ±1073741823.5.
        /// </summary>
        private double maxVertScale = 2.147483647E9;

        public FrequencyVsTimeInformation()
        {
        }

        /// <summary>
        /// Changes only this instance, not the shared statics. No range check is made: for example
        /// 1e6 gives offsets of ±500000 and a scale range of 10 to 1e6, while a value below 10
        /// would put MaxVerticalScale below MinVerticalScale.
        /// </summary>
        public void SetMaxVerticalScale(double maxVertScale)
        {
            this.maxVertScale = maxVertScale;
        }

        public static ResultLimitInformation[] ResultsInfo
        {
            get { return s_resultInfos; }
        }

        public static MeasurementViewInformation Information
        {
            get { return s_info; }
        } 
        
        #region ISignalVsTimeMeasurementInformation Members
        public WhichSignalVsTimeMeasurement Measurement
        {
            get
            {
                return WhichSignalVsTimeMeasurement.Frequency;
            }
        }

        public string Name
        {
            get { return "Frequency vs Time"; }
        }

        public string Trace1Name
        {
            get { return "Frequency"; }
        }

        public string Trace2Name
        {
            get { return null; }
        }

        public string Trace3Name
        {
            get { return null; }
        }

        public string Trace4Name
        {
            get { return null; }
        }

        public string SaveTraceFileExtension
        {
            get { return "FreqVsTime"; }
        }

        public string MathSaveTraceFileExtension
        {
            get { return null; }
        }

        public decimal MinVerticalOffset
        {
            // The cast applies to the negated double before the division by 2; an explicit
            // double-to-decimal conversion throws OverflowException for NaN, infinity or a value
            // beyond decimal's range, so an out-of-range value passed to SetMaxVerticalScale
            // surfaces here instead.
            get { return (decimal)-maxVertScale / 2; }
        }

        public decimal MaxVerticalOffset
        {
            get { return (decimal)maxVertScale / 2; }
        }

        public decimal MinVerticalScale
        {
            get { return 10; }
        }

        /// <summary>
        /// Read each time it is called, so a later SetMaxVerticalScale call takes effect at once
        /// for this instance.
        /// </summary>
        public decimal MaxVerticalScale
        {
            get { return (decimal)maxVertScale; }
        }

        public Zalrotor.RF.RSA.Shared.UnitsType VerticalUnits
        {
            get { return UnitsType.Hz; }
        }

        public ResultLimitInformation TraceInfo
        {
            get { return s_resultInfos[TraceIndex]; }
        }

        public ResultLimitInformation Trace2Info
        {
            get { return null; }
        }

        public ResultLimitInformation Trace3Info
        {
            get { return null; }
        }

        public ResultLimitInformation Trace4Info
        {
            get { return null; }
        }

        public ResultLimitInformation MaxInfo
        {
            get { return s_resultInfos[MaxIndex]; }
        }

        public ResultLimitInformation MinInfo
        {
            get { return s_resultInfos[MinIndex]; }
        }

        public ResultLimitInformation AverageInfo
        {
            get { return null; }
        }

        public RSA.Shared.MeasurementViewInformation MeasViewInformation
        {
            get { return s_info; }
        }
        #endregion

        /// <summary>
        /// Same layout as the phase table: slot 0 is the trace, 1 is Max and 2 is Min. Here
        /// MetricPrefix.Auto is used, so hertz values can be shown with a scaled prefix instead of
        /// raw Hz.
        /// </summary>
        static FrequencyVsTimeInformation()
        {
            s_resultInfos = new ResultLimitInformation[3];
            s_resultInfos[TraceIndex] = new ResultLimitInformation(MeasurementId, "Frequency", TraceIndex,
                new DisplayAttributes("Frequency", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 3));
            s_resultInfos[MaxIndex] = new ResultLimitInformation(MeasurementId, "Max Frequency", MaxIndex,
                new DisplayAttributes("Max Frequency", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));
            s_resultInfos[MinIndex] = new ResultLimitInformation(MeasurementId, "Min Frequency", MinIndex,
                new DisplayAttributes("Min Frequency", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));

            // set up measurement view information
            Icon icon = MeasurementBase.GetIcon(typeof(FrequencyVsTimeView), "Zalrotor.RF.Lancer.Measurements.Measurements.SignalVsTime.HI.freq.ico");
            // The view entry is built after the result table and shares MeasurementId with every
            // result entry.
            s_info = new MeasurementViewInformation(MeasurementId, 0, "Frequency vs Time", icon, true);
        }
    }

    /// <summary>
    ///   Information implementation for I/Q measurement information
    /// </summary>
    internal class IQVsTimeInformation : ISignalVsTimeMeasurementInformation
    {
        /// <summary>
        /// I/Q needs two trace slots, so Max and Min move to slots 2 and 3 and the array has four
        /// entries.
        /// </summary>
        public static string MeasurementId = "iqVsTime";
        private static int TraceIndex = 0;
        private static int Trace2Index = 1;
        private static int MaxIndex = 2;
        private static int MinIndex = 3;
        private static ResultLimitInformation[] s_resultInfos;
        private static MeasurementViewInformation s_info;

        public static ResultLimitInformation[] ResultsInfo
        {
            get { return s_resultInfos; }
        }

        public static MeasurementViewInformation Information
        {
            get { return s_info; }
        } 
        #region ISignalVsTimeMeasurementInformation Members
        public WhichSignalVsTimeMeasurement Measurement
        {
            get
            {
                return WhichSignalVsTimeMeasurement.IQ;
            }
        }

        public string Name
        {
            get { return "RF I&Q vs Time"; }
        }

        public string Trace1Name
        {
            get { return "I Trace"; }
        }

        public string Trace2Name
        {
            get { return "Q Trace"; }
        }

        public string Trace3Name
        {
            get { return null; }
        }

        public string Trace4Name
        {
            get { return null; }
        }

        public string SaveTraceFileExtension
        {
            get { return "RFIQVsTime"; }
        }

        public string MathSaveTraceFileExtension
        {
            get { return null; }
        }

        /// <summary>
        /// Fixed limits in volts: offset ±5 and scale from 1e-6 to 10, with decimal literals
        /// keeping the small bound exact.
        /// </summary>
        public decimal MinVerticalOffset
        {
            get { return -5; }
        }

        public decimal MaxVerticalOffset
        {
            get { return 5; }
        }

        public decimal MinVerticalScale
        {
            get { return 0.000001m; }
        }

        public decimal MaxVerticalScale
        {
            get { return 10; }
        }

        public Zalrotor.RF.RSA.Shared.UnitsType VerticalUnits
        {
            get { return UnitsType.V; }
        }

        public ResultLimitInformation TraceInfo
        {
            get { return s_resultInfos[TraceIndex]; }
        }

        /// <summary>
        /// The only information class here whose second trace getter returns an entry, the Q trace,
        /// to match Trace2Name.
        /// </summary>
        public ResultLimitInformation Trace2Info
        {
            get { return s_resultInfos[Trace2Index]; }
        }

        public ResultLimitInformation Trace3Info
        {
            get { return null; }
        }

        public ResultLimitInformation Trace4Info
        {
            get { return null; }
        }

        public ResultLimitInformation MaxInfo
        {
            get { return s_resultInfos[MaxIndex]; }
        }

        public ResultLimitInformation MinInfo
        {
            get { return s_resultInfos[MinIndex]; }
        }

        public ResultLimitInformation AverageInfo
        {
            get { return null; }
        }
        
        public RSA.Shared.MeasurementViewInformation MeasViewInformation
        {
            get { return s_info; }
        }
        #endregion

        static IQVsTimeInformation()
        {
            // set up result information
            s_resultInfos = new ResultLimitInformation[4];
            s_resultInfos[TraceIndex] = new ResultLimitInformation(MeasurementId, "I", TraceIndex,
                new DisplayAttributes("I", UnitsType.V, MetricPrefix.Auto, RoundMode.Significant, 3));
            s_resultInfos[Trace2Index] = new ResultLimitInformation(MeasurementId, "Q", Trace2Index,
                new DisplayAttributes("Q", UnitsType.V, MetricPrefix.Auto, RoundMode.Significant, 3));
            s_resultInfos[MaxIndex] = new ResultLimitInformation(MeasurementId, "Max", MaxIndex,
                new DisplayAttributes("Max", UnitsType.V, MetricPrefix.Auto, RoundMode.Significant, 4));
            s_resultInfos[MinIndex] = new ResultLimitInformation(MeasurementId, "Min", MinIndex,
                new DisplayAttributes("Min", UnitsType.V, MetricPrefix.Auto, RoundMode.Significant, 4));

            // set up measurement view information
            Icon icon = MeasurementBase.GetIcon(typeof(IQVsTimeView), "Zalrotor.RF.Lancer.Measurements.Measurements.SignalVsTime.HI.iq.ico");
            s_info = new MeasurementViewInformation(MeasurementId, 0, "RF I&Q vs Time", icon, true);
        }

    }

    /// <summary>
    /// SA Control Panel.
    /// </summary>
    public class SignalVsTimeControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        /// <summary>
        /// Set only by the public constructor; with the protected constructor it stays null, and
        /// Defaultable then returns null.
        /// </summary>
        private ISignalVsTimeParameters  signalVsTimeParams;
        /// <summary>
        /// Owned by this panel and disposed in Dispose together with the designer components.
        /// </summary>
        private Zalrotor.RF.RSA.Shared.IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private System.Windows.Forms.TabPage tabPageTraces;
        private System.Windows.Forms.TabControl tabControlSignalVsTimeAnalysisSettings;
        private Zalrotor.RF.Lancer.PluginsShared.TraceParametersControl traceParametersControl1;
        private System.Windows.Forms.TabPage tabPageScale;
        private Zalrotor.RF.Lancer.PluginsShared.ScaleControl scaleControl1;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private TabPage tabPageFreqSpan;
        private Lancer.PluginsShared.FrequencySpanControl frequencySpanControl1;
        private DecimatableDisplayUserControl displayUserControl1;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Builds the child controls only; no parameter objects are bound to them.
        /// </summary>
        protected SignalVsTimeControlPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent must run first, because it creates the child controls that the
        /// following lines bind to parameters.
        /// </summary>
        public SignalVsTimeControlPanel(ISignalVsTimeParameters signalVsTimeParams,
            ILancerAnalysisParameters systemParameters,
            string panelName)
        {
            InitializeComponent();

            this.signalVsTimeParams = signalVsTimeParams;

            // The Prefs tab gets the graph settings, maximum trace points and decimation factor of
            // the measurement.
            displayUserControl1.GraphParameters = signalVsTimeParams.Graph;
            displayUserControl1.MaxTraceParameter = signalVsTimeParams.MaximumTracePoints;
            displayUserControl1.DecimationFactorParameter = signalVsTimeParams.DecimationFactor;

            // The horizontal time axis comes from the system-wide parameters, while the vertical
            // axis below comes from this measurement's own offset, scale and auto-scale
            // parameters.
            scaleControl1.SetHorizParameters(systemParameters.TimeAxisOffset,
                systemParameters.TimeAxisScale,
				systemParameters.ResetTimeScale,
                true);
            scaleControl1.SetVerticalParamters(signalVsTimeParams.VerticalOffset,
                signalVsTimeParams.VerticalScale,
                signalVsTimeParams.VerticalAutoScale);
            // set up tabs
            traceParametersControl1.SetTraceParameters(signalVsTimeParams.TraceParams, signalVsTimeParams.TraceParams.MultiTraceProcessing,
                signalVsTimeParams.TraceParams.Detection);

            // The Freq & Span tab is bound only to system-wide parameters, so its settings are
            // shared across measurements rather than kept per measurement.
            frequencySpanControl1.SetParameters(systemParameters.MeasurementFrequency,
                systemParameters.MeasurementStartFrequency,
                systemParameters.MeasurementStopFrequency,
                systemParameters.MeasurementBandwidth,
                systemParameters.MeasurementFrequencyStepSize,
                systemParameters.SetMaximumRealtimeBandwidth);

            // Replaces the fixed label text that InitializeComponent sets, so each measurement's
            // panel shows its own name.
            labelControlPanelName.Text = panelName;
        }

        /// <summary>
        /// Releases the designer components and the notify helper before the base class disposes
        /// itself; with disposing false only the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                m_notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// Hands the measurement parameter object to the base class as the thing to reset to
        /// defaults.
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get
            {
                return signalVsTimeParams;
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.traceParametersControl1 = new Zalrotor.RF.Lancer.PluginsShared.TraceParametersControl();
            this.tabControlSignalVsTimeAnalysisSettings = new System.Windows.Forms.TabControl();
            this.tabPageFreqSpan = new System.Windows.Forms.TabPage();
            this.frequencySpanControl1 = new Zalrotor.RF.Lancer.PluginsShared.FrequencySpanControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.scaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.ScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.Measurements.DecimatableDisplayUserControl();
            this.panelControlArea.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabControlSignalVsTimeAnalysisSettings.SuspendLayout();
            this.tabPageFreqSpan.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonRestoreDefaults
            // 
            this.buttonRestoreDefaults.Name = "buttonRestoreDefaults";
            // 
            // buttonClose
            // 
            this.buttonClose.Name = "buttonClose";
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlSignalVsTimeAnalysisSettings);
            this.panelControlArea.Name = "panelControlArea";
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Name = "labelControlPanelName";
            this.labelControlPanelName.Size = new System.Drawing.Size(88, 48);
            this.labelControlPanelName.Text = "Freq vs Time Settings";
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.traceParametersControl1);
            this.tabPageTraces.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 1;
            this.tabPageTraces.Text = "Trace";
            // 
            // traceParametersControl1
            // 
            this.traceParametersControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.traceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.traceParametersControl1.Location = new System.Drawing.Point(0, 0);
            this.traceParametersControl1.Name = "traceParametersControl1";
            this.traceParametersControl1.Size = new System.Drawing.Size(616, 144);
            this.traceParametersControl1.TabIndex = 0;
            // 
            // tabControlSignalVsTimeAnalysisSettings
            // 
            this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageFreqSpan);
            this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageTraces);
            this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageScale);
            this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageDisplay);
            this.tabControlSignalVsTimeAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlSignalVsTimeAnalysisSettings.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tabControlSignalVsTimeAnalysisSettings.ItemSize = new System.Drawing.Size(48, 19);
            this.tabControlSignalVsTimeAnalysisSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlSignalVsTimeAnalysisSettings.Name = "tabControlSignalVsTimeAnalysisSettings";
            this.tabControlSignalVsTimeAnalysisSettings.SelectedIndex = 0;
            this.tabControlSignalVsTimeAnalysisSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlSignalVsTimeAnalysisSettings.TabIndex = 8;
            // 
            // tabPageFreqSpan
            // 
            this.tabPageFreqSpan.Controls.Add(this.frequencySpanControl1);
            this.tabPageFreqSpan.Location = new System.Drawing.Point(4, 23);
            this.tabPageFreqSpan.Name = "tabPageFreqSpan";
            this.tabPageFreqSpan.Size = new System.Drawing.Size(608, 141);
            this.tabPageFreqSpan.TabIndex = 4;
            this.tabPageFreqSpan.Text = "Freq & Span";
            // 
            // frequencySpanControl1
            // 
            this.frequencySpanControl1.Location = new System.Drawing.Point(0, 0);
            this.frequencySpanControl1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.frequencySpanControl1.Name = "frequencySpanControl1";
            this.frequencySpanControl1.Size = new System.Drawing.Size(608, 157);
            this.frequencySpanControl1.TabIndex = 0;
            // 
            // tabPageScale
            // 
            this.tabPageScale.Controls.Add(this.scaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 2;
            this.tabPageScale.Text = "Scale";
            // 
            // scaleControl1
            // 
            this.scaleControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.scaleControl1.Location = new System.Drawing.Point(0, 0);
            this.scaleControl1.Name = "scaleControl1";
            this.scaleControl1.Size = new System.Drawing.Size(608, 144);
            this.scaleControl1.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.displayUserControl1);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 3;
            this.tabPageDisplay.Text = "Prefs";

            // 
            // displayUserControl1 
            // 
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(624, 144);
            this.displayUserControl1.TabIndex = 1;
            // 
            // SignalVsTimeControlPanel
            // 
            this.Name = "SignalVsTimeControlPanel";
            this.PanelName = "Freq vs Time Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabPageTraces.ResumeLayout(false);
            this.tabControlSignalVsTimeAnalysisSettings.ResumeLayout(false);
            this.tabPageFreqSpan.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region IControlPanelWithTracesTab Members

        /// <summary>
        /// Brings the Trace tab to the front, for callers that use the IControlPanelWithTracesTab
        /// interface.
        /// </summary>
        public void ShowTraceTab()
        {
            tabControlSignalVsTimeAnalysisSettings.SelectedTab = tabPageTraces;
        }

        #endregion
    }

    /// <summary>
    /// Adds a bandwidth knob to the inherited power vertical controls; which parameter the knob
    /// edits follows the bandwidth method.
    /// </summary>
    public class MagnitudePowerVerticalControl : PowerVerticalControl
    {

		private Zalrotor.RF.RSA.HI.LeftStackedTEC   tecBW;
		private System.ComponentModel.Container components = null;
		private IMagnitudeVsTimeParameters           m_parameters;
		/// <summary>
		/// The constructor adds the notify helper here, so disposing this container in Dispose also
		/// releases the helper.
		/// </summary>
		private DisposableContainer					 m_disposables = new DisposableContainer();
        private Zalrotor.RF.RSA.Shared.IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        /// <summary>
        /// Constructor
        /// </summary>
		public MagnitudePowerVerticalControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		    m_disposables.Add(m_notifyHelper);
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				m_disposables.Dispose();

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tecBW = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
			this.SuspendLayout();
			// 
			// tecTOG
			// 
			this.tecTOG.Name = "tecTOG";
			// 
			// tecDBPerDiv
			// 
			this.tecDBPerDiv.Name = "tecDBPerDiv";
			// 
			// labelLogBOG
			// 
			this.labelLogBOG.Name = "labelLogBOG";
			// 
			// tecLinOffset
			// 
			this.tecLinOffset.Name = "tecLinOffset";
			// 
			// tecBW
			// 
			this.tecBW.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tecBW.Font = new System.Drawing.Font("Tahoma", 9F);
			this.tecBW.KnobIcon = true;
			this.tecBW.LabelText = "BW:";
			this.tecBW.Location = new System.Drawing.Point(0, 64);
			this.tecBW.Name = "tecBW";
			this.tecBW.Size = new System.Drawing.Size(72, 38);
			this.tecBW.TabIndex = 4;
			this.tecBW.TextBoxVisible = false;
			// 
			// MagnitudePowerVerticalControl
			// 
			this.Controls.Add(this.tecBW);
			this.Name = "MagnitudePowerVerticalControl";
			this.Controls.SetChildIndex(this.labelLogBOG, 0);
			this.Controls.SetChildIndex(this.tecLinOffset, 0);
			this.Controls.SetChildIndex(this.tecBW, 0);
			this.Controls.SetChildIndex(this.tecDBPerDiv, 0);
			this.Controls.SetChildIndex(this.tecTOG, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Write-only. Registers BandwidthMethodChanged on the bandwidth method parameter and then
		/// initializes the helper; the knob stays unbound until this is set, and a null value
		/// throws NullReferenceException at the BandwidthMethod access.
		/// </summary>
		public IMagnitudeVsTimeParameters Parameters
		{
			set
			{
				m_parameters = value;
                m_notifyHelper.Add(m_parameters.BandwidthMethod, BandwidthMethodChanged, true);
                m_notifyHelper.Initialize();
			}
		}

		/// <summary>
		/// Chooses the knob's label and its bound parameter from the current method: Span gives
		/// "Span:" bound to MeasurementBandwidth, and any other value gives "TDBW:" bound to
		/// TimeDomainBW.
		/// </summary>
		private void BandwidthMethodChanged(object sender, EventArgs e)
		{
			// m_parameters is set before the handler is registered in the Parameters setter, so it
			// is already assigned whenever this handler runs.
			if (m_parameters.BandwidthMethod.Value == BandwidthMethodType.Span)
			{
				tecBW.LabelText = "Span:";
				tecBW.Parameter = m_parameters.MeasurementBandwidth;
			}
			else
			{
				tecBW.LabelText = "TDBW:";
				tecBW.Parameter = m_parameters.TimeDomainBW;
			}
		}
		
    }
}
