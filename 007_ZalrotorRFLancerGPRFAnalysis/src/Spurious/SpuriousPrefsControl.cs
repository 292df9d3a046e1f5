/*
 * Preferences panel that connects the spurious settings to its controls when Parameters is
 * assigned. The graph display settings go to the inherited graph controls, the limits appearance
 * to a drop-down list and the logarithmic frequency flag to a check box.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Preferences tab of the spurious control panel: the graph display settings, how the limits
    /// are drawn and whether the frequency axis is logarithmic.
    /// </summary>
    public class SpuriousPrefsControl : DisplayUserControl
    {
        private System.Windows.Forms.Label labelShowLimits;
        private EnumControl<LimitsAppearance> enumControlShowLimits;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbLogFrequency;

        public SpuriousPrefsControl() : base()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelShowLimits = new System.Windows.Forms.Label();
            this.enumControlShowLimits = new EnumControl<LimitsAppearance>();
            this.pcbLogFrequency = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.SuspendLayout();
            // 
            // labelShowLimits
            // 
            this.labelShowLimits.AutoSize = true;
            this.labelShowLimits.Location = new System.Drawing.Point(207, 23);
            this.labelShowLimits.Name = "labelShowLimits";
            this.labelShowLimits.Text = "Show limits:";
            // 
            // enumControlShowLimits
            // 
            this.enumControlShowLimits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.enumControlShowLimits.Location = new System.Drawing.Point(316, 19);
            this.enumControlShowLimits.Name = "enumControlShowLimits";
            this.enumControlShowLimits.Size = new System.Drawing.Size(100, 22);
            this.enumControlShowLimits.TabIndex = 10;
            // 
            // pcbLogFrequency
            // 
            this.pcbLogFrequency.Location = new System.Drawing.Point(380, 98);
            this.pcbLogFrequency.Name = "pcbLogFrequency";
            this.pcbLogFrequency.Size = new System.Drawing.Size(190, 19);
            this.pcbLogFrequency.TabIndex = 11;
            this.pcbLogFrequency.Text = "Log frequency scale";
            // 
            // SpuriousPrefsControl
            // 
            this.Controls.Add(this.labelShowLimits);
            this.Controls.Add(this.enumControlShowLimits);
            this.Controls.Add(this.pcbLogFrequency);
            this.Name = "SpuriousPrefsControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public ISpuriousParameters Parameters
        {
            set
            {
                // The graph settings go to an inherited member, while the two local controls take
                // their own parameters. InitializeComponent must therefore already have built
                // them, and it does so in the constructor.
                GraphParameters = value.Graph;
                enumControlShowLimits.Parameter = value.ShowLimits;
                pcbLogFrequency.Parameter = value.Scale.LogFrequencyDisplay;
            }
        }
    }
}
