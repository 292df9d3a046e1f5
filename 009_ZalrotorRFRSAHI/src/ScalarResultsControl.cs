/*
 * Shows a scalar result as label text, passed through a Redactor, and refreshes the text when
 * either the result's value or the redactor's security level changes. Assigning null drops both
 * subscriptions and shows "-- " at once.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	public class ScalarResultsControl : System.Windows.Forms.Label
	{
		IScalarResult result;

		IsdbNotifyHelper helper = new IsdbNotifyHelper();

		Redactor redactor = new Redactor();

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				helper.Dispose();
				redactor.Dispose();
			}
			
			base.Dispose( disposing );
		}

		#region Underlying Properties

		[Browsable(false)]
		public IScalarResult Result
		{
			get
			{
				return result;
			}
			set
			{
				if( value != null )
				{
					result = value;
					helper.RemoveAll();
					helper.Add(result, "ValueChanged", new EventHandler(result_ValueChanged), true );
					helper.Add(redactor, "SecurityLevelChanged", new EventHandler(redactor_SecurityLevelChanged), true );
					helper.Initialize();
				}
				else
				{
					result = value;
					helper.RemoveAll();
					UpdateText();
				}
			}
		}

		private void result_ValueChanged( Object sender, EventArgs e )
		{
			UpdateText();
		}

		private void redactor_SecurityLevelChanged( Object sender, EventArgs e )
		{
			UpdateText();
		}

		private void UpdateText()
		{
			// Returns early once the control is disposed, so events that arrive late do not set
			// Text.
			if( IsDisposed == true )
				return;

			if( result != null )
			{
				// While the result is warming up, a placeholder of "-- " followed by the name of
				// its base units is shown instead of a value.
				if (result.Status != ResultStatus.WarmingUp)
				{
					this.Text = redactor.RedactString(result.ToString());
					
				}
				else
				{
					this.Text = redactor.RedactString("-- " + AttributedEnum.ToString(result.BaseUnits));
				}
			}
			else
			{
				this.Text = "-- ";
			}
		}

		#endregion
	}
}
