/*
 * Lists the measured power of two phase-noise traces at every whole power-of-ten offset frequency
 * inside the measurement range, one row per decade, with columns for offset, trace 1 and trace 2.
 * A change of the start or stop frequency recomputes the decade bounds and then refills the table.
 * Smoothing changes, new results and security-level changes also refill it. Each refill clears the
 * rows and, inside one ISDB transaction, looks up each trace's waveform point closest to the
 * decade frequency, showing its power only when that point lies within 0.1 Hz of it. Parameters
 * and Results must both be set before rows appear.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Table of the trace powers at each frequency decade offset.
    /// </summary>
    public class DecadeReadoutTable : ListView
    {

        #region Fields

        /// <summary>
        /// Class provides consumer synchronization
        /// </summary>
        ResultsConsumerSynchronization synchronizer = new ResultsConsumerSynchronization ();

        private IPhaseNoiseParameters parameters;
        private IPhaseNoiseResults results;

        #endregion

        #region Constructors/Finalizers

        public DecadeReadoutTable ()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent ();
            // Must follow InitializeComponent; it sets Details view, double buffering and the
            // three column headers that each row's three strings fill.
            InitializeGuardedProperties ();
            // Setup listeners
            helper.Add (redactor, "SecurityLevelChanged", redactor_SecurityLevelChanged, true);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            // Releases the subscriptions, redactor, synchronizer and designer container only on
            // explicit disposal, before the base list view.
            if (disposing)
            {
                helper.Dispose ();
                redactor.Dispose ();
                synchronizer.Dispose ();
                if (components != null)
                {
                    components.Dispose ();
                }
            }
            base.Dispose (disposing);
        }

        #endregion

        #region Parameters and Results

        [Browsable (false)]
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        public IPhaseNoiseParameters Parameters
        {
            set
            {
                parameters = value;
                // Any change to either trace's smoothing enable or smoothing count refills the
                // table with the current results.
                helper.Add (parameters.Traces.Trace1.SmoothingEnable, "ValueChanged", Smoothing_ValueChanged, true);
                helper.Add (parameters.Traces.Trace2.SmoothingEnable, "ValueChanged", Smoothing_ValueChanged, true);
                helper.Add (parameters.Traces.Trace1.SmoothingCount, "ValueChanged", Smoothing_ValueChanged, true);
                helper.Add (parameters.Traces.Trace2.SmoothingCount, "ValueChanged", Smoothing_ValueChanged, true);
                // Start and stop changes go to a separate handler, because the decade bounds must
                // be recomputed before the refill.
                helper.Add (parameters.MeasurementFrequencyStart, "ValueChanged",
                            MeasurementFrequencyRange_ValueChanged,
                            true);
                helper.Add (parameters.MeasurementFrequencyStop, "ValueChanged", MeasurementFrequencyRange_ValueChanged,
                            true);

                helper.Initialize ();
            }
        }

        private void Smoothing_ValueChanged (object sender, EventArgs e)
        {
            UpdateResults ();
        }

        [Browsable (false)]
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        public IPhaseNoiseResults Results
        {
            set
            {
                results = value;
            }
        }

        public IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                synchronizer.ResultsToSynchronize = value;
                helper.Add (value, "ResultsChanged", OnResultsChanged, true);
                helper.Initialize ();
            }
        }

        private void UpdateResults ()
        {
            // Returns before the rows are cleared, so existing rows persist until both references
            // are set.
            if (parameters == null || results == null)
            {
                return;
            }

            // Clear the items
            Items.Clear ();
            using (ITransaction trans = RSASystem.System.ISDB.BeginTransaction ())
            {
                // Each trace's waveform is read once per refill and reused for every decade.
                IWaveform trace1 = results.Trace1.GetValue ();
                IWaveform trace2 = results.Trace2.GetValue ();

                // Decades go from logDecadeStart to logDecadeStop in steps of 1 in log space
                for (int decade = logDecadeStart; decade <= logDecadeStop; decade++)
                {
                    // Get offset frequency string
                    string logOffsetFreq = formattedOffsetValues[decade];
                    // Get power at decade
                    string power1 = FindPower (decade, results.Trace1, trace1);
                    string power2 = FindPower (decade, results.Trace2, trace2);

                    // Populate listview
                    string[] items = new string[] {logOffsetFreq, redactor.RedactString(power1), redactor.RedactString(power2)};
                    ListViewItem item = new ListViewItem (items);
                    Items.Add (item);
                }
            }
        }

        /// <summary>
        /// Find trace power in waveform at given offset frequency
        /// If data is not available, a '--' will be displayed 
        /// </summary>
        /// <param name="logOffset"></param>
        /// <param name="trace"></param>
        /// <param name="waveform"></param>
        /// <returns></returns>
        private string FindPower (int logOffset, IWaveformResult trace, IWaveform waveform)
        {
            string power = "--";

            // Decade d stands for 10^d Hz; for example, decade 4 is 10000 Hz.
            double offsetFrequency = Math.Pow (10, logOffset);
            WaveformPoint pt = WaveformPoint.Invalid;
            // Only results in Good or ArmedOrNotReady status are searched. Any exception from the
            // lookup leaves the point invalid, so the readout falls back to "--".
            if (trace.Status == ResultStatus.Good || trace.Status == ResultStatus.ArmedOrNotReady)
            {
                try
                {
                    pt = waveform.GetClosestPoint (offsetFrequency);
                }
                catch
                {
                }
            }

            // Accepts the closest point only within 0.1 Hz of the decade frequency: for decade 3,
            // a point at 1000.05 Hz is used and one at 1000.5 Hz gives "--". The point's maximum Y
            // value is shown with two decimals.
            if (pt.IsValid && Math.Abs (offsetFrequency - pt.x) < 0.1)
            {
                // Format readout
                power = pt.yMaximum.ToString ("F2");
            }

            // The unit is appended even when no power was found, so a missing value reads "--"
            // followed by the trace's Y unit name.
            return power + " " + AttributedEnum.ToString (trace.YUnits);
        }

		private void MeasurementFrequencyRange_ValueChanged (object sender, EventArgs e)
        {
            using(ITransaction trans = RSASystem.System.ISDB.BeginTransaction())
            {
                //get parameters
                double start = parameters.MeasurementFrequencyStart.Value;
                double stop = parameters.MeasurementFrequencyStop.Value;
                // find decades
                logDecadeStart = (int) Math.Ceiling (Math.Log10 (start));
                logDecadeStop = (int) Math.Floor (Math.Log10 (stop));
            }
            UpdateResults();
        }

        private void OnResultsChanged (object sender, EventArgs e)
        {
            UpdateResults ();
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            UpdateResults();
        }

        #endregion

        #region Guarded Properties

        /// <summary>
        /// Sets up all guarded properties. This must be called afer components are initialized.
        /// </summary>
        private void InitializeGuardedProperties()
        {
            base.DoubleBuffered = true;
            base.View = View.Details;

            // Clears first so that setup never duplicates headers; the Offset column keeps the
            // default width.
            Columns.Clear ();
            Columns.Add ("Offset");
            Columns.Add ("Trace 1", 100);
            Columns.Add ("Trace 2", 100);
        }

        /// <summary>
        /// Prevents designer from being too helpful.
        /// </summary>
        [Browsable (false)]
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        public new View View
        {
            // Getter only, so the designer cannot write a different view over the Details layout
            // set in code.
            get
            {
                return base.View;
            }
        }

        /// <summary>
        /// Prevents designer from being too helpful.
        /// </summary>
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        [Browsable (false)]
        public new bool DoubleBuffered
        {
            // Getter only, for the same reason as View: double buffering stays as set in code.
            get
            {
                return base.DoubleBuffered;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The default bounds 2 and 3 (100 Hz and 1 kHz) apply until the start or stop frequency
        /// first changes.
        /// </summary>
        private int logDecadeStart = 2;
        private int logDecadeStop = 3;

        private IsdbNotifyHelper helper = new IsdbNotifyHelper ();
        private Redactor redactor = new Redactor ();

        /// <summary>
        /// Indexed directly by decade number, so only decades 0 to 9 (1 Hz to 1 GHz) have labels; a
        /// decade outside that range fails the array lookup.
        /// </summary>
        private string[] formattedOffsetValues = new string[]
                                                 {
                                                     "1 Hz", "10 Hz", "100 Hz",
                                                     "1 kHz", "10 kHz", "100 kHz",
                                                     "1 MHz", "10 MHz", "100 MHz",
                                                     "1 GHz",
                                                 };

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            this.components = new System.ComponentModel.Container ();
        }

        #endregion
    }
}
