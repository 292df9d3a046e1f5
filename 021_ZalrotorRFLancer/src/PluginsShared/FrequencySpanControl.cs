/*
 * Binds five labelled edit controls (center, start, stop, span, step size) to the numeric
 * parameters passed to SetParameters, and keeps the Auto check box and the step-size parameter's
 * Auto flag in step in both directions. SetParameters must run before the user clicks the check
 * box or the Max Span button, because both click handlers use parameters stored by that call. The
 * notify helper carries the AutoChanged subscription and is disposed with the control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Control for editing center, start, stop, span and step size frequencies.
    /// </summary>
    public class FrequencySpanControl : UserControl
    {
        private Button buttonMaxSpan;
        protected UnstackedTEC tecCenter;
        protected UnstackedTEC tecStart;
        protected UnstackedTEC tecStop;
        protected UnstackedTEC tecSpan;
        protected System.Windows.Forms.CheckBox checkBoxAutoStepSize;
        protected UnstackedTEC tecStepSize;
        /// <summary>
        /// Holds the step-size AutoChanged subscription made in SetParameters; disposed in Dispose.
        /// </summary>
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        /// <summary> Required designer variable. </summary>
        private System.ComponentModel.Container components = null;
        private INumericParameter m_stepSize;
        private IBooleanParameter m_maxRTSpan;

        /// <summary>
        /// Constructor
        /// </summary>
        public FrequencySpanControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
				m_notifyHelper.Dispose();
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Selects the Span control
        /// </summary>
        public void SelectSpanControl()
        {
            tecSpan.Focus();
        }
        /// <summary>
        /// Setup frequency span data
        /// </summary>
        /// <param name="cf">Center Frequency</param>
        /// <param name="startF">Start Frequency</param>
        /// <param name="stopF">Stop Frequency</param>
        /// <param name="span">Frequency Span</param>
        /// <param name="stepSize">Step Size</param>
        /// <param name="maxRealtimeSpan">True sets the Span to the Maximum Realtime </param>
        public void SetParameters(INumericParameter cf, INumericParameter startF, INumericParameter stopF, INumericParameter span, INumericParameter stepSize, IBooleanParameter maxRealtimeSpan)
        {
            tecCenter.Parameter = cf;
            tecStart.Parameter = startF;
            tecStop.Parameter = stopF;
            tecSpan.Parameter = span;
            tecStepSize.Parameter = stepSize;
            // Kept so the Auto check box handlers can read and write the step-size Auto flag.
            m_stepSize = stepSize;
            // Written by the Max Span button; stays null until SetParameters runs.
            m_maxRTSpan = maxRealtimeSpan;
            //hook up the AutoChanged event
            m_notifyHelper.Add(stepSize, "AutoChanged", new EventHandler(OnStepsizeAutoChanged), true);

            // Called only after the subscription has been added, so that subscription is covered.
            m_notifyHelper.Initialize();   
        }

        private void OnStepsizeAutoChanged(object sender, EventArgs e)
        {
            // Copies the parameter's Auto flag into the check box when the parameter reports a
            // change.
            checkBoxAutoStepSize.Checked = m_stepSize.Auto;
        }

        private void checkBoxStepSize_Click(object sender, System.EventArgs e)
        {
            // Hooked to Click rather than CheckedChanged, so the programmatic Checked update in
            // OnStepsizeAutoChanged does not write the flag back to the parameter.
            m_stepSize.Auto = checkBoxAutoStepSize.Checked;
        }

        /// <summary>
        /// Hidden from the designer grid and serialization; the property is write-only.
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        /// <summary>
        /// Sets the Button Text according to the mode 
        /// </summary>
        public MaxSpanType MaxSpanMode
        {
            set
            {
                buttonMaxSpan.Text = value == MaxSpanType.RealTime ? "Max Realtime Span" : "Max Span";
            }
        }

        private void buttonMaxSpan_Click(object sender, EventArgs e)
        {
            // Writes true whatever text MaxSpanMode has put on the button.
            m_maxRTSpan.Value = true;
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxAutoStepSize = new System.Windows.Forms.CheckBox();
            this.buttonMaxSpan = new System.Windows.Forms.Button();
            this.tecCenter = new UnstackedTEC();
            this.tecStart = new UnstackedTEC();
            this.tecStop = new UnstackedTEC();
            this.tecSpan = new UnstackedTEC();
            this.tecStepSize = new UnstackedTEC();
            this.SuspendLayout();
            this.checkBoxAutoStepSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxAutoStepSize.Location = new System.Drawing.Point(224, 112);
            this.checkBoxAutoStepSize.Name = "checkBoxAutoStepSize";
            this.checkBoxAutoStepSize.Size = new System.Drawing.Size(56, 24);
            this.checkBoxAutoStepSize.TabIndex = 4;
            this.checkBoxAutoStepSize.Text = "Auto";
            this.checkBoxAutoStepSize.Click += new System.EventHandler(this.checkBoxStepSize_Click);
            this.buttonMaxSpan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonMaxSpan.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonMaxSpan.Location = new System.Drawing.Point(468, 14);
            this.buttonMaxSpan.Name = "buttonMaxSpan";
            this.buttonMaxSpan.Size = new System.Drawing.Size(112, 32);
            this.buttonMaxSpan.TabIndex = 6;
            this.buttonMaxSpan.Text = "Max Realtime Span";
            this.buttonMaxSpan.Click += new System.EventHandler(this.buttonMaxSpan_Click);
            this.tecCenter.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecCenter.KnobIcon = false;
            this.tecCenter.LabelText = "Center:";
            this.tecCenter.LabelWidth = 72;
            this.tecCenter.Location = new System.Drawing.Point(22, 16);
            this.tecCenter.Name = "tecCenter";
            this.tecCenter.Size = new System.Drawing.Size(186, 22);
            this.tecCenter.TabIndex = 0;
            this.tecCenter.TabStop = false;
            this.tecCenter.TextBoxVisible = true;
            this.tecStart.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecStart.KnobIcon = false;
            this.tecStart.LabelText = "Start:";
            this.tecStart.LabelWidth = 72;
            this.tecStart.Location = new System.Drawing.Point(22, 48);
            this.tecStart.Name = "tecStart";
            this.tecStart.Size = new System.Drawing.Size(186, 22);
            this.tecStart.TabIndex = 59;
            this.tecStart.TabStop = false;
            this.tecStart.TextBoxVisible = true;
            this.tecStop.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecStop.KnobIcon = false;
            this.tecStop.LabelText = "Stop:";
            this.tecStop.LabelWidth = 72;
            this.tecStop.Location = new System.Drawing.Point(22, 80);
            this.tecStop.Name = "tecStop";
            this.tecStop.Size = new System.Drawing.Size(186, 22);
            this.tecStop.TabIndex = 2;
            this.tecStop.TabStop = false;
            this.tecStop.TextBoxVisible = true;
            this.tecSpan.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecSpan.KnobIcon = false;
            this.tecSpan.LabelText = "Span:";
            this.tecSpan.LabelWidth = 54;
            this.tecSpan.Location = new System.Drawing.Point(248, 16);
            this.tecSpan.Name = "tecSpan";
            this.tecSpan.Size = new System.Drawing.Size(168, 22);
            this.tecSpan.TabIndex = 5;
            this.tecSpan.TabStop = false;
            this.tecSpan.TextBoxVisible = true;
            this.tecStepSize.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecStepSize.KnobIcon = false;
            this.tecStepSize.LabelText = "Step Size:";
            this.tecStepSize.LabelWidth = 72;
            this.tecStepSize.Location = new System.Drawing.Point(22, 112);
            this.tecStepSize.Name = "tecStepSize";
            this.tecStepSize.Size = new System.Drawing.Size(186, 22);
            this.tecStepSize.TabIndex = 2;
            this.tecStepSize.TabStop = false;
            this.tecStepSize.TextBoxVisible = true;
            this.Controls.Add(this.tecSpan);
            this.Controls.Add(this.tecStepSize);
            this.Controls.Add(this.tecStop);
            this.Controls.Add(this.tecStart);
            this.Controls.Add(this.tecCenter);
            this.Controls.Add(this.checkBoxAutoStepSize);
            this.Controls.Add(this.buttonMaxSpan);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "FrequencySpanControl";
            this.Size = new System.Drawing.Size(608, 144);
            this.ResumeLayout(false);

        }
        #endregion
	}
}
