/*
 * Turns an XML results document, read forward-only through one XmlTextReader, into calls on
 * abstract formatting hooks that a derived class implements to build its output. Transform
 * consumes the root start tag and then repeatedly calls ProcessElement, which classifies the
 * current element by its name, or by a TraceParameters attribute, and hands it to a reader for
 * that kind. Each reader gathers header fields, calls the matching header hook, streams the values
 * and then calls an end hook. Trace-parameter blocks recurse into ProcessElement for their
 * children. All readers share one reader position, so each must leave the reader past its own
 * element. Transform calls TransformDone once with the outcome, and any exception makes that
 * outcome false.
 */
using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Abstract base class to perform translations from an XmlTextReader to generic formats
    /// </summary>
    public abstract class ExportResultsTransform
    {
        /// <summary>
        /// Categories chosen by GetElementType; None covers end tags, wrapper elements and any
        /// element name the rules do not recognise, all handled by ProcessNone.
        /// </summary>
        private enum ElementType
        {
            Parameter,
            ScalarResult,
            Waveform,
            Spectrogram,
            TraceParameter,
            TwoDMatrix,
            None
        }

        /// <summary>
        /// Shared cursor: each Process method starts on an element's start tag and must leave the
        /// reader beyond that element's end tag, or the next dispatch reads from the wrong place.
        /// </summary>
        private XmlTextReader m_reader = null;
        /// <summary>
        /// Byte buffer for spectrogram line data, 4 bytes per float, kept across lines and
        /// reallocated only when a line's point count changes.
        /// </summary>
        private byte[] m_bytes = null;

        /// <summary>
        /// Format a parameter output using members of this class
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="val">The parameter value string</param>
        /// <param name="units">The parameter units</param>
        public abstract void FormatParameter(string name,
             string val,
             string units);

        /// <summary>
        /// Format a Scalar Result.
        /// </summary>
        /// <param name="name">The name of the result</param>
        /// <param name="val">The result value string</param>
        /// <param name="units">The result units</param>
        /// <param name="timeStart">The start of the time span</param>
        /// <param name="timeLength">The length of the time span</param>
        public abstract void FormatScalarResult(string name,
            string val,
            string units,
            string timeStart,
            string timeLength);

        /// <summary>
        /// Format the header for a waveform.
        /// </summary>
        /// <param name="waveformName">The name of the waveform</param>
        /// <param name="xunits">The xunits</param>
        /// <param name="yunits">The yunits</param>
        /// <param name="xstart">The starting x-axis value</param>
        /// <param name="xstop">The ending x-axis value</param>
        /// <param name="count">The number of points</param>
        public abstract void FormatWaveformHeader(string waveformName,
            string xunits,
            string yunits,
            string xstart,
            string xstop,
            int count,
            string timeStart,
            string timeLength);

        /// <summary>
        /// Format the header for a spectrogram waveform.
        /// </summary>
        /// <param name="waveformName">The name of the waveform</param>
        /// <param name="xunits">The xunits</param>
        /// <param name="yunits">The yunits</param>
        /// <param name="xstart">The starting x-axis value</param>
        /// <param name="xstop">The ending x-axis value</param>
        /// <param name="timestamp">The timestamp of the waveform</param>
        /// <param name="count">The number of points</param>
        public abstract void FormatSpectrogramWaveformHeader(string waveformName,
            string xunits,
            string yunits,
            string xstart,
            string xstop,
            decimal timestamp,
            int count,
            string timeStart,
            string timeLength);

        /// <summary>
        /// Format the 2d matrix waveform header
        /// </summary>
        /// <param name="waveformName">The name of the waveform</param>
        /// <param name="xstart">The starting x-axis value </param>
        /// <param name="xstop">The ending x-axis value</param>
        /// <param name="count">The number of points</param>
        /// <param name="numRows">The number of rows</param>
        public abstract void FormatTwoDMatrixHeader(string waveformName,
               string xstart,
               string xstop,
               int count,
               int numRows,
               string timeStart,
               string timeLength);

        /// <summary>
        /// Gets the exported data, depending on the derived class, this could be a string or strings of different types as a byte array.
        /// </summary>
        public abstract byte[] Exported{ get;}

        /// <summary>
        /// Format a value for a waveform.
        /// </summary>
        /// <param name="val">The first value</param>
        /// <param name="val2">The second value - used only if the file type is a file that exports two columns for each row.</param>
        public abstract void FormatWaveformValue(string val, string val2);

        /// <summary>
        /// Format the x value for the next row of a waveform.
        /// </summary>
        /// <param name="xVal">The x value</param>
        public abstract void FormatWaveformXValue(string xVal);

        /// <summary>
        /// Format a column value for the 2d matrix waveform
        /// </summary>
        /// <param name="val">The value for this column</param>
        public abstract void FormatTwoDMatrixValue(string val);

        /// <summary>
        /// End the matrix row
        /// </summary>
        /// <param name="waveformName">The matrix name</param>
        public abstract void FormatEndTwoDMatrixRow(string waveformName);

        /// <summary>
        /// Cleanup/close up shop after the waveform has been written out
        /// </summary>
        /// <param name="waveformName">The waveform name</param>
        public abstract void FormatEndWaveform(string waveformName);

        /// <summary>
        /// Format a block of trace parameter output using members of this class
        /// </summary>
        /// <param name="traceName">The name of the trace</param>
        public abstract void FormatTraceParametersHeader(string traceName);

        /// <summary>
        /// Complete a block of trace parameters output.
        /// </summary>
        public abstract void FormatEndTraceParameters();

        /// <summary>
        /// Perform the final tasks on the data(a particular derived class might use this).
        /// </summary>
        /// <param name="success">True if successfully exported, false otherwise</param>
        public abstract void TransformDone(bool success);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">An XmlTextReader to operate on</param>
        public ExportResultsTransform(XmlTextReader reader)
        {
            // The reader is not advanced here; Transform expects it before the root element's
            // start tag.
            m_reader = reader;
        }

        /// <summary>
        /// Perform the transformation
        /// </summary>
        /// <returns>True if the transformation succeeded, false otherwise</returns>
        public bool Transform()
        {
            // Despite its name this flag is true while more input remains, which is what every
            // Process method returns.
            bool EOF = true;
            bool success = false;

            try
            {
                // ReadStartElement skips any prolog and consumes the root start tag, so the loop
                // starts among the root's children; MoveToContent skips whitespace and comments
                // before the first child.
                m_reader.ReadStartElement();
                m_reader.MoveToContent();

                // Stops when a handler reports no remaining input; an exception leaves the loop
                // early.
                while (EOF)
                {
                    EOF = ProcessElement();
                }
                success = true;
            }
            catch (Exception)
            {
                // Parse and conversion errors, such as malformed XML or a non-numeric Count, are
                // not rethrown; the caller sees false.
                success = false;
            }

            // Runs in both outcomes so the derived class can finish its output or react to the
            // failure.
            TransformDone(success);
            return success;
        }

        private bool ProcessElement()
        {
            bool EOF = true;
            // The name is captured before classification and passed on, because handlers need it
            // to find this element's end tag.
            string elementName = m_reader.Name;
            ElementType eltype = GetElementType(elementName);
            switch (eltype)
            {
                case ElementType.Parameter:
                case ElementType.ScalarResult:
                    EOF = ProcessParameterOrResult(elementName, eltype);
                    break;
                case ElementType.Waveform:
                    EOF = ProcessWaveform(elementName);
                    break;
                case ElementType.Spectrogram:
                    EOF = ProcessSpectrogram(elementName);
                    break;
                case ElementType.TraceParameter:
                    EOF = ProcessTraceParameters(elementName);
                    break;
                case ElementType.TwoDMatrix:
                    EOF = ProcessTwoDMatrix(elementName);
                    break;
                case ElementType.None:
                    EOF = ProcessNone(elementName);
                    break;
            }

            return EOF;
        }

        private ElementType GetElementType(string elementName)
        {
            // Checked first, so any name ending in PARAMETER in any letter case, for example
            // "SpanParameter", is a parameter even when it also carries a TraceParameters
            // attribute.
            if (elementName.ToUpper().EndsWith("PARAMETER"))
                return ElementType.Parameter;
            if (elementName.ToUpper() == "SCALARRESULT" || elementName.ToUpper() == "RESULT" || elementName.ToUpper() == "PASSFAILRESULT")
                return ElementType.ScalarResult;
            if (elementName.ToUpper() == "WAVEFORM")
                return ElementType.Waveform;
            if (elementName.ToUpper() == "SPECTROGRAMRESULT")
                return ElementType.Spectrogram;
            if (elementName.ToUpper() == "TWODMATRIX")
                return ElementType.TwoDMatrix;
            // The attribute test runs only after all name rules fail, so a trace block must have a
            // name that matches none of them.
            if (m_reader.GetAttribute("TraceParameters") != null)
            {
                // Keeps the reader on the element node before ProcessTraceParameters reads from
                // it.
                m_reader.MoveToElement();
                return ElementType.TraceParameter;
            }

            return ElementType.None;
        }

        private bool ProcessParameterOrResult(string name, ElementType elType)
        {
            // An empty element such as <Result/> makes no format call; the else branch just steps
            // over it.
            if (!m_reader.IsEmptyElement)
            {
                string val = string.Empty;
                string units = string.Empty;
                string tstart = string.Empty;
                string tlength = string.Empty;

                // The name attribute is read while the reader is still on the start tag, before
                // moving into the children.
                string parameterName = m_reader.GetAttribute("name");

                // Children may come in any order; unknown ones are read and discarded, and the
                // loop ends when the helper returns null. Missing children leave empty strings.
                do
                {
                    m_reader.MoveToContent();
                    string elname = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, name);
                    if (elname == null)
                        break;

                    if (elname == "Value")
                    {
                        val = m_reader.ReadElementString("Value");
                        // The XML float text "NaN" is passed to formatters as "Invalid".
                        if (val == "NaN")
                            val = "Invalid";
                    }
                    else if (elname == "Units")
                        units = m_reader.ReadElementString("Units");
                    else if (elname == "TimeSpanStart")
                        tstart = m_reader.ReadElementString("TimeSpanStart");
                    else if (elname == "TimeSpanLength")
                        tlength = m_reader.ReadElementString("TimeSpanLength");
                    else
                        m_reader.ReadElementString();
                }
                while (true);

                // Skips any remaining content, then consumes this element's end tag, so the reader
                // lands on the next sibling.
                XmlHelpers.SkipToEndElement(m_reader, name);
                m_reader.ReadEndElement();

                // The hook is called only after the whole element has been read, because the
                // children can appear in any order.
                if (elType == ElementType.Parameter)
                    FormatParameter(parameterName, val, units);
                else if (elType == ElementType.ScalarResult)
                    FormatScalarResult(parameterName, val, units, tstart, tlength);
            }
            else
            {
                m_reader.Read();
            }

            // Returns true while input remains, which keeps the Transform loop running.
            return !XmlHelpers.EOF(m_reader);
        }

        private bool ProcessWaveform(string name)
        {
            if (!m_reader.IsEmptyElement)
            {
                string xstart = string.Empty;
                string xstop = string.Empty;
                string tstart = string.Empty;
                string tlength = string.Empty;
                string xunits = string.Empty;
                string yunits = string.Empty;

                int count = 0;

                bool minMax = false;

                string waveformName = m_reader.GetAttribute("name");

                string elname = null;

                do
                {
                    m_reader.MoveToContent();
                    elname = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, name);
                    // The header loop ends at the first x or y sample, so header fields must come
                    // before the data. A null result means there are no samples, and then no hooks
                    // are called.
                    if (elname == "y" || elname == "x" || elname == null)
                        break;
                    if (elname == "XUnits")
                        xunits = m_reader.ReadElementString("XUnits");
                    else if (elname == "YUnits")
                        yunits = m_reader.ReadElementString("YUnits");
                    else if (elname == "XStart")
                        xstart = m_reader.ReadElementString("XStart");
                    else if (elname == "XStop")
                        xstop = m_reader.ReadElementString("XStop");
                    else if (elname == "TimeSpanStart")
                        tstart = m_reader.ReadElementString("TimeSpanStart");
                    else if (elname == "TimeSpanLength")
                        tlength = m_reader.ReadElementString("TimeSpanLength");
                    else if (elname == "Count")
                        count = XmlConvert.ToInt32(m_reader.ReadElementString("Count"));
                    else if (elname == "MinMax")
                        minMax = XmlConvert.ToBoolean(m_reader.ReadElementString("MinMax"));
                    else
                        m_reader.ReadElementString();
                }
                while (true);

                if (elname != null)
                {
                    FormatWaveformHeader(waveformName, xunits, yunits, xstart, xstop, count, tstart, tlength);

                    bool noMoreData = false;
                    // With MinMax, y values are paired. For the sequence a, b, c, d: i=0 stores a
                    // as val with no output, i=1 stores b as val2 and outputs (a, b), and then c,
                    // d are handled the same way. Without MinMax, every y is output with val2
                    // null.
                    int step = (minMax ? 2 : 1);

                    string val = null, val2 = null;
                    int i = 0;

                    while (!noMoreData)
                    {
                        // The assignment inside the condition sets noMoreData; the data loop runs
                        // only while the current node is named x or y.
                        if ((noMoreData = (m_reader.Name != "y" && m_reader.Name != "x")) == false)
                        {
                            bool output = false;
                                if (m_reader.Name == "x")
                                {
                                    // An x value goes straight to its hook and does not advance i,
                                    // so it does not shift the y pairing.
                                    string xVal = m_reader.ReadElementString("x");
                                    FormatWaveformXValue(xVal);
                                    output = false;
                                }
                                else if (m_reader.Name == "y")
                                {
                                    int step2 = (i++ % step);
                                    output = (minMax ? (step2 == 1) : step2 == 0);
                                    if (step2 == 0)
                                        val = m_reader.ReadElementString("y");
                                    else
                                        val2 = m_reader.ReadElementString("y");
                                }
                                else
                                    noMoreData = true;

                                if (output)
                                {
                                    FormatWaveformValue(val, val2);
                                    // Cleared after each output, so the next row never carries an
                                    // earlier second value.
                                    val2 = null;
                                }
                        }
                        // Skips whitespace so the Name test at the top sees the next element.
                        m_reader.MoveToContent();
                    }
                    FormatEndWaveform(waveformName);
                }

                XmlHelpers.SkipToEndElement(m_reader, name);
                m_reader.ReadEndElement();
            }
            else
            {
                m_reader.Read();
            }

            return !XmlHelpers.EOF(m_reader);
        }

        private void CheckInvalid(ref string val)
        {
            if (val == "3.40282347E+38")
                val = "Invalid";
        }

        /// <summary>
        /// Lines are read only when the header contains RefTimestamp; otherwise result stays false
        /// and is returned, as it is for an empty element.
        /// </summary>
        private bool ProcessSpectrogram(string name)
        {
            bool result = false;

            if (!m_reader.IsEmptyElement)
            {
                decimal refTimestamp = new decimal(0);
                string tstart, tlength;

                if (ReadSpectrogramHeader(name, out refTimestamp, out tstart, out tlength))
                    result = ReadLines(refTimestamp, tstart, tlength);
            }
            else
            {
                m_reader.Read();
            }

            return result;
        }

        private bool ProcessTraceParameters(string name)
        {
            string traceName = m_reader.GetAttribute("TraceParameters");
            m_reader.MoveToElement();
            // Depth of the block element; the nested elements are processed until the reader
            // climbs back to this depth, which is the block's end tag.
            int depth = m_reader.Depth;
            
            if (traceName != null)
            {
                FormatTraceParametersHeader(traceName);
                // Consumes the block's start tag so that ProcessElement starts on its first child.
                m_reader.ReadStartElement(name);
                bool res = true;
                while (res)
                {
                    // Recursion: children go through the same dispatch as top-level elements, so a
                    // block can hold parameters, results, waveforms or further blocks.
                    res = ProcessElement();
                    // At equal depth the reader is on the block's end tag, which is left for the
                    // outer loop, where ProcessNone consumes it.
                    if (m_reader.Depth <= depth)
                        break;
                }
            }

            // A shallower depth means reading ran past the block's parent; no end hook is called
            // and false is returned.
            if (m_reader.Depth < depth)
                return false;

            FormatEndTraceParameters();
            return !XmlHelpers.EOF(m_reader);
        }

        private bool ProcessTwoDMatrix(string name)
        {
            if (!m_reader.IsEmptyElement)
            {
                string xstart = string.Empty;
                string xstop = string.Empty;
                string tstart = string.Empty;
                string tlength = string.Empty;

                int count = 0;
                int numRows = 0;

                string waveformName = m_reader.GetAttribute("name");

                string elname = null;

                do
                {
                    m_reader.MoveToContent();
                    elname = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, name);
                    // The header ends at Rows; a null result means there is no Rows element, and
                    // then no hooks are called.
                    if (elname == "Rows" || elname == null)
                        break;
                    if (elname == "XStart")
                        xstart = m_reader.ReadElementString("XStart");
                    else if (elname == "XStop")
                        xstop = m_reader.ReadElementString("XStop");
                    else if (elname == "TimeSpanStart")
                        tstart = m_reader.ReadElementString("TimeSpanStart");
                    else if (elname == "TimeSpanLength")
                        tlength = m_reader.ReadElementString("TimeSpanLength");
                    else if (elname == "Count")
                        count = XmlConvert.ToInt32(m_reader.ReadElementString("Count"));
                    else if (elname == "NumRows")
                        numRows = XmlConvert.ToInt32(m_reader.ReadElementString("NumRows"));
                    else
                        m_reader.ReadElementString();
                }
                while (true);

                if (elname != null)
                {
                    FormatTwoDMatrixHeader(waveformName, xstart, xstop, count, numRows, tstart, tlength);

                    // Values per row. For example, Count 1000 and NumRows 10 give bpr 100 and a
                    // 200-byte buffer of 16-bit values. NumRows must be nonzero, or the division
                    // throws and Transform returns false.
                    int bpr = (count / numRows);
                    byte[] rb = new byte[bpr * 2];
                    int countLeft = count;

                    m_reader.MoveToContent();
                    m_reader.ReadStartElement("Rows");
                    m_reader.MoveToContent();
                    if (m_reader.Name == "Row")
                    {
                        while (countLeft > 0)
                        {
                            // Decodes the Row's hex text into rb, up to one row's bytes, and
                            // returns the number of bytes decoded; 0 ends the loop.
                            int readCount = m_reader.ReadElementContentAsBinHex(rb, 0, rb.Length);
                            if (readCount == 0)
                                break;

                            // Each byte pair is one unsigned 16-bit value in platform byte order;
                            // on a little-endian machine the bytes 0x34, 0x12 give 4660.
                            for (int i = 0; i < (readCount / 2); i++)
                                FormatTwoDMatrixValue(BitConverter.ToUInt16(rb, i * 2).ToString());

                            // Counts down the values emitted; the loop ends after Count values or
                            // after an empty read.
                            countLeft -= (readCount / 2);
                            // Once the content is used up, BinHex reading returns 0 and moves past
                            // the Row end tag; this second call does that, so MoveToContent then
                            // reaches the next Row.
                            m_reader.ReadElementContentAsBinHex(rb, 0, rb.Length);
                            m_reader.MoveToContent();

                            // One row-end hook per Row element read.
                            FormatEndTwoDMatrixRow(waveformName);
                        }
                        // The waveform end hook is called only when Rows begins with a Row
                        // element.
                        FormatEndWaveform(waveformName);
                    }
                }

                XmlHelpers.SkipToEndElement(m_reader, name);
                m_reader.ReadEndElement();
            }
            else
            {
                m_reader.Read();
            }

            return !XmlHelpers.EOF(m_reader);
        }

        private bool ProcessNone(string name)
        {
            // An empty unknown element is stepped over; Read returns false at the end of input.
            if (m_reader.IsEmptyElement)
                return m_reader.Read();
            else if (m_reader.NodeType == XmlNodeType.EndElement)
            {
                // Consumes a block or root end tag. After the root end tag the next dispatch finds
                // NodeType None and falls through to Read, which returns false and ends the loop.
                m_reader.ReadEndElement();
                return true;
            }
            else if (m_reader.NodeType == XmlNodeType.Element)
            {
                // When the helper returns a name, the element the reader is now on is dispatched
                // directly, so recognised elements inside unknown wrappers are still formatted.
                string val = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, m_reader.Name);
                if (val != null)
                    return ProcessElement();
                else
                    return m_reader.Read();
            }
            else
                return m_reader.Read();
        }

        /// <summary>
        /// Reads the spectrogram header up to Lines and reports whether RefTimestamp was present.
        /// Its TimeSpan fields default to empty strings.
        /// </summary>
        private bool ReadSpectrogramHeader(string name, out decimal refTimestamp, out string tstart, out string tlength)
         {
            bool haveRef = false;
            refTimestamp = new decimal(0);
            tstart = string.Empty;
            tlength = string.Empty;

            do
            {
                m_reader.MoveToContent();
                string elname = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, name);
                if (elname == "Lines" || elname == null)
                    break;
                if (elname == "RefTimestamp")
                {
                    // XmlConvert parses with invariant formatting; unparsable text throws and
                    // makes Transform return false.
                    refTimestamp = XmlConvert.ToDecimal(m_reader.ReadElementString("RefTimestamp"));
                    haveRef = true;
                }
                else if (elname == "TimeSpanStart")
                    tstart = m_reader.ReadElementString("TimeSpanStart");
                else if (elname == "TimeSpanLength")
                    tlength = m_reader.ReadElementString("TimeSpanLength");
                else
                    m_reader.ReadElementString();
            }
            while (true);

            return haveRef;
        }
        
        /// <summary>
        /// The helper's bool decides whether any Line is read. Lines are numbered from 0 to build
        /// their waveform names.
        /// </summary>
        private bool ReadLines(decimal refTimestamp, string tstart, string tlength)
        {
            if (XmlHelpers.SkipToNextChildInComplexElement(m_reader, "Lines", "Line"))
            {
                int line = 0;

                do
                {
                    // Stops when ReadLine reports the end of input.
                    if (!ReadLine(refTimestamp, line++, tstart, tlength))
                        break;
                    m_reader.MoveToContent();
                }
                while (m_reader.Name == "Line");
            }
            return !XmlHelpers.EOF(m_reader);
        }
        
        private bool ReadLine(decimal refTimestamp, int n, string tstart, string tlength)
        {
            // The x units are always "Hz"; they are not read from the XML.
            string xunits = "Hz";

            string elname = m_reader.Name;
            string xstart = string.Empty;
            string xrange = string.Empty;
            string yunits = string.Empty;
            string timestamp = string.Empty;

            int count = 0;
            decimal ts = new decimal(0);
            bool valid = false;

            do
            {
                m_reader.MoveToContent();
                // Despite its name, this variable holds each child element's name.
                timestamp = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, elname);
                // The line header ends at Data; a null result means there is no Data element.
                if (timestamp == "Data" || timestamp == null)
                    break;

                if (timestamp == "TS")
                    ts = XmlConvert.ToDecimal(m_reader.ReadElementString("TS"));
                else if (timestamp == "Units")
                    yunits = m_reader.ReadElementString("Units");
                else if (timestamp == "XStart")
                    xstart = m_reader.ReadElementString("XStart");
                else if (timestamp == "XRange")
                    xrange = m_reader.ReadElementString("XRange");
                else if (timestamp == "Valid")
                    valid = XmlConvert.ToBoolean(m_reader.ReadElementString("Valid"));
                else if (timestamp == "NumPoints")
                    count = XmlConvert.ToInt32(m_reader.ReadElementString("NumPoints"));
                else
                    m_reader.ReadElementString();
            }
            while (true);

            if (timestamp != null)
            {
                // A line that is not marked Valid, or has no Valid child, makes no hook calls but
                // is still skipped past at the end.
                if (valid)
                {
                    // For example, line n=3 is named "SpectrogramLine3".
                    string waveformName = "SpectrogramLine" + n;
                    // Computes xstop as xstart plus xrange in decimal: XStart 1000000 and XRange
                    // 500000 give "1500000". Empty text for either throws.
                    string xstop = XmlConvert.ToString(XmlConvert.ToDecimal(xstart) + XmlConvert.ToDecimal(xrange));

                    // The timestamp is made relative to the reference: TS 12.5 with RefTimestamp
                    // 10 gives 2.5.
                    FormatSpectrogramWaveformHeader(waveformName, xunits, yunits, xstart, xstop, ts - refTimestamp, count, tstart, tlength);

                    // Four bytes per float; for example, NumPoints 801 needs 3204 bytes.
                    if (m_bytes == null || m_bytes.Length != (count * 4))
                        m_bytes = new byte[count * 4];

                    int readCount = 0;
                    m_reader.MoveToContent();
                    if (m_reader.Name == "Data")
                    {
                        readCount = m_reader.ReadElementContentAsBinHex(m_bytes, 0, m_bytes.Length);
                        // The second call finishes the Data element and moves past its end tag.
                        m_reader.ReadElementContentAsBinHex(m_bytes, 0, m_bytes.Length);
                    }

                    // Values and the end hook are emitted only when exactly NumPoints floats were
                    // decoded.
                    if (readCount == (count * 4))
                    {
                        for (int i = 0; i < count; i++)
                            FormatWaveformValue(BitConverter.ToSingle(m_bytes, i * 4).ToString(), null);

                        FormatEndWaveform(waveformName);
                    }
                }
            }
            
            // Skips the rest of the Line and consumes its end tag, so ReadLines sees the next
            // Line.
            XmlHelpers.SkipToEndElement(m_reader, elname);
            m_reader.ReadEndElement();

            return !XmlHelpers.EOF(m_reader);
        }
    }
}
