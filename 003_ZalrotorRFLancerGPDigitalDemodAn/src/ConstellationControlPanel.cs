/*
 * Builds the constellation settings panel: a tab control holding modulation, advanced, find,
 * analysis-time, trace and display sub-controls, each bound in the constructor to the parameter
 * objects passed in. The trace tab's two radio buttons and the ConstellationDrawing parameter are
 * kept in step both ways: the parameter's change handler checks a button, and the buttons' shared
 * handler writes the parameter. The notify helper is owned by m_disposables, so the panel's
 * disposal releases it.
 */
#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

#endregion


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
/// <summary>
/// UI controls for Constellation analysis.
/// </summary>
public class ConstellationControlPanel : GPDemodControlPanel
{
    private System.Windows.Forms.TabControl tabControlConstellationAnalysisSettings;
    private System.Windows.Forms.TabPage tabPageTrace;
    private System.Windows.Forms.Label label1;
    private GPPointsPerSymbolControl pointsPerSymbolControl1;
    private System.Windows.Forms.RadioButton radioButton2;
    private System.Windows.Forms.RadioButton radioButton1;
    private System.Windows.Forms.TabPage tabPageDisplay;
    private GPDemodDisplayControl gpDemodDispCtrl;
    private System.Windows.Forms.TabPage tabPageModulation;
    private ModulationControl modulationControl1;
    private System.Windows.Forms.TabPage tabPageAdvancedParams;
    private AdvancedParamsControl advancedParamsControl1;
    private System.Windows.Forms.TabPage tabPageAnalysisTime;
    private AnalysisTimeControl analysisTimeControl1;
    private System.Windows.Forms.TabPage tabPageFind;
    private FindControl findControl1;
    private System.ComponentModel.Container components;
    /// <summary>
    /// Owns helpers created in the parameterised constructor and is disposed with the panel.
    /// </summary>
    private DisposableContainer m_disposables = new DisposableContainer();

	/// <summary>
	/// Builds the controls only; no parameters are bound and no notify helper is created.
	/// </summary>
	public ConstellationControlPanel()
    {
        InitializeComponent();
	}

    public ConstellationControlPanel(IGPDigitalDemodParameters analysisParams,
        IConstellationParameters constellationParams,
        ILancerAnalysisParameters systemParameters)
        : base(analysisParams)
    {
        InitializeComponent();
        
        // Adding the helper to m_disposables ties its lifetime to this panel's Dispose.
        m_disposables.Add(notifyHelper = new IsdbNotifyHelper());

        // ConstellationDrawing_ValueChanged reads this field, so it is assigned before that
        // handler is registered below.
        this.constellationParams = constellationParams;

        modulationControl1.SetParameters(analysisParams, systemParameters);
        advancedParamsControl1.SetParameters(analysisParams);
        findControl1.SetParameters(analysisParams);

        analysisTimeControl1.SetParameters(systemParameters, analysisParams.TimeUnits,
            analysisParams.AnalysisLengthRequested, analysisParams.AnalysisLengthActual);

        // Trace tab
        pointsPerSymbolControl1.Parameter = analysisParams.PointsPerSymbol;

        // Display tab
        gpDemodDispCtrl.GraphParameters = constellationParams.Graph;
        gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;



        // register the notify handler
        notifyHelper.Add(constellationParams.TraceSettings.ConstellationTrace.ConstellationDrawing,
            ConstellationDrawing_ValueChanged, true);


        // Called only after every handler has been added to the helper.
        notifyHelper.Initialize();
    }

    protected override void Dispose( bool disposing )
    {
        if( disposing )
        {
            if (components != null) 
            {
                components.Dispose();
            }
            // Released only on an explicit dispose, together with the designer components.
            m_disposables.Dispose();
        }
        base.Dispose( disposing );
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.tabControlConstellationAnalysisSettings = new System.Windows.Forms.TabControl();
        this.tabPageModulation = new System.Windows.Forms.TabPage();
        this.modulationControl1 = new ModulationControl();
        this.tabPageAdvancedParams = new System.Windows.Forms.TabPage();
        this.advancedParamsControl1 = new AdvancedParamsControl();
        this.tabPageFind = new System.Windows.Forms.TabPage();
        this.findControl1 = new FindControl();
        this.tabPageAnalysisTime = new System.Windows.Forms.TabPage();
        this.analysisTimeControl1 = new Zalrotor.RF.RSA.HI.AnalysisTimeControl();
        this.tabPageTrace = new System.Windows.Forms.TabPage();
        this.pointsPerSymbolControl1 = new GPPointsPerSymbolControl();
        this.label1 = new System.Windows.Forms.Label();
        this.radioButton1 = new System.Windows.Forms.RadioButton();
        this.radioButton2 = new System.Windows.Forms.RadioButton();
        this.tabPageDisplay = new System.Windows.Forms.TabPage();
        this.gpDemodDispCtrl = new GPDemodDisplayControl();
        this.panelControlArea.SuspendLayout();
        this.tabControlConstellationAnalysisSettings.SuspendLayout();
        this.tabPageModulation.SuspendLayout();
        this.tabPageAdvancedParams.SuspendLayout();
        this.tabPageFind.SuspendLayout();
        this.tabPageAnalysisTime.SuspendLayout();
        this.tabPageTrace.SuspendLayout();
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
        this.panelControlArea.Controls.Add(this.tabControlConstellationAnalysisSettings);
        this.panelControlArea.Name = "panelControlArea";
        // 
        // labelControlPanelName
        // 
        this.labelControlPanelName.Name = "labelControlPanelName";
        this.labelControlPanelName.Text = "Constellation Settings";
        // 
        // tabControlConstellationAnalysisSettings
        // 
        this.tabControlConstellationAnalysisSettings.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                                               this.tabPageModulation,
                                                                                                               this.tabPageAdvancedParams,
                                                                                                               this.tabPageFind,
                                                                                                               this.tabPageAnalysisTime,
                                                                                                               this.tabPageTrace,
                                                                                                               this.tabPageDisplay});
        this.tabControlConstellationAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabControlConstellationAnalysisSettings.Location = new System.Drawing.Point(0, 0);
        this.tabControlConstellationAnalysisSettings.Name = "tabControlConstellationAnalysisSettings";
        this.tabControlConstellationAnalysisSettings.SelectedIndex = 0;
        this.tabControlConstellationAnalysisSettings.Size = new System.Drawing.Size(616, 168);
        this.tabControlConstellationAnalysisSettings.TabIndex = 8;
        // 
        // tabPageModulation
        // 
        this.tabPageModulation.Controls.Add(this.modulationControl1);
        this.tabPageModulation.Location = new System.Drawing.Point(4, 23);
        this.tabPageModulation.Name = "tabPageModulation";
        this.tabPageModulation.Size = new System.Drawing.Size(608, 141);
        this.tabPageModulation.TabIndex = 3;
        this.tabPageModulation.Text = "Modulation";
        // 
        // modulationControl1
        // 
        this.modulationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.modulationControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
        this.modulationControl1.Location = new System.Drawing.Point(0, 0);
        this.modulationControl1.Name = "modulationControl1";
        this.modulationControl1.Size = new System.Drawing.Size(608, 141);
        this.modulationControl1.TabIndex = 0;
        // 
        // tabPageAdvancedParams
        // 
        this.tabPageAdvancedParams.Controls.Add(this.advancedParamsControl1);
        this.tabPageAdvancedParams.Location = new System.Drawing.Point(4, 23);
        this.tabPageAdvancedParams.Name = "tabPageAdvancedParams";
        this.tabPageAdvancedParams.Size = new System.Drawing.Size(608, 141);
        this.tabPageAdvancedParams.TabIndex = 4;
        this.tabPageAdvancedParams.Text = "Advanced Params";
        // 
        // advancedParamsControl1
        // 
        this.advancedParamsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.advancedParamsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
        this.advancedParamsControl1.Location = new System.Drawing.Point(0, 0);
        this.advancedParamsControl1.Name = "advancedParamsControl1";
        this.advancedParamsControl1.Size = new System.Drawing.Size(608, 141);
        this.advancedParamsControl1.TabIndex = 0;
        // 
        // tabPageFind
        // 
        this.tabPageFind.Controls.Add(this.findControl1);
        this.tabPageFind.Location = new System.Drawing.Point(4, 23);
        this.tabPageFind.Name = "tabPageFind";
        this.tabPageFind.Size = new System.Drawing.Size(608, 141);
        this.tabPageFind.TabIndex = 6;
        this.tabPageFind.Text = "Find";
        // 
        // findControl1
        // 
        this.findControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.findControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
        this.findControl1.Location = new System.Drawing.Point(0, 0);
        this.findControl1.Name = "findControl1";
        this.findControl1.Size = new System.Drawing.Size(608, 141);
        this.findControl1.TabIndex = 0;
        // 
        // tabPageAnalysisTime
        // 
        this.tabPageAnalysisTime.Controls.Add(this.analysisTimeControl1);
        this.tabPageAnalysisTime.Location = new System.Drawing.Point(4, 23);
        this.tabPageAnalysisTime.Name = "tabPageAnalysisTime";
        this.tabPageAnalysisTime.Size = new System.Drawing.Size(608, 141);
        this.tabPageAnalysisTime.TabIndex = 5;
        this.tabPageAnalysisTime.Text = "Analysis Time";
        // 
        // analysisTimeControl1
        // 
        this.analysisTimeControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.analysisTimeControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
        this.analysisTimeControl1.Location = new System.Drawing.Point(0, 0);
        this.analysisTimeControl1.Name = "analysisTimeControl1";
        this.analysisTimeControl1.Size = new System.Drawing.Size(608, 141);
        this.analysisTimeControl1.TabIndex = 0;
        // 
        // tabPageTrace
        // 
        this.tabPageTrace.Controls.Add(this.pointsPerSymbolControl1);
        this.tabPageTrace.Controls.Add(this.label1);
        this.tabPageTrace.Controls.Add(this.radioButton1);
        this.tabPageTrace.Controls.Add(this.radioButton2);
        this.tabPageTrace.Location = new System.Drawing.Point(4, 23);
        this.tabPageTrace.Name = "tabPageTrace";
        this.tabPageTrace.Size = new System.Drawing.Size(608, 141);
        this.tabPageTrace.TabIndex = 1;
        this.tabPageTrace.Text = "Trace";
        // 
        // pointsPerSymbolControl1
        // 
        this.pointsPerSymbolControl1.Location = new System.Drawing.Point(160, 40);
        this.pointsPerSymbolControl1.Name = "pointsPerSymbolControl1";
        this.pointsPerSymbolControl1.Size = new System.Drawing.Size(64, 22);
        this.pointsPerSymbolControl1.TabIndex = 1;
        // 
        // label1
        // 
        this.label1.Location = new System.Drawing.Point(72, 43);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(88, 16);
        this.label1.TabIndex = 0;
        this.label1.Text = "Points/symbol:";
        // 
        // radioButton1
        // 
        this.radioButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.radioButton1.Location = new System.Drawing.Point(360, 40);
        this.radioButton1.Name = "radioButton1";
        this.radioButton1.Size = new System.Drawing.Size(152, 24);
        this.radioButton1.TabIndex = 2;
        this.radioButton1.TabStop = true;
        this.radioButton1.Text = "Vectors";
        this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
        // 
        // radioButton2
        // 
        this.radioButton2.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.radioButton2.Location = new System.Drawing.Point(360, 88);
        this.radioButton2.Name = "radioButton2";
        this.radioButton2.Size = new System.Drawing.Size(152, 24);
        this.radioButton2.TabIndex = 3;
        this.radioButton2.TabStop = true;
        this.radioButton2.Text = "Constellation Points";
        this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
        // 
        // tabPageDisplay
        // 
        this.tabPageDisplay.Controls.Add(this.gpDemodDispCtrl);
        this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
        this.tabPageDisplay.Name = "tabPageDisplay";
        this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
        this.tabPageDisplay.TabIndex = 2;
        this.tabPageDisplay.Text = "Prefs";
        // 
        // gpDemodDispCtrl
        // 
        this.gpDemodDispCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gpDemodDispCtrl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
        this.gpDemodDispCtrl.Location = new System.Drawing.Point(0, 0);
        this.gpDemodDispCtrl.Name = "gpDemodDispCtrl";
        this.gpDemodDispCtrl.Size = new System.Drawing.Size(608, 141);
        this.gpDemodDispCtrl.TabIndex = 0;
        // 
        // ConstellationControlPanel
        // 
        this.Name = "ConstellationControlPanel";
        this.PanelName = "Constellation Settings";
        this.panelControlArea.ResumeLayout(false);
        this.tabControlConstellationAnalysisSettings.ResumeLayout(false);
        this.tabPageModulation.ResumeLayout(false);
        this.tabPageAdvancedParams.ResumeLayout(false);
        this.tabPageFind.ResumeLayout(false);
        this.tabPageAnalysisTime.ResumeLayout(false);
        this.tabPageTrace.ResumeLayout(false);
        this.tabPageDisplay.ResumeLayout(false);
        this.ResumeLayout(false);

    }
    #endregion

    private IConstellationParameters constellationParams;
    private IsdbNotifyHelper notifyHelper;


    /// <summary>
    /// Maps the drawing mode onto the trace tab: Vectors checks radioButton1 and enables the
    /// points-per-symbol control and its label; any other value checks radioButton2 and disables
    /// both. Checking a button raises radioButton_CheckedChanged, which writes the same value back.
    /// </summary>
    private void ConstellationDrawing_ValueChanged(object sender, EventArgs e)
    {
        if (constellationParams.TraceSettings.ConstellationTrace.ConstellationDrawing.Value == ConstellationTraceDrawing.Vectors)
        {
            radioButton1.Checked = true;
            pointsPerSymbolControl1.Enabled = true;
            label1.Enabled = true;
        }
        else
        {
            radioButton2.Checked = true;
            pointsPerSymbolControl1.Enabled = false;
            label1.Enabled = false;
        }
    }

    /// <summary>
    /// Shared by both buttons; it reads only radioButton1, so whichever button raised the event,
    /// Vectors is stored when radioButton1 is checked and Points otherwise.
    /// </summary>
    private void radioButton_CheckedChanged(object sender, EventArgs e)
    {
        if (radioButton1.Checked)
        {
            constellationParams.TraceSettings.ConstellationTrace.ConstellationDrawing.Value = ConstellationTraceDrawing.Vectors;
        }
        else
        {
            constellationParams.TraceSettings.ConstellationTrace.ConstellationDrawing.Value = ConstellationTraceDrawing.Points;
        }
    }
 

}

}
