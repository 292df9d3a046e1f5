/*
 * Loads an XML file and reads named sets of name/value pairs from it. The root must carry
 * DocumentName and, when DocumentVersion is not null, a matching version attribute. Set both
 * fields before Open. Sets and GetSet throw InvalidOperationException until a successful Open and
 * again after Close.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// An XML file of named sets of name/value pairs:
    /// &lt;DocumentName version="DocumentVersion"&gt;&lt;Set name="..."&gt;&lt;Field name="..."&gt;value&lt;/Field&gt;...&lt;/Set&gt;...
    /// </summary>
    public class NamedSetXMLFile
    {
        private XmlDocument m_document;

        public string DocumentName;
        public string DocumentVersion;

        /// <summary>
        /// Reads the file; false when it is missing, unreadable or not a document of this name and version.
        /// </summary>
        public bool Open(string path)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(path);
                XmlElement root = document.DocumentElement;
                // Both names are compared case-sensitively.
                if (root == null || root.Name != DocumentName || (DocumentVersion != null && root.GetAttribute("version") != DocumentVersion))
                {
                    // A rejected file leaves any earlier document loaded.
                    return false;
                }
                m_document = document;
                return true;
            }
            catch (Exception ex)
            {
                // Every exception other than OutOfMemoryException, such as a missing file or
                // malformed XML, becomes false.
                if (ex is OutOfMemoryException)
                    throw;
                return false;
            }
        }

        public void Close()
        {
            m_document = null;
        }

        /// <summary>
        /// The names of the sets, in file order.
        /// </summary>
        public string[] Sets
        {
            get
            {
                List<string> names = new List<string>();
                foreach (XmlElement set in SetElements())
                {
                    names.Add(set.GetAttribute("name"));
                }
                return names.ToArray();
            }
        }

        /// <summary>
        /// The fields of the named set as name/value pairs.
        /// </summary>
        public StringTuple[] GetSet(string name)
        {
            foreach (XmlElement set in SetElements())
            {
                // The first set in file order with a matching name is taken, compared
                // case-sensitively.
                if (set.GetAttribute("name") == name)
                {
                    List<StringTuple> fields = new List<StringTuple>();
                    // GetElementsByTagName also finds Field elements nested deeper inside the set.
                    // InnerText keeps surrounding whitespace, which FieldInitializer trims.
                    foreach (XmlElement field in set.GetElementsByTagName("Field"))
                    {
                        fields.Add(new StringTuple(field.GetAttribute("name"), field.InnerText));
                    }
                    return fields.ToArray();
                }
            }
            // An unknown set name throws rather than yielding no fields.
            throw new ArgumentException("No set named " + name);
        }

        private IEnumerable<XmlElement> SetElements()
        {
            // This iterator is lazy, so the check runs only when a foreach over it starts.
            if (m_document == null)
            {
                throw new InvalidOperationException("File not open");
            }
            // Only direct children of the root named "Set" count; text, comments and other
            // elements are skipped.
            foreach (XmlNode node in m_document.DocumentElement.ChildNodes)
            {
                XmlElement set = node as XmlElement;
                if (set != null && set.Name == "Set")
                {
                    yield return set;
                }
            }
        }
    }
}
