using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An XML file of saved settings (a setup, the persisted state, a saved trace). The savers
	/// write their elements one after another inside the document's root element; on reading,
	/// the reader is placed at the first of them. Close ends the document and closes the file.
	/// </summary>
	public class PersistDocument : IDisposable
	{
		public enum OpenMode
		{
			/// <summary>Creates (or replaces) the file for writing.</summary>
			Write,
			/// <summary>Opens the file for reading.</summary>
			Read,
			/// <summary>Opens an existing file for reading.</summary>
			OpenExisting
		}

		private const string RootElementName = "RSAPersist";

		private XmlTextWriter m_writer;
		private XmlTextReader m_reader;

		public XmlWriter Writer
		{
			get { return m_writer; }
		}

		public XmlReader Reader
		{
			get { return m_reader; }
		}

		/// <summary>
		/// Opens the document.
		/// </summary>
		/// <returns>false when the file cannot be opened as a document</returns>
		public bool Open(string fileName, OpenMode mode)
		{
			try
			{
				Open2(fileName, mode);
				return true;
			}
			catch (Exception)
			{
				Close();
				return false;
			}
		}

		/// <summary>
		/// Opens the document; throws when the file cannot be opened as a document.
		/// </summary>
		public void Open2(string fileName, OpenMode mode)
		{
			if (mode == OpenMode.Write)
			{
				m_writer = new XmlTextWriter(fileName, Encoding.UTF8);
				m_writer.Formatting = Formatting.Indented;
				m_writer.WriteStartDocument();
				m_writer.WriteStartElement(RootElementName);
			}
			else
			{
				if (!File.Exists(fileName))
					throw new FileNotFoundException("No such file", fileName);
				m_reader = new Server.RSAXmlTextReader(fileName);
				m_reader.WhitespaceHandling = WhitespaceHandling.None;
				m_reader.XmlResolver = null;
				m_reader.MoveToContent();
				m_reader.ReadStartElement(RootElementName);
				m_reader.MoveToContent();
			}
		}

		public void Close()
		{
			if (m_writer != null)
			{
				try
				{
					m_writer.WriteEndElement();
					m_writer.WriteEndDocument();
				}
				finally
				{
					m_writer.Close();
					m_writer = null;
				}
			}
			if (m_reader != null)
			{
				m_reader.Close();
				m_reader = null;
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
