/*
 * Shows one error-vs-time measurement as a Windows Forms view. It has a time plot of the error
 * trace, RMS, peak and peak-location readouts, a frequency-offset readout, a trigger indicator,
 * and knobs for time and vertical scaling. The constructor builds the controls, then binds
 * parameters before results, because the Results setter creates the plot's trace renderer only
 * when parameters are present. Time scaling comes from the demodulation analysis parameters, and
 * vertical scaling comes from the measurement's own parameters. Subclasses pass their own
 * measurement information and rename the control panel that the Parameters setter creates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// View for the phase and magnitude error vs. time measurements. Subclassed for the respective measurements in <see cref="PhaseErrorVsTimeView"/> 
    /// and <see cref="MagnitudeErrorVsTimeView"/>.
    /// </summary>
    internal class ErrorVsTimeView : RSAView
    {        
        #region Controls

        private IContainer components;

        private FrequencyOffsetReadoutControl freqErrorReadout;

        private IGPDigitalDemodParameters ddAnalysis;
        private UnstackedTEC tecYMax;
        private Label label1;
        private ScalarResultsControl resultMax;
        private ScalarResultsControl resultMaxAt;
        private Label label2;
        private ScalarResultsControl resultRMS;
        private Label label5;
        private TimePlot timePlot1;
        private IErrorVsTimeMeasurementInformation m_measurementInfo;
        private ILancerAnalysisParameters systemParameters;
        private UnstackedTEC tecHorizOffset;
        private UnstackedTEC tecHorizScale;
        private LeftStackedTEC tecVerticalOffset;
        private AutoScaleButton buttonAutoscale;
        private Panel panel1;
        private TimePlotTriggerIndicator triggerIndicator;

        /// <summary>
        /// Reads through the parameters field, so it is usable only after the Parameters setter has
        /// run.
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            get { return parameters.GenericTraces; }
        }

        #endregion

        /// <summary>
        /// Basic constructor.
        /// </summary>
        public ErrorVsTimeView()
        {
        }

        /// <summary>
        /// Constructor for a view that takes a measurement and an RSA system as arguments.
        /// </summary>
        /// <param name="system">The system that contains this measurement.</param>
        /// <param name="measurement">The measurement.</param>
        /// <param name="viewId">The view identifier.</param>
        /// <param name="measurementInformation">Information describing the error vs. time measurement.</param>
        public ErrorVsTimeView(IRSASystem system, IMeasurement measurement, int viewId, IErrorVsTimeMeasurementInformation measurementInformation)
            : base(system, measurement, viewId)
        {
            InitializeComponent();
            
            m_measurementInfo = measurementInformation;
            m_measurement = measurement as IErrorVsTimeMeasurement;
            // Must be fetched before Parameters is assigned below, since that setter reads the
            // time offset, scale and window from ddAnalysis.
            ddAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(measurement.Analysis);

            timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier); 
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            
            if (systemParameters != null)
            {
                // Parameters is assigned first because Results adds the trace renderer only when
                // parameters is set, and because this setter creates the control panel.
                this.Parameters = m_measurement.Parameters;
                this.Results = m_measurement.Results;
                timePlot1.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
                
                this.Markers = systemParameters.Markers;
            }

            // Narrows the status manager's conditions to this measurement's identifier, so the
            // plot shows only the conditions that belong to it.
            IFilteredStatusConditions statusConditionsInterface = systemParameters.StatusManager.GetFilteredConditionsInterface();
            statusConditionsInterface.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);

            timePlot1.StatusConditions = statusConditionsInterface;
        }        

        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();


        /// <summary>
        /// Dispose disposable objects created in this view.
        /// </summary>
        /// <param name="disposing">True if disposing, false otherwise.</param>
        protected override void Dispose(bool disposing)
        {
            // Child components and the notify helper are released only on an explicit Dispose; on
            // the finalizer path disposing is false and only the base call runs.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                notifyHelper.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tecHorizOffset = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecHorizScale = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecYMax = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecVerticalOffset = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.label1 = new System.Windows.Forms.Label();
            this.resultMax = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.resultMaxAt = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.label2 = new System.Windows.Forms.Label();
            this.resultRMS = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.label5 = new System.Windows.Forms.Label();
            this.timePlot1 = new Zalrotor.RF.Lancer.PluginsShared.TimePlot();
            this.buttonAutoscale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.triggerIndicator = new Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator();
            this.freqErrorReadout = new FrequencyOffsetReadoutControl();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(40, 24);
            // 
            // tecHorizOffset
            // 
            this.tecHorizOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tecHorizOffset.KnobIcon = true;
            this.tecHorizOffset.LabelText = "Position:"; //$NON-NLS
            this.tecHorizOffset.Location = new System.Drawing.Point(96, 148);
            this.tecHorizOffset.Name = "tecHorizOffset";
            this.tecHorizOffset.Size = new System.Drawing.Size(140, 19);
            this.tecHorizOffset.TabIndex = 7;
            this.tecHorizOffset.TabStop = false;
            this.tecHorizOffset.TextBoxVisible = false;
            // 
            // tecHorizScale
            // 
            this.tecHorizScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tecHorizScale.KnobIcon = true;
            this.tecHorizScale.LabelText = "Scale:"; //$NON-NLS
            this.tecHorizScale.Location = new System.Drawing.Point(240, 148);
            this.tecHorizScale.Name = "tecHorizScale";
            this.tecHorizScale.Size = new System.Drawing.Size(140, 19);
            this.tecHorizScale.TabIndex = 8;
            this.tecHorizScale.TabStop = false;
            this.tecHorizScale.TextBoxVisible = false;
            // 
            // tecYMax
            // 
            this.tecYMax.KnobIcon = true;
            this.tecYMax.LabelText = ""; //$NON-NLS
            this.tecYMax.Location = new System.Drawing.Point(0, 24);
            this.tecYMax.Name = "tecYMax";
            this.tecYMax.Size = new System.Drawing.Size(96, 19);
            this.tecYMax.TabIndex = 3;
            this.tecYMax.TabStop = false;
            this.tecYMax.TextBoxVisible = false;
            // 
            // tecVerticalOffset
            // 
            this.tecVerticalOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tecVerticalOffset.KnobIcon = true;
            this.tecVerticalOffset.LabelText = "Position:"; //$NON-NLS
            this.tecVerticalOffset.Location = new System.Drawing.Point(0, 109);
            this.tecVerticalOffset.Name = "tecVerticalOffset";
            this.tecVerticalOffset.Size = new System.Drawing.Size(96, 38);
            this.tecVerticalOffset.TabIndex = 4;
            this.tecVerticalOffset.TabStop = false;
            this.tecVerticalOffset.TextBoxVisible = false;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.Font = new System.Drawing.Font("Tahoma", (float)(8.25F), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(128, 165);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 23);
            this.label1.TabIndex = 11;
            this.label1.Text = "Peak:"; //$NON-NLS
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultMax
            // 
            this.resultMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultMax.Font = new System.Drawing.Font("Tahoma", (float)(8.25F), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMax.Location = new System.Drawing.Point(168, 164);
            this.resultMax.Name = "resultMax";
            this.resultMax.Result = null;
            this.resultMax.Size = new System.Drawing.Size(72, 24);
            this.resultMax.TabIndex = 12;
            this.resultMax.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // resultMaxAt
            // 
            this.resultMaxAt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultMaxAt.Font = new System.Drawing.Font("Tahoma", (float)(8.25F), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMaxAt.Location = new System.Drawing.Point(264, 164);
            this.resultMaxAt.Name = "resultMaxAt";
            this.resultMaxAt.Result = null;
            this.resultMaxAt.Size = new System.Drawing.Size(88, 24);
            this.resultMaxAt.TabIndex = 14;
            this.resultMaxAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.Font = new System.Drawing.Font("Tahoma", (float)(8.25F), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(248, 165);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(16, 23);
            this.label2.TabIndex = 13;
            this.label2.Text = "@"; //$NON-NLS
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultRMS
            // 
            this.resultRMS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultRMS.Font = new System.Drawing.Font("Tahoma", (float)(8.25F), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultRMS.Location = new System.Drawing.Point(48, 164);
            this.resultRMS.Name = "resultRMS";
            this.resultRMS.Result = null;
            this.resultRMS.Size = new System.Drawing.Size(72, 24);
            this.resultRMS.TabIndex = 10;
            this.resultRMS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label5.Font = new System.Drawing.Font("Tahoma", (float)(8.25F), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(8, 165);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(32, 23);
            this.label5.TabIndex = 9;
            this.label5.Text = "RMS:"; //$NON-NLS
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timePlot1
            // 
            this.timePlot1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.timePlot1.Location = new System.Drawing.Point(96, 26);
            this.timePlot1.Name = "timePlot1";
            this.timePlot1.Size = new System.Drawing.Size(280, 114);
            this.timePlot1.TabIndex = 5;
            this.timePlot1.TabStop = false;
            this.timePlot1.Text = "timePlot1";
            
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", (float)(9), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(4, 143);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 6;
            this.buttonAutoscale.Text = "Autoscale"; //$NON-NLS
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Location = new System.Drawing.Point(232, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(144, 26);
            this.panel1.TabIndex = 2;
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.triggerIndicator.Location = new System.Drawing.Point(96, 140);
            this.triggerIndicator.MainPlot = this.timePlot1;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(280, 7);
            this.triggerIndicator.TabIndex = 15;
            this.triggerIndicator.Text = "timePlotTriggerIndicator1";
            // 
            // freqErrorReadout
            // 
            this.freqErrorReadout.Location = new System.Drawing.Point(40, 0);
            this.freqErrorReadout.Name = "freqErrorReadout";
            this.freqErrorReadout.Size = new System.Drawing.Size(184, 26);
            this.freqErrorReadout.TabIndex = 1;
            this.freqErrorReadout.Text = "Freq Offset:"; //$NON-NLS
            this.freqErrorReadout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ErrorVsTimeView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(384, 186);
            this.Controls.Add(this.freqErrorReadout);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.resultMax);
            this.Controls.Add(this.tecYMax);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.timePlot1);
            this.Controls.Add(this.resultRMS);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.resultMaxAt);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tecVerticalOffset);
            
            this.Controls.Add(this.tecHorizScale);
            this.Controls.Add(this.tecHorizOffset);
            this.Font = new System.Drawing.Font("Tahoma", (float)(9), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ErrorVsTimeView";
            this.Text = "ErrorVsTimeBase"; //$NON-NLS
            this.Controls.SetChildIndex(this.tecHorizOffset, 0);
            this.Controls.SetChildIndex(this.tecHorizScale, 0);
            this.Controls.SetChildIndex(this.tecVerticalOffset, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.resultMaxAt, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.resultRMS, 0);
            this.Controls.SetChildIndex(this.timePlot1, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.tecYMax, 0);
            this.Controls.SetChildIndex(this.resultMax, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.Controls.SetChildIndex(this.freqErrorReadout, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.ResumeLayout(false);

        }

        #endregion

        IErrorVsTimeMeasurement m_measurement;
        IErrorVsTimeParameters parameters;
        IErrorVsTimeResults results;
        /// <summary>
        /// Access the results. Associates results with the controls that use them.
        /// </summary>
        private IErrorVsTimeResults Results
        {
            get
            {
                return results;
            }

            // Expects a non-null value, since its members are read unconditionally. The trace
            // renderer pairs the parameters' trace settings with the result trace and draws it in
            // yellow. The scalar readouts, time window, frequency readout and trigger indicator
            // are then rebound to the new results.
            set
            {
                results = value;

                if (parameters != null)
                {
                    timePlot1.CreateTraceRenderers(
                        new TimePlot.TraceInformation(parameters.Traces.Trace, value.Trace, Color.Yellow)
                    );
                }
                
                resultMax.Result = results.Peak;
                resultMaxAt.Result = results.PeakLocation;
                resultRMS.Result = results.RMS;

                ResultsTimeWindow.SetSelectedResults(results.Trace);

                freqErrorReadout.FrequencyErrorType = results.FrequencyErrorType;
                freqErrorReadout.FrequencyError = results.FrequencyError;
                triggerIndicator.TriggerPosition = results.TriggerPosition;
            }
        }

        IMarkers markers;
        /// <summary>
        /// Access the marker collection.
        /// </summary>
        public IMarkers Markers
        {
            set
            {
                markers = value;
                timePlot1.Markers = markers;
            }
        }


        /// <summary>
        /// Access the parameters. Associates the parameters with the controls that use them.
        /// </summary>
        private IErrorVsTimeParameters Parameters
        {
            // Vertical offset, top of graph and vertical window come from the measurement
            // parameters, while time offset, scale and window come from ddAnalysis. The plot and
            // the time knobs therefore bind to the same time parameters held by that analysis.
            set
            {
                parameters = value;
                timePlot1.GraphParameters = parameters.Graph;
                timePlot1.SetScaling(parameters.VerticalOffset, parameters.TopOfGraph, parameters.VerticalAxisWindow,
                    ddAnalysis.TimeOffset, ddAnalysis.TimeScale, ddAnalysis.TimeAxisWindow);

                tecHorizScale.Parameter = ddAnalysis.TimeScale;
                tecHorizOffset.Parameter = ddAnalysis.TimeOffset;

                tecVerticalOffset.Parameter = parameters.VerticalOffset;
                tecYMax.Parameter = parameters.TopOfGraph;

                // A new control panel is built on every assignment and replaces the previous one;
                // MeasurementControlPanel returns null until this line has run.
                errorVsTimeControlPanel = new ErrorVsTimeControlPanel(ddAnalysis, parameters, systemParameters);

                // The autoscale button scales the vertical axis through the measurement parameters
                // and resets the time axis through ddAnalysis.
                buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale, ddAnalysis.ResetTimeScale);
                
            }
        }

        /// <summary>
        /// Protected so subclass constructors can set its PanelName after the base constructor has
        /// created it.
        /// </summary>
        protected ErrorVsTimeControlPanel errorVsTimeControlPanel;

        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                return errorVsTimeControlPanel;
            }
        }
        /// <summary>
        /// Selects the trace tab before showing the panel, so the panel opens on that tab.
        /// </summary>
        private void traceReadoutControl_Click(object sender, EventArgs e)
        {
            errorVsTimeControlPanel.ShowTraceTab();
            this.ShowMeasurementControlPanel();
        }

           
    }
}
