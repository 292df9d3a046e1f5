/*
 * Power axis control that adds an RBW entry and a VBW entry to PowerVerticalControl. Both entries
 * start hidden. RBW becomes visible only when a non-null parameter is assigned, and VBW becomes
 * visible once SetVideoBandwidth is called. An optional CISPR-mode flag, tracked through change
 * notifications, disables the VBW entry while it is true.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
  using System;
  using System.Windows.Forms;
  using System.ComponentModel;

  using Zalrotor.RF.Lancer.PluginsShared;
  using Zalrotor.RF.RSA.Shared;
  using Zalrotor.RF.RSA.HI;

  public class SpectrumPowerVerticalControl : PowerVerticalControl
  {
    private LeftStackedTEC tecRBW;
    private CheckedTouchEntryControl tecVBW;
    private System.ComponentModel.Container components = null;
    private IBooleanParameter cisprMode;

    private IsdbNotifyHelper helper = new IsdbNotifyHelper();

    public SpectrumPowerVerticalControl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
    }

    public INumericParameter ResolutionBandwidth
    {
      set
      {
        this.tecRBW.Parameter = value;
        // Assigning null both clears and hides the RBW entry.
        this.tecRBW.Visible = (value != null);
      }
    }

    public void ResolutionBandwidthFocus()
    {
      this.tecRBW.Focus();
    }

    public void SetVideoBandwidth(INumericParameter vbw,
      IBooleanParameter vbwEnabled)
    {
      this.tecVBW.SetParameters(vbw, vbwEnabled);
      // Unlike RBW, the VBW entry is shown even when vbw is null.
      this.tecVBW.Visible = true;
    }

    public IBooleanParameter CISPRMode
    {
      set
      {
        this.cisprMode = value;
        // The field is stored before registering because OnCISPRModeChanged reads cisprMode.
        this.helper.Add(value, new EventHandler(this.OnCISPRModeChanged), true);
        this.helper.Initialize();
      }
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing)
    {
      if( disposing)
      {
        if(components != null)
        {
          components.Dispose();
        }
        // Releases the CISPR notification registrations along with the designer components.
        this.helper.Dispose();
      }
      base.Dispose( disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tecRBW = new LeftStackedTEC();
      this.tecVBW = new CheckedTouchEntryControl();
      this.SuspendLayout();
      // 
      // tecRBW
      // 
      this.tecRBW.Anchor = (((AnchorStyles.Top | AnchorStyles.Left)
        | AnchorStyles.Right));
      this.tecRBW.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.tecRBW.KnobIcon = true;
      this.tecRBW.LabelText = "RBW:";
      this.tecRBW.Location = new System.Drawing.Point(0, 58);
      this.tecRBW.Name = "tecRBW";
      this.tecRBW.Size = new System.Drawing.Size(72, 38);
      this.tecRBW.TabIndex = 4;
      this.tecRBW.TextBoxVisible = false;
      this.tecRBW.Visible = false;
      //
      // tecVBW
      //
      this.tecVBW.Anchor = (((AnchorStyles.Top | AnchorStyles.Left)
        | AnchorStyles.Right));
      this.tecVBW.LabelText = "VBW:";
      this.tecVBW.Location = new System.Drawing.Point(4, 92);
      this.tecVBW.Name = "tecVBW";
      this.tecVBW.Size = new System.Drawing.Size(68, 42);
      this.tecVBW.TabIndex = 6;
      this.tecVBW.TextBoxVisible = false;
      this.tecVBW.Visible = false;
      // 
      // SpectrumPowerVerticalControl
      // 
      this.Controls.Add(this.tecVBW);
      this.Controls.Add(this.tecRBW);
      this.Name = "SpectrumPowerVerticalControl";
      this.Controls.SetChildIndex(this.tecRBW, 0);
      this.Controls.SetChildIndex(this.tecVBW, 0);
      this.Controls.SetChildIndex(this.labelLogBOG, 0);
      this.Controls.SetChildIndex(this.tecLinOffset, 0);
      this.Controls.SetChildIndex(this.tecDBPerDiv, 0);
      this.Controls.SetChildIndex(this.tecTOG, 0);
      this.ResumeLayout(false);
    }
    #endregion

    private void OnCISPRModeChanged(object sender, EventArgs e)
    {
      // The VBW entry is editable only while CISPR mode is false.
      this.tecVBW.Enabled = !this.cisprMode.Value;
    }
  }
}
