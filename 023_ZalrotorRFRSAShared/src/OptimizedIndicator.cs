using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// OptimizedIndicator is a UserControl which shows an "Optimized"
    /// image based on the optimization state of a particular measurement.
    /// </summary>
    public class OptimizedIndicator : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label labelOptimized;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The indicator does nothing until Measurement is assigned; before that the label keeps
        /// its designer default visibility.
        /// </summary>
        public OptimizedIndicator()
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
                if(components != null)
                    components.Dispose();

                // Releases the event subscriptions registered in Initialize so the measurement no
                // longer calls back into a disposed control.
                m_notifyHelper.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        //=========================================================================
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptimizedIndicator));
			this.labelOptimized = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelOptimized
			// 
			this.labelOptimized.BackColor = System.Drawing.Color.Transparent;
			this.labelOptimized.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelOptimized.Image = (System.Drawing.Image)(resources.GetObject("labelOptimized.Image"));
			this.labelOptimized.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelOptimized.Location = new System.Drawing.Point(0, 0);
			this.labelOptimized.Name = "labelOptimized";
			this.labelOptimized.Size = new System.Drawing.Size(80, 24);
			this.labelOptimized.TabIndex = 0;
			// 
			// OptimizedIndicator
			// 
			this.Controls.Add(this.labelOptimized);
			this.Name = "OptimizedIndicator";
			this.Size = new System.Drawing.Size(80, 24);
			this.ResumeLayout(false);

		}
        #endregion
        //===================================================================================================
        #region Public Methods

        /// <summary>
        /// Hooks the events of particular measurement so that the
        /// indicator can update to the current optimized state of
        /// the measurement.
        /// </summary>
        public IMeasurement Measurement
        {
            // Only the first non-null assignment takes effect; later assignments replace
            // m_measurement but do not subscribe again, because Initialize is guarded by
            // m_initialized.
            set
            {
                m_measurement = value;
                Initialize();
            }
        }
        #endregion Public Methods
        //===================================================================================================
        #region Private Methods
        /// <summary>
        /// Initialize method.
        /// </summary>
        private void Initialize()
        {
            if(!m_initialized && m_measurement != null)
            {
                // The delegate is created once and reused for every BeginInvoke so each
                // notification does not allocate a new one.
                m_optimizedHandler = new VoidDelegate(OptimizedChangedHandler);        

                // OptimizedChanged may be raised off the UI thread, so the handler only marshals
                // the update through BeginInvoke.
                m_notifyHelper.Add(m_measurement, "OptimizedChanged", new EventHandler(OnOptimizedChanged), false);

                // The label is set once immediately so it reflects the current state without
                // waiting for the first change event.
                OptimizedChangedHandler();

                m_initialized = true;
            }
        }

        /// <summary>
        /// OnOptimizedChanged method.
        /// </summary>
        /// <param name="sender">Sending object.</param>
        /// <param name="e">Event arguments.</param>
        private void OnOptimizedChanged(object sender, EventArgs e)
        {
            try
            {
                // BeginInvoke throws if the window handle is not created or has been destroyed;
                // such notifications are dropped because the handler updates the label on the next
                // change.
                this.BeginInvoke(m_optimizedHandler);
            }
            catch(Exception)
            {
            }
        }
        
        /// <summary>
        /// OptimizedChangedHandler method.
        /// </summary>
        private void OptimizedChangedHandler()
        {
            // The m_disposed guard covers a queued BeginInvoke that runs after the control has
            // been torn down.
            if(m_measurement != null && !m_disposed)
            {
                // The badge shows the optimized image only while the measurement reports Optimized
                // as true and hides it otherwise.
                this.labelOptimized.Visible = m_measurement.Optimized;
            }
        }
        #endregion Private Methods
        //===================================================================================================
        #region Private Fields
        /// <summary>
        /// Delegate definition.
        /// </summary>
        private delegate void VoidDelegate();

        private bool m_disposed = false;

        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        private VoidDelegate m_optimizedHandler;
        private IMeasurement m_measurement;
        private bool m_initialized = false;

        #endregion Private Fields
        //===================================================================================================
    }
}
