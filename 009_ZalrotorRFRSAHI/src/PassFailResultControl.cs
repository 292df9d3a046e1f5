/*
 * Displays a pass/fail result as a label: "Pass" in green, "Fail" in red, or "-- " in black.
 * Assigning Result makes the notify helper watch only that result, and each value change runs
 * UpdateText. Assigning null drops the subscription and shows the placeholder immediately. The
 * helper is disposed together with the control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Label that shows a pass/fail result.
    /// </summary>
    public class PassFailResultControl : System.Windows.Forms.Label
    {
        IPassFailResult result;
        IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// Constructor
        /// </summary>
        public PassFailResultControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The helper is disposed only on the explicit-dispose path.
                helper.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Get/set the PassFailResult.
        /// </summary>
        [Browsable(false)]
        public IPassFailResult Result
        {
            get { return result; }
            set
            {
                if (value != null)
                {
                    result = value;
                    // Drops the previous result's subscription, so a replaced result no longer
                    // changes this label.
                    helper.RemoveAll();
                    helper.Add(result, result_ValueChanged);
                    // On this path the text is not set directly. It changes when
                    // result_ValueChanged runs.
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

        private void result_ValueChanged(object sender, EventArgs e)
        {
            UpdateText();
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            // Returns early after disposal, so a late notification changes nothing on a disposed
            // label.
            if (this.IsDisposed)
            {
                return;
            }
            else if (result != null)
            {
                // An Invalid status shows the placeholder whatever Value holds. For any other
                // status, every value except Pass shows Fail.
                if (result.Status != ResultStatus.Invalid)
                {
                    bool pass = (result.Value == PassFail.Pass);
                    this.Text = pass ? "Pass" : "Fail";
                    this.ForeColor = pass ? Color.Green : Color.Red;
                }
                else
                {
                    this.Text = "-- ";
                    this.ForeColor = Color.Black;
                }
            }
            else
            {
                this.Text = "-- ";
                this.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Designer generated code
        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
