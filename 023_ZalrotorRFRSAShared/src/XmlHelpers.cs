using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Moves an XmlReader through the children of an element.
	/// </summary>
	public class XmlHelpers
	{
		/// <summary>
		/// True when nothing is left to read.
		/// </summary>
		public static bool EOF(XmlReader reader)
		{
			return reader.EOF || reader.ReadState != ReadState.Interactive;
		}

		/// <summary>
		/// True when the reader is on the start of an element with the given name.
		/// </summary>
		public static bool AtElement(XmlReader reader, string name)
		{
			return reader.NodeType == XmlNodeType.Element && reader.Name == name;
		}

		/// <summary>
		/// Moves to the next element with the given name within the current element; false (the
		/// reader on an end element) when there is none.
		/// </summary>
		public static bool SkipToElement(XmlReader reader, string name)
		{
			while (!EOF(reader))
			{
				reader.MoveToContent();
				if (AtElement(reader, name))
					return true;
				if (reader.NodeType == XmlNodeType.EndElement)
					return false;
				if (reader.NodeType == XmlNodeType.Element)
					reader.Skip();
				else
					reader.Read();
			}
			return false;
		}

		/// <summary>
		/// Moves to the end of the element with the given name, skipping what is left in it.
		/// </summary>
		public static void SkipToEndElement(XmlReader reader, string name)
		{
			while (!EOF(reader))
			{
				reader.MoveToContent();
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
					return;
				if (reader.NodeType == XmlNodeType.Element && reader.Name != name)
					reader.Skip();
				else
					reader.Read();
			}
		}

		/// <summary>
		/// Moves to the next child element of the parent element and returns its name. On the
		/// parent's start the reader enters it. Returns null at the parent's end, with the reader
		/// on its end element, or past an empty parent.
		/// </summary>
		public static string SkipToNextChildInComplexElement2(XmlReader reader, string parentName)
		{
			reader.MoveToContent();
			if (AtElement(reader, parentName))
			{
				bool empty = reader.IsEmptyElement;
				reader.Read();
				if (empty)
					return null;
			}
			while (!EOF(reader))
			{
				reader.MoveToContent();
				if (reader.NodeType == XmlNodeType.Element)
					return reader.Name;
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name == parentName)
					return null;
				reader.Read();
			}
			return null;
		}

		/// <summary>
		/// Moves to the next child of the parent element with the given name, skipping other
		/// children; false at the parent's end.
		/// </summary>
		public static bool SkipToNextChildInComplexElement(XmlReader reader, string parentName, string childName)
		{
			string name;
			while ((name = SkipToNextChildInComplexElement2(reader, parentName)) != null)
			{
				if (name == childName)
					return true;
				reader.Skip();
			}
			return false;
		}
	}
}
