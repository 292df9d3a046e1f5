/*
 * Builds a small fixed-size dialog in code: a list of the wireless standard names taken from the
 * analysis settings, with OK and Cancel buttons. OK, Enter or a double-click applies the selected
 * preset to the settings and closes the dialog with OK. Cancel or Escape closes it without
 * changes.
 */
using System;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Dialog that lists the wireless standard presets and applies the chosen one to the digital
	/// demod analysis settings.
	/// </summary>
	public class StandardSettingsForm : Form
	{
		private ListBox listStandards;
		private Button buttonOK;
		private Button buttonCancel;
		private IGPDigitalDemodParameters parameters;

		public StandardSettingsForm()
		{
			this.listStandards = new ListBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.listStandards.Location = new System.Drawing.Point(8, 8);
			this.listStandards.Size = new System.Drawing.Size(200, 160);
			this.listStandards.DoubleClick += new EventHandler(this.buttonOK_Click);

			this.buttonOK.Location = new System.Drawing.Point(48, 176);
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);

			// Setting the button's DialogResult is enough to close the modal dialog, so Cancel
			// needs no handler.
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(133, 176);
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(216, 207);
			this.Controls.Add(this.listStandards);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Standard Settings";
			// Passing false applies the sizes set above without forcing a layout pass now.
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The analysis settings; setting them fills the list with their wireless standards.
		/// </summary>
		public IGPDigitalDemodParameters Parameters
		{
			get { return parameters; }
			set
			{
				parameters = value;
				// The list is cleared first, so a second assignment, or null, leaves no names from
				// the earlier settings.
				this.listStandards.Items.Clear();
				if (parameters != null)
				{
					for (int i = 0; i < parameters.WirelessStandards.Count; i++)
					{
						this.listStandards.Items.Add(parameters.WirelessStandards[i]);
					}
					if (this.listStandards.Items.Count > 0)
					{
						// The first standard starts selected, so OK works without a click; an
						// empty list leaves nothing selected.
						this.listStandards.SelectedIndex = 0;
					}
				}
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			GPDigitalDemodParameterCells cells = parameters as GPDigitalDemodParameterCells;
			// The preset is applied only through GPDigitalDemodParameterCells. With another
			// implementation or no selection, OK still closes the dialog but changes no settings.
			if (cells != null && this.listStandards.SelectedItem != null)
			{
				cells.PresetWirelessStandard((string)this.listStandards.SelectedItem);
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
