/*
 * Shows a read-only numeric setting as label text, refreshed when the setting changes or when the
 * redactor's hide-sensitive state changes, in which case the text is masked with asterisks.
 * Assigning Parameter clears the text and resets the helper's subscriptions before subscribing
 * anew.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// A label that uses a given parameter to set the contents of the label
  /// </summary>
  public class ParameterLabel : Label 
  {
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.helper.Dispose();
        this.redactor.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Properties
    /// <summary>
    /// Set the parameter that this label is monitoring
    /// </summary>
    public IReadOnlyNumericSetting Parameter
    {
      set 
      { 
        this.parameter = value;
        this.Text = string.Empty;
        // Removing all first means a reassigned label stops listening to the previous setting; a
        // null parameter leaves it listening to nothing, with empty text.
        this.helper.RemoveAll();
        if (this.parameter != null)
        {
          this.helper.Add(this.parameter, new EventHandler(parameter_ValueChanged), true);
          this.helper.Add(this.redactor, "SecurityLevelChanged", new EventHandler(redactor_SecurityLevelChanged), true);
          this.helper.Initialize();
        }
      }
    }

    #endregion

    private void parameter_ValueChanged(object sender, EventArgs e)
    {
      UpdateText();
    }

    private void redactor_SecurityLevelChanged(object sender, EventArgs e)
    {
      UpdateText();
    }

    private void UpdateText()
    {
      if (this.parameter != null)
      {
        string[] valUnits = this.parameter.ToStrings();
        // The text is a leading space, then the first two ToStrings entries separated by a space,
        // then the base units name, all passed through the redactor.
        string s = " " + valUnits[0] + " " + valUnits[1] + AttributedEnum.ToString(this.parameter.BaseUnits);
        this.Text = this.redactor.RedactString(s);
      }
      else
      {
        this.Text = "";
      }
    }

    #region Private data members

    private IsdbNotifyHelper helper = new IsdbNotifyHelper();
    private Redactor redactor = new Redactor();
    private IReadOnlyNumericSetting parameter;

    #endregion
  }
}
