/*
 * Shows the frequency error readout as label text, rebuilt whenever the error value or the error
 * type notifies a change. Both inputs are registered with one notify helper, which the label
 * disposes along with itself; the text stays unset until both inputs have been given.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Label that reads out the demodulation's frequency error and whether it was estimated or
    /// entered by hand.
    /// </summary>
    public class FrequencyOffsetReadoutControl : Label
    {
        IEnumParameter<GPFrequencyErrorType> m_frequencyErrorType;
        IScalarResult m_frequencyError;
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // The helper is released only on explicit disposal, not on the finalizer path.
                m_notifyHelper.Dispose();
            }
        }

        public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType
        {
            set
            {
                m_frequencyErrorType = value;
                m_notifyHelper.Add(m_frequencyErrorType, ReadoutInputChanged);
                m_notifyHelper.Initialize();
            }
        }

        public IScalarResult FrequencyError
        {
            set
            {
                m_frequencyError = value;
                m_notifyHelper.Add(m_frequencyError, ReadoutInputChanged);
                m_notifyHelper.Initialize();
            }
        }

        protected void ReadoutInputChanged(object sender, EventArgs e)
        {
            // Either input may be set first; until both are set, no text is written.
            if (m_frequencyErrorType == null || m_frequencyError == null)
                return;

            // Any type other than Manual reads as Auto, so the label shows "Freq Error: " followed
            // by the value and then "(Auto)".
            Text = "Freq Error: " + m_frequencyError.ToString() + " (" + (m_frequencyErrorType.Value == GPFrequencyErrorType.Manual ? "Manual" : "Auto") + ")";
        }
    }
}
