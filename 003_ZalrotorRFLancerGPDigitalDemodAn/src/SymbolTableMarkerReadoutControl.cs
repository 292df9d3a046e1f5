/*
 * Shows the active marker's label, time position, symbol number and symbol value for a
 * symbol-table view. Setting Markers subscribes to active-marker and security-level changes. Each
 * active-marker change rebinds a second notify helper to that marker's measurement marker, whose
 * X, Y and enabled events refresh the readout or its visibility. Time and symbol text pass through
 * the redactor, and the control is hidden when there is no active marker.
 */
using System.ComponentModel.Design;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class SymbolTableMarkerReadoutControl : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label labelMkrNum;
        private System.Windows.Forms.Label labelMkrTime;
        private System.Windows.Forms.Label labelMkrSymbolNum;
        private System.Windows.Forms.Label labelMkrSymSymbol;

        private IMarkers m_markers;
        /// <summary>
        /// Results must be set before the readout can update; UpdateMarkerReadout does nothing
        /// while this or the measurement marker is null.
        /// </summary>
        private ISymbolTableResults m_results;

        /// <summary>
        /// Measurement-specific view of the active marker, replaced on each active-marker change.
        /// </summary>
        private IMeasurementMarkerParameter activeMeasurementMarker;
        /// <summary>
        /// Read in OnActiveMarkerChanged to select the measurement marker, so it has to be set
        /// before the active marker changes.
        /// </summary>
        private string m_measurementId;

        /// <summary>
        /// The first helper tracks the marker collection and redactor; the second tracks only the
        /// current measurement marker and is cleared on each switch.
        /// </summary>
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper m_markerNotifyHelper = new IsdbNotifyHelper();
        private Redactor redactor = new Redactor();

        public SymbolTableMarkerReadoutControl()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The notify helpers and redactor are released only on explicit disposal.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                ((RemotableObject)m_notifyHelper).Dispose();
                ((RemotableObject)m_markerNotifyHelper).Dispose();

                redactor.Dispose();
            }
            base.Dispose(disposing);
        }

        public IMarkers Markers
        {
            set
            {
                m_markers = value;
                // Registers the active-marker and security-level handlers, then initializes the
                // helper.
                m_notifyHelper.Add(m_markers, "ActiveMarkerChanged", OnActiveMarkerChanged, true);
                m_notifyHelper.Add(redactor, "SecurityLevelChanged", redactor_SecurityLevelChanged, true);
                m_notifyHelper.Initialize();
            }
        }
        public ISymbolTableResults Results
        {
            set
            {
                m_results = value;
            }
        }

        public string MeasurementId
        {
            set
            { 
                m_measurementId = value;
            }
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labelMkrNum = new System.Windows.Forms.Label();
            this.labelMkrTime = new System.Windows.Forms.Label();
            this.labelMkrSymbolNum = new System.Windows.Forms.Label();
            this.labelMkrSymSymbol = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Marker:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.Location = new System.Drawing.Point(0, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 15);
            this.label2.TabIndex = 1;
            this.label2.Text = "Time:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(144, 3);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 15);
            this.label5.TabIndex = 4;
            this.label5.Text = "Symbol:";
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label6.Location = new System.Drawing.Point(144, 24);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 15);
            this.label6.TabIndex = 5;
            this.label6.Text = "Value:";
            // 
            // labelMkrNum
            // 
            this.labelMkrNum.Location = new System.Drawing.Point(48, 3);
            this.labelMkrNum.Name = "labelMkrNum";
            this.labelMkrNum.Size = new System.Drawing.Size(92, 15);
            this.labelMkrNum.TabIndex = 6;
            // 
            // labelMkrTime
            // 
            this.labelMkrTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMkrTime.Location = new System.Drawing.Point(48, 24);
            this.labelMkrTime.Name = "labelMkrTime";
            this.labelMkrTime.Size = new System.Drawing.Size(92, 15);
            this.labelMkrTime.TabIndex = 7;
            // 
            // labelMkrSymbolNum
            // 
            this.labelMkrSymbolNum.Location = new System.Drawing.Point(200, 3);
            this.labelMkrSymbolNum.Name = "labelMkrSymbolNum";
            this.labelMkrSymbolNum.Size = new System.Drawing.Size(100, 15);
            this.labelMkrSymbolNum.TabIndex = 10;
            // 
            // labelMkrSymSymbol
            // 
            this.labelMkrSymSymbol.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMkrSymSymbol.Location = new System.Drawing.Point(200, 24);
            this.labelMkrSymSymbol.Name = "labelMkrSymSymbol";
            this.labelMkrSymSymbol.Size = new System.Drawing.Size(100, 15);
            this.labelMkrSymSymbol.TabIndex = 11;
            // 
            // SymbolTableMarkerReadoutControl
            // 
            this.Controls.Add(this.labelMkrSymSymbol);
            this.Controls.Add(this.labelMkrSymbolNum);
            this.Controls.Add(this.labelMkrTime);
            this.Controls.Add(this.labelMkrNum);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "SymbolTableMarkerReadoutControl";
            this.Size = new System.Drawing.Size(304, 40);
            this.ResumeLayout(false);
        }
        #endregion

        private void OnActiveMarkerChanged(object sender, EventArgs e)
        {
            // Removes the previous marker's subscriptions before adding the new ones, so only one
            // measurement marker drives the readout.
            IMarkerParameter activeMarker = m_markers.ActiveMarker;
            if (activeMarker != null)
            {
                labelMkrNum.Text = activeMarker.MarkerLabel;
                m_markerNotifyHelper.RemoveAll();
                activeMeasurementMarker = activeMarker.GetMeasurementMarker(m_measurementId);
                m_markerNotifyHelper.Add(activeMeasurementMarker, "YValueChanged", OnActiveMarkerValueChanged, true);
                m_markerNotifyHelper.Add(activeMeasurementMarker, "XValueChanged", OnActiveMarkerXValueChanged, true);
                m_markerNotifyHelper.Add(activeMeasurementMarker, "EnabledChanged", OnActiveMarkerEnabledChanged, true);
                m_markerNotifyHelper.Initialize();
            }
            else
            {
                NoActiveMarker();
            }
        }
        
        private void OnActiveMarkerXValueChanged(object sender, EventArgs e)
        {
            UpdateMarkerReadout();
        }

        private void OnActiveMarkerValueChanged(object sender, EventArgs e)
        {
            UpdateMarkerReadout();
        }

        private void OnActiveMarkerEnabledChanged(object sender, EventArgs e)
        {
            IMarkerParameter activeMarker = m_markers.ActiveMarker;
            if (activeMarker != null)
            {
                // Visibility follows the active marker's enabled state.
                this.Visible = activeMarker.Enabled;
            }
            else
            {
                NoActiveMarker();
            }
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            // Re-renders the text so redaction matches the current security level.
            UpdateMarkerReadout();
        }

        /// <summary>
        /// Shows the marker time quantized to result points when it lies inside the symbol table,
        /// else the marker's own time. Symbol number and value come from the marker's extension
        /// results when an extension exists.
        /// </summary>
        private void UpdateMarkerReadout()
        {
            if ((activeMeasurementMarker != null) && (m_results != null))
            {
                double symbolOffset;
                bool valid;
                m_results.GetMarkerLocationQuantizedToResultPoints(activeMeasurementMarker, out symbolOffset, out valid);

                IMeasurementMarkerXDomain timeXDomain = activeMeasurementMarker.X[MarkerX.Time];

                double symbolNumOrSubSymbolOffset = timeXDomain.ConvertToTrace(symbolOffset, UnitsType.s);

                string[] formats;
                // Requires the position to lie within symbols 0 to Count - 1, e.g. with 100
                // symbols 98.5 passes and 99.5 fails because its ceiling is 100.
                if ((0 <= Math.Floor(symbolNumOrSubSymbolOffset)) && (Math.Ceiling(symbolNumOrSubSymbolOffset) <= (m_results.Symbols.Count - 1)))
                {
                    formats = timeXDomain.ToStrings(new MarkerXValue(MarkerX.Time, symbolNumOrSubSymbolOffset), MarkerAttribute.Current);
                }
                else
                {
                    formats = activeMeasurementMarker.X[MarkerX.Time].ToStrings(MarkerAttribute.Current);
                }

                // The value and unit strings are joined with a space before redaction.
                labelMkrTime.Text = redactor.RedactString(formats[0] + " " + formats[1]);

                IMeasurementMarkerParameterExtension extension = activeMeasurementMarker.Extension;
                if (extension != null)
                {
                    IExtendedMarkerResult mmer;
                    mmer = extension.GetExtendedResult(SymbolTableMeasurementMarkerExtension.SymbolNumberExtendedResult.name);
                    formats = mmer.ToString(ExtendedMarkerResultAttribute.Current);           
                    labelMkrSymbolNum.Text = redactor.RedactString(formats[0]);

                    mmer = extension.GetExtendedResult(SymbolTableMeasurementMarkerExtension.SymbolExtendedResult.name);
                    formats = mmer.ToString(ExtendedMarkerResultAttribute.Current);
                    labelMkrSymSymbol.Text = redactor.RedactString(formats[0]);
                }
            }
        }

        private void NoActiveMarker()
        {
            this.Visible = false;
        }
    }
}
