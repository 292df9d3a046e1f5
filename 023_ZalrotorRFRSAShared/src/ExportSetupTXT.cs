/*
 * Builds a plain text export by appending tab separated, CRLF ended rows to three buffers as the
 * base transform calls the Format methods. Only TransformDone joins the non-empty buffers under
 * bracketed headers and encodes them, so Exported stays null until it has run. Trace parameters go
 * into the parameter buffer, so each trace's block sits inside the parameters section, after the
 * rows written before it.
 */
using System;
using System.Xml;
using System.Text;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Exports a setup (its parameters, and the parameters of each trace) as tab separated text:
    /// a "[Parameters]" section of "name TAB value TAB units" rows, each trace's parameters in a
    /// "[Trace Parameters]" block after it. Results and traces that a setup carries are written
    /// in the same row form in "[Results]" and "[Traces]" sections.
    /// </summary>
    public class ExportSetupTXT : ExportResultsTransform
    {
        const string s_tab = "\t";
        const string s_nl = "\r\n";
        private StringBuilder m_parametersStream = new StringBuilder();
        private StringBuilder m_resultsStream = new StringBuilder();
        private StringBuilder m_waveformStream = new StringBuilder();
        private byte[] m_formatted;
        private bool m_global;

        public ExportSetupTXT(XmlTextReader reader)
            : this(reader, false)
        {
        }

        /// <param name="global">true for the system wide part of a setup ("[Global Parameters]")</param>
        public ExportSetupTXT(XmlTextReader reader, bool global)
            : base(reader)
        {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            m_global = global;
        }

        public override void FormatParameter(string name, string val, string units)
        {
            m_parametersStream.Append(Row(name, val, units) + s_nl);
        }

        public override void FormatScalarResult(string name, string val, string units, string tstart, string tlength)
        {
            // A result row carries tstart and tlength as two more columns, for example "Power",
            // "-10", "dBm", "0", "0.01" separated by tabs.
            m_resultsStream.Append(Row(name, val, units) + s_tab + tstart + s_tab + tlength + s_nl);
        }

        public override void FormatWaveformHeader(string waveformName, string xunits, string yunits, string xstart, string xstop,
            int count, string tstart, string tlength)
        {
            // The header row holds the name, y units, tstart and tlength. x units appear only in
            // the XStart and XStop rows, which are written only when xstart is not null or empty.
            m_waveformStream.Append(waveformName + s_tab + yunits + s_tab + tstart + s_tab + tlength + s_nl);
            m_waveformStream.Append("NumberPoints" + s_tab + count + s_nl);
            if (!string.IsNullOrEmpty(xstart))
            {
                m_waveformStream.Append(Row("XStart", xstart, xunits) + s_nl);
                m_waveformStream.Append(Row("XStop", xstop, xunits) + s_nl);
            }
        }

        public override void FormatSpectrogramWaveformHeader(string waveformName, string xunits, string yunits, string xstart, string xstop,
            decimal timestamp, int count, string tstart, string tlength)
        {
            FormatWaveformHeader(waveformName, xunits, yunits, xstart, xstop, count, tstart, tlength);
            // The Timestamp row follows the whole header. decimal.ToString uses the current
            // culture, so the decimal separator depends on it.
            m_waveformStream.Append(Row("Timestamp", timestamp.ToString(), "s") + s_nl);
        }

        public override void FormatTwoDMatrixHeader(string waveformName, string xstart, string xstop, int count, int numRows, string tstart, string tlength)
        {
            FormatWaveformHeader(waveformName, "Hz", string.Empty, xstart, xstop, count, tstart, tlength);
            m_waveformStream.Append("NumberRows" + s_tab + numRows + s_nl);
        }

        public override void FormatWaveformValue(string val, string val2)
        {
            // Writes one line per point. The second column is added whenever val2 is not null, so
            // an empty val2 still leaves a trailing tab.
            m_waveformStream.Append(val + (val2 != null ? s_tab + val2 : string.Empty) + s_nl);
        }

        public override void FormatWaveformXValue(string xVal)
        {
            // No newline here: the x value and a tab start the line that the next
            // FormatWaveformValue ends, for example "1000000", a tab, then "-30.5".
            m_waveformStream.Append(xVal + s_tab);
        }

        public override void FormatTwoDMatrixValue(string val)
        {
            // Each matrix cell ends with a tab, so a row line ends in a tab before the CRLF that
            // FormatEndTwoDMatrixRow adds.
            m_waveformStream.Append(val + s_tab);
        }

        public override void FormatEndTwoDMatrixRow(string waveformName)
        {
            m_waveformStream.Append(s_nl);
        }

        public override void FormatEndWaveform(string waveformName)
        {
        }

        public override void FormatTraceParametersHeader(string traceName)
        {
            // A blank line, the header and the trace name open the block. FormatParameter then
            // adds its rows, and FormatEndTraceParameters closes the block with another blank
            // line.
            m_parametersStream.Append(s_nl + "[Trace Parameters]" + s_nl + traceName + s_nl);
        }

        public override void FormatEndTraceParameters()
        {
            m_parametersStream.Append(s_nl);
        }

        public override void TransformDone(bool success)
        {
            // Empty buffers give no section at all. Parameters and Results end with an extra blank
            // line, but Traces does not. ASCIIEncoding replaces any character outside ASCII with
            // '?'.
            string prefix = m_global ? "Global " : string.Empty;
            StringBuilder output = new StringBuilder();
            if (m_parametersStream.Length > 0)
                output.Append("[" + prefix + "Parameters]" + s_nl + m_parametersStream + s_nl);
            if (m_resultsStream.Length > 0)
                output.Append("[" + prefix + "Results]" + s_nl + m_resultsStream + s_nl);
            if (m_waveformStream.Length > 0)
                output.Append("[" + prefix + "Traces]" + s_nl + m_waveformStream);
            m_formatted = new ASCIIEncoding().GetBytes(output.ToString());
        }

        public override byte[] Exported { get { return m_formatted; } }

        /// <summary>
        /// The match on NONE ignores case. Null units also give an empty third column, because
        /// string.Compare is nonzero for null and concatenating null adds nothing. For example,
        /// Row("Span", "1e6", "none") gives "Span", a tab, "1e6" and a trailing tab.
        /// </summary>
        private static string Row(string name, string val, string units)
        {
            // Units "None" are left out; the column stays.
            return name + s_tab + val + s_tab + (string.Compare(units, "NONE", true) == 0 ? string.Empty : units);
        }
    }
}
