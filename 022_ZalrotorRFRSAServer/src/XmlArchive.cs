using System;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Base of the archives that save state to an XmlWriter and restore it from an XmlReader.
    /// Holds the reader and writer and the positioning helpers the archives share.
    /// </summary>
    public class XmlArchive : IDisposable
    {
        #region Data
        protected XmlReader m_reader = null;
        protected XmlWriter m_writer = null;

        /// <summary>
        /// The writer set through SetWriter; it counts the open elements, so the archives can
        /// check that each end matches its start.
        /// </summary>
        protected XmlTextWriterEx m_textWriterEx = null;

        /// <summary>
        /// Version of the document format this program writes.
        /// </summary>
        private const int s_documentMajorVersion = 1;
        private const int s_documentMinorVersion = 1;
        #endregion

        public XmlArchive()
        {
        }

        #region Properties
        public XmlReader Reader
        {
            get { return m_reader; }
        }

        public XmlWriter Writer
        {
            get { return m_writer; }
        }

        public int DocumentMajorVersion
        {
            get { return s_documentMajorVersion; }
        }

        public int DocumentMinorVersion
        {
            get { return s_documentMinorVersion; }
        }
        #endregion

        #region Reader and writer
        public void SetReader(XmlReader reader)
        {
            m_reader = reader;
        }

        public void SetWriter(XmlWriter writer)
        {
            if (writer == null)
            {
                m_textWriterEx = null;
                m_writer = null;
            }
            else
            {
                m_textWriterEx = (writer as XmlTextWriterEx) ?? new XmlTextWriterEx(writer);
                m_writer = m_textWriterEx;
            }
        }
        #endregion

        #region Positioning
        /// <summary>
        /// True when the reader has reached the end of the document.
        /// </summary>
        public bool EOF()
        {
            return XmlHelpers.EOF(m_reader);
        }

        /// <summary>
        /// True when the reader is at the start of the named element.
        /// </summary>
        public bool AtElement(string name)
        {
            return (m_reader.MoveToContent() == XmlNodeType.Element) && (m_reader.Name == name);
        }

        /// <summary>
        /// True when the reader is at the end of the named element.
        /// </summary>
        public bool AtEndElement(string name)
        {
            return (m_reader.MoveToContent() == XmlNodeType.EndElement) && (m_reader.Name == name);
        }

        /// <summary>
        /// Moves to the start of the named element within the current element; false, at the end
        /// of the current element or of the document, when there is none.
        /// </summary>
        public bool SkipToElement(string name)
        {
            return SkipToElement(new string[] { name }, null) != null;
        }

        /// <summary>
        /// Moves to the start of the first of the named elements found; null when there is none
        /// before the end of the current element.
        /// </summary>
        public string SkipToElement(string[] names)
        {
            return SkipToElement(names, null);
        }

        /// <summary>
        /// As SkipToElement(names), also stopping at the end of the parent element.
        /// </summary>
        public string SkipToElement(string[] names, string parent)
        {
            m_reader.MoveToContent();
            int depth = m_reader.Depth;
            while (!m_reader.EOF && m_reader.NodeType != XmlNodeType.None)
            {
                if (m_reader.NodeType == XmlNodeType.Element)
                {
                    if (Array.IndexOf(names, m_reader.Name) >= 0)
                        return m_reader.Name;
                }
                else if (m_reader.NodeType == XmlNodeType.EndElement)
                {
                    if ((m_reader.Depth < depth) || (m_reader.Name == parent))
                        return null;
                }
                m_reader.Read();
                m_reader.MoveToContent();
            }
            return null;
        }

        /// <summary>
        /// Moves to the end of the named element.
        /// </summary>
        public void SkipToEndElement(string name)
        {
            m_reader.MoveToContent();
            // An empty element has no end tag; the reader stays on it.
            if (m_reader.NodeType == XmlNodeType.Element && m_reader.IsEmptyElement && m_reader.Name == name)
                return;
            while (!m_reader.EOF && !AtEndElement(name))
            {
                m_reader.Read();
            }
        }

        /// <summary>
        /// Moves past the start of the current element to its content.  An empty element is
        /// passed over and false returned.
        /// </summary>
        public bool SkipToElementContent()
        {
            m_reader.MoveToContent();
            m_reader.MoveToElement();
            if (m_reader.IsEmptyElement)
            {
                m_reader.Read();
                m_reader.MoveToContent();
                return false;
            }
            m_reader.ReadStartElement();
            m_reader.MoveToContent();
            return true;
        }

        /// <summary>
        /// Moves to the next child element of the parent; false at the end of the parent.
        /// </summary>
        public bool SkipToNextChildInComplexElement(string parent, string child)
        {
            return XmlHelpers.SkipToNextChildInComplexElement(m_reader, parent, child);
        }
        #endregion

        /// <summary>
        /// Lets go of the reader and the writer; their owners close them.
        /// </summary>
        public void Dispose()
        {
            SetReader(null);
            SetWriter(null);
        }

        #region Errors
        public void ThrowSaveError(string message)
        {
            throw new SaveRestoreException(DocumentName(), "Save error: " + message, null);
        }

        public void ThrowRestoreError(string message)
        {
            throw new SaveRestoreException(DocumentName(), "Restore error: " + message, null);
        }

        public void ThrowRestoreError(Exception e)
        {
            if (e is SaveRestoreException)
                throw e;
            throw new SaveRestoreException(DocumentName(), "Restore error: " + e.Message, e);
        }

        private string DocumentName()
        {
            return (m_reader != null) ? m_reader.BaseURI : string.Empty;
        }
        #endregion
    }
}
