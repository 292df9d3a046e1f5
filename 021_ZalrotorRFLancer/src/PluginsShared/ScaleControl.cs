/*
 * A user control that shows a Vertical and a Horizontal group, each with a scale entry, a position
 * entry and an Autoscale button. Callers bind parameters through SetVerticalParamters and
 * SetHorizParameters: the numeric parameters go to the entry controls, and the boolean parameters
 * are kept so the Autoscale buttons can set them to true. The button handlers use those stored
 * parameters directly, so binding must come before any click. When enableAuto is passed, the Auto
 * checkbox appears and stays in two-way sync with the horizontal offset's Auto flag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Vertical and horizontal scale selections.
    /// </summary>
    public class ScaleControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Subscribes to the horizontal offset's AutoChanged notification when the Auto checkbox is
        /// enabled. It is released in Dispose.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        protected IBooleanParameter autoVerticalScaleParameter;
        protected IBooleanParameter autoHorizScaleParameter;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.GroupBox groupBox2;
        protected System.Windows.Forms.Button buttonVertAutoScale;
        protected NumericEntryControl necVertScale;
        protected NumericEntryControl necVertOffset;
        protected NumericEntryControl necHorizOffset;
        protected NumericEntryControl necHorizScale;
        protected System.Windows.Forms.Label labelVertScale;
        protected System.Windows.Forms.Label labelVertOffset;
        protected System.Windows.Forms.Label labelHorizScale;
        protected System.Windows.Forms.Label labelHorizOffset;
        protected System.Windows.Forms.Button buttonResetHorizScale;
        private System.Windows.Forms.CheckBox checkBoxAuto;
        /// <summary>
        /// Kept so the checkbox handlers can read and write the offset's Auto flag without going
        /// through the entry control.
        /// </summary>
        INumericParameter horizOffset;

        public ScaleControl()
        {
            ///////////////////////////////////////////////////
            // This is a Microsoft Visual Studio call
            // ignore it at your discretion.
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
                // Disposing the helper ends the AutoChanged subscription made in
                // SetHorizParameters.
                helper.Dispose();
            }
            base.Dispose( disposing );
        }
        ///////////////////////////////////////////////////
        // This method provides binding for the horizontal
        // parameters assiciated with spectrum.
        public void SetHorizParameters(INumericParameter offset, INumericParameter scale, IBooleanParameter autoScale)
        {
            // Defaults to no Auto checkbox, so no AutoChanged subscription is made.
            SetHorizParameters(offset, scale, autoScale, false);
        }
        public void SetHorizParameters(INumericParameter offset, INumericParameter scale, IBooleanParameter autoScale,
            bool enableAuto)
        {
            horizOffset = offset;
            necHorizOffset.Parameter = offset;
            necHorizScale.Parameter = scale;
            autoHorizScaleParameter = autoScale;
            // The checkbox is hidden unless enableAuto is set, and its handlers are only wired to
            // the offset in that case.
            checkBoxAuto.Visible = enableAuto;
            if (enableAuto)
            {
                helper.Add(offset, "AutoChanged", OnHorizOffsetAutoChanged, true);
                helper.Initialize();
            }
        }

        // This method provides binding for the Vertical Parameters
        public void SetVerticalParamters(INumericParameter offset, INumericParameter scale, IBooleanParameter autoScale)
        {
            // A subclass calls this again when power units change, rebinding the offset entry to
            // the top or bottom of graph parameter.
            necVertOffset.Parameter = offset;
            necVertScale.Parameter = scale;
            autoVerticalScaleParameter = autoScale;
        }

        /// <summary>
        /// Autoscale button clicked
        /// </summary>
        private void buttonResetHorizScale_Click(object sender, System.EventArgs e)
        {
            // Requires SetHorizParameters to have run first.
            autoHorizScaleParameter.Value = true;
        }

        // vertical auto scale button click
        private void buttonVertAutoScale_Click(object sender, System.EventArgs e)
        {
            // Requires SetVerticalParamters to have run first.
            autoVerticalScaleParameter.Value = true;
        }

        private void checkBoxAuto_CheckedChanged(object sender, EventArgs e)
        {
            horizOffset.Auto = checkBoxAuto.Checked;
        }

        private void OnHorizOffsetAutoChanged(object sender, EventArgs e)
        {
            // Setting Checked raises CheckedChanged, which writes Auto back. The round trip stops
            // because CheckBox raises CheckedChanged only when the value actually changes.
            checkBoxAuto.Checked = horizOffset.Auto;
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
		    this.groupBox1 = new System.Windows.Forms.GroupBox();
		    this.checkBoxAuto = new System.Windows.Forms.CheckBox();
		    this.buttonResetHorizScale = new System.Windows.Forms.Button();
		    this.necHorizOffset = new Zalrotor.RF.RSA.HI.NumericEntryControl();
		    this.necHorizScale = new Zalrotor.RF.RSA.HI.NumericEntryControl();
		    this.labelHorizScale = new System.Windows.Forms.Label();
		    this.labelHorizOffset = new System.Windows.Forms.Label();
		    this.groupBox2 = new System.Windows.Forms.GroupBox();
		    this.necVertScale = new Zalrotor.RF.RSA.HI.NumericEntryControl();
		    this.buttonVertAutoScale = new System.Windows.Forms.Button();
		    this.necVertOffset = new Zalrotor.RF.RSA.HI.NumericEntryControl();
		    this.labelVertScale = new System.Windows.Forms.Label();
		    this.labelVertOffset = new System.Windows.Forms.Label();
		    this.groupBox1.SuspendLayout();
		    this.groupBox2.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // groupBox1
		    // 
		    this.groupBox1.Controls.Add(this.checkBoxAuto);
		    this.groupBox1.Controls.Add(this.buttonResetHorizScale);
		    this.groupBox1.Controls.Add(this.necHorizOffset);
		    this.groupBox1.Controls.Add(this.necHorizScale);
		    this.groupBox1.Controls.Add(this.labelHorizScale);
		    this.groupBox1.Controls.Add(this.labelHorizOffset);
		    this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
		    this.groupBox1.Location = new System.Drawing.Point(368, 8);
		    this.groupBox1.Name = "groupBox1";
		    this.groupBox1.Size = new System.Drawing.Size(216, 128);
		    this.groupBox1.TabIndex = 6;
		    this.groupBox1.TabStop = false;
		    this.groupBox1.Text = "Horizontal";
		    // 
		    // checkBoxAuto
		    // 
		    this.checkBoxAuto.AutoSize = true;
		    this.checkBoxAuto.Location = new System.Drawing.Point(19, 99);
		    this.checkBoxAuto.Name = "checkBoxAuto";
		    this.checkBoxAuto.Size = new System.Drawing.Size(53, 18);
		    this.checkBoxAuto.TabIndex = 12;
		    this.checkBoxAuto.Text = "Auto";
		    this.checkBoxAuto.UseVisualStyleBackColor = true;
		    this.checkBoxAuto.CheckedChanged += new System.EventHandler(this.checkBoxAuto_CheckedChanged);
		    // 
		    // buttonResetHorizScale
		    // 
		    this.buttonResetHorizScale.FlatStyle = System.Windows.Forms.FlatStyle.System;
		    this.buttonResetHorizScale.Location = new System.Drawing.Point(88, 96);
		    this.buttonResetHorizScale.Name = "buttonResetHorizScale";
		    this.buttonResetHorizScale.Size = new System.Drawing.Size(88, 23);
		    this.buttonResetHorizScale.TabIndex = 11;
		    this.buttonResetHorizScale.Text = "Autoscale";
		    this.buttonResetHorizScale.Click += new System.EventHandler(this.buttonResetHorizScale_Click);
		    // 
		    // necHorizOffset
		    // 
		    this.necHorizOffset.Location = new System.Drawing.Point(88, 60);
		    this.necHorizOffset.Name = "necHorizOffset";
		    this.necHorizOffset.Size = new System.Drawing.Size(88, 22);
		    this.necHorizOffset.TabIndex = 10;
		    this.necHorizOffset.TabStop = false;
		    // 
		    // necHorizScale
		    // 
		    this.necHorizScale.Location = new System.Drawing.Point(88, 24);
		    this.necHorizScale.Name = "necHorizScale";
		    this.necHorizScale.Size = new System.Drawing.Size(88, 22);
		    this.necHorizScale.TabIndex = 8;
		    this.necHorizScale.TabStop = false;
		    // 
		    // labelHorizScale
		    // 
		    this.labelHorizScale.Location = new System.Drawing.Point(16, 24);
		    this.labelHorizScale.Name = "labelHorizScale";
		    this.labelHorizScale.Size = new System.Drawing.Size(64, 24);
		    this.labelHorizScale.TabIndex = 7;
		    this.labelHorizScale.Text = "Scale:";
		    this.labelHorizScale.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		    // 
		    // labelHorizOffset
		    // 
		    this.labelHorizOffset.Location = new System.Drawing.Point(16, 59);
		    this.labelHorizOffset.Name = "labelHorizOffset";
		    this.labelHorizOffset.Size = new System.Drawing.Size(64, 24);
		    this.labelHorizOffset.TabIndex = 9;
		    this.labelHorizOffset.Text = "Position:";
		    this.labelHorizOffset.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		    // 
		    // groupBox2
		    // 
		    this.groupBox2.Controls.Add(this.necVertScale);
		    this.groupBox2.Controls.Add(this.buttonVertAutoScale);
		    this.groupBox2.Controls.Add(this.necVertOffset);
		    this.groupBox2.Controls.Add(this.labelVertScale);
		    this.groupBox2.Controls.Add(this.labelVertOffset);
		    this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
		    this.groupBox2.Location = new System.Drawing.Point(24, 8);
		    this.groupBox2.Name = "groupBox2";
		    this.groupBox2.Size = new System.Drawing.Size(216, 128);
		    this.groupBox2.TabIndex = 0;
		    this.groupBox2.TabStop = false;
		    this.groupBox2.Text = "Vertical";
		    // 
		    // necVertScale
		    // 
		    this.necVertScale.Location = new System.Drawing.Point(88, 24);
		    this.necVertScale.Name = "necVertScale";
		    this.necVertScale.Size = new System.Drawing.Size(88, 22);
		    this.necVertScale.TabIndex = 2;
		    this.necVertScale.TabStop = false;
		    // 
		    // buttonVertAutoScale
		    // 
		    this.buttonVertAutoScale.FlatStyle = System.Windows.Forms.FlatStyle.System;
		    this.buttonVertAutoScale.Location = new System.Drawing.Point(88, 96);
		    this.buttonVertAutoScale.Name = "buttonVertAutoScale";
		    this.buttonVertAutoScale.Size = new System.Drawing.Size(88, 23);
		    this.buttonVertAutoScale.TabIndex = 5;
		    this.buttonVertAutoScale.Text = "Autoscale";
		    this.buttonVertAutoScale.Click += new System.EventHandler(this.buttonVertAutoScale_Click);
		    // 
		    // necVertOffset
		    // 
		    this.necVertOffset.Location = new System.Drawing.Point(88, 60);
		    this.necVertOffset.Name = "necVertOffset";
		    this.necVertOffset.Size = new System.Drawing.Size(88, 22);
		    this.necVertOffset.TabIndex = 4;
		    this.necVertOffset.TabStop = false;
		    // 
		    // labelVertScale
		    // 
		    this.labelVertScale.Location = new System.Drawing.Point(16, 24);
		    this.labelVertScale.Name = "labelVertScale";
		    this.labelVertScale.Size = new System.Drawing.Size(64, 24);
		    this.labelVertScale.TabIndex = 1;
		    this.labelVertScale.Text = "Scale:";
		    this.labelVertScale.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		    // 
		    // labelVertOffset
		    // 
		    this.labelVertOffset.Location = new System.Drawing.Point(16, 59);
		    this.labelVertOffset.Name = "labelVertOffset";
		    this.labelVertOffset.Size = new System.Drawing.Size(64, 24);
		    this.labelVertOffset.TabIndex = 3;
		    this.labelVertOffset.Text = "Position:";
		    this.labelVertOffset.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		    // 
		    // ScaleControl
		    // 
		    this.Controls.Add(this.groupBox2);
		    this.Controls.Add(this.groupBox1);
		    this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		    this.Name = "ScaleControl";
		    this.Size = new System.Drawing.Size(608, 144);
		    this.groupBox1.ResumeLayout(false);
		    this.groupBox1.PerformLayout();
		    this.groupBox2.ResumeLayout(false);
		    this.groupBox2.PerformLayout();
		    this.ResumeLayout(false);

	    }

        #endregion

    }
}
