/*
 * Wraps another XmlWriter and forwards every member to it unchanged. The element start and end
 * overrides also keep a count of open elements. A caller reads Depth before and after handing the
 * writer to other code. A different value afterwards shows that the other code did not end exactly
 * the elements it started.
 */
using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// An XmlWriter that passes everything to another writer and counts the elements open, so
    /// an archive can check that its ends match its starts.
    /// </summary>
    public class XmlTextWriterEx : XmlWriter
    {
        private XmlWriter m_writer;
        /// <summary>
        /// Counts only elements started through this wrapper, not any already open in the wrapped
        /// writer. Too many ends drive it below zero.
        /// </summary>
        private int m_depth = 0;

        public XmlTextWriterEx(XmlWriter writer)
        {
            m_writer = writer;
        }

        /// <summary>
        /// The number of elements started and not yet ended.
        /// </summary>
        public int Depth
        {
            get { return m_depth; }
        }

        /// <summary>
        /// XmlWriter's shorter WriteStartElement overloads and WriteElementString call this
        /// three-argument overload, so every element started through the wrapper is counted.
        /// </summary>
        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            m_writer.WriteStartElement(prefix, localName, ns);
            // The count changes only after the wrapped call returns, so a throwing write leaves
            // Depth as it was.
            m_depth++;
        }

        public override void WriteEndElement()
        {
            m_writer.WriteEndElement();
            m_depth--;
        }

        /// <summary>
        /// A full end tag closes an element just as WriteEndElement does, so it also lowers the
        /// count.
        /// </summary>
        public override void WriteFullEndElement()
        {
            m_writer.WriteFullEndElement();
            m_depth--;
        }

        /// <summary>
        /// The members below only forward. Attributes, text and documents never change Depth.
        /// </summary>
        public override WriteState WriteState { get { return m_writer.WriteState; } }
        public override void Flush() { m_writer.Flush(); }
        public override void Close() { m_writer.Close(); }
        public override string LookupPrefix(string ns) { return m_writer.LookupPrefix(ns); }
        public override void WriteBase64(byte[] buffer, int index, int count) { m_writer.WriteBase64(buffer, index, count); }
        public override void WriteCData(string text) { m_writer.WriteCData(text); }
        public override void WriteCharEntity(char ch) { m_writer.WriteCharEntity(ch); }
        public override void WriteChars(char[] buffer, int index, int count) { m_writer.WriteChars(buffer, index, count); }
        public override void WriteComment(string text) { m_writer.WriteComment(text); }
        public override void WriteDocType(string name, string pubid, string sysid, string subset) { m_writer.WriteDocType(name, pubid, sysid, subset); }
        public override void WriteEndAttribute() { m_writer.WriteEndAttribute(); }
        public override void WriteEndDocument() { m_writer.WriteEndDocument(); }
        public override void WriteEntityRef(string name) { m_writer.WriteEntityRef(name); }
        public override void WriteProcessingInstruction(string name, string text) { m_writer.WriteProcessingInstruction(name, text); }
        public override void WriteRaw(char[] buffer, int index, int count) { m_writer.WriteRaw(buffer, index, count); }
        public override void WriteRaw(string data) { m_writer.WriteRaw(data); }
        public override void WriteStartAttribute(string prefix, string localName, string ns) { m_writer.WriteStartAttribute(prefix, localName, ns); }
        public override void WriteStartDocument() { m_writer.WriteStartDocument(); }
        public override void WriteStartDocument(bool standalone) { m_writer.WriteStartDocument(standalone); }
        public override void WriteString(string text) { m_writer.WriteString(text); }
        public override void WriteSurrogateCharEntity(char lowChar, char highChar) { m_writer.WriteSurrogateCharEntity(lowChar, highChar); }
        public override void WriteWhitespace(string ws) { m_writer.WriteWhitespace(ws); }
    }
}
