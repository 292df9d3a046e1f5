using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

// This namespace contains shared pieces - Really only intended to be shared by 
// applications within RSA
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Base class for measurement view windows
    /// </summary>
    /// <remarks>This object is a base class. This means that the user creates instance based on what 
    /// kind of measurement view they are creating. This is because certain aspects for each measurement view have 
    /// unique affects on other parts of the system. There is some common behavior that each of these windows have, which
    /// is where this class derives from.
    /// </remarks>
    public class RSAView : System.Windows.Forms.Form
    {
        #region Constructors
        protected RSAView() 
        { 
            InitializeComponent(); 
        }

        /// <summary>
        /// Initialize a new instance of the RSAView class.
        /// </summary>
        /// <param name="system">the application object for the measurement views</param>
        /// <param name="measurement">the measurement shown by this view</param>
        /// <param name="viewIdentifer">the view identifier within the measurement</param>
        public RSAView(IRSASystem system, IMeasurement measurement, int viewIdentifer)
        {
            // The control panel and mvid must exist before InitializeComponent, because the
            // properties depend on them.
            this.system = system;

            measurementControlPanel = new ControlPanel();
            this.measurementControlPanel.PanelName = "Settings";

            this.MinimizeBox = false;

            this.measurement = measurement;
            // The view id combines the measurement id and the view number, for example "meas|2".
            this.mvid = MeasurementViewParser.MeasurementViewIdentifier(measurement.Type.MeasurementIdentifier, viewIdentifer);

            InitializeComponent();

            // Connect Indicator
            optimizedIndicator.Measurement = measurement;

            // This is always null at this point, since nothing assigns it before the constructor
            // runs.
            if (this.ResultsTimeWindow == null)
            {
                this.ResultsTimeWindow = new SelectedResultsTimeWindow(system, measurement, mvid);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">indicates whether called from IDisposable.Dispose</param>
        protected override void Dispose(bool disposing)
        {
            // Owned objects are released only when disposing; base.Dispose runs in every case.
            if (disposing)
            {
                // clean up the results time window
                if (this.ResultsTimeWindow != null)
                    this.ResultsTimeWindow.Dispose();
                // clean up the more specific public members
                if (this.MeasurementControlPanel != null)
                    this.MeasurementControlPanel.Dispose();
                if (components != null)
                    components.Dispose();
            }
            
            base.Dispose( disposing );
        }

        #endregion

        #region Component Designer Methods

        private void InitializeComponent()
        {
            optimizedIndicator = new OptimizedIndicator();
            SuspendLayout();
            // 
            // OptimizedIndicator
            // 
            optimizedIndicator.Location = new System.Drawing.Point(0, 0);
            optimizedIndicator.Name = "optimizedIndicator";
            optimizedIndicator.Size = new System.Drawing.Size(24, 24);
            optimizedIndicator.TabIndex = 0;
            // 
            // RSAView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(optimizedIndicator);
            this.Name = "RSAView";
            ResumeLayout(false);
        }
        #endregion

        #region methods
        /// <summary>
        /// Gets the consumed parameter for the specified view
        /// </summary>
        /// <param name="meas">Current measurement</param>
        /// <returns></returns>
        public IResultsCollectionParameter GetResultsConsumedParameter(IMeasurement meas)
        {
            IResultsCollectionParameter ret = null;

            // The index must be within ResultsConsumedParameters; otherwise null is returned
            // instead of throwing.
            if (meas != null && meas.Analysis != null && meas.Analysis.SystemParameters != null &&
                meas.Analysis.SystemParameters.ResultsConsumedParameters != null &&
                meas.Analysis.SystemParameters.ResultsConsumedParameters.Length > meas.DataStreamIndex)
            {
                ret = meas.Analysis.SystemParameters.ResultsConsumedParameters[meas.DataStreamIndex];
            }

            return ret;
        }

        /// <summary>
        /// Requests this view to be closed
        /// </summary>
        public void RequestClose()
        {
            // Closing goes through the analysis chain rather than closing the form directly; the
            // chain removes the view.
            IAnalysisChainParameter chain = system.AnalysisChains.GetAnalysisChain(measurement.Analysis.ID);
            chain.RequestRemoveMeasurementView(this.MeasurementView, false);
        }

        #endregion

        #region properties
        /// <summary>
        /// The application object for the measurement views.
        /// </summary>
        public IRSASystem RSASystem { get { return system; } }

        /// <summary>
        /// The measurement view.
        /// </summary>
        public string MeasurementView { get { return this.mvid; } }

        /// <summary>
        /// Returns the form's ControlPanel
        /// </summary>
        public virtual ControlPanel MeasurementControlPanel { get { return this.measurementControlPanel; } }

        /// <summary>
        /// Should be overridden on any window that has traces.
        /// </summary>
        public virtual ITraceParametersCollection Traces { get { return null; } }
        
        /// <summary>
        /// Locks this view
        /// </summary>
        public bool Locked
        {
            set 
            { 
                locked = value;
                // A locked view gets a fixed border so it cannot be resized.
                this.FormBorderStyle = locked ? FormBorderStyle.FixedSingle : FormBorderStyle.Sizable;
            }
        }

        /// <summary>
        /// The measurement view information of the measurement
        /// </summary>
        public IMeasurementViewInformation MeasurementInformation { get { return this.measurement.Type; } }

        #endregion

        #region methods

        /// <summary>
        /// Requests removal of this view when it is closed, and keeps a locked view from being dragged
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // the close button in the menu of the window was pressed, or the
            // close button in the title bar was pressed
            if( m.Msg == 274 && m.WParam == (System.IntPtr)61536 )
            {
                // The message is consumed, so the form only closes when the chain removes the
                // view.
                RequestClose();
                return;
            }
            // While locked, a title-bar mouse press is swallowed so the window cannot be dragged.
            if(locked && m.Msg == 161)
                if(m.WParam.ToInt32() == 2)
                    return;

            base.WndProc(ref m);
        }

        /// <summary>
        /// A close box that closes the form without the message above (Mono's MDI) is consumed in
        /// the same way while the chain still holds the view
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing &&
                Array.IndexOf(system.AnalysisChains.GetAnalysisChain(measurement.Analysis.ID).MeasurementViews, this.MeasurementView) >= 0)
            {
                e.Cancel = true;
                RequestClose();
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Shows the measurement control panel of the parent analysis window
        /// </summary>
        protected void ShowMeasurementControlPanel()
        {
            IAnalysisWindow window = this.MdiParent as IAnalysisWindow;
            if (window != null)
                window.OpenMeasurementControlPanel();
        }
        #endregion

        #region members
        protected OptimizedIndicator optimizedIndicator;

        /// <summary>
        /// controls chagnes to time windows for results parameters
        /// </summary>
        protected SelectedResultsTimeWindow ResultsTimeWindow;
        private string mvid;

        private ControlPanel measurementControlPanel;
        #endregion

        #region local members
        private Container components;
        /// <summary>
        /// Views start out locked until Locked is set to false.
        /// </summary>
        private bool locked = true;
        private IMeasurement measurement;
        private IRSASystem system;
        #endregion
    }
}
