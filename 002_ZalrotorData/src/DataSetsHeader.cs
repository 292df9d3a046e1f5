/*
 * Builds and parses an XML description of sampled data with three parts: a DataDescription block
 * of acquisition settings, one DataSet element per DataSetHeader, and a ProductSpecific block of
 * named text values with optional units. Typed Add and Get overloads convert values to and from
 * XML text through XmlConvert and keep them in a dictionary keyed by element name. Write checks
 * the required settings, then writes the root, the description, the data sets and the product
 * block in that order. Read expects exactly that order and appends to any data sets and product
 * entries the object already holds.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Specialized;

using Zalrotor.Data;

namespace Zalrotor.Data
{
	/// <summary>
	/// Summary description for DataSetsHeader.
	/// </summary>
	public class DataSetsHeader
	{
		public DataSetsHeader()
		{
		}

		//************************
		// base public properties
		public string Version
		{
			get
			{
				return m_version;
			}			
			set
			{
				m_version = value;
			}
		}				

		public double SamplingFrequency
		{
			get
			{
				return m_samplingFrequency;
			}
			set
			{
				m_samplingFrequency=value;
			}
		}

		public int NumberSamples
		{
			get
			{
				return m_numSamples;
			}
			set
			{
				m_numSamples = value;
			}
		}

		public DataSamplesType SampleType
		{
			get
			{
				return m_samplesType;
			}
			set{m_samplesType=value;}
		}

		public DataNumberFormat NumberFormat
		{
			get
			{
				return m_numberFormat;
			}
			set{m_numberFormat=value;}
		}

		public DataNumberEndian Endian
		{
			get{return m_endian;}
			set{m_endian=value;}
		}

		public double Scaling
		{
			get{return m_scaling;}
			set{m_scaling=value;}
		}

		public DateTime Timestamp
		{
			get{return m_timestamp;}
			set{m_timestamp=value;}
		}

		/// <summary>
		/// Returns a new array each time, empty rather than null when no data set was added.
		/// </summary>
		public DataSetHeader[] DataSets
		{
			get
			{
				int dataSetCount = 0;
				if (m_dataSets != null)
					dataSetCount = m_dataSets.Count;

				DataSetHeader[] retVal = new DataSetHeader[dataSetCount];

				if (dataSetCount > 0)
					m_dataSets.CopyTo(retVal);
				
				return retVal;
			}		
		}

		public string ProductSpecificIdentifer
		{
			get{return m_productId;}
			set{m_productId=value;}
		}

		/// <summary>
		/// Copies the values in the dictionary's enumeration order, which for a ListDictionary is
		/// the order they were added, the same order WriteProductSpecific uses.
		/// </summary>
		public StringTuple[] ProductSpecificElements
		{
			get
			{
				int elemCount = 0;
				if (m_productSpecific != null)
					elemCount = m_productSpecific.Count;

				StringTuple[] retVal = new StringTuple[elemCount];

				if (elemCount > 0)
				{
					int i = 0;
					foreach (DictionaryEntry element in m_productSpecific)
					{
						retVal[i] = (element.Value as StringTuple);
						++i;
					}
				}
				
				return retVal;
			}
		}

		/// <summary>
		/// The base header names no CSV columns and returns null; a subclass overrides this to list
		/// product element names.
		/// </summary>
		public virtual string[] CSVProductSpecificHeaderElements
		{
			get
			{
				return null;
			}
		}

		//************************
		// Get methods
		public bool GetProductSpecificElement(string elementName, out bool elementValue,
											  out Units units)
		{
			// Every typed Get overload follows this pattern: look up the stored text, parse it
			// with the matching XmlConvert method, and return true only if both steps succeed. A
			// missing name or a parse failure returns false with a fixed fallback in elementValue
			// (here false), and the parse exception is swallowed.
			bool retVal = false;
			elementValue = false;
			
			// units is filled by the lookup even when parsing later fails, and is Units.Invalid
			// when the name is absent.
			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToBoolean(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}

		public bool GetProductSpecificElement(string elementName, out byte elementValue,
											  out Units units)
		{
			bool retVal = false;
			elementValue = 0;
			
			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToByte(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}
		public bool GetProductSpecificElement(string elementName, out char elementValue,
											  out Units units)
		{
			bool retVal = false;
			// The fallback for a missing or unparsable character is a space.
			elementValue = ' ';
			
			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToChar(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}

		public bool GetProductSpecificElement(string elementName, out DateTime elementValue,
											  out Units units)
		{
			bool retVal = false;
			// Unlike the other overloads, the fallback here is the current time rather than a
			// fixed value.
			elementValue = DateTime.Now;
			
			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToDateTime(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}
		public bool GetProductSpecificElement(string elementName, out decimal elementValue,
											  out Units units)
		{
			bool retVal = false;
			elementValue = 0;

			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToDecimal(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}

		public bool GetProductSpecificElement(string elementName, out double elementValue,
											  out Units units)
		{
			bool retVal = false;
			elementValue = 0;
			
			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToDouble(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}

		public bool GetProductSpecificElement(string elementName, out short elementValue,
											  out Units units)
		{
			bool retVal = false;
			elementValue = 0;
			
			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToInt16(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}

		public bool GetProductSpecificElement(string elementName, out int elementValue,
											  out Units units)
		{
			bool retVal = false;
			elementValue = 0;
			
			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToInt32(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}
		public bool GetProductSpecificElement(string elementName, out long elementValue,
											  out Units units)
		{
			bool retVal = false;
			elementValue = 0;
			
			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToInt64(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}
		public bool GetProductSpecificElement(string elementName, out float elementValue,
											  out Units units)
		{
			bool retVal = false;
			elementValue = 0;
			
			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToSingle(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}

		public bool GetProductSpecificElement(string elementName, out TimeSpan elementValue,
											  out Units units)
		{
			bool retVal = false;
			elementValue = TimeSpan.Zero;
			
			string stringVal = InternalGetProductSpecificElement(elementName, out units);
			if (stringVal != null)
			{
				try
				{
					elementValue = XmlConvert.ToTimeSpan(stringVal);
					retVal = true;
				}
				catch{}
			}
			
			return retVal;
		}

		public bool GetProductSpecificElement(string elementName, out string elementValue,
											out Units units)
		{
			// Strings need no parsing, so success just means the name exists with a non-null
			// value; an entry stored with a null value reads as missing.
			bool retVal = false;
			elementValue = InternalGetProductSpecificElement(elementName, out units);
			
			if (elementValue != null)
				retVal = true;

			return retVal;
		}
		//************************
		// Set methods
		public void AddProductSpecificElement(string elementName, bool elementValue, Units units)
		{
			// Each Add overload turns the value into XML text with XmlConvert so the matching Get
			// overload can parse it back; for example, true is stored as "true" and 2.5 as "2.5".
			// Adding a name that is already present throws from ListDictionary.Add.
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}
		public void AddProductSpecificElement(string elementName, byte elementValue, Units units)
		{
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}
		public void AddProductSpecificElement(string elementName, char elementValue, Units units)
		{
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}

		public void AddProductSpecificElement(string elementName, DateTime elementValue, Units units)
		{
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}
		public void AddProductSpecificElement(string elementName, decimal elementValue, Units units)
		{
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}
		
		public void AddProductSpecificElement(string elementName, double elementValue, Units units)
		{
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}
		
		public void AddProductSpecificElement(string elementName, short elementValue, Units units)
		{
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}

		public void AddProductSpecificElement(string elementName, int elementValue, Units units)
		{
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}
		
		public void AddProductSpecificElement(string elementName, long elementValue, Units units)
		{
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}

		public void AddProductSpecificElement(string elementName, float elementValue, Units units)
		{
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}
		
		public void AddProductSpecificElement(string elementName, TimeSpan elementValue, Units units)
		{
			InternalAddProductSpecificElement(elementName, XmlConvert.ToString(elementValue), units);
		}
		
		public void AddProductSpecificElement(string elementName, string elementValue, Units units)
		{
			// Strings are stored unchanged; ReadProductSpecific uses this overload, so every
			// element read from XML arrives here as text.
			InternalAddProductSpecificElement(elementName, elementValue, units);
		}

		public void AddDataSet(DataSetHeader dataSet)
		{
			if (m_dataSets == null)
				m_dataSets = new ArrayList();

			// Stores the reference as given; list order is the order in which DataSet elements are
			// written.
			m_dataSets.Add(dataSet);
		}

		//*********************
		internal virtual void Write(System.IO.Stream strm, params string[] schemaUrn)
		{
			// Validation runs before anything is written, so a failed check leaves the stream
			// untouched.
			CheckValidSetup();

			// Output is ASCII and indented; the whitespace that indentation adds is why the
			// readers built by CreateReader drop whitespace nodes.
			XmlTextWriter writer = new XmlTextWriter(strm, Encoding.ASCII);
			writer.Formatting = Formatting.Indented;
			WriteHeader(writer, schemaUrn);
			// The writer is flushed but not closed and no XML declaration is written, so the
			// caller keeps ownership of strm.
			writer.Flush();

		}

		internal virtual void Read(System.IO.Stream strm, params string[] schemaUrn)
		{
			// Passing any schema URN selects a validating reader; passing none reads without
			// validation.
			XmlReader reader = CreateReader(strm, schemaUrn);

			ReadHeader(reader);				
		}

		/// <summary>
		/// Exposes the root element name, "DataSets", to other code in the assembly.
		/// </summary>
		internal static string RootElementName
		{
			get {return s_dataSetsElementName;}
		}

		protected virtual void CheckValidSetup()
		{
			// SamplingFrequency must be positive, and it starts at -1, so it must be set.
			// SampleType and NumberFormat must not be left at their zero default.
			if (m_samplingFrequency <= 0 ||
				m_samplesType == 0 ||
				m_numberFormat == 0)
				throw new InvalidOperationException("Required properties have not been fully setup");
		}


		//*********************************************************
		// Private Methods
		private void WriteHeader(XmlTextWriter writer, string[] schemaUrn)
		{
			// This order is the order ReadHeader requires; changing one side without the other
			// breaks reading.
			WriteStartElement(writer, schemaUrn);
			WriteDataDescription(writer);
			WriteDataSets(writer);
			WriteProductSpecific(writer);
			WriteEndElement(writer);
		}

		private void WriteStartElement(XmlTextWriter writer, string[] schemaUrn)
		{
			writer.WriteStartElement(s_dataSetsElementName);
			// Version starts as an empty string, so Write throws here until Version is assigned.
			if (m_version == string.Empty)
				throw new InvalidOperationException("Version property has not been set");

			writer.WriteAttributeString(s_versionAttributeName, m_version);
			writer.WriteAttributeString(s_xmlnsAttributeName, s_xmlns);

			// Write called with no URNs still receives an empty params array, so the xsi namespace
			// and an empty schemaLocation are written; only an explicit null skips them.
			if (schemaUrn != null)
			{
				writer.WriteAttributeString(s_xsiNamespaceAttributeName, s_xsiNamespaceAttributeValue);
				string schemaVal = string.Empty;
				foreach (string URN in schemaUrn)
				{
					string encodedURN = EncodeUrn(URN);
					// Appends namespace and URN pairs; for example, the URN "my schema.xsd" yields
					// the namespace, a space and "my%20schema.xsd".
					schemaVal = schemaVal + s_xmlns + " " + encodedURN;
				}
				writer.WriteAttributeString(s_schemaLocationAttributeName, schemaVal);
			}

		}

		private void WriteEndElement(XmlTextWriter writer)
		{
			writer.WriteEndElement();
		}

		private void WriteDataDescription(XmlTextWriter writer)
		{
			writer.WriteStartElement(s_dataDescriptionElementName);

			// SamplingFrequency is the only description value with a units attribute (Hz). Enums
			// are written by name and read back with Enum.Parse, so renaming an enum member makes
			// files written earlier unreadable.
			WriteValueWithUnits(writer, s_samplingFrequencyElementName, 
									XmlConvert.ToString(m_samplingFrequency), Units.Hz);			
			writer.WriteElementString(s_numberSamplesElementName, XmlConvert.ToString(m_numSamples));
			writer.WriteElementString(s_samplesTypeElementName, m_samplesType.ToString());
			writer.WriteElementString(s_numberFormatElementName, m_numberFormat.ToString());
			writer.WriteElementString(s_endianElementName, m_endian.ToString());
			writer.WriteElementString(s_scalingElementName, XmlConvert.ToString(m_scaling));
			writer.WriteElementString(s_timestampElementName, XmlConvert.ToString(m_timestamp));

			writer.WriteEndElement();
		}

		private void WriteDataSets(XmlTextWriter writer)
		{
			if (m_dataSets != null && m_dataSets.Count > 0)
			{
				foreach (DataSetHeader dataSet in m_dataSets)
				{
					WriteDataSet(writer, dataSet);
				}
			}
		}

		private void WriteDataSet(XmlTextWriter writer, DataSetHeader dataSet)
		{
			writer.WriteStartElement(s_dataSetElementName);

			WriteValueWithUnits(writer, s_triggerPositionElementName, XmlConvert.ToString(dataSet.TriggerPosition),
								Units.Seconds);
			WriteValueWithUnits(writer, s_timeStampOffsetElementName, XmlConvert.ToString(dataSet.TimestampOffset),
								Units.Seconds);

			WriteErrors(writer, dataSet);

			writer.WriteEndElement();
		}

		private void WriteErrors(XmlTextWriter writer, DataSetHeader dataSet)
		{
			// The Errors element is written even when there are no errors, because ReadDataSet
			// always expects it after TimestampOffset.
			writer.WriteStartElement(s_errorsElementName);

			if (dataSet.Errors != null && dataSet.Errors.Length > 0)
			{
				foreach (ErrorInformation error in dataSet.Errors)
				{
					WriteError(writer, error);
				}
			}

			writer.WriteEndElement();
		}

		private void WriteError(XmlTextWriter writer, ErrorInformation error)
		{
			writer.WriteStartElement(s_errorElementName);

			writer.WriteElementString(s_errorIdElementName, XmlConvert.ToString(error.Identifier));
			writer.WriteElementString(s_errorMessageElementName, error.Message);

			writer.WriteEndElement();
		}
		//******************
		private void WriteProductSpecific(XmlTextWriter writer)
		{
			writer.WriteStartElement(s_productSpecificElementName);

			// The product identifier becomes the name attribute; ReadProductSpecific sets it to
			// null when the attribute is absent.
			writer.WriteAttributeString(s_productSpecificAttributeName, m_productId);
			
			if (m_productSpecific != null && m_productSpecific.Count > 0)
			{
				// Each entry becomes an element named by its key, so keys must be valid XML names.
				foreach (DictionaryEntry element in m_productSpecific)
				{
					WriteProductSpecificElement(writer, element.Value as StringTuple);
				}	
			}
			writer.WriteEndElement();
		}

		private void WriteProductSpecificElement(XmlTextWriter writer, StringTuple element)
		{
			WriteValueWithUnits(writer, element.Key, element.Value, element.ValueUnits);
		}
		//***********
		private void WriteValueWithUnits(XmlTextWriter writer, string valueName, string valueVal,
										Units units)		
		{
			writer.WriteStartElement(valueName);					
			
			// Both zero and Units.None omit the attribute; on reading, a missing attribute becomes
			// Units.None.
			if (units != 0 && units != Units.None)
				writer.WriteAttributeString(s_unitsAttributeName, units.ToString());
			
			writer.WriteString(valueVal);

			writer.WriteEndElement();

		}

		private void InternalAddProductSpecificElement(string elementName, string elementValue,
														Units units)
		{
			if (m_productSpecific == null)
				m_productSpecific = new ListDictionary();

			// A duplicate name makes ListDictionary.Add throw ArgumentException.
			m_productSpecific.Add(elementName, new StringTuple(elementName, elementValue, units));
		}

		private string EncodeUrn(string urn)
		{
			// xml parsers will balk at spaces in urns, so get rid of them
			string encodedString = urn.Replace(" ", "%20");

			return encodedString;
		}

		private XmlReader CreateReader(System.IO.Stream strm, string[] schemaUrn)
		{
			// With URNs, schemas are loaded from those locations and a validating reader wraps the
			// stream; otherwise a plain text reader is used.
			if (schemaUrn != null && schemaUrn.Length > 0)
			{
				XmlSchemaCollection xsc = LoadSchemas(strm, schemaUrn);
				XmlValidatingReader reader = CreateValidatingReader(strm, xsc);

				return reader;
			}
			else
			{
				XmlTextReader reader = new XmlTextReader(strm);
				// Whitespace must be dropped because AtElement and the loop in ReadProductSpecific
				// test the current node directly, and whitespace between indented elements would
				// end those loops early.
				reader.WhitespaceHandling = WhitespaceHandling.None;
				// A null resolver keeps the reader from resolving external resources that the
				// document references.
				reader.XmlResolver = null;
				return reader;
			}
		}

		private XmlSchemaCollection LoadSchemas(Stream strm, string[] schemaUrn)
		{
			XmlSchemaCollection retVal = new XmlSchemaCollection();
						
			if(schemaUrn != null)
			{
				foreach (string URN in schemaUrn)
				{
					AddSchemaFromFile(retVal, URN);
				}
			}

			// Schemas that fail to load are skipped silently, so this is the only error raised
			// when none of the URNs could be read.
			if (retVal.Count == 0)
				throw new InvalidOperationException("no schemas found");

			return retVal;
		}

		private void AddSchemaFromFile(XmlSchemaCollection xsc, string schemaUrn)
		{
			try
			{
				// The URN is opened as a file path or URI; the null namespace argument means the
				// schema's own target namespace is used.
				xsc.Add(null, new XmlTextReader(schemaUrn));
			}catch(Exception)
			{
			}
						
		}

		private XmlValidatingReader CreateValidatingReader(Stream strm, XmlSchemaCollection xsc)
		{
			XmlReader textRdr = new XmlTextReader(strm);
			(textRdr as XmlTextReader).WhitespaceHandling = WhitespaceHandling.None;
			(textRdr as XmlTextReader).XmlResolver = null;
			XmlValidatingReader reader = new XmlValidatingReader(textRdr);
			reader.XmlResolver = null;
			if (xsc != null && xsc.Count > 0)
				reader.Schemas.Add(xsc);

			// Auto validates against whatever schema or DTD information the document and the added
			// collection provide.
			reader.ValidationType = ValidationType.Auto;

			return reader;
		}

		private void ReadHeader(XmlReader reader)
		{
			// read off the first node, it better be xml
			reader.Read();

			// Write emits no XML declaration, so for its own output the first node is the DataSets
			// root, whose version attribute ReadVersion takes before ReadStartElement consumes the
			// tag.
			ReadVersion(reader);

			reader.ReadStartElement(s_dataSetsElementName);

			ReadDataDescription(reader);
            
			ReadDataSets(reader);
			
			ReadProductSpecific(reader);

			reader.ReadEndElement();
		}

		private void ReadVersion(XmlReader reader)
		{
			// If the attribute is missing, MoveToAttribute fails and Value is that of the element
			// itself, which is empty.
			reader.MoveToAttribute(s_versionAttributeName);
			m_version = reader.Value;
			reader.MoveToElement();
		}

		private void ReadDataDescription(XmlReader reader)
		{
			reader.ReadStartElement(s_dataDescriptionElementName);
			
			// Each ReadElementString requires the named element to come next, so these reads
			// follow the order WriteDataDescription uses; the units attribute on SamplingFrequency
			// is not read.
			m_samplingFrequency  = XmlConvert.ToDouble(reader.ReadElementString(s_samplingFrequencyElementName));
			m_numSamples = XmlConvert.ToInt32 (reader.ReadElementString (s_numberSamplesElementName));

			string tmp = reader.ReadElementString(s_samplesTypeElementName);
			m_samplesType = (DataSamplesType) Enum.Parse(typeof(DataSamplesType),tmp);
			tmp =  reader.ReadElementString(s_numberFormatElementName);
			m_numberFormat= (DataNumberFormat) Enum.Parse(typeof(DataNumberFormat), tmp);
			tmp = reader.ReadElementString(s_endianElementName);
			m_endian= (DataNumberEndian) Enum.Parse(typeof(DataNumberEndian), tmp);
			m_scaling = XmlConvert.ToDouble(reader.ReadElementString(s_scalingElementName));
			m_timestamp = XmlConvert.ToDateTime(reader.ReadElementString(s_timestampElementName));
			

			reader.ReadEndElement();
		}

		private void ReadDataSets(XmlReader reader)
		{
			// Stops at the first node that is not a DataSet start tag, normally ProductSpecific;
			// zero data sets is allowed.
			while(AtElement(reader, s_dataSetElementName))
			{
				ReadDataSet(reader);
			}
		}

		private void ReadDataSet(XmlReader reader)
		{
			reader.ReadStartElement(s_dataSetElementName);

			decimal triggerPosition = XmlConvert.ToDecimal(reader.ReadElementString(s_triggerPositionElementName));
			decimal timestampOffset = XmlConvert.ToDecimal(reader.ReadElementString(s_timeStampOffsetElementName));
	
			// The header is built before its errors are read and is then appended to this object's
			// list, so reading adds to any data sets already present.
			DataSetHeader dataHdr = new DataSetHeader(triggerPosition, timestampOffset);
			ReadErrors(reader, dataHdr);
			

			AddDataSet(dataHdr);

			reader.ReadEndElement();
		}

		private void ReadErrors(XmlReader reader, DataSetHeader dataHdr)
		{
			// After TimestampOffset the reader is on the Errors element; an empty Errors tag has
			// no end tag to consume.
			if (!reader.IsEmptyElement)
			{
				reader.ReadStartElement(s_errorsElementName);
				
				while(AtElement(reader, s_errorElementName))
					ReadError(reader, dataHdr);

				reader.ReadEndElement();
			}
			else
			{
				// ReadStartElement fails if the element is empty
				reader.Read();
			}
		}

		private void ReadError(XmlReader reader, DataSetHeader dataHdr)
		{
			reader.ReadStartElement(s_errorElementName);

			int identifier = XmlConvert.ToInt32(reader.ReadElementString(s_errorIdElementName));
			string errMsg = reader.ReadElementString(s_errorMessageElementName);

			dataHdr.AddError(identifier, errMsg);

			reader.ReadEndElement();
		}

		private void ReadProductSpecific(XmlReader reader)
		{
			// The attribute is read before the start tag is consumed, while the reader is still on
			// ProductSpecific.
			m_productId = ReadAttribute(reader, s_productSpecificAttributeName);
			if (!reader.IsEmptyElement)
			{
				reader.ReadStartElement(s_productSpecificElementName);

				// ReadElementString consumes each child whole, leaving the reader on the next
				// child or on the closing ProductSpecific tag.
				while ( !(reader.NodeType == XmlNodeType.EndElement &&
						  reader.Name == s_productSpecificElementName))
				{
					string name, val;
					Units units;
					ReadProductSpecificElement(reader, out name, out val, out units);
					// Entries go through the string overload, so a name repeated in the file, or
					// already present, throws.
					AddProductSpecificElement(name, val, units);
				}
				reader.ReadEndElement();
			}
			else
			{
				reader.Read();
			}
		}

		private void ReadProductSpecificElement(XmlReader reader, out string elementName,
												out string elementValue, out Units units)
		{
			elementName = reader.Name;
			string stringUnits = ReadAttribute(reader, s_unitsAttributeName);
			// A units name that is not a member of Units makes Enum.Parse throw.
			if (stringUnits != null)
				units = (Units)System.Enum.Parse(typeof(Units), stringUnits);
			else
				units = Units.None;

			// Reads the text and moves past the element; a child that contains nested elements
			// throws.
			elementValue = reader.ReadElementString();
		}

		private string ReadAttribute(XmlReader reader, string attributeName)
		{
			string retVal = null;

			// MoveToElement returns to the owning element whether or not the attribute existed, so
			// later reads start from the tag.
			if (reader.MoveToAttribute(attributeName))
			{
				retVal = reader.Value;
			}
			reader.MoveToElement();

			return retVal;
		}

		private bool AtElement(XmlReader reader, string elementName)
		{
			// Checks name and node type only: a start tag or empty tag matches, its closing tag
			// does not.
			return (reader.Name == elementName && reader.NodeType != XmlNodeType.EndElement);
		}

		private string InternalGetProductSpecificElement(string elementName, out Units units)
		{
			string retVal = null;
			// Invalid marks a missing name, unlike None, which means the entry exists but has no
			// units.
			units = Units.Invalid;

			if (m_productSpecific != null && m_productSpecific.Contains(elementName))
			{
				StringTuple element = (m_productSpecific[elementName] as StringTuple);
				retVal = element.Value;
				units = element.ValueUnits;
			}

			return retVal;
		}
		//**********************
		private ArrayList m_dataSets;
		private DataSamplesType m_samplesType;
		private DataNumberFormat m_numberFormat;
		private ListDictionary m_productSpecific;

		// Element Names
		private static string s_dataSetsElementName = "DataSets";

		private static string s_versionAttributeName = "version";

		private static string s_xsiNamespaceAttributeName = "xmlns:xsi";
		private static string s_xsiNamespaceAttributeValue = "http://www.w3.org/2001/XMLSchema-instance";

		private static string s_xmlnsAttributeName = "xmlns";
		/// <summary>
		/// Written as the root's default namespace and as the namespace half of each schemaLocation
		/// pair.
		/// </summary>
		private static string s_xmlns = "http://www.instrumentvendor.example";
		
		private static string s_schemaLocationAttributeName = "xsi:schemaLocation";

		private static string s_unitsAttributeName = "units";

		private static string s_dataDescriptionElementName = "DataDescription";
			private static string s_samplingFrequencyElementName = "SamplingFrequency";
			private static string s_numberSamplesElementName = "NumberSamples";
			private static string s_samplesTypeElementName = "SamplesType";
			private static string s_numberFormatElementName = "NumberFormat";
			private static string s_endianElementName = "Endian";
			private static string s_scalingElementName = "Scaling";
			/// <summary>
			/// The timestamp element is named DateTime, not Timestamp.
			/// </summary>
			private static string s_timestampElementName = "DateTime";

		private static string s_dataSetElementName = "DataSet";
			private static string s_triggerPositionElementName = "TriggerPosition";
			private static string s_timeStampOffsetElementName = "TimestampOffset";
			private static string s_errorsElementName = "Errors";
				private static string s_errorElementName = "Error";
					private static string s_errorIdElementName = "ID";
					private static string s_errorMessageElementName = "Message";

		private static string s_productSpecificElementName = "ProductSpecific";
			private static string s_productSpecificAttributeName = "name";


		//******
		private double m_samplingFrequency = -1.0;
		/// <summary>
		/// NumberSamples starts at -1 and CheckValidSetup does not test it, so an unset count is
		/// written as -1.
		/// </summary>
		private int m_numSamples = -1;
		private DataNumberEndian m_endian = DataNumberEndian.Little;
		private double m_scaling = 1.0;
		/// <summary>
		/// Defaults to the moment this header object was created.
		/// </summary>
		private DateTime m_timestamp = DateTime.Now;

		/// <summary>
		/// An empty product identifier is written as an empty name attribute.
		/// </summary>
		private string m_productId = string.Empty;
		private string m_version = string.Empty;
	}
}
