using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// This is a helper class for handling sensitive information
  /// </summary>
  public class Redactor : IDisposable
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public Redactor() 
    { 
      // Only an ILancerSystem is watched; otherwise the mode stays off and RedactString returns
      // its input unchanged.
      if (RSASystem.System is ILancerSystem)
      {
        IBooleanParameter sens = ((ILancerSystem) RSASystem.System).GlobalHIParameters.HideSensitiveInformation;
        this.helper.Add(sens, "ValueChanged", new EventHandler(hide_ValueChanged), true);
        // Subscriptions take effect only after Initialize.
        this.helper.Initialize();
      }
    }

    /// <summary>
    /// Disposes external references
    /// </summary>
    public void Dispose()
    {
      // Drops the subscription to the hide parameter.
      this.helper.Dispose();
    }

    /// <summary>
    /// Raised when security level condition has changed
    /// </summary>
    public event EventHandler SecurityLevelChanged;

    /// <summary>
    /// Redacts string if necessary
    /// </summary>
    /// <param name="original">String to be redacted</param>
    /// <returns>Redacted string</returns>
    public string RedactString(string original)
    {
      if (original == null) { return null; }
      if (!this.hideSensitiveInformation) { return original; }

      // One asterisk per character, so the length is kept; "12.5" becomes "****".
      return new string('*', original.Length);
    }

    /// <summary>
    /// Gets whether or not program is in hide-sensitive-information mode
    /// </summary>
    public bool HideSensitiveInformation
    { 
      get { return this.hideSensitiveInformation; }
    }


    private bool hideSensitiveInformation;

    private void hide_ValueChanged(object sender, EventArgs e)
    {
      IBooleanParameter hide = sender as IBooleanParameter;
      if (hide != null)
      {
        // The field is updated before the event is raised, so handlers reading
        // HideSensitiveInformation see the new mode.
        this.hideSensitiveInformation = hide.Value;
        if (this.SecurityLevelChanged != null)
        {
          this.SecurityLevelChanged(this, EventArgs.Empty);
        }
      }
    }


    private IsdbNotifyHelper helper = new IsdbNotifyHelper();

  }   // end of class Redactor


}   // end of namespace
