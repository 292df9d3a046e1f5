using System.IO;
using System.Text;
using System.Xml;


namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Uses a temporary file to store contents that then gets copied into the main file stream.
    /// </summary>
    public abstract class ComponentPluginTempArchive : XmlArchive
    {
        /// <summary>
        /// The main persistence stream.
        /// </summary>
        private MemoryStream m_stream;

	    /// <summary>
	    /// The stream used to copy the main stream.
	    /// </summary>
	    private MemoryStream m_tempStream;

        /// <summary>
        /// Used to as a base for the reader depth
        /// </summary>
        protected int m_readerRootDepth = 0;

        /// <summary>
        /// Used to as a base for the reader depth
        /// </summary>
        private int m_startDepth = 0;

        /// <summary>
        /// Used to as a base for the reader depth
        /// </summary>
        private int m_startComponentDepth = 0;

        /// <summary>
        /// Return element name for the components element.
        /// </summary>
        public abstract string ComponentsElement { get; }

        /// <summary>
        /// Return element name for the component element that goes inside the components element.
        /// </summary>
        public abstract string ComponentElement { get; }

        /// <summary>
        /// Return the name of the attribute that contains the id of the component element.
        /// </summary>
        public abstract string ComponentElementNameAttribute { get; }

        public ComponentPluginTempArchive()
        {
            m_stream = new MemoryStream();
            m_tempStream = new MemoryStream();
        }

        /// <summary>
        /// Custom implementation assumes that that Components Element and component elements are contained within a root-element.
        /// Saving will copy the main stream with the temporary stream if available
        /// </summary>
        /// <param name="writer"></param>
        public void Save(XmlWriter writer)
        {
            // Reads the stored XML from its start; the main stream is left as it is.
            Stream stream = GetMainStream(true);

            // External resolution is turned off and whitespace is dropped, so only the stored
            // elements are copied to the writer.
            XmlTextReader reader = new XmlTextReader(stream);
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None; ;

            // Skips the declaration and any leading nodes so the stored root element itself is
            // copied.
            reader.MoveToContent();
            writer.WriteNode(reader, false);

            Close(stream);
        }

        /// <summary>
        /// Copy everything within the components element to the main stream.
        /// </summary>
        /// <param name="reader"></param>
        public void Restore(XmlReader reader)
        {
            // Passing false empties the stream first, so a restore replaces the earlier contents
            // rather than appending to them.
            Stream stream = GetMainStream(false);

            // A null reader leaves the store empty.
            if (reader != null)
            {
                XmlTextWriter tw = GetWriter(stream);
                tw.WriteNode(reader, false);
                tw.Flush();
            }

            Close(stream);
        }


        protected Stream GetMainStreamCopy()
        {
            // Returns null when nothing has been saved; callers must check for it.
            if (m_stream.Length > 0)
            {
                m_stream.Seek(0, SeekOrigin.Begin);

                // The copy is truncated first, so no bytes from an earlier longer copy stay past
                // the new end.
                m_tempStream.SetLength(0);
                m_tempStream.Seek(0, SeekOrigin.Begin);
                m_stream.WriteTo(m_tempStream);

                m_tempStream.Seek(0, SeekOrigin.Begin);

                return m_tempStream;
            }
            return null;
        }
        protected Stream GetMainStream(bool read)
        {
            if (!read)
            {
                m_stream.SetLength(0);
            }
            m_stream.Seek(0, SeekOrigin.Begin);

            return m_stream;
        }
        protected void Close(Stream stream)
        {
        }

        protected void WriteStartRootElement()
        {
            // The depth is recorded only when the extended writer is present; without it the
            // end-element check is skipped.
            if (m_textWriterEx != null)
                this.m_startDepth = m_textWriterEx.Depth;

            m_writer.WriteStartElement(ComponentsElement);
        }
        protected void WriteEndRootElement()
        {
            m_writer.WriteEndElement();

            if (m_textWriterEx != null)
                if (this.m_startDepth != m_textWriterEx.Depth)
                    ThrowSaveError("Mismatched EndRoot");
        }

        protected void WriteStartComponent(string componentId)
        {
            if (m_textWriterEx != null)
                this.m_startComponentDepth = m_textWriterEx.Depth;
            

            m_writer.WriteStartElement(ComponentElement);
            m_writer.WriteAttributeString(ComponentElementNameAttribute, componentId);
        }
        protected void WriteEndComponent()
        {
            m_writer.WriteEndElement();

            if (m_textWriterEx != null)
                if (this.m_startComponentDepth != m_textWriterEx.Depth)
                    ThrowSaveError("Mismatched EndComponent");
        }


        protected bool ReadStartComponent(out string componentId)
        {
            componentId = null;

            bool returnValue = false;

            m_reader.MoveToContent();

            // What the previous component left unread is passed over, up to the components.
            while (m_reader.Depth > m_readerRootDepth + 1)
            {
                m_reader.Skip();
            }

            // At root depth, this reads into the components element the first time; its end tag
            // means there are no more components.
            if (m_reader.Depth == m_readerRootDepth)
            {
                if (AtEndElement(ComponentsElement))
                    return returnValue;

                m_reader.ReadStartElement();
            }


            if (SkipToElement(ComponentElement))
            {
                while (true)
                {
                    m_reader.MoveToContent();

                    // Coming back to root depth means the components element has ended, so false
                    // is returned.
                    if (m_reader.Depth == m_readerRootDepth)
                        break;

                    if (m_reader.Name == ComponentElement)
                    {
                        // A component element without the name attribute is skipped rather than
                        // returned.
                        if ((componentId = m_reader.GetAttribute(ComponentElementNameAttribute)) != null)
                        {
                            returnValue = true;
                            break;
                        }
                    }
                    m_reader.Skip();

                }
            }


            return returnValue;
        }

        protected XmlTextWriter GetWriter(Stream stream)
        {
            // A new UTF8Encoding has no byte order mark, so the stream starts straight with the
            // XML.
            XmlTextWriter textWriter = new XmlTextWriter(stream, new UTF8Encoding());
            textWriter.Formatting = System.Xml.Formatting.Indented;
            // Indentation 0 puts each element on its own line without leading spaces.
            textWriter.Indentation = 0;
            return textWriter;
        }
    }
}
