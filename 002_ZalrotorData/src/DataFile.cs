using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Text;
using System.Diagnostics;
using System.Collections;
using Microsoft.Win32;

namespace Zalrotor.Data
{
	/// <summary>
	/// Reads and writes data files made of an XML header followed by the samples.
	/// </summary>
	public class DataFile : IDisposable
	{
		#region Data
		private static string s_offsetAttributeName = "offset";
		private static string s_versionAttributeName = "version";
		private static string s_currentVersion = "0.1";
		private static string s_dataSetsCollectionElementName = "DataSetsCollection";
		private static string s_persistElementName = "Setup";
		private static string s_defaultSchemaLocation = "c:\\rsa_schemas\\";
		const int sizeOfInt32 = 4;
		const int sizeOfOffset = 9;

		//default number of DataSetsHeaders
		private DataSetsHeader[] m_dataSetsHeaders;
		//file stream
		private FileStream m_fileStream;
		//header memory stream
		private MemoryStream m_headerStream;
		//used for Save Raw CSV
		private SaveFormat m_saveFormat = SaveFormat.Internal;
		private StreamWriter m_samplesWriter;
		private int m_samplesWrittenCount = 0;

		//header file written?
		private bool m_headerWritten = false;
		//need to write header
		private bool m_somethingToWrite = false;
		//reading header?
		private bool m_headerRead = false;

		//mode of operation
		private OpenMode m_mode = OpenMode.Closed;
		//offset to actual data
		private int m_dataOffset = -1;
		//offset of the offset attribute
		private int m_offsetAttributePosition = -1;
		//scaling applied to the CSV samples
		private double m_dataScaling = 1.0;
		//persist file
		private string m_persistFileName;
		#endregion	// Data

		#region Methods
		/// <summary>
		///  Constructor
		/// </summary>
		public DataFile()
		{
			//default number of dataSets
			m_dataSetsHeaders = new DataSetsHeader[1];
			//create dataSetsHeaders
			m_dataSetsHeaders[0] = CreateDataSetsHeader();
		}	// DataFile()

		public void Dispose()
		{
			Close();
		}	// void Dispose()

		public int NumberDataSets
		{
			get
			{
				// Make sure we have read the header
				if (m_mode == OpenMode.Read)
				{
					// In read mode the count comes from the file header, not from what was set
					// before.
					EnsureHeaderRead();
				}
				return m_dataSetsHeaders.Length;
			}
			set
			{
				// Replaces every header with a new empty one, so values set earlier are lost.
				m_dataSetsHeaders = new DataSetsHeader[value];
				for (int n = 0; n < m_dataSetsHeaders.Length; n++)
				{
					m_dataSetsHeaders[n] = CreateDataSetsHeader();
				}
			}
		}	// int NumberDataSets

		public DataSetsHeader GetDataSetsHeader( int index )
		{
			// Read the header, or set stuff to write if needed
			if (m_mode == OpenMode.Read)
			{
				EnsureHeaderRead();
			}
			else if (m_mode == OpenMode.Write)
			{
				// Handing out a header in write mode marks the file as needing a header on Close,
				// because the caller may change it.
				m_somethingToWrite = true;
			}
			// Return val
			try
			{
				// An index out of range yields null rather than an exception.
				return m_dataSetsHeaders[index];
			}
			catch
			{
				return null;
			}
		}	// DataSetsHeader GetDataSetsHeader( index )

		public bool OpenRead(string fileName)
		{
			return Open( fileName, OpenMode.Read, SaveFormat.Internal );
		}	// bool OpenRead( fileName )

		public bool OpenWrite( string fileName, SaveFormat saveFormat )
		{
			return Open( fileName, OpenMode.Write, saveFormat );
		}	// bool OpenWrite( fileName, saveFormat )

		public void Close()
		{
			try
			{
				// Write the header if needed
				if ( (m_mode == OpenMode.Write) && (m_somethingToWrite) )
				{
					EnsureHeaderWritten();
				}
			}
			finally
			{
				// Close up
				if (m_mode != OpenMode.Closed)
				{
					// flush samples
					if (m_samplesWriter != null)
						m_samplesWriter.Flush();
					// close stream
					if (m_fileStream != null)
						m_fileStream.Close();
				
					// close headerstream
					if (m_headerStream != null)
						m_headerStream.Close();
					m_headerStream = null;
					m_samplesWriter = null;
					m_headerWritten = false;
					m_headerRead = false;
					m_somethingToWrite = false;
					// Set mode
					m_mode = OpenMode.Closed;
				}						
			}
		}	// void Close()

		/// <summary>
		/// Write n ints
		/// </summary>
		/// <param name="dataBuffer">array to write ints from</param>
		/// <param name="startIndex">place to start the write from in the buffer</param>
		/// <param name="count">number of ints to write</param>
		/// <returns>number of ints written</returns>
		public int WriteSamples( int[] dataBuffer, int startIndex, int count )
		{
			if (m_mode != OpenMode.Write)
			{
				throw new InvalidOperationException( "Object is not open to write" );
			}

			//just in case...
			EnsureHeaderWritten();
			//write the data
			return InternalWriteSamples( dataBuffer, startIndex, count );
		}	// int WriteSamples( int[] dataBuffer )

		/// <summary>
		/// Read n ints
		/// </summary>
		/// <param name="dataBuffer">array to read ints into </param>
		/// <param name="startIndex">place to start storing the ints it he buffer</param>
		/// <param name="count">number of ints to attemp to read</param>
		/// <returns>number of read ints</returns>
		public int ReadSamples( int[] dataBuffer, int startIndex, int count )
		{
			if (m_mode != OpenMode.Read)
			{
				throw new InvalidOperationException( "Object is not open to read" );
			}

			// Make sure we have read the header
			EnsureHeaderRead();
			//read the data
			return InternalReadSamples( dataBuffer, startIndex, count );
		}	// int ReadSamples( int[] dataBuffer, int startIndex, int count )

		/// <summary>
		/// Extract the DataSetsHeader data to a stand-alone temporary file
		/// </summary>
		/// <param name="fileName">temporary file name</param>
		/// <param name="index">index of the DataSetsHeader node data in the file</param>
		/// <returns>true if successful</returns>
		public bool ExtractHeaderToFile(string fileName, int index)
		{
			// Throw if open read
			if (m_mode != OpenMode.Read)
			{
				throw new InvalidOperationException( "Object is not open to read" );
			}

			bool retVal = false;
			try
			{
				// Read header and make stream
				XmlTextReader reader = CreateReader(ReadHeaderToStream());
				// The first thing should be the root element
				ReadRootElement(reader);							

				// next should be the DataSetsCollection
				reader.ReadStartElement(s_dataSetsCollectionElementName);

				// Loop while we look for the DataSetsHeader
				MemoryStream hdrStream = null;	
				int i = 0;
				bool foundIt = false;

				// Cycle through the DataSetsHeader nodes
				while (null != (hdrStream = GetDataSetsHeaderStream( reader )))
				{
					// Do we want this one?
					if (i++ == index)
					{
						foundIt = true;
						break;
					}
				}

				if (foundIt)
				{
					// Write the file
					FileStream fs = new FileStream(fileName, FileMode.Create);
					hdrStream.WriteTo(fs);
					fs.Close();

					// Close down
					reader.Close();
					retVal = true;
				}

			}
			catch (Exception)
			{
			}

			return retVal;
		}	// bool ExtractHeaderToFile(fileName, index)


		/// <summary>
		/// Extract the setup data to a stand-alone file.
		/// </summary>
		/// <param name="fileName">file name</param>
		/// <returns>true if successful</returns>
		public bool ExtractSetupToFile(string fileName)
		{
			// Throw if open read
			if (m_mode != OpenMode.Read)
			{
				throw new InvalidOperationException( "Object is not open to read" );
			}

			bool retVal = false;
			try
			{
				// Read header and make stream
				m_headerStream = ReadHeaderToStream();
				XmlTextReader reader = CreateReader(m_headerStream);

				// The first thing should be the root element
				ReadRootElement(reader);							

				// Skip the DataSetsCollection
				reader.Skip();

				// Get the persist file
				retVal = ReadPersistFile(reader, fileName);

				// Close down
				reader.Close();
			}
			catch (Exception)
			{
			}

			return retVal;
		}	// bool ExtractSetupToFile(fileName)

		/// <summary>
		/// Set the name of a file to read setup from
		/// </summary>
		public string SetupFile
		{
			set { m_persistFileName = value; }
		}	// string SetupFile{set}

		/// <summary>
		/// gets the offset int taking into account the offset attribute has 9 digits
		/// to read the data
		/// </summary>
		/// <returns>offset in bytes</returns>
		public int GetOffsetToBinaryData()
		{
			// Throw if open read
			if (m_mode != OpenMode.Read)
			{
				throw new InvalidOperationException( "Object is not open to read" );
			}

			//sanity...go to the start of file
			long savedPosition = m_fileStream.Position;
			m_fileStream.Seek(0, SeekOrigin.Begin);

			//find where the offset attribute
			int offsetPosition = OffsetToDataOffsetAttribute(m_fileStream);
			if (offsetPosition < 0)
			{
				throw new InvalidOperationException( "Cant read data offset in header" );
			}

			//seek there
			m_fileStream.Seek (offsetPosition, SeekOrigin.Begin);
				
			//read it
			StreamReader sr = new StreamReader(m_fileStream, Encoding.ASCII);
			// Always reads exactly nine characters, matching the zero padded width written by
			// WriteRootElement.
			char[] buf = new char[sizeOfOffset];
			sr.Read(buf, 0, sizeOfOffset);

			//return it  
			int offset = System.Xml.XmlConvert.ToInt32(new string(buf));
			m_fileStream.Seek(savedPosition, SeekOrigin.Begin);
			return offset;
		}	// int GetOffsetToBinaryData()
		#endregion	// Methods

		#region Enum
		public enum OpenMode {Read, Write, Closed};
		public enum SaveFormat {Internal, CSV, TIQ = Internal};
		#endregion	// Enum

		#region Virtuals
		/// <summary>
		/// Creates a DataSetsHeader in this class' context
		/// </summary>
		/// <returns></returns>
		protected virtual DataSetsHeader CreateDataSetsHeader()
		{
			//just so we can override in derived classes
			return new DataSetsHeader();
		}	// DataSetsHeader CreateDataSetsHeader()

		/// <summary>
		/// special element's name
		/// </summary>
		protected virtual string RootElementName
		{
			get { return "DataFile"; }
		}	// string RootElementName

		/// <summary>
		/// Location of the schema used to validate
		/// </summary>
		protected virtual string SchemaFile
		{
			get { return "dataSets.xsd"; }
		}	// string SchemaFile
		#endregion	// Virtuals

		#region Write
		private void EnsureHeaderWritten()
		{
			if (!m_headerWritten)
			{
				WriteFileHeader();
				// The flag is set only after a successful write, so a failed attempt is tried
				// again on the next call.
				m_headerWritten = true;
			}
		}	// void EnsureHeaderWritten()

		private void WriteFileHeader()
		{

			if (m_fileStream == null)
			{
				throw new InvalidOperationException("File not open");
			}
			if (m_mode != OpenMode.Write)
			{
				throw new InvalidOperationException("File not open for write");
			}

			//write the header
			WriteHeaderToStream();
			//update file offset
			WriteHeaderOffset();
			//write header to file
			WriteHeaderToFile();
		}	// void WriteFileHeader()

		/// <summary>
		/// Write header to a memory stream
		/// </summary>
		private void WriteHeaderToStream()
		{
			// The header is built only once per open file; later calls reuse the stream already
			// built.
			if (m_headerStream == null)
			{
				m_headerStream = new MemoryStream();

				try
				{
					switch (m_saveFormat)
					{
						case SaveFormat.Internal:
							WriteHeaderToStreamInternal();
							break;
						case SaveFormat.CSV:
							WriteHeaderToStreamCSV();
							break;
					}
				}
				catch (Exception exc)
				{
					// A header that failed is built again on the next try (Close), not back-patched empty.
					m_headerStream = null;
					throw new InvalidOperationException("Error in writing header", exc);
				}
			}
		}	// void WriteHeaderToStream()

		private void WriteHeaderToStreamInternal()
		{
			MemoryStream dataSetsCollection = null;
			try
			{
				//write dataSets to a temporary stream
				dataSetsCollection = new MemoryStream();
				WriteDataSetsCollectionToStream(dataSetsCollection);
				
				//get the main stream to write the main data
				XmlTextWriter hdrWriter = CreateWriter(m_headerStream);
				//write the root element, can't write the offset yet
				WriteRootElement(hdrWriter, 0);
				//append the dataSetsCollection we wrote before
				WriteDataSetsCollection(hdrWriter, dataSetsCollection);
				//write the Setup element
				WritePersistFile(hdrWriter);
				//write the file root element end
				WriteEndElement(hdrWriter);
				hdrWriter.Flush();

				//close ds file

				dataSetsCollection.Close();
			}
			finally
			{
				if (dataSetsCollection != null)
					dataSetsCollection.Close();

				//sanity
				dataSetsCollection = null;
			}
		}	// void WriteHeaderToStreamInternal()

		private void WriteHeaderToStreamCSV()
		{
			// Only a single data set can be written as CSV
			if (m_dataSetsHeaders.Length == 1)
			{
				StreamWriter csvHeaderWriter = null;
				try
				{
					DataSetsHeader header = m_dataSetsHeaders[0];
					m_dataScaling = header.Scaling;
					csvHeaderWriter = new StreamWriter(m_headerStream);
					AddToCSVHeader(csvHeaderWriter, "SamplingFrequency",
						XmlConvert.ToString(header.SamplingFrequency));
					AddToCSVHeader(csvHeaderWriter, "NumberSamples",
						XmlConvert.ToString(header.NumberSamples));
					AddToCSVHeader(csvHeaderWriter, "DateTime",
						XmlConvert.ToString(header.Timestamp));
					if (header.CSVProductSpecificHeaderElements != null)
					{
						String sValue;
						Units unit;
						foreach (string headerEleemnt in header.CSVProductSpecificHeaderElements)
						{
							header.GetProductSpecificElement(headerEleemnt, out sValue, out unit);
							AddToCSVHeader(csvHeaderWriter, headerEleemnt, sValue);
						}
					}
				}
				finally
				{
					if (csvHeaderWriter != null)
						csvHeaderWriter.Flush();
				}

			}
		}

		private void AddToCSVHeader(StreamWriter writer, string name, string val)
		{
			if (writer != null)
				writer.WriteLine(name + "," + val);
		}

		/// <summary>
		/// Writes the dataSets element collection
		/// </summary>
		/// <param name="stream"></param>
		private void WriteDataSetsCollectionToStream(MemoryStream stream)
		{
			XmlTextWriter writer = CreateWriter(stream);

			writer.WriteStartElement(s_dataSetsCollectionElementName);
			
			//write each DataSetsHeader
			for (int i = 0; i < m_dataSetsHeaders.Length; i++)
			{
				MemoryStream dataSetsStream = new MemoryStream();

				DataSetsHeader hd = (DataSetsHeader)m_dataSetsHeaders[i];
				
				hd.Write(dataSetsStream, new string[1] {SchemaBaseURI+SchemaFile});
				
				//get the reader to read the dataSets file
				dataSetsStream.Seek(0, SeekOrigin.Begin);
				XmlTextReader hdReader = CreateReader(dataSetsStream);
				
				//add the dataSets to our local writer
				writer.WriteNode(hdReader, true);
				writer.Flush();

				//done reading
				hdReader.Close();
			}
			
			writer.WriteEndElement();
			writer.Flush();
		}	// void WriteDataSetsCollectionToStream(MemoryStream stream)

		/// <summary>
		/// Appends a block that's already written to a stream to a writer
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="hdrStream"></param>
		private void WriteDataSetsCollection(XmlTextWriter writer, Stream hdrStream)
		{
			//get teh dataSet lock
			hdrStream.Seek(0, SeekOrigin.Begin);
			XmlTextReader reader = CreateReader(hdrStream);
			writer.WriteNode(reader, true);
		}	// void WriteDataSetsCollection(XmlTextWriter writer, Stream hdrStream)

		/// <summary>
		/// Write an Setup element for informational purporse only.
		/// This doesn't participate in the schema compliance check
		/// </summary>
		/// <param name="writer"></param>
		private void WritePersistFile(XmlTextWriter writer)
		{
			//small issu here, if we don't have the file name, no biggie we can still
			//say where the data comes from (source==none)
			writer.WriteStartElement(s_persistElementName);

			// Get the persist file
			if (null != m_persistFileName)
			{
				// we need a new reader.  If don't, the underlying stream position for 
				// the file gets confused, and then the data read too
				// is wrong, and that sucks very bad
				XmlTextReader hdReader = new XmlTextReader(m_persistFileName);
				// The setup file is read with its own reader so the file stream of this object
				// stays at its position.
				hdReader.XmlResolver = null;
				//this has to be set, the default keeps the whitespace
				hdReader.WhitespaceHandling = WhitespaceHandling.None;
				// The setup's root element goes inside Setup; its XML declaration may only open a document.
				hdReader.MoveToContent();
				writer.WriteNode(hdReader, true);
				hdReader.Close();
			}

			writer.WriteEndElement();
		}	// void WritePersistFile(XmlTextWriter writer)

		/// <summary>
		/// Write the closing root element
		/// </summary>
		/// <param name="writer"></param>
		private void WriteEndElement(XmlTextWriter writer)
		{
			writer.WriteEndElement();
		}	// void WriteEndElement(XmlTextWriter writer)

		/// <summary>
		/// Updates the memory header stream with the proper value of the offset
		/// </summary>
		private void WriteHeaderOffset()
		{
			if (m_headerStream == null)
			{
				throw new InvalidOperationException("Header not available for writing");
			}

			if (m_saveFormat == SaveFormat.Internal)
			{
				//offset is the overall length of the header
				m_dataOffset = (int)m_headerStream.Length;

				MemoryStream buf = new MemoryStream();

				//fill the stream
				string s_out = m_dataOffset.ToString("d"+sizeOfOffset.ToString());
				StreamWriter sw = new StreamWriter(buf, Encoding.ASCII);
				sw.Write(s_out);
				sw.Close();
				byte[] b1 = buf.GetBuffer();
		
				//overwrite the offset attribute with it
				byte[] b2 = m_headerStream.GetBuffer();
				for (int i = 0; i < sizeOfOffset; i++)
				{
					b2[i+m_offsetAttributePosition] = b1[i];
				}
			}
		}	// void WriteHeaderOffset()

		/// <summary>
		/// Pretty self explanatory
		/// </summary>
		private void WriteHeaderToFile()
		{
			//set the pointers at the start
			m_headerStream.Seek(0, SeekOrigin.Begin);
			m_fileStream.Seek(0, SeekOrigin.Begin);

			//tie a texrstream to the header stream
			StreamReader sr = new StreamReader(m_headerStream);
			//tie a writer to the file stream
			StreamWriter fw = new StreamWriter(m_fileStream);
			//read to end and write it
			fw.Write(sr.ReadToEnd());
			fw.Flush();
			//close the streams
			sr.Close();
		}	// void WriteHeaderToFile()

		/// <summary>
		/// Write the root element with the offset attribute and remember where
		/// the offset attribute for the backpatch
		/// </summary>
		/// <param name="writer">writer to use</param>
		/// <param name="offset">value the offset should have</param>
		private void WriteRootElement(XmlTextWriter writer, int offset)
		{
			//write the offset attribute
			string s_out = offset.ToString("d"+sizeOfOffset.ToString());

			writer.WriteStartElement(RootElementName);
			writer.WriteAttributeString(s_offsetAttributeName, s_out);
			//this is really risky!! b'se I know we need to backpatch the attribute,
			//but this is not a public function, so I'll update the Base property
			//to indicate the the writer has written what it needed
			writer.Flush();
			//find out where in the stream the offset attribute is
			m_offsetAttributePosition = (int)writer.BaseStream.Position - s_out.Length - 1;			
			writer.WriteAttributeString(s_versionAttributeName, s_currentVersion);
		}	// void WriteRootElement(XmlTextWriter xmlwriter, int offset)

		private int InternalWriteSamples( int[] dataBuffer, int startIndex, int count )
		{
			switch (m_saveFormat)
			{
				case SaveFormat.Internal:
					return WriteSamplesInternal( dataBuffer, startIndex, count );
				case SaveFormat.CSV:
					return WriteSamplesCSV( dataBuffer, startIndex, count );
				default:
					return 0;
			}
		}	// int InternalWriteSamples( int[] dataBuffer, int startIndex, int count )

		private int WriteSamplesInternal( int[] dataBuffer, int startIndex, int count )
		{
			// All requested samples are written or an exception is thrown, so the return value is
			// always count.
			int retVal = count;
			int stop = startIndex + count;
			for (int n = startIndex; n < stop; n++)
			{
				m_fileStream.Write( BitConverter.GetBytes(dataBuffer[n]), 0, sizeOfInt32 );
			}
			return retVal;
		}	// int WriteSamplesInternal( int[] dataBuffer, int startIndex, int count )

		private int WriteSamplesCSV( int[] dataBuffer, int startIndex, int count )
		{
			if (m_samplesWriter == null)
			{
				m_samplesWriter = new StreamWriter(m_fileStream);
				m_samplesWrittenCount = 0;
			}

			int retVal = count;
			int stop = startIndex + count;
			for (int n = startIndex; n < stop; n++)
			{
				// Samples are written in pairs, two values per CSV line. The count carries across
				// calls, so a pair may be split between two calls. With an odd total the last line
				// has no newline.
				if ((m_samplesWrittenCount % 2) == 0)
				{
					// Each sample is multiplied by the scaling of the single data set, taken when
					// the CSV header was written.
					m_samplesWriter.Write( XmlConvert.ToString(dataBuffer[n] * m_dataScaling) + "," );
				}
				else
				{
					m_samplesWriter.Write( XmlConvert.ToString(dataBuffer[n] * m_dataScaling) + "\n" );
				}
				m_samplesWrittenCount++;
	
			}
			return retVal;
		}	// int WriteSamplesCSV( int[] dataBuffer, int startIndex, int count )
		#endregion	// Write

		#region Read
		public int OffsetToDataOffsetAttribute( Stream stream)
		{
			byte[] b = Encoding.ASCII.GetBytes("\"");
			stream.Seek(0, SeekOrigin.Begin);
			int retval = -1;
			//look for first quote
			for (int i = 0; i < stream.Length; i++)
			{
				int j = stream.ReadByte();
				if ( j != b[0])
					continue;
				else
				{
					retval = i+1;
					break;
				}
			}

			//return retVal
			return retval;
		}	// int OffsetToDataOffsetAttribute()



		/// <summary>
		///  displays the stream content into a file
		/// </summary>
		[ConditionalAttribute("DEBUG")]
		private void DumpStream(Stream stream)
		{
			stream.Seek(0, SeekOrigin.Begin);
			FileStream dumpFile = File.Open("dump.xml", FileMode.Create);

			BinaryReader reader = new BinaryReader(
				stream,
				System.Text.Encoding.ASCII);
			for (int i = 0; i < stream.Length; i++)
				dumpFile.WriteByte( reader.ReadByte() );
			dumpFile.Close();
			stream.Seek(0, SeekOrigin.Begin);
		}	// void DumpStream(Stream stream)

		private void EnsureHeaderRead()
		{
			if (!m_headerRead)
			{
				ReadFileHeader();
				m_headerRead = true;
			}
		}	// void EnsureHeaderRead()

		private void ReadFileHeader()
		{
			if (m_fileStream == null)
			{
				throw new InvalidOperationException("File not open");
			}
			if (m_mode != OpenMode.Read)
			{
				throw new InvalidOperationException("File not open for read");
			}

			//read the header
			m_headerStream = ReadHeaderToStream();

			//make a reader to iterate over it
			m_headerStream.Seek(0, SeekOrigin.Begin);
			XmlTextReader reader = CreateReader(m_headerStream);

			//enough to test the root element
			ReadRootElement(reader);

			//Should be next
			ReadDataSetsCollection(reader);

			//may be here
			ReadPersistFile(reader, m_persistFileName);

			//data start
			reader.Close();
			// Leaves the file positioned at the first sample so ReadSamples can read straight on.
			m_fileStream.Seek(m_dataOffset, SeekOrigin.Begin);
		}	// void ReadFileHeader()

		/// <summary>
		/// Reads the header text in the file in a memory stream
		/// </summary>
		/// <returns>stream containing the header</returns>
		private MemoryStream ReadHeaderToStream()
		{
			//just so we don't read it many times
			if (m_headerStream == null)
			{
				//offset is the size of the header text in the file
				m_dataOffset = GetOffsetToBinaryData();
				//read the whole header into a byte array
				Byte[] b = new Byte[m_dataOffset];
				m_fileStream.Seek(0, SeekOrigin.Begin);
				m_fileStream.Read(b, 0, b.Length);
				//make a memorystream out of that
				m_headerStream = new MemoryStream(b);
			}
			return new MemoryStream(m_headerStream.ToArray());
		}	// MemoryStream ReadHeaderToStream()

		/// <summary>
		/// Reads all DataSetsHeaders in this file
		/// </summary>
		/// <param name="reader"></param>
		private void ReadDataSetsCollection(XmlTextReader reader)
		{
			//assumes we are at the start of the DataSetsCollectionElement
			reader.ReadStartElement(s_dataSetsCollectionElementName);

			//how many DataSetsHeader objects we got
			ArrayList dataSetsHeaders = new ArrayList();
			
			//loop till we get all of them
			MemoryStream dsStream = null;
			while (null != (dsStream = GetDataSetsHeaderStream(reader)))
			{
				//make a new DataSetsHeader
				dsStream.Seek(0, SeekOrigin.Begin);
				DataSetsHeader dataSetsHeader = CreateDataSetsHeader();
				//read it contents
				dataSetsHeader.Read(dsStream, new string[1] {SchemaBaseURI+SchemaFile});
				
				//cleanup
				dsStream.Close();
				
				//add it to the collection
				dataSetsHeaders.Add(dataSetsHeader);
			}
			
			//get over the closing element
			reader.ReadEndElement();

			//reorganize the array
			if (m_dataSetsHeaders.Length != dataSetsHeaders.Count)
			{
				m_dataSetsHeaders = new DataSetsHeader[dataSetsHeaders.Count];
			}
			//assign the dataSetsHeaders read
			dataSetsHeaders.CopyTo(m_dataSetsHeaders);

		}	// void ReadDataSetsCollection(XmlTextReader reader)

		/// <summary>
		/// Copy the DataSetsHeader element the reader is on into a memory stream
		/// </summary>
		/// <param name="reader"></param>
		private MemoryStream GetDataSetsHeaderStream(XmlTextReader reader)
		{
			MemoryStream retVal = null;

			// Returns null once the reader is no longer on a data set header element, which ends
			// the callers' loops.
			if (reader.Name == DataSetsHeader.RootElementName)
			{
				//write it in memory, so another reader can digest it
				retVal = new MemoryStream();
				XmlTextWriter writer = CreateWriter(retVal);
				writer.WriteNode(reader, true);
				writer.Flush();
			}
			return retVal;
		}	// MemoryStream GetDataSetsHeader(XmlReader reader)

		/// <summary>
		/// Reads the Setup element, writing its content to a file if a name is given
		/// </summary>
		/// <param name="reader"></param>
		private bool ReadPersistFile(XmlTextReader reader, string fileName)
		{
			bool retVal = false;

			//Element is not required
			if (!reader.IsEmptyElement)
			{
				//make sure we are in a Setup element
				reader.ReadStartElement(s_persistElementName);

				// Did the user want it?
				if (null != fileName)
				{
					// Write it to a file
					FileStream fs = new FileStream(fileName, FileMode.Create);
					XmlTextWriter writer = CreateWriter(fs);
					writer.WriteNode(reader, true);
					writer.Close();

					retVal = true;
				}
				// no - just move past the element
				else
				{
					reader.Skip();
				}
			
				// Move past the end element
				reader.ReadEndElement();
			}
			else
			{
				//We need to read past the end of the empty element that we're on or the
				//the samples reader will be in the wrong position when it reads from the dataset.
				reader.Read();

			}

			return retVal;
		}	// MemoryStream ReadPersistFile(XmlReader reader)

		/// <summary>
		/// Read the root element and see if we can get anything out of it
		/// </summary>
		/// <param name="reader"></param>
		private int ReadRootElement(XmlTextReader reader)
		{
			int offset = -1;

			//we need to be at the very start
			reader.Read();

			//the first thing must be the offset attribute.  This only start the useful data for the real world
			string sOffset;
			if (null != (sOffset = ReadAttribute(reader, s_offsetAttributeName)))
			{
				offset = XmlConvert.ToInt32(sOffset);
			}

			//version help us trac change
			string sVersion;
			decimal dVersion = new decimal(-1);
			if (null != (sVersion = ReadAttribute(reader, s_versionAttributeName)))
			{
				dVersion = XmlConvert.ToDecimal(sVersion);
			}

			//first time they use it, need to check
			decimal dCurrentVersion = XmlConvert.ToDecimal(s_currentVersion);
			// Files with a version newer than this code understands are rejected; files without a
			// version read as -1 and are accepted.
			if (dCurrentVersion < dVersion)
			{
				//Can't read newer versions
				throw new InvalidOperationException("I don't know how to read this newer version of file");
			}

			//reads the element
			reader.ReadStartElement(RootElementName);
			return offset;
		}	// int ReadRootElementint(XmlTextReader writer)

		/// <summary>
		/// Read a given attribute
		/// </summary>
		/// <param name="reader">the reader</param>
		/// <param name="attributeName">name of the attribute</param>
		/// <returns>attribute value</returns>
		private string ReadAttribute(XmlReader reader, string attributeName)
		{
			string retVal = null;
			if (reader.MoveToAttribute(attributeName))
			{
				retVal = reader.Value;
			}
			//you know what's funny??  the reader doesn't move to the attribute
			//but if you leave the attribute, you ll actually get to the root element
			//if you are already there, the line below doesn't hurt.
			reader.MoveToElement();
			return retVal;
		}	// int ReadAttribute(XmlReader reader, string attributeName)

		private int InternalReadSamples( int[] dataBuffer, int startIndex, int count )
		{
			byte[] buffer = new byte[sizeOfInt32];
			// The return value is always the requested count, since a failure throws.
			int retVal = count;
			int stop = startIndex + count;
			// Every sample takes four bytes in the platform's byte order; a short read throws
			// instead of returning a partial count.
			for (int n = startIndex; n < stop; n++)
			{
				//read a full int at a time
				int numRead = m_fileStream.Read(buffer, 0, sizeOfInt32);
				if (numRead != sizeOfInt32)
					throw new InvalidOperationException( "Cant read data samples" );

				dataBuffer[n] = BitConverter.ToInt32(buffer, 0);
			}
			return retVal;
		}	// int InternalReadSamples(int[] dataBuffer, int startIndex, int count)
		#endregion	// Read

		#region Open
		private bool Open(string fileName, OpenMode mode, SaveFormat saveFormat)
		{
			// Only one file can be open at a time; call Close before opening another.
			if (m_mode != OpenMode.Closed)
			{
				// Guards against opening twice without closing.
				throw new InvalidOperationException("Object must be closed first");
			}

			bool ok = false;
			try
			{
				switch (mode)
				{
					case OpenMode.Write:
						FileInfo info = new FileInfo( fileName );
						// Missing directories are created so writing can go to a new folder.
						if (!info.Directory.Exists)
						{
							info.Directory.Create();
						}
						m_saveFormat = saveFormat;
						// FileMode.Create truncates any existing file of the same name.
						m_fileStream = File.Open(fileName, FileMode.Create);
						ok = true;
						break;

					case OpenMode.Read:
						m_fileStream = File.Open( fileName, FileMode.Open, FileAccess.Read );
						ok = true;
						break;
				}
			}
			catch (Exception)
			{
				// Error...
			}
			
			if (ok)
			{
				m_mode = mode;
			}
			else
			{
				// On failure Close puts the object back into the closed state so Open can be
				// called again.
				Close();
			}
			
			return ok;
		}	// bool Open(string fileName, OpenMode mode)
		#endregion	// Open

		#region Misc
		/// <summary>
		/// Returns an instance of a configured XML writer  
		/// </summary>
		/// <param name="stream">Stream to attach to the writer</param>
		/// <returns>XmlTextWriter</returns>
		private XmlTextWriter  CreateWriter(Stream stream)
		{
			XmlTextWriter  writer = new XmlTextWriter (stream, Encoding.ASCII);
			// Indentation of zero gives line breaks without leading spaces, keeping the header
			// text compact.
			writer.Formatting =Formatting.Indented;
			writer.Indentation = 0;
			return writer;
		}	// XmlTextWriter  CreateWriter(Stream stream)

		/// <summary>
		/// Returns an instance of a configured XML reader 
		/// </summary>
		/// <param name="stream">Stream to attach to the reader</param>
		/// <returns>XmlTextReader</returns>
		private XmlTextReader CreateReader(Stream stream)
		{
			XmlTextReader reader = new XmlTextReader(stream);
			// No external resolver is used, so document type and entity references in the header
			// are not fetched.
			reader.XmlResolver = null;
			//i didn't know about this bit
			reader.WhitespaceHandling = WhitespaceHandling.None;
			return reader;
		}	// XmlTextReader CreateReader(Stream stream)

		/// <summary>
		/// Determine the address for the URI of the schema location contained in this DataFile
		/// </summary>
		protected string SchemaBaseURI
		{
			get
			{
				// Start with hardcoded path but prefer it from the Registry
				string schemaPath = s_defaultSchemaLocation;
				// The schema folder from the registry is used when present; otherwise the fixed
				// default folder is used.
				RegistryKey key = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("Zalrotor");
				if (null != key)
				{
					key = key.OpenSubKey("RSA");
					if (null != key)
					{
						string regSchemaPath = key.GetValue("DataFileSchemaLocation") as string;
						if (null != regSchemaPath)
						{
							schemaPath = regSchemaPath;
						}
					}
				}

				string val = "file:///" + schemaPath;
				// A trailing backslash is added so the schema file name can be joined directly.
				if (!val.EndsWith("\\"))
				{
					val += "\\";
				}

				return val;
			}
		}	// string SchemaBaseURI
		#endregion	// Misc
	}	// class DataFile 
}	// namespace Zalrotor.Data
