/*
 * Binds a WinForms settings panel for channel-power and adjacent-channel measurements to an
 * IACPRParameters object, and keeps the panel in step with that object. The Parameters setter
 * picks the layout. A basic parameter set keeps the fixed-pair Channels tab. An advanced set keeps
 * the tab with main channels, adjacent pairs and the channel table. The IsdbNotifyHelper
 * subscribes handlers to parameter changes, and those handlers show or hide dependent controls.
 * The power-reference combo box and ReferenceChannel are translated both ways: 0 means total power
 * and k means the k-th main channel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

using Zalrotor.RF.Lancer.GPRFAnalysis;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Tabbed settings panel. Control layout comes from InitializeComponent, and data binding comes
    /// from the Parameters setter.
    /// </summary>
    public class ACPRControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        private TabPage tabPageFrequency;
        private TabPage tabPageMeasurementParams;
        private TabPage tabPageBasicChannels;
        private TabPage tabPageAdvancedChannels;
        private TabPage tabPageScale;
        private TabControl tabControl1;
        private Label label1;
        private Label label2;
        private Label label3;
        private NumericEntryControl necNumberOfPairs;
        private NumericEntryControl necChannelSpacing;
        private NumericEntryControl necChannelBandwidth;
        private Label label12;
        private NumericEntryControl necAverages;
        private ComboBox comboBoxPowerReference;
        private Label label14;
        private NumericEntryControl necRRCRolloff;
        private NumericEntryControl necChipRate;
        private ACPRAverageModeControl eecAverageMode;
        private ACPRFilterTypeControl eecChannelFilter;
        private Label labelPowerReference;
        private Label labelRRCRolloff;
        private Label labelChipRate;
        private Label labelAverages;
        private ChannelDefinitionTable cdtAdvanced;
        private ParameterCheckBox pcbCorrectForNoiseFloor;
        private TabPage tabPageDisplay;
        private DisplayUserControl displayUserControl1;
        private PowerVerticalScaleControl powerVerticalScaleControl1;
        private Label labelTimeDomainWarning;
        private Button buttonEditAdjacentPair;
        private Button buttonAddAdjacentPair;
        private Button buttonDeleteAdjacentPair;
        private InactiveMainsListBox checkedListBoxInactiveMains;
        private Label label6;
        private NumericEntryControl necMainCount;
        private NumericEntryControl necMainBandwidth;
        private NumericEntryControl necMainSpacing;
        private GroupBox groupBoxMainChannels;
        private Label label7;
        private Label label8;
        private Label label9;
        private ParameterCheckBox pcbShowPowerLevelsInGraph;
        private GroupBox groupBoxAdjacentPairs;
        private ACPROptimizationControl eecOptimization;
        private Label label10;
        private FreqRBWControl freqRBWControl1;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds the parameter-change subscriptions made in the Parameters setter and is disposed
        /// with the panel.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        /// <summary>
        /// Backing field for Parameters; stays null when the parameterless constructor is used.
        /// </summary>
        private IACPRParameters parameters;

        /// <summary>
        /// Builds the controls only and binds no parameters, so parameters stays null.
        /// </summary>
        public ACPRControlPanel()
        {
            InitializeComponent();
        }

        public ACPRControlPanel(ILancerAnalysisParameters systemParameters, IACPRParameters parameters)
        {
            // InitializeComponent must run before the Parameters setter, because the setter writes
            // into the controls it creates.
            InitializeComponent();

            this.Parameters = parameters;

            // The scale tab is wired outside the setter because it also needs the power units from
            // the system-wide parameters.
            powerVerticalScaleControl1.VerticalResetScaleParameter = parameters.VerticalResetScale;
            powerVerticalScaleControl1.SetPowerVerticalScaling(parameters.TopOfGraph, parameters.BottomOfGraph,
                                                               parameters.VerticalScale, parameters.VerticalAutoScale,
                                                               systemParameters.PowerUnits);

            powerVerticalScaleControl1.HorizontalResetScaleParameter = parameters.FrequencyResetScale;
            powerVerticalScaleControl1.SetHorizParameters(parameters.FrequencyOffset, parameters.FrequencyScale,
                                                          parameters.FrequencyAutoScale);
        }

        protected override void Dispose(bool disposing)
        {
            // The helper and designer components are released only on an explicit Dispose, not
            // from a finalizer.
            if (disposing)
            {
                helper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The base class gets the bound parameter object through this property.
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get { return Parameters; }
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageFrequency = new System.Windows.Forms.TabPage();
            this.freqRBWControl1 = new FreqRBWControl();
            this.tabPageMeasurementParams = new System.Windows.Forms.TabPage();
            this.labelTimeDomainWarning = new System.Windows.Forms.Label();
            this.pcbCorrectForNoiseFloor = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.comboBoxPowerReference = new System.Windows.Forms.ComboBox();
            this.labelPowerReference = new System.Windows.Forms.Label();
            this.necAverages = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelAverages = new System.Windows.Forms.Label();
            this.eecAverageMode = new Zalrotor.RF.Lancer.GPRFAnalysis.ACPR.ACPRAverageModeControl();
            this.label12 = new System.Windows.Forms.Label();
            this.necRRCRolloff = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label14 = new System.Windows.Forms.Label();
            this.labelRRCRolloff = new System.Windows.Forms.Label();
            this.eecChannelFilter = new Zalrotor.RF.Lancer.GPRFAnalysis.ACPR.ACPRFilterTypeControl();
            this.labelChipRate = new System.Windows.Forms.Label();
            this.necChipRate = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.eecOptimization = new Zalrotor.RF.Lancer.GPRFAnalysis.ACPR.ACPROptimizationControl();
            this.label10 = new System.Windows.Forms.Label();
            this.tabPageAdvancedChannels = new System.Windows.Forms.TabPage();
            this.groupBoxAdjacentPairs = new System.Windows.Forms.GroupBox();
            this.buttonDeleteAdjacentPair = new System.Windows.Forms.Button();
            this.buttonEditAdjacentPair = new System.Windows.Forms.Button();
            this.buttonAddAdjacentPair = new System.Windows.Forms.Button();
            this.groupBoxMainChannels = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.necMainCount = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necMainBandwidth = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necMainSpacing = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label6 = new System.Windows.Forms.Label();
            this.checkedListBoxInactiveMains = new Zalrotor.RF.Lancer.GPRFAnalysis.ACPR.InactiveMainsListBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.cdtAdvanced = new Zalrotor.RF.Lancer.GPRFAnalysis.ACPR.ChannelDefinitionTable();
            this.tabPageBasicChannels = new System.Windows.Forms.TabPage();
            this.necNumberOfPairs = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.necChannelSpacing = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necChannelBandwidth = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.powerVerticalScaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.PowerVerticalScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.pcbShowPowerLevelsInGraph = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl();
            this.panelControlArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageFrequency.SuspendLayout();
            this.tabPageMeasurementParams.SuspendLayout();
            this.tabPageAdvancedChannels.SuspendLayout();
            this.groupBoxAdjacentPairs.SuspendLayout();
            this.groupBoxMainChannels.SuspendLayout();
            this.tabPageBasicChannels.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControl1);
            this.labelControlPanelName.Text = "Chan Power && ACPR Settings";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageFrequency);
            this.tabControl1.Controls.Add(this.tabPageMeasurementParams);
            this.tabControl1.Controls.Add(this.tabPageAdvancedChannels);
            this.tabControl1.Controls.Add(this.tabPageBasicChannels);
            this.tabControl1.Controls.Add(this.tabPageScale);
            this.tabControl1.Controls.Add(this.tabPageDisplay);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 8;
            // 
            // tabPageFrequency
            // 
            this.tabPageFrequency.Controls.Add(this.freqRBWControl1);
            this.tabPageFrequency.Location = new System.Drawing.Point(4, 23);
            this.tabPageFrequency.Name = "tabPageFrequency";
            this.tabPageFrequency.Size = new System.Drawing.Size(608, 141);
            this.tabPageFrequency.TabIndex = 0;
            this.tabPageFrequency.Text = "Freq & RBW";
            // 
            // freqRBWControl1
            // 
            this.freqRBWControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.freqRBWControl1.Font = new Font("Tahoma",
                                                 9F,
                                                 FontStyle.Regular,
                                                 GraphicsUnit.Point,
                                                 ((Byte)(0)));
            this.freqRBWControl1.Location = new System.Drawing.Point(0, 0);
            this.freqRBWControl1.Name = "freqRBWControl1";
            this.freqRBWControl1.Size = new System.Drawing.Size(608, 141);
            this.freqRBWControl1.TabIndex = 0;
            // 
            // tabPageMeasurementParams
            // 
            this.tabPageMeasurementParams.Controls.Add(this.labelTimeDomainWarning);
            this.tabPageMeasurementParams.Controls.Add(this.pcbCorrectForNoiseFloor);
            this.tabPageMeasurementParams.Controls.Add(this.comboBoxPowerReference);
            this.tabPageMeasurementParams.Controls.Add(this.labelPowerReference);
            this.tabPageMeasurementParams.Controls.Add(this.necAverages);
            this.tabPageMeasurementParams.Controls.Add(this.labelAverages);
            this.tabPageMeasurementParams.Controls.Add(this.eecAverageMode);
            this.tabPageMeasurementParams.Controls.Add(this.label12);
            this.tabPageMeasurementParams.Controls.Add(this.necRRCRolloff);
            this.tabPageMeasurementParams.Controls.Add(this.label14);
            this.tabPageMeasurementParams.Controls.Add(this.labelRRCRolloff);
            this.tabPageMeasurementParams.Controls.Add(this.eecChannelFilter);
            this.tabPageMeasurementParams.Controls.Add(this.labelChipRate);
            this.tabPageMeasurementParams.Controls.Add(this.necChipRate);
            this.tabPageMeasurementParams.Controls.Add(this.eecOptimization);
            this.tabPageMeasurementParams.Controls.Add(this.label10);
            this.tabPageMeasurementParams.Location = new System.Drawing.Point(4, 23);
            this.tabPageMeasurementParams.Name = "tabPageMeasurementParams";
            this.tabPageMeasurementParams.Size = new System.Drawing.Size(608, 141);
            this.tabPageMeasurementParams.TabIndex = 3;
            this.tabPageMeasurementParams.Text = "Measurement Params";
            // 
            // labelTimeDomainWarning
            // 
            this.labelTimeDomainWarning.Font = new Font("Tahoma",
                                                        9F,
                                                        FontStyle.Italic,
                                                        GraphicsUnit.Point,
                                                        ((Byte)(0)));
            this.labelTimeDomainWarning.ForeColor = Color.DarkRed;
            this.labelTimeDomainWarning.Location = new System.Drawing.Point(72, 40);
            this.labelTimeDomainWarning.Name = "labelTimeDomainWarning";
            this.labelTimeDomainWarning.Size = new System.Drawing.Size(224, 16);
            this.labelTimeDomainWarning.TabIndex = 4;
            this.labelTimeDomainWarning.Text = "Requires triggered synchronous signal";
            // 
            // pcbCorrectForNoiseFloor
            // 
            this.pcbCorrectForNoiseFloor.FlatStyle = FlatStyle.System;
            this.pcbCorrectForNoiseFloor.Location = new System.Drawing.Point(24, 64);
            this.pcbCorrectForNoiseFloor.Name = "pcbCorrectForNoiseFloor";
            this.pcbCorrectForNoiseFloor.Size = new System.Drawing.Size(152, 24);
            this.pcbCorrectForNoiseFloor.TabIndex = 5;
            this.pcbCorrectForNoiseFloor.Text = "Correct for Noise Floor";
            // 
            // comboBoxPowerReference
            // 
            this.comboBoxPowerReference.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxPowerReference.Location = new System.Drawing.Point(216, 112);
            this.comboBoxPowerReference.Name = "comboBoxPowerReference";
            this.comboBoxPowerReference.Size = new System.Drawing.Size(152, 22);
            this.comboBoxPowerReference.TabIndex = 9;
            this.comboBoxPowerReference.SelectedIndexChanged +=
                new EventHandler(this.comboBoxPowerReference_SelectedIndexChanged);
            // 
            // labelPowerReference
            // 
            this.labelPowerReference.Location = new System.Drawing.Point(216, 96);
            this.labelPowerReference.Name = "labelPowerReference";
            this.labelPowerReference.Size = new System.Drawing.Size(112, 16);
            this.labelPowerReference.TabIndex = 8;
            this.labelPowerReference.Text = "Power Reference:";
            // 
            // necAverages
            // 
            this.necAverages.Location = new System.Drawing.Point(264, 16);
            this.necAverages.Name = "necAverages";
            this.necAverages.Size = new System.Drawing.Size(56, 22);
            this.necAverages.TabIndex = 3;
            this.necAverages.TabStop = false;
            // 
            // labelAverages
            // 
            this.labelAverages.Location = new System.Drawing.Point(204, 16);
            this.labelAverages.Name = "labelAverages";
            this.labelAverages.Size = new System.Drawing.Size(56, 24);
            this.labelAverages.TabIndex = 2;
            this.labelAverages.Text = "Number:";
            this.labelAverages.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // eecAverageMode
            // 
            this.eecAverageMode.AbbreviatedNames = false;
            this.eecAverageMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.eecAverageMode.Location = new System.Drawing.Point(72, 16);
            this.eecAverageMode.Name = "eecAverageMode";
            this.eecAverageMode.Size = new System.Drawing.Size(128, 22);
            this.eecAverageMode.TabIndex = 1;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(8, 16);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(56, 24);
            this.label12.TabIndex = 0;
            this.label12.Text = "Average:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necRRCRolloff
            // 
            this.necRRCRolloff.Location = new System.Drawing.Point(504, 64);
            this.necRRCRolloff.Name = "necRRCRolloff";
            this.necRRCRolloff.Size = new System.Drawing.Size(80, 22);
            this.necRRCRolloff.TabIndex = 13;
            this.necRRCRolloff.TabStop = false;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(344, 19);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(96, 16);
            this.label14.TabIndex = 10;
            this.label14.Text = "Channel Filter:";
            this.label14.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelRRCRolloff
            // 
            this.labelRRCRolloff.Location = new System.Drawing.Point(392, 64);
            this.labelRRCRolloff.Name = "labelRRCRolloff";
            this.labelRRCRolloff.Size = new System.Drawing.Size(104, 24);
            this.labelRRCRolloff.TabIndex = 12;
            this.labelRRCRolloff.Text = "Filter Parameter:";
            this.labelRRCRolloff.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // eecChannelFilter
            // 
            this.eecChannelFilter.AbbreviatedNames = false;
            this.eecChannelFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.eecChannelFilter.Location = new System.Drawing.Point(448, 16);
            this.eecChannelFilter.Name = "eecChannelFilter";
            this.eecChannelFilter.Size = new System.Drawing.Size(136, 22);
            this.eecChannelFilter.TabIndex = 11;
            // 
            // labelChipRate
            // 
            this.labelChipRate.Location = new System.Drawing.Point(416, 112);
            this.labelChipRate.Name = "labelChipRate";
            this.labelChipRate.Size = new System.Drawing.Size(80, 24);
            this.labelChipRate.TabIndex = 14;
            this.labelChipRate.Text = "Chip Rate:";
            this.labelChipRate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necChipRate
            // 
            this.necChipRate.Location = new System.Drawing.Point(504, 112);
            this.necChipRate.Name = "necChipRate";
            this.necChipRate.Size = new System.Drawing.Size(80, 22);
            this.necChipRate.TabIndex = 15;
            this.necChipRate.TabStop = false;
            // 
            // eecOptimization
            // 
            this.eecOptimization.AbbreviatedNames = false;
            this.eecOptimization.DropDownStyle = ComboBoxStyle.DropDownList;
            this.eecOptimization.Location = new System.Drawing.Point(24, 112);
            this.eecOptimization.Name = "eecOptimization";
            this.eecOptimization.Size = new System.Drawing.Size(152, 22);
            this.eecOptimization.TabIndex = 7;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(24, 96);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(112, 16);
            this.label10.TabIndex = 6;
            this.label10.Text = "Optimization:";
            // 
            // tabPageAdvancedChannels
            // 
            this.tabPageAdvancedChannels.Controls.Add(this.groupBoxAdjacentPairs);
            this.tabPageAdvancedChannels.Controls.Add(this.groupBoxMainChannels);
            this.tabPageAdvancedChannels.Controls.Add(this.cdtAdvanced);
            this.tabPageAdvancedChannels.Location = new System.Drawing.Point(4, 23);
            this.tabPageAdvancedChannels.Name = "tabPageAdvancedChannels";
            this.tabPageAdvancedChannels.Size = new System.Drawing.Size(608, 141);
            this.tabPageAdvancedChannels.TabIndex = 6;
            this.tabPageAdvancedChannels.Text = "Channels";
            // 
            // groupBoxAdjacentPairs
            // 
            this.groupBoxAdjacentPairs.Controls.Add(this.buttonDeleteAdjacentPair);
            this.groupBoxAdjacentPairs.Controls.Add(this.buttonEditAdjacentPair);
            this.groupBoxAdjacentPairs.Controls.Add(this.buttonAddAdjacentPair);
            this.groupBoxAdjacentPairs.FlatStyle = FlatStyle.System;
            this.groupBoxAdjacentPairs.Location = new System.Drawing.Point(256, 4);
            this.groupBoxAdjacentPairs.Name = "groupBoxAdjacentPairs";
            this.groupBoxAdjacentPairs.Size = new System.Drawing.Size(80, 132);
            this.groupBoxAdjacentPairs.TabIndex = 9;
            this.groupBoxAdjacentPairs.TabStop = false;
            this.groupBoxAdjacentPairs.Text = "Adj Chans";
            // 
            // buttonDeleteAdjacentPair
            // 
            this.buttonDeleteAdjacentPair.FlatStyle = FlatStyle.System;
            this.buttonDeleteAdjacentPair.Location = new System.Drawing.Point(8, 96);
            this.buttonDeleteAdjacentPair.Name = "buttonDeleteAdjacentPair";
            this.buttonDeleteAdjacentPair.Size = new System.Drawing.Size(64, 24);
            this.buttonDeleteAdjacentPair.TabIndex = 12;
            this.buttonDeleteAdjacentPair.Text = "Delete";
            this.buttonDeleteAdjacentPair.Click += new EventHandler(this.buttonDeleteAdjacentPair_Click);
            // 
            // buttonEditAdjacentPair
            // 
            this.buttonEditAdjacentPair.FlatStyle = FlatStyle.System;
            this.buttonEditAdjacentPair.Location = new System.Drawing.Point(8, 60);
            this.buttonEditAdjacentPair.Name = "buttonEditAdjacentPair";
            this.buttonEditAdjacentPair.Size = new System.Drawing.Size(64, 24);
            this.buttonEditAdjacentPair.TabIndex = 11;
            this.buttonEditAdjacentPair.Text = "Edit...";
            this.buttonEditAdjacentPair.Click += new EventHandler(this.buttonEditAdjacentPair_Click);
            // 
            // buttonAddAdjacentPair
            // 
            this.buttonAddAdjacentPair.FlatStyle = FlatStyle.System;
            this.buttonAddAdjacentPair.Location = new System.Drawing.Point(8, 24);
            this.buttonAddAdjacentPair.Name = "buttonAddAdjacentPair";
            this.buttonAddAdjacentPair.Size = new System.Drawing.Size(64, 24);
            this.buttonAddAdjacentPair.TabIndex = 10;
            this.buttonAddAdjacentPair.Text = "Add...";
            this.buttonAddAdjacentPair.Click += new EventHandler(this.buttonAddAdjacent_Click);
            // 
            // groupBoxMainChannels
            // 
            this.groupBoxMainChannels.Controls.Add(this.label7);
            this.groupBoxMainChannels.Controls.Add(this.necMainCount);
            this.groupBoxMainChannels.Controls.Add(this.necMainBandwidth);
            this.groupBoxMainChannels.Controls.Add(this.necMainSpacing);
            this.groupBoxMainChannels.Controls.Add(this.label6);
            this.groupBoxMainChannels.Controls.Add(this.checkedListBoxInactiveMains);
            this.groupBoxMainChannels.Controls.Add(this.label8);
            this.groupBoxMainChannels.Controls.Add(this.label9);
            this.groupBoxMainChannels.FlatStyle = FlatStyle.System;
            this.groupBoxMainChannels.Location = new System.Drawing.Point(8, 4);
            this.groupBoxMainChannels.Name = "groupBoxMainChannels";
            this.groupBoxMainChannels.Size = new System.Drawing.Size(240, 132);
            this.groupBoxMainChannels.TabIndex = 0;
            this.groupBoxMainChannels.TabStop = false;
            this.groupBoxMainChannels.Text = "Main Channels";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(4, 24);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(56, 23);
            this.label7.TabIndex = 1;
            this.label7.Text = "Number:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necMainCount
            // 
            this.necMainCount.Location = new System.Drawing.Point(64, 24);
            this.necMainCount.Name = "necMainCount";
            this.necMainCount.Size = new System.Drawing.Size(80, 22);
            this.necMainCount.TabIndex = 2;
            this.necMainCount.TabStop = false;
            // 
            // necMainBandwidth
            // 
            this.necMainBandwidth.Location = new System.Drawing.Point(64, 62);
            this.necMainBandwidth.Name = "necMainBandwidth";
            this.necMainBandwidth.Size = new System.Drawing.Size(80, 22);
            this.necMainBandwidth.TabIndex = 4;
            this.necMainBandwidth.TabStop = false;
            // 
            // necMainSpacing
            // 
            this.necMainSpacing.Location = new System.Drawing.Point(64, 100);
            this.necMainSpacing.Name = "necMainSpacing";
            this.necMainSpacing.Size = new System.Drawing.Size(80, 22);
            this.necMainSpacing.TabIndex = 6;
            this.necMainSpacing.TabStop = false;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(156, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(64, 16);
            this.label6.TabIndex = 7;
            this.label6.Text = "Inactive";
            // 
            // checkedListBoxInactiveMains
            // 
            this.checkedListBoxInactiveMains.CheckOnClick = true;
            this.checkedListBoxInactiveMains.Location = new System.Drawing.Point(156, 32);
            this.checkedListBoxInactiveMains.Name = "checkedListBoxInactiveMains";
            this.checkedListBoxInactiveMains.Size = new System.Drawing.Size(76, 89);
            this.checkedListBoxInactiveMains.TabIndex = 8;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(4, 62);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(56, 23);
            this.label8.TabIndex = 3;
            this.label8.Text = "BW:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(4, 100);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(56, 23);
            this.label9.TabIndex = 5;
            this.label9.Text = "Spacing:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cdtAdvanced
            // 
            this.cdtAdvanced.FullRowSelect = true;
            this.cdtAdvanced.HideSelection = false;
            this.cdtAdvanced.Location = new System.Drawing.Point(344, 8);
            this.cdtAdvanced.Name = "cdtAdvanced";
            this.cdtAdvanced.Size = new System.Drawing.Size(256, 128);
            this.cdtAdvanced.TabIndex = 13;
            this.cdtAdvanced.UseCompatibleStateImageBehavior = false;
            this.cdtAdvanced.View = System.Windows.Forms.View.Details;
            this.cdtAdvanced.SelectedIndexChanged += new EventHandler(this.cdtAdvanced_SelectedIndexChanged);
            // 
            // tabPageBasicChannels
            // 
            this.tabPageBasicChannels.Controls.Add(this.necNumberOfPairs);
            this.tabPageBasicChannels.Controls.Add(this.label1);
            this.tabPageBasicChannels.Controls.Add(this.label2);
            this.tabPageBasicChannels.Controls.Add(this.label3);
            this.tabPageBasicChannels.Controls.Add(this.necChannelSpacing);
            this.tabPageBasicChannels.Controls.Add(this.necChannelBandwidth);
            this.tabPageBasicChannels.Location = new System.Drawing.Point(4, 23);
            this.tabPageBasicChannels.Name = "tabPageBasicChannels";
            this.tabPageBasicChannels.Size = new System.Drawing.Size(608, 141);
            this.tabPageBasicChannels.TabIndex = 2;
            this.tabPageBasicChannels.Text = "Channels";
            // 
            // necNumberOfPairs
            // 
            this.necNumberOfPairs.Location = new System.Drawing.Point(280, 24);
            this.necNumberOfPairs.Name = "necNumberOfPairs";
            this.necNumberOfPairs.Size = new System.Drawing.Size(48, 22);
            this.necNumberOfPairs.TabIndex = 1;
            this.necNumberOfPairs.TabStop = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(112, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(160, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "Number of adjacent pairs: ";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(112, 104);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(160, 24);
            this.label2.TabIndex = 4;
            this.label2.Text = "Channel Spacing: ";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(112, 64);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(160, 24);
            this.label3.TabIndex = 2;
            this.label3.Text = "Channel Bandwidth: ";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necChannelSpacing
            // 
            this.necChannelSpacing.Location = new System.Drawing.Point(280, 104);
            this.necChannelSpacing.Name = "necChannelSpacing";
            this.necChannelSpacing.Size = new System.Drawing.Size(96, 22);
            this.necChannelSpacing.TabIndex = 5;
            this.necChannelSpacing.TabStop = false;
            // 
            // necChannelBandwidth
            // 
            this.necChannelBandwidth.Location = new System.Drawing.Point(280, 64);
            this.necChannelBandwidth.Name = "necChannelBandwidth";
            this.necChannelBandwidth.Size = new System.Drawing.Size(96, 22);
            this.necChannelBandwidth.TabIndex = 3;
            this.necChannelBandwidth.TabStop = false;
            // 
            // tabPageScale
            // 
            this.tabPageScale.Controls.Add(this.powerVerticalScaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 5;
            this.tabPageScale.Text = "Scale";
            // 
            // powerVerticalScaleControl1
            // 
            this.powerVerticalScaleControl1.Anchor =
                ((AnchorStyles)
                 ((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)
                  | AnchorStyles.Right)));
            this.powerVerticalScaleControl1.Font = new Font("Tahoma",
                                                            9F,
                                                            FontStyle.Regular,
                                                            GraphicsUnit.Point,
                                                            ((Byte)(0)));
            this.powerVerticalScaleControl1.Location = new System.Drawing.Point(0, 0);
            this.powerVerticalScaleControl1.Name = "powerVerticalScaleControl1";
            this.powerVerticalScaleControl1.Size = new System.Drawing.Size(624, 144);
            this.powerVerticalScaleControl1.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.pcbShowPowerLevelsInGraph);
            this.tabPageDisplay.Controls.Add(this.displayUserControl1);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 7;
            this.tabPageDisplay.Text = "Prefs";
            // 
            // pcbShowPowerLevelsInGraph
            // 
            this.pcbShowPowerLevelsInGraph.FlatStyle = FlatStyle.System;
            this.pcbShowPowerLevelsInGraph.Location = new System.Drawing.Point(207, 96);
            this.pcbShowPowerLevelsInGraph.Name = "pcbShowPowerLevelsInGraph";
            this.pcbShowPowerLevelsInGraph.Size = new System.Drawing.Size(224, 24);
            this.pcbShowPowerLevelsInGraph.TabIndex = 1;
            this.pcbShowPowerLevelsInGraph.Text = "Show power levels in graph";
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.Font = new Font("Tahoma",
                                                     9F,
                                                     FontStyle.Regular,
                                                     GraphicsUnit.Point,
                                                     ((Byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(608, 152);
            this.displayUserControl1.TabIndex = 0;
            // 
            // ACPRControlPanel
            // 
            this.Name = "ACPRControlPanel";
            this.PanelName = "Chan Power && ACPR Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageFrequency.ResumeLayout(false);
            this.tabPageMeasurementParams.ResumeLayout(false);
            this.tabPageMeasurementParams.PerformLayout();
            this.tabPageAdvancedChannels.ResumeLayout(false);
            this.groupBoxAdjacentPairs.ResumeLayout(false);
            this.groupBoxMainChannels.ResumeLayout(false);
            this.groupBoxMainChannels.PerformLayout();
            this.tabPageBasicChannels.ResumeLayout(false);
            this.tabPageBasicChannels.PerformLayout();
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Setting this binds every control and registers the change handlers, so it should be set
        /// once per panel; the handlers are added to the helper each time it runs.
        /// </summary>
        private IACPRParameters Parameters
        {
            set
            {
                parameters = value;

                // The runtime type of the parameters decides the layout: basic sets get the fixed
                // adjacent-pair controls, and everything else is treated as advanced.
                if (parameters is IBasicACPRParameters)
                {
                    IBasicACPRParameters p = parameters as IBasicACPRParameters;
                    necNumberOfPairs.Parameter = p.NumberOfPairs;
                    necChannelSpacing.Parameter = p.ChannelSpacing;
                    necChannelBandwidth.Parameter = p.ChannelBandwidth;
                    // Both channel tabs are titled "Channels", so exactly one of them is removed
                    // and disposed to leave a single Channels tab.
                    tabControl1.TabPages.Remove(tabPageAdvancedChannels);
                    tabPageAdvancedChannels.Dispose();
                    // With a basic set there is no per-main-channel choice, so the power reference
                    // selector is hidden.
                    labelPowerReference.Visible = false;
                    comboBoxPowerReference.Visible = false;
                    PanelName = "Chan Power && ACPR Settings";
                }
                else
                {
                    // A set that is not basic must implement IAdvancedACPRParameters, because p is
                    // used without a null check.
                    IAdvancedACPRParameters p = parameters as IAdvancedACPRParameters;
                    necMainCount.Parameter = p.MainCount;
                    necMainBandwidth.Parameter = p.MainBandwidth;
                    necMainSpacing.Parameter = p.MainSpacing;
                    // The inactive-mains list and the channel table both read directly from the
                    // same advanced parameter object.
                    checkedListBoxInactiveMains.Parameters = p;
                    cdtAdvanced.Parameters = p;
                    EnableAdvancedControls();
                    // A change in the main channel count rebuilds the power reference choices.
                    helper.Add(p.MainCount, "ValueChanged", MainCount_ValueChanged, true);
                    tabControl1.TabPages.Remove(tabPageBasicChannels);
                    tabPageBasicChannels.Dispose();
                    PanelName = "MCPR Settings";
                }

                // The bindings below are common to both layouts.
                freqRBWControl1.CenterFreqParameter = parameters.CenterFrequency;
                freqRBWControl1.CenterFreqStepParameter = parameters.StepSize;
                freqRBWControl1.RBWParameter = parameters.RBW;
                freqRBWControl1.SetVideoBandwidthParameter(parameters.VideoBandwidthEnable, parameters.VideoBandwidth);

                eecAverageMode.Parameter = parameters.AverageMode;
                necAverages.Parameter = parameters.Averages;
                pcbCorrectForNoiseFloor.Parameter = parameters.CorrectForNoiseFloor;

                eecOptimization.Parameter = parameters.Optimization;
                eecChannelFilter.Parameter = parameters.ChannelFilter;
                necRRCRolloff.Parameter = parameters.RRCRolloff;

                necChipRate.Parameter = parameters.ChipRate;

                displayUserControl1.GraphParameters = parameters.Graph;
                pcbShowPowerLevelsInGraph.Parameter = parameters.Graph.ShowPowerLevelsInGraph;

                // All handlers are registered before helper.Initialize is called.
                helper.Add(parameters.ReferenceChannel, ReferenceChannel_ValueChanged, true);
                helper.Add(parameters.AverageMode, AverageMode_ValueChanged, true);
                helper.Add(parameters.ChannelFilter, ChannelFilter_ValueChanged, true);
                helper.Initialize();
            }

            get
            {
                return parameters;
            }
        }

        #region IControlPanelWithTracesTab Members

        /// <summary>
        /// The measurement-parameters tab is the one treated as the traces tab.
        /// </summary>
        public void ShowTraceTab()
        {
            tabControl1.SelectedTab = tabPageMeasurementParams;
        }

        #endregion

        /// <summary>
        /// The Averages count is hidden when averaging is Off. TimeDomain shows the
        /// triggered-signal warning and disables noise-floor correction, so those two are never
        /// active together.
        /// </summary>
        private void AverageMode_ValueChanged(object sender, EventArgs e)
        {
            bool showAverages = parameters.AverageMode.Value != ACPRAverageMode.Off;
            labelAverages.Visible = showAverages;
            necAverages.Visible = showAverages;

            bool showTimeDomainHelp = parameters.AverageMode.Value == ACPRAverageMode.TimeDomain;
            labelTimeDomainWarning.Visible = showTimeDomainHelp;
            pcbCorrectForNoiseFloor.Enabled = !showTimeDomainHelp;
        }

        /// <summary>
        /// Only RootRaisedCosine uses the rolloff and chip rate, so both label-and-entry pairs are
        /// hidden for any other filter type.
        /// </summary>
        private void ChannelFilter_ValueChanged(object sender, EventArgs e)
        {
            bool showFilterParameter = parameters.ChannelFilter.Value == ACPRFilterType.RootRaisedCosine;

            labelRRCRolloff.Visible = showFilterParameter;
            necRRCRolloff.Visible = showFilterParameter;
            labelChipRate.Visible = showFilterParameter;
            necChipRate.Visible = showFilterParameter;
        }

        /// <summary>
        /// Adds a pair with fixed starting values of 5 MHz spacing and 3.84 MHz bandwidth. It then
        /// opens the edit dialog on the new pair, found by the name AddAdjacentPair returned.
        /// </summary>
        private void buttonAddAdjacent_Click(object sender, EventArgs e)
        {
            IAdvancedACPRParameters p = Parameters as IAdvancedACPRParameters;

            double spacing = 5 * 1e+6;
            double bandwidth = 3.84 * 1e+6;   // 3.84 MHZ

            string name = p.AddAdjacentPair(spacing, bandwidth);
            IACPRChannelParameters channelParameters = p.FindAdjacentPair(name);

            using (EditChannelParametersForm dlg = new EditChannelParametersForm(channelParameters))
            {
                // Modal and owned by the top-level window; the using block disposes the dialog
                // after it closes.
                dlg.ShowDialog(TopLevelControl);
            }
        }

        /// <summary>
        /// Does nothing unless exactly one table row is selected.
        /// </summary>
        private void buttonEditAdjacentPair_Click(object sender, EventArgs e)
        {
            string name = SelectedChannelName;
            if (name == null)
            {
                return;
            }

            IAdvancedACPRParameters p = Parameters as IAdvancedACPRParameters;
            IACPRChannelParameters channelParameters = p.FindAdjacentPair(name);

            using (EditChannelParametersForm dlg = new EditChannelParametersForm(channelParameters))
            {
                dlg.ShowDialog(TopLevelControl);
            }
        }

        /// <summary>
        /// Deletes the selected pair by name; it needs exactly one selected row.
        /// </summary>
        private void buttonDeleteAdjacentPair_Click(object sender, EventArgs e)
        {
            string name = SelectedChannelName;
            if (name == null)
            {
                return;
            }

            IAdvancedACPRParameters p = Parameters as IAdvancedACPRParameters;
            p.DeleteAdjacentPair(name);
        }

        /// <summary>
        /// Returns the first-column text of the single selected row, which serves as the channel
        /// name. Returns null for zero or several selected rows.
        /// </summary>
        private string SelectedChannelName
        {
            get
            {
                ListView.SelectedListViewItemCollection items = cdtAdvanced.SelectedItems;
                if (items.Count != 1)
                {
                    return null;
                }

                return items[0].Text;
            }
        }

        private void cdtAdvanced_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableAdvancedControls();
        }

        /// <summary>
        /// Table rows are treated as main channels for indices below MainCount and adjacent pairs
        /// from there on. For example, with MainCount 2, selecting row 1 disables Edit and Delete,
        /// while selecting row 2 enables them.
        /// </summary>
        private void EnableAdvancedControls()
        {
            IAdvancedACPRParameters acp = parameters as IAdvancedACPRParameters;
            // MainCount is a floating-point parameter, so it is rounded to get a whole channel
            // count.
            int n = (int) Math.Round(acp.MainCount.Value);

            int selected = cdtAdvanced.SelectedItems.Count;
            int index = selected > 0 ? cdtAdvanced.SelectedIndices[0] : -1;

            bool enabled = selected > 0 && index >= n;

            buttonEditAdjacentPair.Enabled = enabled;
            buttonDeleteAdjacentPair.Enabled = enabled;
        }

        /// <summary>
        /// Turns the combo selection into ReferenceChannel: 0 for total power, or a 1-based main
        /// channel number found by matching the item text against the main channel descriptions.
        /// </summary>
        private void comboBoxPowerReference_SelectedIndexChanged(object sender, EventArgs e)
        {
            int i = comboBoxPowerReference.SelectedIndex;

            // Index 0 is now always "Total".
            if (i == 0)
            {
                parameters.ReferenceChannel.Value = 0d;
                return;
            }

            string name = comboBoxPowerReference.Text;
            IAdvancedACPRParameters acp = parameters as IAdvancedACPRParameters;
            if (acp != null)
            {
                int n = (int) Math.Round(acp.MainCount.Value);
                for (i = 0; i < n; i++)
                {
                    string s, r;
                    acp.GetMainChannelDescription(i, out s, out r);
                    if (s == name)
                    {
                        // Stored 1-based so that 0 stays free for "Total"; for example, the second
                        // main channel (i = 1) is stored as 2.
                        parameters.ReferenceChannel.Value = i + 1;
                        return;
                    }
                }
            }
        }

        private void ReferenceChannel_ValueChanged(object sender, EventArgs e)
        {
            ShowReferenceChannel();
        }

        private void MainCount_ValueChanged(object sender, EventArgs e)
        {
            UpdateReferenceCandidates();
        }

        /// <summary>
        /// Rebuilds the choices as "Total" first, then every main channel in collection order. This
        /// order keeps combo index k in line with ReferenceChannel value k.
        /// </summary>
        private void UpdateReferenceCandidates()
        {
            comboBoxPowerReference.Items.Clear();

            comboBoxPowerReference.Items.Add("Total (active channels)");

            IACPRChannelParameters[] channelParametersCollection = Parameters.ChannelParametersCollection.ChannelParameters;
            foreach (IACPRChannelParameters channel in channelParametersCollection) {
                if (channel.IsMain) {
                    comboBoxPowerReference.Items.Add(channel.Name);
                }
            }

            // Clearing the items drops the selection, so the current reference is selected again.
            ShowReferenceChannel();
        }

        /// <summary>
        /// Reverse mapping of the combo handler. Value 0 selects index 0; value k selects the item
        /// whose text equals main channel k-1's description.
        /// </summary>
        private void ShowReferenceChannel()
        {
            // Before the list has been built there is nothing to select.
            if (comboBoxPowerReference.Items.Count == 0)
            {
                return;
            }

            int i = (int) Math.Round(parameters.ReferenceChannel.Value);
            if (i == 0)
            {
                comboBoxPowerReference.SelectedIndex = 0;
                return;
            }

            IAdvancedACPRParameters acp = parameters as IAdvancedACPRParameters;
            if (acp != null)
            {
                string s, r;
                acp.GetMainChannelDescription(i - 1, out s, out r);
                // Selecting by string leaves the combo unchanged if no item has that text.
                comboBoxPowerReference.SelectedItem = s;
            }
        }
    }
}
