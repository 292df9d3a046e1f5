using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// The AutoScaleButton control, set Visible,Enable run time
    /// properties based on the application state.
    /// </summary>

    public class AutoScaleButton : System.Windows.Forms.Button
    {
        private System.ComponentModel.Container components = null;

        private IBooleanParameter m_vertAutoScale;
        private IBooleanParameter m_horizAutoScale;

        public AutoScaleButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set AutoScale vertical and horizontal modes
        /// </summary>
        /// <param name="vertical">AutoScale vertical mode parameter</param>
        /// <param name="horizontal">AutoScale horizontal mode parameter</param>
        public void SetAutoScaleParameters(IBooleanParameter vertical, IBooleanParameter horizontal)
        {
            // Either argument may be null; OnClick checks for it.
            m_vertAutoScale = vertical;
            m_horizAutoScale = horizontal;
        }
		#region DISPOSE
		// Dispose-Finalize pattern
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// Release the designer container, if there is one
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		#endregion

        /// <summary>
        /// Handle button click event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            if (m_vertAutoScale != null) 
            {
                m_vertAutoScale.Value = true;
            }

            if (m_horizAutoScale != null)
            {
                m_horizAutoScale.Value = true;
            }
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.FlatStyle = FlatStyle.System;

            this.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0); 

            this.Text = "Autoscale";
        }
		#endregion
	}
}
