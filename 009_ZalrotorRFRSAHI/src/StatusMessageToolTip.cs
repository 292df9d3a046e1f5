using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Subclass of the ToolTip class, associated with a particular control.  Displays a message of
	/// the current conditions of a IFilteredStatusConditions, if that object has any.  
	/// </summary>
	public class StatusMessageToolTip : System.Windows.Forms.ToolTip
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="ctrl">The control with which this tool tip is associated.</param>
		/// <param name="baseMessage">The beginning of the tool tip message.</param>
		public StatusMessageToolTip(System.Windows.Forms.Control ctrl, string baseMessage)
		{
			myControl = ctrl;
			this.baseMessage = baseMessage;
		}

		/// <summary>
		/// Property that enables/disables the visibility of the tool tip altogether.  If the filter
		/// has current conditions when this property is set to 'true', the tool tip appears
		/// immediately.
		/// </summary>
		public bool ShowTips
		{
			// Assigning the current value does nothing. A change re-evaluates visibility at once.
			set
			{
				if (showTips != value)
				{
					showTips = value;
					Display();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);

			if (disposing)
			{
				this.helper.Dispose();

                redactor.Dispose();
			}
		}

		private string baseMessage;
		private System.Windows.Forms.Control myControl = null;
		private IFilteredStatusConditions filter = null;
		private Shared.IsdbNotifyHelper helper = new Shared.IsdbNotifyHelper();
		private string tip = string.Empty;
		private bool showTips = true;

		/// <summary>
		/// Property that sets the filter to one that has the message(s) that can post to this tool tip. 
		/// </summary>
		public Zalrotor.RF.RSA.Shared.IFilteredStatusConditions StatusConditionsFilter
		{
			set
			{
				filter = value;
				if (filter != null)
				{
					// The tip text is built only from these events, so filter is non-null whenever
					// UpdateTipText runs.
					helper.Add(filter, "CurrentConditionsChanged", new System.EventHandler(OnStatusConditionsChanged), true);
                    helper.Add(redactor, "SecurityLevelChanged", new System.EventHandler(redactor_SecurityLevelChanged), false);

					if (myControl != null)
					{
						// Re-displays on hover so the tip reflects the latest filter and ShowTips
						// state.
						helper.Add(myControl, "MouseHover",	new System.EventHandler(OnControlMouseHover), false);
					}

					helper.Initialize();
				}
			}
		}

        Redactor redactor = new Redactor();
        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            UpdateTipText();
        }

		private void OnStatusConditionsChanged(object sender, System.EventArgs e)
		{
			UpdateTipText();
		}

		/// <summary>
		/// Builds e.g. "Input:\n  msgA\n  msgB" for base "Input" with two conditions. With no
		/// conditions it is just "Input:".
		/// </summary>
		private void UpdateTipText()
		{
			tip = baseMessage + ":";
			string msg;
			foreach (IStatusCondition condition in filter.CurrentConditions)
			{
                msg = condition.Message;
                // Only sensitive messages pass through the redactor, so its security level decides
                // their wording.
                if (condition.ErrorInformation.Sensitive)
                {
                    msg = redactor.RedactString(msg);
                }
				tip += "\n  " + msg;
			}
			Display();
		}

		private void OnControlMouseHover(object sender, System.EventArgs e)
		{
			Display();
		}

		private void Display()
		{
			// The tip is hidden unless there is a control, a filter, tips are on and at least one
			// condition exists.
			Active = ((myControl != null) && (filter != null) && showTips && (filter.CurrentConditions.Length > 0));
			if (Active)
			{
				// Text is only set while active, so a hidden tip keeps its last text.
				SetToolTip(myControl, tip);
			}
		}
	}
}
