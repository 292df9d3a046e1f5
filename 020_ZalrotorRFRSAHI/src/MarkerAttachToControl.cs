using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// A display showing the attached markers and the traces to which they are attached.
    /// </summary>
    public class MarkerAttachToControl : UserControl
    {
        private Label labelMarkers;
        private TraceSelectionControl2 traceSelectionControl;
        private Container components = null;
        private IMarkerParameter marker;
        private string measID;

        IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// Construct a new empty display
        /// </summary>
        public MarkerAttachToControl()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The helper holds event subscriptions to marker parameters; disposing it lets
                // this control stop receiving their notifications.
                helper.Dispose();
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelMarkers = new System.Windows.Forms.Label();
            this.traceSelectionControl = new Zalrotor.RF.RSA.HI.TraceSelectionControl2();
            this.SuspendLayout();
            // 
            // labelMarkers
            // 
            this.labelMarkers.Location = new System.Drawing.Point(8, 8);
            this.labelMarkers.Name = "labelMarkers";
            this.labelMarkers.Size = new System.Drawing.Size(64, 23);
            this.labelMarkers.TabIndex = 0;
            this.labelMarkers.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // traceSelectionControl
            // 
            this.traceSelectionControl.Location = new System.Drawing.Point(0, 32);
            this.traceSelectionControl.Name = "traceSelectionControl";
            this.traceSelectionControl.Size = new System.Drawing.Size(80, 22);
            this.traceSelectionControl.TabIndex = 1;
            this.Controls.Add(this.traceSelectionControl);
            this.Controls.Add(this.labelMarkers);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "MarkerAttachToControl";
            this.Size = new System.Drawing.Size(80, 56);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The markers to be displayed by the control.
        /// </summary>
        public IMarkerParameter Marker
        {
            set
            {
                marker = value;
                // Throws on a null value, so Marker can only be set to a real marker.
                labelMarkers.Text = marker.MarkerLabel;
            }
        }
        
        /// <summary>
        /// The measurement marker that is currently being set
        /// </summary>
        public IMeasurementMarkerParameter MeasurementMarker
        {
            get
            {
                if (measID == null)
                {
                    return null;
                }

                // Requires Marker to have been set first; with a non-null measID and no marker
                // this throws a NullReferenceException.
                return marker.GetMeasurementMarker(measID);
            }
        }

        /// <summary>
        /// Sets the dialog to current TraceParameters collection and select the current marker attached traces. 
        /// Call this right before showing the dialog.
        /// </summary>
        /// <param name="measurementID">The ID of the current measurement</param>
        /// <param name="traceCollection">The collection of available traces.</param>
        public void TraceCollection(string measurementID, ITraceParametersCollection traceCollection)
        {
            // If the trace count is less than 2 (no trace for none) disable the control
            bool enableControl = (traceCollection != null &&
                             traceCollection.Traces != null &&
                             traceCollection.Traces.Length >= 2);
            traceSelectionControl.Enabled = enableControl;

            // Must be stored before MeasurementMarker is read on the next line, because that
            // getter looks up the marker by measID.
            measID = measurementID;
            IMeasurementMarkerParameter markerMeas = MeasurementMarker;

            // Drops the subscription to any previously shown marker before subscribing again, so a
            // marker from an earlier measurement cannot keep toggling this control.
            helper.RemoveAll();

            if (markerMeas != null)
            {
                traceSelectionControl.SetTraceCollection(traceCollection, markerMeas);

                // The final argument and the following Initialize call are left as they stand;
                // marker_EnabledChanged reads MeasurementMarker again, so it follows whatever
                // measID holds when the event fires.
                helper.Add(markerMeas, "EnabledChanged", new EventHandler(marker_EnabledChanged), true);
                helper.Initialize();
            }
            else
            {
                traceSelectionControl.SetTraceCollection(null, null);
            }

            // Hidden when there is no measurement marker or it is switched off, matching what
            // marker_EnabledChanged does later.
            traceSelectionControl.Visible = (markerMeas != null && markerMeas.Enabled);
        }

        /// <summary>
        /// An event handler that receives notifications that the appropriate ISDB parameter has been changed. 
        /// </summary>
        /// <param name="sender">The marker that fired the notification.</param>
        /// <param name="e">Event arguments; not used.</param>
        private void marker_EnabledChanged(object sender, EventArgs e)
        {
            //If the marker is off then hide the attach-to selection, and vice-versa.
            IMeasurementMarkerParameter m = MeasurementMarker;
            bool enable = (m != null && m.Enabled);
            labelMarkers.Enabled = enable;
            traceSelectionControl.Visible = enable;
        }
    }
}
