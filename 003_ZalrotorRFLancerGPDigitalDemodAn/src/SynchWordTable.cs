using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// One-column table of the sync word's symbols, in binary or hex as the symbol readout says;
    /// a symbol is edited by editing its cell text, and one is added by editing the empty last row.
    /// </summary>
    public class SynchWordTable : ListView
    {
        private IGPDigitalDemodParameters m_demodParameters;
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        public SynchWordTable()
        {
            LabelEdit = true;
            // The whole row takes the click, so the empty last row can be selected and edited.
            FullRowSelect = true;
            Columns.Add(string.Empty, 240, HorizontalAlignment.Left);
        }

        public IGPDigitalDemodParameters DemodParameters
        {
            set { m_demodParameters = value; }
        }

        /// <summary>
        /// Follows the sync word, the modulation and the readout; DemodParameters must be set first.
        /// </summary>
        public void Initialize()
        {
            m_notifyHelper.Add(m_demodParameters.SyncWord, ParametersChanged);
            m_notifyHelper.Add(m_demodParameters.ModulationType, ParametersChanged);
            m_notifyHelper.Add(m_demodParameters.SymbolReadout, ParametersChanged);
            m_notifyHelper.Initialize();
            FillTable();
        }

        public void ClearTable()
        {
            m_demodParameters.SyncWord.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnAfterLabelEdit(LabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            if (e.Label == null || e.Item < 0)
                return;
            try
            {
                short symbol = m_demodParameters.SymbolReadout.Value == GPSymbolReadout.Hex
                    ? SymbolFormatter.ConvertFromHex(e.Label)
                    : SymbolFormatter.ConvertFromBinary(e.Label);
                RSAArray<short> syncWord = m_demodParameters.SyncWord.GetValue();
                if (e.Item < syncWord.Count)
                {
                    m_demodParameters.SyncWord.SetValueElement(e.Item, symbol);
                    return;
                }
                // The empty last row appends the symbol and stays empty for the next one.
                short[] symbols = new short[syncWord.Count + 1];
                syncWord.CopyTo(symbols);
                symbols[syncWord.Count] = symbol;
                m_demodParameters.SyncWord.SetValue(symbols);
                e.CancelEdit = true;
            }
            catch (FormatException)
            {
                e.CancelEdit = true;
            }
        }

        private void ParametersChanged(object sender, EventArgs e)
        {
            FillTable();
        }

        private void FillTable()
        {
            if (m_demodParameters == null)
                return;

            int bits = ModulationInfo.BitsPerSymbol(m_demodParameters.ModulationType.Value);
            bool hex = m_demodParameters.SymbolReadout.Value == GPSymbolReadout.Hex;
            RSAArray<short> syncWord = m_demodParameters.SyncWord.GetValue();

            BeginUpdate();
            Items.Clear();
            for (int i = 0; i < syncWord.Count; i++)
            {
                Items.Add(hex ? SymbolFormatter.ConvertToHex(syncWord[i], (bits + 3) / 4, bits) : SymbolFormatter.ConvertToBinary(syncWord[i], bits));
            }
            Items.Add(string.Empty);
            EndUpdate();
        }
    }
}
