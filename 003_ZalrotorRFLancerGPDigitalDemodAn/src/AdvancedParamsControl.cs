/*
 * A WinForms panel for the advanced demodulation settings: frequency-offset mode and value,
 * magnitude normalization, I/Q swap and channel-filter bandwidth. SetParameters hands each
 * parameter object to its entry control, then registers change handlers through the helper so that
 * the checkbox and the offset box follow the parameters. The channel-filter checkbox also writes
 * back into its parameter, which keeps both in step in each direction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class AdvancedParamsControl : System.Windows.Forms.UserControl
	{
    private ParameterCheckBox checkBoxSwapIQ;
    private GPEVMNormalizationControl evmNormalizationControl;
	private System.Windows.Forms.Label label4;
    private GPFrequencyErrorTypeControl frequencyErrorControl;
	private System.Windows.Forms.Label label2;
    private NumericEntryControl necChannelFilter;
    private System.Windows.Forms.CheckBox checkBoxChannelFilter;
    private NumericEntryControl necFreqOffset;
    private System.ComponentModel.Container components = null;
	private IGPDigitalDemodParameters demodParams;
	/// <summary>
	/// Owned by this control and released in Dispose; it holds the subscriptions added in
	/// SetParameters.
	/// </summary>
	private IsdbNotifyHelper helper =   new IsdbNotifyHelper();

	public AdvancedParamsControl()
	{
		InitializeComponent();
	}

	protected override void Dispose( bool disposing )
	{
		if (disposing)
		{
			helper.Dispose();
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// demodParams stays null until this runs, and checkBoxChannelFilter_CheckedChanged
	/// dereferences it, so this must be called before the checkbox can change.
	/// </summary>
	public void SetParameters(IGPDigitalDemodParameters demodParameters)
	{
		this.demodParams = demodParameters;

		necChannelFilter.Parameter		= demodParameters.ChannelizationFilterBandwidth;
		frequencyErrorControl.Parameter	= demodParams.FrequencyErrorType;
		necFreqOffset.Parameter			= demodParams.ManualFrequencyError;
		evmNormalizationControl.Parameter	= demodParams.EVMNormalization;
		checkBoxSwapIQ.Parameter		= demodParams.SwapIQ;

		helper.Add(demodParams.EnableChannelFilterBandwidth,new EventHandler(EnableChannelFilterBWChanged),true);
		// Subscribes by event name, so ManualFrequencyAutoChanged runs when the "AutoChanged"
		// event of ManualFrequencyError fires.
		helper.Add(demodParams.ManualFrequencyError,"AutoChanged",new EventHandler(ManualFrequencyAutoChanged),true); 
		helper.Initialize();
	}

	#region Component Designer generated code
	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.checkBoxSwapIQ = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
		this.evmNormalizationControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPEVMNormalizationControl();
		this.label4 = new System.Windows.Forms.Label();
		this.frequencyErrorControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPFrequencyErrorTypeControl();
		this.label2 = new System.Windows.Forms.Label();
		this.necChannelFilter = new Zalrotor.RF.RSA.HI.NumericEntryControl();
		this.checkBoxChannelFilter = new System.Windows.Forms.CheckBox();
		this.necFreqOffset = new Zalrotor.RF.RSA.HI.NumericEntryControl();
		this.SuspendLayout();
		// 
		// checkBoxSwapIQ
		// 
		this.checkBoxSwapIQ.Location = new System.Drawing.Point(408, 32);
		this.checkBoxSwapIQ.Name = "checkBoxSwapIQ";
		this.checkBoxSwapIQ.TabIndex = 3;
		this.checkBoxSwapIQ.Text = "Swap I and Q";
		// 
		// evmNormalizationControl
		// 
		this.evmNormalizationControl.Location = new System.Drawing.Point(128, 88);
		this.evmNormalizationControl.Name = "evmNormalizationControl";
		this.evmNormalizationControl.Size = new System.Drawing.Size(192, 22);
		this.evmNormalizationControl.TabIndex = 5;
		// 
		// label4
		// 
		this.label4.Location = new System.Drawing.Point(24, 88);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(96, 23);
		this.label4.TabIndex = 4;
		this.label4.Text = "Mag Normalize:";
		this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// frequencyErrorControl
		// 
		this.frequencyErrorControl.Location = new System.Drawing.Point(128, 32);
		this.frequencyErrorControl.Name = "frequencyErrorControl";
		this.frequencyErrorControl.Size = new System.Drawing.Size(88, 22);
		this.frequencyErrorControl.TabIndex = 1;
		// 
		// label2
		// 
		this.label2.Location = new System.Drawing.Point(32, 32);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(88, 23);
		this.label2.TabIndex = 0;
		this.label2.Text = "Freq Offset:";
		this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// necChannelFilter
		// 
		this.necChannelFilter.Location = new System.Drawing.Point(464, 120);
		this.necChannelFilter.Name = "necChannelFilter";
		this.necChannelFilter.Size = new System.Drawing.Size(144, 22);
		this.necChannelFilter.TabIndex = 7;
		this.necChannelFilter.TabStop = false;
		this.necChannelFilter.Text = "";
		this.necChannelFilter.Visible = false;
		// 
		// checkBoxChannelFilter
		// 
		this.checkBoxChannelFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.checkBoxChannelFilter.Location = new System.Drawing.Point(336, 120);
		this.checkBoxChannelFilter.Name = "checkBoxChannelFilter";
		this.checkBoxChannelFilter.Size = new System.Drawing.Size(120, 24);
		this.checkBoxChannelFilter.TabIndex = 6;
		this.checkBoxChannelFilter.Text = "Channel Filter BW:";
		this.checkBoxChannelFilter.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.checkBoxChannelFilter.Visible = false;
		this.checkBoxChannelFilter.CheckedChanged += new System.EventHandler(this.checkBoxChannelFilter_CheckedChanged);
		// 
		// necFreqOffset
		// 
		this.necFreqOffset.Location = new System.Drawing.Point(232, 32);
		this.necFreqOffset.Name = "necFreqOffset";
		this.necFreqOffset.Size = new System.Drawing.Size(88, 22);
		this.necFreqOffset.TabIndex = 2;
		this.necFreqOffset.TabStop = false;
		this.necFreqOffset.Text = "";
		// 
		// AdvancedParamsControl
		// 
		this.Controls.Add(this.necFreqOffset);
		this.Controls.Add(this.necChannelFilter);
		this.Controls.Add(this.checkBoxChannelFilter);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.checkBoxSwapIQ);
		this.Controls.Add(this.evmNormalizationControl);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.frequencyErrorControl);
		this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.Name = "AdvancedParamsControl";
		this.Size = new System.Drawing.Size(608, 152);
		this.ResumeLayout(false);

	}
	#endregion

	/// <summary>
	/// The write to the parameter raises EnableChannelFilterBWChanged, which assigns the same
	/// Checked value back; a CheckBox raises CheckedChanged only when its value actually changes,
	/// so this does not loop.
	/// </summary>
	private void checkBoxChannelFilter_CheckedChanged(object sender, System.EventArgs e)
	{
		necChannelFilter.Enabled = checkBoxChannelFilter.Checked;
		this.demodParams.EnableChannelFilterBandwidth.Value = checkBoxChannelFilter.Checked;
	}
	private void EnableChannelFilterBWChanged(object sender, EventArgs e)
	{
		checkBoxChannelFilter.Checked = demodParams.EnableChannelFilterBandwidth.Value;
		necChannelFilter.Enabled = checkBoxChannelFilter.Checked;
	}
	/// <summary>
	/// In Auto mode the offset box is disabled and shows the measured FrequencyError; in manual
	/// mode it is editable and bound to ManualFrequencyError.
	/// </summary>
	private void ManualFrequencyAutoChanged(object sender, System.EventArgs e)
	{
		this.necFreqOffset.Enabled = !demodParams.ManualFrequencyError.Auto;
		if(demodParams.ManualFrequencyError.Auto)
			necFreqOffset.Parameter			= demodParams.FrequencyError;
		else
			necFreqOffset.Parameter			= demodParams.ManualFrequencyError;

	}

	}
}
