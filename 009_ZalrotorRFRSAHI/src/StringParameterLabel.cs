using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// A label that uses a given string parameter to set the contents of the label
  /// </summary>
  public class StringParameterLabel : System.Windows.Forms.Label 
  {
    // Required designer variable.
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Write-only through Parameter; the label keeps no other value source.
    /// </summary>
    private IStringParameter m_parameter;
    private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

    /// <summary>
    /// Constructor
    /// </summary>
    public StringParameterLabel()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if(disposing)
      {
        if(components != null)
        {
          components.Dispose();
        }
        // Disposing the helper drops the subscription to the parameter.
        this.m_notifyHelper.Dispose(); 
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
    #endregion

    /// <summary>
    /// Gets / sets the label's parameter.
    /// </summary>
    public IStringParameter Parameter
    {
      set 
      { 
        this.m_parameter = value; 
        // Earlier subscriptions are removed first, so the label follows only the most recently
        // assigned parameter.
        this.m_notifyHelper.RemoveAll();
        this.m_notifyHelper.Add(this.m_parameter, new EventHandler(OnParameterChanged), true);
        this.m_notifyHelper.Initialize();
      }
    }

    private void OnParameterChanged(Object sender, EventArgs a)
    {
      // The label shows the parameter's ToString text with no redaction.
      this.Text = m_parameter.ToString();
    }
  }
}
