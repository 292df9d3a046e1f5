using System;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A pair of strings, e.g. the name and value of an attribute written with a cell.
    /// </summary>
    public class StringTuple
    {
        private string m_s1;
        private string m_s2;

        public StringTuple(string s1, string s2)
        {
            m_s1 = s1;
            m_s2 = s2;
        }

        public string Str1
        {
            get { return m_s1; }
        }

        public string Str2
        {
            get { return m_s2; }
        }
    }
}
