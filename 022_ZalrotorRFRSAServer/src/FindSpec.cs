/*
 * Holds a path and cell name that a search compares against the paths it builds while walking the
 * archive; the constructor makes sure the path ends with the separator.
 */
using System;

namespace Zalrotor.RF.RSA.Server
{
    public class FindSpec
    {
        private const string s_separator = "/";
        private string m_path;
        private string m_cellName;

        public FindSpec(string _path, string _cellName)
        {
            m_path = _path;
            m_cellName = _cellName;
            // For example, "/Inst" becomes "/Inst/", so it compares equal to paths built as base +
            // name + "/".
            if (!m_path.EndsWith(PathSeparator))
                m_path += PathSeparator;
        }

        public string Path { get { return m_path; } }
        public string Name { get { return m_cellName; } }

        public static string PathSeparator { get { return s_separator; } }
    }
}
