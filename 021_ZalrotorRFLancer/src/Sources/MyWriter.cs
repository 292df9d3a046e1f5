/*
 * Grows a file to at least the requested size by writing zeroed 1024-byte blocks, and returns the
 * length of a file that is already that long or longer without writing to it.
 */
using System.IO;

namespace Zalrotor.RF.Lancer.Sources
{
	internal class MyWriter
	{
		public MyWriter()
		{}
		
		public long CreateFile(string fineName, long size)
		{	
			FileStream m_file = new FileStream(fineName,FileMode.OpenOrCreate,FileAccess.ReadWrite);
			if (m_file == null)
				return -1;
		
			FileInfo m_file_info = new FileInfo(fineName);

			if (m_file_info == null)
			{
				m_file.Close();
				return -1;
			}
			if (m_file_info.Length == size)
			{
				m_file.Close();
				return size;
			}
			if (m_file_info.Length > size)
			{
				m_file.Close();
				return m_file_info.Length;
			}
			BinaryWriter m_bin_writer = new BinaryWriter(m_file);

			if (m_bin_writer == null)
				return -1;
			
			int block_size = 1024;
			byte[] bytes_to_write = new byte[block_size];

			// Writing starts at position 0 and rounds up to whole blocks, so a size of 2500 writes
			// three blocks and returns 3072.
			long current_pos = 0;
			while (current_pos < size)
			{
				m_bin_writer.Write(bytes_to_write);
				current_pos += block_size;
			}
			m_bin_writer.Close();
			m_file.Close();
			
			return current_pos;
		}
	}
}
