/*
 * Shows the active marker's time, magnitude, phase, symbol number and symbol value as text beside
 * fixed captions. Setting Markers subscribes to the collection's active-marker change and to the
 * redactor's security-level change. Each active-marker change drops the subscriptions on the
 * previous measurement marker and subscribes to the new one's X, Y and enabled events, for the
 * measurement named by MeasurementId. Value events and security changes both end in
 * UpdateMarkerValues, which passes every string through the redactor before it reaches a label.
 * MeasurementId should be set before the active marker changes, because it selects which
 * measurement marker is fetched.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class ConstellationMarkerReadoutControl : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Collection supplied through Markers; the active-marker and enabled handlers read the
        /// current active marker from it.
        /// </summary>
        IMarkers m_markers = null;
        /// <summary>
        /// Holds the subscriptions that last for the control's lifetime: the collection's
        /// active-marker event and the redactor's security-level event.
        /// </summary>
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        /// <summary>
        /// Measurement marker of the current active marker, kept so a security-level change can
        /// redraw the values without a marker event; null until an active marker first appears.
        /// </summary>
        IMeasurementMarkerParameter activeMeasurementMarker;
        /// <summary>
        /// Holds subscriptions to the current measurement marker only; RemoveAll empties it on each
        /// active-marker change so an earlier marker's events stop reaching this control.
        /// </summary>
        IsdbNotifyHelper m_markerNotifyHelper = new IsdbNotifyHelper();
        /// <summary>
        /// Key passed to GetMeasurementMarker to choose which per-measurement view of the active
        /// marker this readout follows.
        /// </summary>
        string m_measurementId;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label labelMkrNum;
        private System.Windows.Forms.Label labelMkrTime;
        private System.Windows.Forms.Label labelMkrMag;
        private System.Windows.Forms.Label labelMkrPhase;
        private System.Windows.Forms.Label labelMkrSymbolNum;
        private System.Windows.Forms.Label labelMkrSymSymbol;
        /// <summary>
        /// Every displayed value goes through RedactString, and its SecurityLevelChanged event
        /// triggers a redraw of the current values.
        /// </summary>
        Redactor redactor = new Redactor();

        public ConstellationMarkerReadoutControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The helpers, the redactor and the designer components are disposed only when
            // disposing is true, that is on an explicit Dispose rather than from a finalizer.
            if (disposing)
            {
                m_notifyHelper.Dispose();
                m_markerNotifyHelper.Dispose();
                redactor.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labelMkrNum = new System.Windows.Forms.Label();
            this.labelMkrTime = new System.Windows.Forms.Label();
            this.labelMkrMag = new System.Windows.Forms.Label();
            this.labelMkrPhase = new System.Windows.Forms.Label();
            this.labelMkrSymbolNum = new System.Windows.Forms.Label();
            this.labelMkrSymSymbol = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Marker:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(0, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 15);
            this.label2.TabIndex = 1;
            this.label2.Text = "Time:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(0, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 15);
            this.label3.TabIndex = 2;
            this.label3.Text = "Mag:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(0, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 15);
            this.label4.TabIndex = 3;
            this.label4.Text = "Phase:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(0, 64);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 15);
            this.label5.TabIndex = 4;
            this.label5.Text = "Symbol:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(0, 80);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 15);
            this.label6.TabIndex = 5;
            this.label6.Text = "Value:";
            // 
            // labelMkrNum
            // 
            this.labelMkrNum.Location = new System.Drawing.Point(57, 0);
            this.labelMkrNum.Name = "labelMkrNum";
            this.labelMkrNum.Size = new System.Drawing.Size(100, 15);
            this.labelMkrNum.TabIndex = 6;
            // 
            // labelMkrTime
            // 
            this.labelMkrTime.Location = new System.Drawing.Point(57, 16);
            this.labelMkrTime.Name = "labelMkrTime";
            this.labelMkrTime.Size = new System.Drawing.Size(100, 15);
            this.labelMkrTime.TabIndex = 7;
            // 
            // labelMkrMag
            // 
            this.labelMkrMag.Location = new System.Drawing.Point(57, 32);
            this.labelMkrMag.Name = "labelMkrMag";
            this.labelMkrMag.Size = new System.Drawing.Size(100, 15);
            this.labelMkrMag.TabIndex = 8;
            // 
            // labelMkrPhase
            // 
            this.labelMkrPhase.Location = new System.Drawing.Point(57, 48);
            this.labelMkrPhase.Name = "labelMkrPhase";
            this.labelMkrPhase.Size = new System.Drawing.Size(100, 15);
            this.labelMkrPhase.TabIndex = 9;
            // 
            // labelMkrSymbolNum
            // 
            this.labelMkrSymbolNum.Location = new System.Drawing.Point(57, 64);
            this.labelMkrSymbolNum.Name = "labelMkrSymbolNum";
            this.labelMkrSymbolNum.Size = new System.Drawing.Size(100, 15);
            this.labelMkrSymbolNum.TabIndex = 10;
            // 
            // labelMkrSymSymbol
            // 
            this.labelMkrSymSymbol.Location = new System.Drawing.Point(57, 80);
            this.labelMkrSymSymbol.Name = "labelMkrSymSymbol";
            this.labelMkrSymSymbol.Size = new System.Drawing.Size(100, 15);
            this.labelMkrSymSymbol.TabIndex = 11;
            // 
            // ConstellationMarkerReadoutControl
            // 
            this.Controls.Add(this.labelMkrSymSymbol);
            this.Controls.Add(this.labelMkrSymbolNum);
            this.Controls.Add(this.labelMkrPhase);
            this.Controls.Add(this.labelMkrMag);
            this.Controls.Add(this.labelMkrTime);
            this.Controls.Add(this.labelMkrNum);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "ConstellationMarkerReadoutControl";
            this.Size = new System.Drawing.Size(157, 95);
            this.ResumeLayout(false);
        }
        #endregion

        public IMarkers Markers
        {
            set
            {
                m_markers = value;
                // Both subscriptions are registered first and Initialize is called once after
                // them, the same order the per-marker helper uses below.
                m_notifyHelper.Add(m_markers, "ActiveMarkerChanged", 
                    new System.EventHandler(OnActiveMarkerChanged), true);
                m_notifyHelper.Add(redactor, "SecurityLevelChanged", 
                    new EventHandler(redactor_SecurityLevelChanged), true);
                m_notifyHelper.Initialize();
            }
        }

        /// <summary>
        /// Read only in OnActiveMarkerChanged, so a new value takes effect at the next
        /// active-marker change.
        /// </summary>
        public string MeasurementId
        {
            set
            {
                m_measurementId = value;
            }
        }

        /// <summary>
        /// The marker label is set here; the other labels are filled only by UpdateMarkerValues. A
        /// null active marker hides the whole control.
        /// </summary>
        private void OnActiveMarkerChanged(object sender, EventArgs e)
        {
            IMarkerParameter activeMarker = m_markers.ActiveMarker;
            if (activeMarker != null)
            {
                this.labelMkrNum.Text = activeMarker.MarkerLabel;
                // Old subscriptions are removed before new ones are added, so the previous marker
                // can no longer overwrite the labels after the switch.
                m_markerNotifyHelper.RemoveAll();
                activeMeasurementMarker = 
                    activeMarker.GetMeasurementMarker(m_measurementId);
                m_markerNotifyHelper.Add(activeMeasurementMarker, "YValueChanged", 
                    new EventHandler(OnActiveMarkerValueChanged), true);
                m_markerNotifyHelper.Add(activeMeasurementMarker, "XValueChanged", 
                    new EventHandler(OnActiveMarkerXValueChanged), true);
                m_markerNotifyHelper.Add(activeMeasurementMarker, "EnabledChanged", 
                    new EventHandler(OnActiveMarkerEnabledChanged), true);
                m_markerNotifyHelper.Initialize();
            }
            else
            {
                NoActiveMarker();
            }
        }

        /// <summary>
        /// X changes take the same path as Y changes, because UpdateMarkerValues rereads the time
        /// and every extended result together.
        /// </summary>
        private void OnActiveMarkerXValueChanged(object sender, EventArgs e)
        {
            IMeasurementMarkerParameter marker = sender as 
                IMeasurementMarkerParameter;
            if (marker != null)
            {
                OnActiveMarkerValueChanged(marker, e);
            }
        }

        /// <summary>
        /// The sender, not the stored field, is read, so the marker that raised the event is the
        /// one displayed; senders of another type are ignored.
        /// </summary>
        private void OnActiveMarkerValueChanged(object sender, EventArgs e)
        {
            IMeasurementMarkerParameter marker = sender as 
                IMeasurementMarkerParameter;
            if (marker != null)
            {
                UpdateMarkerValues(marker);
            }
        }


        /// <summary>
        /// Redraws the current values under the new level; before any active marker exists there is
        /// nothing to redraw.
        /// </summary>
        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            if (activeMeasurementMarker != null)
            {
                UpdateMarkerValues(activeMeasurementMarker);
            }
        }

        /// <summary>
        /// A marker without an extension leaves every label unchanged, including time. For each
        /// value ToString returns a string array: time and phase show the first two elements joined
        /// by a space, the others only the first.
        /// </summary>
        private void UpdateMarkerValues(IMeasurementMarkerParameter marker)
        {
            IMeasurementMarkerParameterExtension parameterXtension = marker.Extension;
            if(parameterXtension != null)
            {
                // Default attribute value passed to every extended result's ToString call.
                ExtendedMarkerResultAttribute unitsAttr = default(ExtendedMarkerResultAttribute);
                string[] unitStr = marker.X[MarkerX.Time].ToStrings(MarkerAttribute.None);
                this.labelMkrTime.Text = redactor.RedactString(unitStr[0] + " " + unitStr[1]);

                //== Magnitude
                string extXtenName = ConstellationMeasurementMarkerExtension.MagnitudeExtendedResult.name;
                // Each extended result is looked up by its name constant from
                // ConstellationMeasurementMarkerExtension.
                IExtendedMarkerResult xtenResult_1 = parameterXtension.GetExtendedResult(extXtenName);
                unitStr = xtenResult_1.ToString(unitsAttr);
                this.labelMkrMag.Text = redactor.RedactString(unitStr[0]);

                //== Phase

                extXtenName = ConstellationMeasurementMarkerExtension.PhaseExtendedResult.name;
                xtenResult_1 = parameterXtension.GetExtendedResult(extXtenName);
                unitStr = xtenResult_1.ToString(unitsAttr);
                this.labelMkrPhase.Text = redactor.RedactString(unitStr[0] + " " + unitStr[1]);

                //== Symbol Number

                extXtenName = 
                    ConstellationMeasurementMarkerExtension.SymbolNumberExtendedResult.name;
                xtenResult_1 = parameterXtension.GetExtendedResult(extXtenName);
                unitStr = xtenResult_1.ToString(unitsAttr);
                // The symbol number is redacted like the other values.
                this.labelMkrSymbolNum.Text = redactor.RedactString(unitStr[0]);

                //== Symbol

                extXtenName = ConstellationMeasurementMarkerExtension.SymbolExtendedResult.name;
                xtenResult_1 = parameterXtension.GetExtendedResult(extXtenName);
                unitStr = xtenResult_1.ToString(unitsAttr);
                this.labelMkrSymSymbol.Text = redactor.RedactString(unitStr[0]);
            }
        }

        /// <summary>
        /// Shows or hides the readout to match the Enabled flag of the active marker, which is read
        /// from the collection rather than from the sender.
        /// </summary>
        private void OnActiveMarkerEnabledChanged(object sender, EventArgs e)
        {
            IMarkerParameter activeMarker = m_markers.ActiveMarker;
            if (activeMarker != null)
            {
                this.Visible = activeMarker.Enabled;
            }
            else
            {
                NoActiveMarker();
            }
        }

        /// <summary>
        /// Hiding is the only effect; the last marker's text stays in the labels and reappears if
        /// the control is shown again.
        /// </summary>
        private void NoActiveMarker()
        {
            this.Visible = false;
        }
    }
}
