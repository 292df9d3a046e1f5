using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// An XmlTextReader that remembers the file it reads, so a restored trace can name the file
    /// it came from.
    /// </summary>
    public class RSAXmlTextReader : XmlTextReader
    {
        private string m_fileName;

        public RSAXmlTextReader(string fileName)
            : base(fileName)
        {
            m_fileName = fileName;
        }

        public string FileName
        {
            get { return m_fileName; }
        }
    }
}
