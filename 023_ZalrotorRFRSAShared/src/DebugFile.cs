using System;
using System.IO;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A debug log: once enabled, each Write appends a time-stamped line to the debug file
	/// (RSADebug.txt in the temporary folder). Nothing is written until Enable(true).
	/// </summary>
	public class DebugFile : IDisposable
	{
		/// <summary>
		/// The program's debug file.
		/// </summary>
		public static DebugFile dfile = new DebugFile(Path.Combine(Path.GetTempPath(), "RSADebug.txt"));

		private readonly object m_lock = new object();
		private string m_fileName;
		private StreamWriter m_writer;
		private bool m_enabled;

		private DebugFile(string fileName)
		{
			m_fileName = fileName;
		}

		/// <summary>
		/// Starts a new debug file for this run.
		/// </summary>
		public static void Initialize()
		{
			dfile.Close();
			dfile = new DebugFile(dfile.m_fileName);
		}

		public void Enable(bool enable)
		{
			m_enabled = enable;
		}

		public void Write(string message)
		{
			if (!m_enabled)
				return;
			lock (m_lock)
			{
				try
				{
					if (m_writer == null)
					{
						m_writer = new StreamWriter(m_fileName, false);
						m_writer.AutoFlush = true;
					}
					m_writer.WriteLine(HighResClock.Now.ToString("HH:mm:ss.ffffff") + " " + message);
				}
				catch (IOException)
				{
					// debugging output must never stop the program
				}
			}
		}

		public void Close()
		{
			lock (m_lock)
			{
				if (m_writer != null)
				{
					m_writer.Close();
					m_writer = null;
				}
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
