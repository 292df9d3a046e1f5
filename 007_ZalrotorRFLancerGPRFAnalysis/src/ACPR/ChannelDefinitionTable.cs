/*
 * Fills a details-style list view with one row per main channel and one per adjacent pair. The
 * whole list is rebuilt whenever a watched parameter or the redactor's security level changes.
 * Assigning Parameters registers these change handlers through the notify helper. Each rebuild
 * clears the rows and repopulates them inside an ISDB transaction, main channels first, then
 * adjacent pairs. Bandwidth and offset text pass through the redactor before display.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using RSA = Zalrotor.RF.RSA.Shared.RSASystem;
using Zalrotor.RF.RSA.Shared;

#endregion

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
	/// <summary>
	/// List view showing the ACPR channel definitions.
	/// </summary>
	public class ChannelDefinitionTable : DoubleBufferedListView
	{
		/// <summary>
		/// Set only by the Parameters setter, and every listing method reads it, so rows can only
		/// be built after a configuration has been assigned.
		/// </summary>
		private IAdvancedACPRParameters parameters;
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();
		private Redactor redactor = new Redactor();

		/// <summary>
		/// Construct a new ChannelDefinitionTable.
		/// </summary>
		public ChannelDefinitionTable()
		{
			View = System.Windows.Forms.View.Details;

			Columns.Clear();

			Columns.Add("Chan", 43, HorizontalAlignment.Right);
			Columns.Add("BW", 96, HorizontalAlignment.Left);
			Columns.Add("Offset", 96, HorizontalAlignment.Left);
		}

		/// <summary>
		/// Dispose the object.
		/// </summary>
		/// <param name="disposing"><b>true</b> if disposing is in progress</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				helper.Dispose();
				redactor.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Set parameters configuration object.
		/// </summary>
		public IAdvancedACPRParameters Parameters
		{
			set
			{
				parameters = value;

				helper.Add(parameters.AdjacentPairs, "ChildAdded", ChannelsChanged, true);
				helper.Add(parameters.AdjacentPairs, "ChildRemoved", ChannelsChanged, true);
				helper.Add(parameters.AdjacentPairs, "ChildChanged", ChannelsChanged, true);
				helper.Add(parameters.MainCount, "ValueChanged", ChannelsChanged, true);
				helper.Add(parameters.MainBandwidth, "ValueChanged", ChannelsChanged, true);
				helper.Add(parameters.MainSpacing, "ValueChanged", ChannelsChanged, true);
				helper.Add(parameters.InactiveMains, "ValueChanged", ChannelsChanged, true);

				helper.Add(redactor, "SecurityLevelChanged", redactor_SecurityLevelChanged, true);

				helper.Initialize();
			}
		}

		#region Private methods

		private void ChannelsChanged(object sender, EventArgs e)
		{
			// A change notification can still arrive after the control is disposed, and rebuilding
			// the list then would touch a dead control.
			if (IsDisposed) return;

			ListChannels();
		}

		private void redactor_SecurityLevelChanged(object sender, EventArgs e)
		{
			ListChannels();
		}

		private void ListChannels()
		{
			Items.Clear();
			SelectedItems.Clear();

			// Both listing passes run inside one transaction scope, which the using block closes
			// even if a listing call throws.
			using (RSASystem.System.ISDB.BeginTransaction())
			{
				ListMainChannels();
				ListAdjacentPairs();
			}
		}

		private void ListMainChannels()
		{
			string mainBW = parameters.MainBandwidth.ToString();

			// The count is rounded to the nearest whole number, so 2.6 gives 3 rows, and zero or a
			// negative value gives no main rows.
			int count = (int)Math.Round(parameters.MainCount.Value);

			for (int i = 0; i < count; ++i)
			{
				string name;
				string offset;

				parameters.GetMainChannelDescription(i, out name, out offset);

				AddChannelItem(name, mainBW, offset);
			}
		}

		private void ListAdjacentPairs()
		{
			IACPRChannelParameters[] pairs = parameters.AdjacentPairs.ChannelParameters;

			foreach (IACPRChannelParameters pair in pairs)
			{
				string name = pair.Name;
				string bw = pair.Bandwidth.ToString();
				// One row stands for both sides of the pair, so the offset text is prefixed with
				// "+/-".
				string offset = "+/-" + pair.FrequencyOffset.ToString();

				AddChannelItem(name, bw, offset);
			}
		}

		private void AddChannelItem(string name, string bw, string offset)
		{
			// Only bandwidth and offset are redacted; the name stays readable, and the element
			// order must match the column headers added in the constructor.
			string[] text = new string[] {
						name,
						redactor.RedactString(bw),
						redactor.RedactString(offset)
					};

			Items.Add(new ListViewItem(text));
		}

		#endregion
	}
}
