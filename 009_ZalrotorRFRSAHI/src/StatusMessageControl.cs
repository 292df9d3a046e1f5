/*
 * A label that shows the current status condition's message for a single measurement. Setting
 * Measurement walks from the measurement to its status manager, filters conditions to that
 * measurement, subscribes the change handler and attaches a tooltip. The handler rewrites the text
 * and hides the label when the text is empty. Colours and alignment are fixed in the constructor
 * because the overriding setters ignore assignments.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>Displays the current status message for a measurement.</summary>
	public class StatusMessageControl : Label
	{
		/// <summary>
		/// Null until Measurement is set with a full analysis and status-manager chain.
		/// </summary>
		private IFilteredStatusConditions m_statusConditions;
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		private StatusMessageToolTip m_toolTip;

		/// <summary>
		/// Initializes a new instance of the <see cref="StatusMessageControl"/> class.
		/// </summary>
		public StatusMessageControl()
		{
			base.ForeColor = Color.Black;
			base.BackColor = Color.Yellow;
			base.TextAlign = ContentAlignment.MiddleCenter;
		}

		/// <summary>
		/// Sets the measurement to monitor for status messages.
		/// </summary>
		/// <value>The measurement.</value>
		public IMeasurement Measurement
		{
			set
			{
				// A null measurement, analysis or manager returns early and leaves any earlier
				// subscription in place.
				if (value == null)
				{
					return;
				}

				IAnalysis analysis = value.Analysis;
				if (analysis == null)
				{
					return;
				}

				IStatusConditionsManager manager = analysis.SystemParameters.StatusManager;
				if (manager == null)
				{
					return;
				}

				m_statusConditions = manager.GetFilteredConditionsInterface();
				// The filter is applied before the handlers are subscribed.
				m_statusConditions.SetMeasurementFilter(value.Type.MeasurementIdentifier);
				m_notifyHelper.Add(m_statusConditions, "CurrentConditionChanged", new EventHandler(OnCurrentConditionChanged), true);
				m_notifyHelper.Add(m_statusConditions, "CurrentConditionsChanged", new EventHandler(OnCurrentConditionChanged), false);
				m_notifyHelper.Initialize();

				m_toolTip = new StatusMessageToolTip(this, "Measurement Status Message");
				m_toolTip.StatusConditionsFilter= m_statusConditions;
			}
		}

		/// <summary>
		/// Deleted.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public new System.Drawing.Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}

			// Left empty so that the designer or callers cannot change the colour set in the
			// constructor.
			set
			{
			}
		}

		/// <summary>
		/// Deleted.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public new System.Drawing.Color BackColor
		{
			get
			{
				return base.BackColor;
			}

			set
			{
			}
		}

		/// <summary>
		/// Deleted.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public new ContentAlignment TextAlign
		{
			get
			{
				return base.TextAlign;
			}

			set
			{
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Drops the condition subscriptions so that no handler runs after disposal.
				m_notifyHelper.Dispose();
				if (m_toolTip != null)
				{
					m_toolTip.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void OnCurrentConditionChanged(object sender, EventArgs e)
		{
			IStatusCondition currentCondition = m_statusConditions.CurrentCondition;
			if (currentCondition == null)
			{
				this.Text = string.Empty;
			}
			else
			{
				this.Text = currentCondition.Message;

				// Example: for two current conditions where the first reads "Overload", the label
				// shows "Overload... More>>".
				if (m_statusConditions.CurrentConditions.Length > 1)
				{
					this.Text += "... More>>";
				}
			}
			// An empty message hides the label instead of leaving an empty yellow bar.
			this.Visible = (this.Text != string.Empty) && (this.Text != null);
		}
	}
}
