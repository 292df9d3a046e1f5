/*
 * Shows an occupied-bandwidth and x dB bandwidth measurement as a plot with power and frequency
 * axis controls, left-side entry controls and result readouts, and a result list. The measurement
 * constructor reads the analysis parameters first, then passes the measurement's parameters,
 * results and synchronizing collection to the child controls through the Parameters, Results and
 * ResultsToSynchronize setters. If the analysis parameters are Lancer ones, it also gives the plot
 * its markers, reference level and status conditions. Change handlers registered on helper keep
 * the radio buttons, the Clear button and the trace-function label in step with parameter values.
 * Button and radio-button actions write back into those same parameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.GPRFAnalysis;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// View for OBW & xdB Bandwidth measurements
    /// </summary>
    public class OBWView : RSAView, IProvideReferencePlot
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel panelPlot;
        private System.Windows.Forms.Panel panelResults;
        private System.Windows.Forms.Splitter splitter1;
        private Zalrotor.RF.Lancer.PluginsShared.PowerVerticalControl powerVerticalControl1;
        private Zalrotor.RF.Lancer.GPRFAnalysis.OBW.OBWPlot obwPlot1;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonClear;
        private System.Windows.Forms.Button buttonAutoscale;
        private Zalrotor.RF.Lancer.PluginsShared.FrequencyHorizontalControl frequencyHorizontalControl1;
        private System.Windows.Forms.Label labelTraceFunction;
        private Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlxDBBW;
        private Zalrotor.RF.RSA.HI.ScalarResultsControl scalarResultsControlOBW;
        private System.Windows.Forms.RadioButton radioButtonxdB;
        private System.Windows.Forms.RadioButton radioButtonOBW;
        private Zalrotor.RF.RSA.HI.UnstackedTEC unstackedTECxdB;
        private Zalrotor.RF.RSA.HI.UnstackedTEC unstackedTECOBWPercent;
        private Zalrotor.RF.RSA.HI.StringParameterLabel stringParameterLabelAvg;
        private Zalrotor.RF.Lancer.PluginsShared.ScalarResultListView scalarResultListView1;
        private Zalrotor.RF.RSA.HI.LeftStackedTEC tecRBW;
        private Zalrotor.RF.Lancer.PluginsShared.CheckedTouchEntryControl tecVBW;
        /// <summary>
        /// Holds the parameter-change subscriptions made in the Parameters setter. It is disposed
        /// together with the view.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// Stays null until the Parameters setter runs. The event handlers and Traces dereference
        /// it without a check.
        /// </summary>
        private IOBWParameters parameters;
        private ILancerAnalysisParameters analysisParameters;
        /// <summary>
        /// Built in the Parameters setter, so MeasurementControlPanel returns null before then.
        /// </summary>
        private OBWControlPanel obwControlPanel;

        /// <summary>
        /// Components and helper are released only on an explicit dispose (disposing true). The
        /// base class is disposed in both cases.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
                helper.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.tecRBW = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.unstackedTECxdB = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.unstackedTECOBWPercent = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.scalarResultsControlxDBBW = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlOBW = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.radioButtonxdB = new System.Windows.Forms.RadioButton();
            this.radioButtonOBW = new System.Windows.Forms.RadioButton();
            this.panelPlot = new System.Windows.Forms.Panel();
            this.frequencyHorizontalControl1 = new Zalrotor.RF.Lancer.PluginsShared.FrequencyHorizontalControl();
            this.powerVerticalControl1 = new Zalrotor.RF.Lancer.PluginsShared.PowerVerticalControl();
            this.obwPlot1 = new Zalrotor.RF.Lancer.GPRFAnalysis.OBW.OBWPlot();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.stringParameterLabelAvg = new Zalrotor.RF.RSA.HI.StringParameterLabel();
            this.labelTraceFunction = new System.Windows.Forms.Label();
            this.buttonClear = new System.Windows.Forms.Button();
            this.buttonAutoscale = new System.Windows.Forms.Button();
            this.panelResults = new System.Windows.Forms.Panel();
            this.scalarResultListView1 = new Zalrotor.RF.Lancer.PluginsShared.ScalarResultListView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.tecVBW = new Zalrotor.RF.Lancer.PluginsShared.CheckedTouchEntryControl();
            this.panelLeft.SuspendLayout();
            this.panelPlot.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.panelResults.SuspendLayout();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(28, 26);
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.tecVBW);
            this.panelLeft.Controls.Add(this.tecRBW);
            this.panelLeft.Controls.Add(this.unstackedTECxdB);
            this.panelLeft.Controls.Add(this.unstackedTECOBWPercent);
            this.panelLeft.Controls.Add(this.scalarResultsControlxDBBW);
            this.panelLeft.Controls.Add(this.scalarResultsControlOBW);
            this.panelLeft.Controls.Add(this.radioButtonxdB);
            this.panelLeft.Controls.Add(this.radioButtonOBW);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 26);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(91, 169);
            this.panelLeft.TabIndex = 1;
            // 
            // tecRBW
            // 
            this.tecRBW.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecRBW.KnobIcon = true;
            this.tecRBW.LabelText = "RBW:";
            this.tecRBW.Location = new System.Drawing.Point(4, 108);
            this.tecRBW.Name = "tecRBW";
            this.tecRBW.Size = new System.Drawing.Size(77, 38);
            this.tecRBW.TabIndex = 6;
            this.tecRBW.TextBoxVisible = false;
            // 
            // unstackedTECxdB
            // 
            this.unstackedTECxdB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.unstackedTECxdB.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.unstackedTECxdB.KnobIcon = true;
            this.unstackedTECxdB.LabelText = "";
            this.unstackedTECxdB.Location = new System.Drawing.Point(4, 88);
            this.unstackedTECxdB.Name = "unstackedTECxdB";
            this.unstackedTECxdB.Size = new System.Drawing.Size(87, 19);
            this.unstackedTECxdB.TabIndex = 5;
            this.unstackedTECxdB.TextBoxVisible = false;
            // 
            // unstackedTECOBWPercent
            // 
            this.unstackedTECOBWPercent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.unstackedTECOBWPercent.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.unstackedTECOBWPercent.KnobIcon = true;
            this.unstackedTECOBWPercent.LabelText = "";
            this.unstackedTECOBWPercent.Location = new System.Drawing.Point(4, 32);
            this.unstackedTECOBWPercent.Name = "unstackedTECOBWPercent";
            this.unstackedTECOBWPercent.Size = new System.Drawing.Size(87, 19);
            this.unstackedTECOBWPercent.TabIndex = 4;
            this.unstackedTECOBWPercent.TextBoxVisible = false;
            // 
            // scalarResultsControlxDBBW
            // 
            this.scalarResultsControlxDBBW.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.scalarResultsControlxDBBW.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.scalarResultsControlxDBBW.Location = new System.Drawing.Point(4, 70);
            this.scalarResultsControlxDBBW.Name = "scalarResultsControlxDBBW";
            this.scalarResultsControlxDBBW.Result = null;
            this.scalarResultsControlxDBBW.Size = new System.Drawing.Size(87, 20);
            this.scalarResultsControlxDBBW.TabIndex = 3;
            this.scalarResultsControlxDBBW.Text = "-- ";
            // 
            // scalarResultsControlOBW
            // 
            this.scalarResultsControlOBW.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.scalarResultsControlOBW.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.scalarResultsControlOBW.Location = new System.Drawing.Point(4, 16);
            this.scalarResultsControlOBW.Name = "scalarResultsControlOBW";
            this.scalarResultsControlOBW.Result = null;
            this.scalarResultsControlOBW.Size = new System.Drawing.Size(87, 20);
            this.scalarResultsControlOBW.TabIndex = 2;
            this.scalarResultsControlOBW.Text = "-- ";
            // 
            // radioButtonxdB
            // 
            this.radioButtonxdB.AutoSize = true;
            this.radioButtonxdB.Location = new System.Drawing.Point(4, 54);
            this.radioButtonxdB.Name = "radioButtonxdB";
            this.radioButtonxdB.Size = new System.Drawing.Size(76, 18);
            this.radioButtonxdB.TabIndex = 1;
            this.radioButtonxdB.TabStop = true;
            this.radioButtonxdB.Text = "x dB BW:";
            this.radioButtonxdB.UseVisualStyleBackColor = true;
            // 
            // radioButtonOBW
            // 
            this.radioButtonOBW.AutoSize = true;
            this.radioButtonOBW.Location = new System.Drawing.Point(4, 0);
            this.radioButtonOBW.Name = "radioButtonOBW";
            this.radioButtonOBW.Size = new System.Drawing.Size(57, 18);
            this.radioButtonOBW.TabIndex = 0;
            this.radioButtonOBW.TabStop = true;
            this.radioButtonOBW.Text = "OBW:";
            this.radioButtonOBW.UseVisualStyleBackColor = true;
            this.radioButtonOBW.CheckedChanged += new System.EventHandler(this.radioButtonOBW_CheckedChanged);
            // 
            // panelPlot
            // 
            this.panelPlot.Controls.Add(this.frequencyHorizontalControl1);
            this.panelPlot.Controls.Add(this.powerVerticalControl1);
            this.panelPlot.Controls.Add(this.obwPlot1);
            this.panelPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlot.Location = new System.Drawing.Point(91, 26);
            this.panelPlot.Name = "panelPlot";
            this.panelPlot.Size = new System.Drawing.Size(295, 89);
            this.panelPlot.TabIndex = 2;
            // 
            // frequencyHorizontalControl1
            // 
            this.frequencyHorizontalControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.frequencyHorizontalControl1.Location = new System.Drawing.Point(6, 59);
            this.frequencyHorizontalControl1.Name = "frequencyHorizontalControl1";
            this.frequencyHorizontalControl1.Size = new System.Drawing.Size(286, 24);
            this.frequencyHorizontalControl1.TabIndex = 2;
            // 
            // powerVerticalControl1
            // 
            this.powerVerticalControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
            this.powerVerticalControl1.Location = new System.Drawing.Point(-5, 0);
            this.powerVerticalControl1.Name = "powerVerticalControl1";
            this.powerVerticalControl1.Size = new System.Drawing.Size(93, 57);
            this.powerVerticalControl1.TabIndex = 1;
            // 
            // obwPlot1
            // 
            this.obwPlot1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.obwPlot1.Location = new System.Drawing.Point(87, 0);
            this.obwPlot1.Name = "obwPlot1";
            this.obwPlot1.Size = new System.Drawing.Size(200, 57);
            this.obwPlot1.TabIndex = 0;
            this.obwPlot1.Text = "obwPlot1";
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.stringParameterLabelAvg);
            this.panelButtons.Controls.Add(this.labelTraceFunction);
            this.panelButtons.Controls.Add(this.buttonClear);
            this.panelButtons.Controls.Add(this.buttonAutoscale);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelButtons.Location = new System.Drawing.Point(0, 0);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(386, 26);
            this.panelButtons.TabIndex = 3;
            // 
            // stringParameterLabelAvg
            // 
            this.stringParameterLabelAvg.AutoSize = true;
            this.stringParameterLabelAvg.Location = new System.Drawing.Point(35, 6);
            this.stringParameterLabelAvg.Name = "stringParameterLabelAvg";
            this.stringParameterLabelAvg.Size = new System.Drawing.Size(0, 14);
            this.stringParameterLabelAvg.TabIndex = 3;
            // 
            // labelTraceFunction
            // 
            this.labelTraceFunction.AutoSize = true;
            this.labelTraceFunction.Location = new System.Drawing.Point(261, 5);
            this.labelTraceFunction.Name = "labelTraceFunction";
            this.labelTraceFunction.Size = new System.Drawing.Size(52, 14);
            this.labelTraceFunction.TabIndex = 2;
            this.labelTraceFunction.Text = "MaxHold";
            // 
            // buttonClear
            // 
            this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClear.Location = new System.Drawing.Point(337, 1);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(45, 23);
            this.buttonClear.TabIndex = 1;
            this.buttonClear.Text = "Clear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Location = new System.Drawing.Point(175, 0);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(68, 23);
            this.buttonAutoscale.TabIndex = 0;
            this.buttonAutoscale.Text = "Autoscale";
            this.buttonAutoscale.UseVisualStyleBackColor = true;
            this.buttonAutoscale.Click += new System.EventHandler(this.buttonAutoscale_Click);
            // 
            // panelResults
            // 
            this.panelResults.Controls.Add(this.scalarResultListView1);
            this.panelResults.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelResults.Location = new System.Drawing.Point(91, 115);
            this.panelResults.Name = "panelResults";
            this.panelResults.Size = new System.Drawing.Size(295, 80);
            this.panelResults.TabIndex = 3;
            // 
            // scalarResultListView1
            // 
            this.scalarResultListView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scalarResultListView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.scalarResultListView1.Location = new System.Drawing.Point(0, 0);
            this.scalarResultListView1.Name = "scalarResultListView1";
            this.scalarResultListView1.Size = new System.Drawing.Size(295, 80);
            this.scalarResultListView1.TabIndex = 0;
            this.scalarResultListView1.UseCompatibleStateImageBehavior = false;
            this.scalarResultListView1.View = System.Windows.Forms.View.Details;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(91, 107);
            this.splitter1.MinExtra = 0;
            this.splitter1.MinSize = 0;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(295, 8);
            this.splitter1.TabIndex = 4;
            this.splitter1.TabStop = false;
            // 
            // tecVBW
            // 
            this.tecVBW.LabelText = "VBW:";
            this.tecVBW.Location = new System.Drawing.Point(4, 141);
            this.tecVBW.Name = "tecVBW";
            this.tecVBW.Size = new System.Drawing.Size(77, 41);
            this.tecVBW.TabIndex = 7;
            this.tecVBW.TextBoxVisible = false;
            // 
            // OBWView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(386, 195);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelPlot);
            this.Controls.Add(this.panelResults);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelButtons);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "OBWView";
            this.Text = "Occupied BW & x dB BW";
            this.Controls.SetChildIndex(this.panelButtons, 0);
            this.Controls.SetChildIndex(this.panelLeft, 0);
            this.Controls.SetChildIndex(this.panelResults, 0);
            this.Controls.SetChildIndex(this.panelPlot, 0);
            this.Controls.SetChildIndex(this.splitter1, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.panelLeft.ResumeLayout(false);
            this.panelLeft.PerformLayout();
            this.panelPlot.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.panelButtons.PerformLayout();
            this.panelResults.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the controls only. No parameters are set, so Traces would throw a
        /// NullReferenceException on this instance.
        /// </summary>
        public OBWView()
        {
            InitializeComponent();
        }

        public OBWView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier)
        {
            InitializeComponent();

            // Must be assigned before the Parameters setter runs, because that setter passes
            // analysisParameters to the OBWControlPanel constructor. If the cast fails, null is
            // passed.
            this.analysisParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            IOBWMeasurement ibfMeasurementParameters = measurement as IOBWMeasurement;

            // If the measurement is not an IOBWMeasurement, none of the three setters run and
            // parameters stays null.
            if (ibfMeasurementParameters != null)
            {
                this.Parameters = ibfMeasurementParameters.Parameters;
                this.Results = ibfMeasurementParameters.Results;
                this.ResultsToSynchronize = base.GetResultsConsumedParameter(measurement);
            }
            if (analysisParameters != null)
            {
                this.obwPlot1.Markers = analysisParameters.Markers;
                this.obwPlot1.ReferenceLevel = this.analysisParameters.RFReferenceLevel;

                // The conditions interface receives this measurement's type identifier as its
                // filter before it is handed to the plot.
                IFilteredStatusConditions conditions = analysisParameters.StatusManager.GetFilteredConditionsInterface();
                conditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
                this.obwPlot1.StatusConditions = conditions;
            }
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// Get/set the ParameterSet to use for the View.
        /// </summary>
        public IOBWParameters Parameters
        {
            set
            {
                parameters = value;

                this.obwPlot1.Parameters = value;

                // The vertical axis takes top, bottom, dB per division and power units straight
                // from the scale parameters.
                this.powerVerticalControl1.SetParameters(parameters.Scale.TopOfGraph, parameters.Scale.BottomOfGraph, parameters.Scale.dBPerDiv,
                parameters.PowerUnits, true);

                // Only the frequency offset and frequency scale are supplied to the horizontal
                // axis control. Its other three slots get null.
                this.frequencyHorizontalControl1.SetParameters(null, parameters.Scale.FrequencyOffset, null,
                    parameters.Scale.FrequencyScale, null);

                this.unstackedTECOBWPercent.Parameter = value.PercentPower;
                this.unstackedTECxdB.Parameter = value.xDBLevel;
                this.stringParameterLabelAvg.Parameter = value.AverageText;
                this.tecRBW.Parameter = value.RBW;
                this.tecVBW.SetParameters(value.VideoBandwidth, value.VideoBandwidthEnable);


                // The three notifications are registered first, and Initialize is called only
                // after all Add calls. Selected result drives the radio buttons, max hold drives
                // the Clear button and label, and averaging drives the Clear button.
                this.helper.Add(parameters.SelectedBWResult, new EventHandler(OnSelectedBWResultChanged), true);
                this.helper.Add(parameters.MaxHoldSpectralData, new EventHandler(OnMaxholdChanged), true);
                this.helper.Add(parameters.AverageResults, new EventHandler(OnAverageResultsChanged), true);
                this.helper.Initialize();
                // The control panel is rebuilt from the current analysisParameters each time
                // Parameters is assigned.
                obwControlPanel = new OBWControlPanel(analysisParameters, parameters);               
                
            }
        }

        /// <summary>
        /// Get/set the Measurement to use for plotting and results.
        /// </summary>
        public IOBWResults Results
        {
            set
            {
                // The two bandwidth readouts get their Bandwidth results. The list view is
                // appended, in order, with frequency error, left and right absolute levels, and
                // the two reference powers. The suffix text on the reference powers tells OBW's
                // total power apart from x dB's peak power.
                this.obwPlot1.Results = value;
                this.scalarResultsControlOBW.Result = value.OBW.Bandwidth;
                this.scalarResultsControlxDBBW.Result = value.xDBBW.Bandwidth;
                this.scalarResultListView1.AddResult(value.FrequencyError);
                this.scalarResultListView1.AddResult(value.OBW.LeftLevelAbsolute);
                this.scalarResultListView1.AddResult(value.OBW.RightLevelAbsolute);
                this.scalarResultListView1.AddResult(value.OBW.ReferencePower, " (total power)");
                this.scalarResultListView1.AddResult(value.xDBBW.ReferencePower, " (peak power)");
                this.ResultsTimeWindow.SetSelectedResults(value.Trace);
            }
        }


        /// <summary>
        /// The time window parameter to synchronize when actual time of next
        /// results is selected.
        /// </summary>        
        IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                // The plot and the list view share the same collection parameter, so both follow
                // the same selected result.
                this.obwPlot1.ResultsToSynchronize = value;
                this.scalarResultListView1.ResultsToSynchronize = value;
            }
        }

        /// <summary>
        /// Returns the top-level meas control panel for integration
        /// with RSA platform
        /// </summary>
        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                return obwControlPanel;
            }
        }

        /// <summary>
        /// The user-interface to the measurement's traces
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            get
            {
                return this.parameters.Traces;
            }
        }

        /// <summary>
        /// Gets a reference to the Plot that should be copied.
        /// </summary>
        public Plot ReferencePlot
        {
            get
            {
                return this.obwPlot1;
            }
        }
        #endregion

        #region PrivateMethods
        private void OnSelectedBWResultChanged(object sender, EventArgs e)
        {
            // Only the two known values are handled; any other value leaves the radio buttons as
            // they are. Checking either button changes radioButtonOBW's Checked state, which runs
            // radioButtonOBW_CheckedChanged.
            switch( this.parameters.SelectedBWResult.Value )
            {
                case WhichBandwidthResult.OBW:
                    this.radioButtonOBW.Checked = true;
                    break;
                case WhichBandwidthResult.xdBBW:
                    this.radioButtonxdB.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// This is the only CheckedChanged handler wired. Both radio buttons sit in panelLeft, so
        /// checking one unchecks the other and this handler fires either way. If neither button is
        /// checked, the value falls back to OBW.
        /// </summary>
        private void radioButtonOBW_CheckedChanged(object sender, System.EventArgs e)
        {
            WhichBandwidthResult value = WhichBandwidthResult.OBW;

            if( this.radioButtonOBW.Checked )
            {
                value = WhichBandwidthResult.OBW;
            }
            else if( this.radioButtonxdB.Checked )
            {
                value = WhichBandwidthResult.xdBBW;
            }

            parameters.SelectedBWResult.Value = value;
        }

        private void buttonClear_Click(object sender, System.EventArgs e)
        {
            // Clearing is signalled only by setting the Reset parameter. The button is enabled
            // only while averaging or max hold is on.
            this.parameters.Reset.Value = true;
        }

        private void buttonAutoscale_Click(object sender, System.EventArgs e)
        {
            // Both frequency and vertical autoscale are requested together.
            this.parameters.Scale.FrequencyAutoScale.Value = true;
            this.parameters.Scale.VerticalAutoScale.Value = true; 
        }

        /// <summary>
        /// Max hold affects both the Clear button and the label text. Averaging affects only the
        /// button.
        /// </summary>
        private void OnMaxholdChanged(object sender, EventArgs e)
        {
            this.EnableClearButton();
            this.SetTraceFunctionText();            
        }

        private void OnAverageResultsChanged(object sender, EventArgs e)
        {
            this.EnableClearButton();
        }

        private void EnableClearButton()
        {
            // Example: averaging off and max hold on gives false || true, so the button is
            // enabled. With both off, it is disabled.
            this.buttonClear.Enabled = this.parameters.AverageResults.Value || this.parameters.MaxHoldSpectralData.Value;
        }

        private void SetTraceFunctionText()
        {
            // The label shows "MaxHold" while max hold is on and "Normal" otherwise. Its designer
            // text is "MaxHold" until the first notification.
            if (this.parameters.MaxHoldSpectralData.Value)
            {
                this.labelTraceFunction.Text = "MaxHold";
            }
            else
            {
                this.labelTraceFunction.Text = "Normal";
            }
        }
        

        #endregion

        /// <summary>
        /// A single-entry array, filled once by the static constructor with OBWMeasurement.Info.
        /// Information returns this same array instance on every call.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[1];

        static OBWView()
        {
            s_infos[0] = OBWMeasurement.Info;
        }

        public static IMeasurementViewInformation[] Information
        {
            get
            {
                return s_infos;
            }
        }
    }
}
