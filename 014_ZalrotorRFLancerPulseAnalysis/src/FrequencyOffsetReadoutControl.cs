/*
 * Shows a pulse frequency offset reading as label text built from two inputs: an offset-type
 * parameter and a scalar offset result. Each property setter stores its input, registers a change
 * handler with the shared notify helper and calls Initialize on it. Both handlers lead to one
 * update method, which rewrites Text only once both inputs are present. Dispose releases the
 * helper after the base label is disposed.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// FrequencyOffsetReadoutControl control.
    /// </summary>
    public class FrequencyOffsetReadoutControl : Label
    {
        IEnumParameter<PulseFrequencyOffsetType> m_frequencyErrorType;
        IScalarResult m_frequencyError;
        /// <summary>
        /// Holds the change subscriptions for both inputs; it is created with the control and
        /// disposed only when Dispose runs with disposing set to true.
        /// </summary>
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        public FrequencyOffsetReadoutControl()
            : base()
        {
        }

        protected override void Dispose(bool disposing)
        {
           base.Dispose(disposing);

           if (disposing)
           {
              m_notifyHelper.Dispose();
           }
        }

        public IEnumParameter<PulseFrequencyOffsetType> FrequencyErrorType
        {
            set
            {
                m_frequencyErrorType = value;
                m_notifyHelper.Add(m_frequencyErrorType, FrequencyErrorTypeChanged);
                m_notifyHelper.Initialize();
            }
        }

        public IScalarResult FrequencyError
        {
            set
            {
                m_frequencyError = value;
                m_notifyHelper.Add(m_frequencyError, FrequencyErrorChanged);
                m_notifyHelper.Initialize();
            }
        }

        protected void FrequencyErrorTypeChanged(object sender, EventArgs e)
        {
            UpdateFrequencyOffsetReadout();
        }

        protected void FrequencyErrorChanged(object sender, EventArgs e)
        {
            UpdateFrequencyOffsetReadout();
        }

        protected void UpdateFrequencyOffsetReadout()
        {
            // Either setter may run first, so the text stays as it is until both inputs have been
            // assigned.
            if (m_frequencyErrorType == null)
                return;

            if (m_frequencyError == null)
                return;

            // Only the automatic (estimated carrier) offset is labelled as an error; a manual
            // one reads as an offset.
            if (m_frequencyErrorType.Value == PulseFrequencyOffsetType.Auto)
                Text = "Freq Error";
            else
                Text = "Freq Offset";

            Text += ": " + m_frequencyError.ToString() + " (";
            // Appends the mode in parentheses, so Auto with a result that prints as X gives "Freq
            // Error: X (Auto)"; any value other than Auto or Manual leaves the parentheses empty.
            switch (m_frequencyErrorType.Value)
            {
                case PulseFrequencyOffsetType.Auto:
                    Text += "Auto";
                    break;
                case PulseFrequencyOffsetType.Manual:
                    Text += "Manual";
                    break;
            }
            Text += ")";
        }
    }
}
