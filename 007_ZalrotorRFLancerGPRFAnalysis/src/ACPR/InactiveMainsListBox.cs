/*
 * Keeps a checked list of main channels in step with the InactiveMains array in both directions. A
 * change to that array rebuilds and re-checks the items, and a click writes 1 or 0 back into the
 * matching element. OnItemCheck reads the parameters field, so Parameters must be set before items
 * are checked.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
	public class InactiveMainsListBox : CheckedListBox
	{
		private IAdvancedACPRParameters parameters;
		private IsdbNotifyHelper		helper = new IsdbNotifyHelper();

		public InactiveMainsListBox()
		{
			CheckOnClick = true;
		}

		public IAdvancedACPRParameters Parameters
		{
			set
			{
				parameters = value;

				helper.Add(parameters.InactiveMains, "ValueChanged", 
					new EventHandler(InactiveMains_ValueChanged), true);
 
				helper.Initialize();
			}
		}

		private void InactiveMains_ValueChanged(object sender, EventArgs e)
		{
			// prevent transaction locks from occurring
			using (ITransaction transaction = RSASystem.System.ISDB.BeginTransaction())
			{
				// MainCount is rounded to the nearest integer, so 2.6 gives 3 items.
				int numChannels = (int)Math.Round(parameters.MainCount.Value);

				// Update the item names to the correct text
				if (numChannels != Items.Count)
				{
					// Items are rebuilt only when the count changes; if the count stays the same,
					// the existing descriptions are kept.
					Items.Clear();

					for (int i = 0; i < numChannels; ++i)
					{
						string description, format;
						parameters.GetMainChannelDescription(i, out description, out format);
						Items.Add(description);
					}
				}

				RSAArray<Int16> inactive = parameters.InactiveMains.GetValue();

				// Any nonzero element checks its item. SetItemChecked raises OnItemCheck, which
				// writes the same value back into the array.
				for (int i = 0; i < numChannels; ++i)
					SetItemChecked(i, inactive[i] != 0);
			}
		}

		protected override void OnItemCheck(ItemCheckEventArgs ice)
		{
			base.OnItemCheck (ice);

			// Only Checked maps to 1; Unchecked and Indeterminate both map to 0.
			Int16 newValue = (	ice.NewValue == CheckState.Checked ? (Int16)1 : (Int16)0 );
			
			parameters.InactiveMains.SetValueElement(ice.Index, newValue);
		}

	}
}
