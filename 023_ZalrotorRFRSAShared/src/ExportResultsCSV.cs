/*
 * Turns export callbacks from the ExportResultsTransform base into CSV-style text made of
 * bracketed sections. As the Format methods are called, parameters, scalar results and traces go
 * into three separate StringBuilders, in whatever order the calls arrive. TransformDone then joins
 * the non-empty builders in the fixed order Parameters, Results, Traces and encodes the text as
 * ASCII. Exported is null until TransformDone has run. With the global flag, each section header
 * gets a "Global " prefix.
 */
using System;
using System.Xml;
using System.Diagnostics;
using System.Text;

namespace Zalrotor.RF.RSA.Shared
{
    public class ExportResultsCSV : ExportResultsTransform
    {
        const string s_comma = ",";
        const string s_nl = "\n";
        private StringBuilder m_parametersStream;
        private StringBuilder m_resultsStream;
        private StringBuilder m_waveformStream;
        private StringBuilder m_output;

        /// <summary>
        /// ASCII bytes of the finished text; only TransformDone sets this.
        /// </summary>
        private byte[] m_formatted;
        /// <summary>
        /// Adds the "Global " prefix to section headers; the one-argument constructor leaves it
        /// false.
        /// </summary>
        private bool m_global;

        public ExportResultsCSV(XmlTextReader reader)
            : base(reader)
        {
            Initialize(reader, false);
        }

        public ExportResultsCSV(XmlTextReader reader, bool global)
            : base(reader)
        {
            Initialize(reader, global);
        }

        public override void FormatParameter(string name, string val, string units)
        {
            // Writes a row name,val,units, with units left empty when they are "NONE". Example:
            // "Span", "1e6", "Hz" gives "Span,1e6,Hz\n".
            if (FormatParameterOrResult(name, val, units, m_parametersStream))
                m_parametersStream.Append(s_nl);
        }

        public override void FormatScalarResult(string name, string val, string units, string tstart, string tlength)
        {
            // Results rows carry two extra columns: name,val,units,tstart,tlength.
            if (FormatParameterOrResult(name, val, units, m_resultsStream))
                m_resultsStream.Append("," + tstart + "," + tlength + s_nl);
        }

        public override void FormatWaveformHeader(string waveformName, string xunits, string yunits, string xstart, string xstop,
            int count, string tstart, string tlength)
        {
            FormatWfmHdr("[Trace]", waveformName, xunits, yunits, xstart, xstop, count, tstart, tlength );
        }
        
        public override void FormatSpectrogramWaveformHeader(string waveformName, string xunits, string yunits, string xstart, string xstop, 
            decimal timestamp, int count, string tstart, string tlength)
        {
            FormatWfmHdr("[SpectrogramTrace]", waveformName, xunits, yunits, xstart, xstop, count, tstart, tlength );
            // The invariant culture keeps '.' as the decimal point under any locale, so the line
            // stays at exactly three comma-separated fields.
            m_waveformStream.Append( "Timestamp," + timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",s\n" );
        }
        
        public override void FormatTwoDMatrixHeader(string waveformName, string xstart, string xstop, int count, int numRows, string tstart, string tlength)
        {
            // Matrix headers fix x units to Hz and pass empty y units, so the header's units
            // column is blank.
            FormatWfmHdr( "[DPX Trace]", waveformName, "Hz", String.Empty, xstart, xstop, count, tstart, tlength );
            m_waveformStream.Append( "NumberRows," + numRows.ToString() + s_nl );
        }


        /// <summary>
        /// One point per line: val alone, or val,val2 when a second value is given.
        /// </summary>
        public override void FormatWaveformValue(string val, string val2)
        {
            m_waveformStream.Append(val);
            if (val2 != null)
                m_waveformStream.Append("," + val2);
            m_waveformStream.Append(s_nl);
        }

         /// <summary>
         /// Every matrix cell is followed by a comma, so each row ends with a trailing comma before
         /// FormatEndTwoDMatrixRow adds the newline.
         /// </summary>
         public override void FormatTwoDMatrixValue(string val)
        {
            m_waveformStream.Append(val + s_comma);
        }

        /// <summary>
        /// Leaves the line open with a trailing comma, so the next value written lands on the same
        /// row, as x,value.
        /// </summary>
        public override void FormatWaveformXValue(string xVal)
        {
            m_waveformStream.Append(xVal + s_comma);
        }

        public override void FormatEndWaveform(string waveformName)
        {
            // not needed
        }
        
        public override void FormatEndTwoDMatrixRow(string waveformName)
        {
            m_waveformStream.Append(s_nl);
        }


        /// <summary>
        /// The leading blank line separates each trace's parameter block from the rows already in
        /// the parameters section.
        /// </summary>
        public override void FormatTraceParametersHeader(string traceName)
        {
            m_parametersStream.Append( s_nl );
            m_parametersStream.Append("[Trace Parameters]" + s_nl );
            m_parametersStream.Append( traceName + s_nl );
        }

        public override void FormatEndTraceParameters()
        {
            m_parametersStream.Append(s_nl);
        }

        /// <summary>
        /// Must run before Exported is read. ASCIIEncoding replaces any non-ASCII character with
        /// '?'.
        /// </summary>
        public override void TransformDone(bool success)
        {
            WriteToOutput();
            
            ASCIIEncoding ascii = new ASCIIEncoding();
            m_formatted = ascii.GetBytes(m_output.ToString());
        }

        public override byte[] Exported { get { return m_formatted; } }

        /// <summary>
        /// Runs after the base constructor has received the reader. From here on, the reader skips
        /// whitespace-only nodes between elements.
        /// </summary>
        private void Initialize(XmlTextReader reader, bool global)
        {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            m_parametersStream = new StringBuilder();
            m_resultsStream = new StringBuilder();
            m_waveformStream = new StringBuilder();
            m_global = global;
        }


        private void FormatWfmHdr( string traceType, string waveformName, string xunits, string yunits, string xstart, string xstop, 
                int count, string tstart, string tlength)
       {
            m_waveformStream.Append(traceType + s_nl);
            m_waveformStream.Append(waveformName + s_comma);
            OutputUnits(m_waveformStream, yunits);
            // The header row reads name,,yunits,tstart,tlength: the value column is empty, as in a
            // results row, so the units and times stand in the same columns.
            m_waveformStream.Append("," + tstart + "," + tlength + s_nl);
            m_waveformStream.Append("NumberPoints," + count.ToString() + s_nl);
               
             // With an x start, the header gets XStart and XStop rows that carry xunits; otherwise
             // it gets only an XUnits row. xstop is never checked on its own.
             if ((xstart != null) && (xstart != String.Empty))
            {
                m_waveformStream.Append("XStart," + xstart + "," + xunits + s_nl);
                m_waveformStream.Append("XStop," + xstop + "," + xunits + s_nl);
            }
            else
                m_waveformStream.Append("XUnits," + xunits + s_nl);
       }

        /// <summary>
        /// Always returns true, so both callers always end the row.
        /// </summary>
        private bool FormatParameterOrResult(string name, string val, string units,
            StringBuilder stream)
        {
            stream.Append(name + "," + val);
            OutputUnits(stream, units);
            return true;
        }

        private void WriteToOutput()
        {
            m_output = new StringBuilder();
            // For example, the parameters header becomes [Global Parameters].
            string prefix = m_global? "Global " : String.Empty;

            if (m_parametersStream.Length > 0)
            {
                m_output.Append("[" + prefix + "Parameters]"  + s_nl);
                // The extra newline leaves a blank line after the section. Traces get none because
                // that section is always last.
                m_output.Append(m_parametersStream.ToString() + s_nl);
            }

            if (m_resultsStream.Length > 0)
            {
                m_output.Append("[" + prefix + "Results]" + s_nl);
                m_output.Append(m_resultsStream.ToString() + s_nl);
            }

            if (m_waveformStream.Length > 0)
            {
                m_output.Append("[" + prefix + "Traces]" + s_nl);
                m_output.Append(m_waveformStream.ToString());
            }
        }

        private void OutputUnits(StringBuilder stream, string units)
        {
            // The comparison ignores case through ToUpper, so units must not be null. Both
            // branches write the separating comma, which keeps the column count the same with or
            // without units.
            if (units.ToUpper() != "NONE")            
                stream.Append(s_comma + units);
            else
                stream.Append(s_comma);
        }

    }
}
