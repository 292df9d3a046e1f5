/*
 * Copies int arrays to and from a file as raw bytes in the machine's byte order via BitConverter,
 * staging each chunk in a byte buffer that is allocated once and reused. Open must be called
 * before Seek, Write, Read or Close. Offsets and lengths are given in bytes but divided by four,
 * so they address whole ints. The writer creates the file if needed and lets others read it, while
 * the reader needs an existing file and lets others write it.
 */
using System;
using System.IO;
namespace Zalrotor.RF.Lancer.Sources
{
	internal class FileWriterDotNet 
	{
		private const int writeChunkInBytes = 123456;
		private byte[] m_byteBuffer;
		private FileStream m_myFStream;
		public FileWriterDotNet()
		{
			m_byteBuffer = new byte[writeChunkInBytes];
		}

		public bool Open(string fileName)
		{
			m_myFStream = new FileStream(fileName,FileMode.OpenOrCreate,FileAccess.Write,FileShare.Read);
			if (m_myFStream == null)
				return false;
			return true;
		}

		public bool Close()
		{
			m_myFStream.Close();
			return true;
		}

		public long Seek(long position)
		{
			long pos = m_myFStream.Seek(position,SeekOrigin.Begin);
			return pos;
		}

		public int Write(int[] buffer, int bufferOffset, int byteLength)
		{
			// The offset and length are checked against the array's size in bytes, at four bytes
			// per int.
			if (bufferOffset + byteLength > buffer.Length*4)
				throw new ApplicationException("DataCache : exceed array range");

			int bufStart = bufferOffset/4;
			int len = byteLength/4;

			byte[] tempByteBuf = new byte[4];
			int numIntInCache = writeChunkInBytes/4;	//123456/4

			int k = 0;
			while (k < len) 
			{
				// Full 30864-int chunks go out while more than that remains, and the rest goes in
				// one final write. For example, 200000 bytes is 50000 ints, which gives one
				// 123456-byte write and then one 76544-byte write.
				if ((len-k) > numIntInCache)
				{
					for (int j = 0; j < numIntInCache; j++)
					{
						tempByteBuf = BitConverter.GetBytes(buffer[bufStart + k + j]);
						
						for (int jj=0; jj < 4; jj++)
							m_byteBuffer[j*4+jj] = tempByteBuf[jj];	
					}

					m_myFStream.Write(m_byteBuffer, 0, writeChunkInBytes);
					k += numIntInCache;
				}
				else
				{
					for (int j = 0; j < (len-k); j++)
					{
						tempByteBuf = BitConverter.GetBytes(buffer[bufStart + k + j]);
						
						for (int jj=0; jj < 4; jj++)
							m_byteBuffer[j*4+jj] = tempByteBuf[jj];	
					}

					m_myFStream.Write(m_byteBuffer, 0, (len-k)*4);
					k += (len-k);
				}
			}
			
			// The result is byteLength rounded down to a multiple of four.
			return k*4;
		}
	}

	internal class FileReaderDotNet 
	{
		private const int readChunkInBytes = 102400;
		private byte[] m_byteBuffer;
		private FileStream m_myFStream;
		public FileReaderDotNet()
		{
			m_byteBuffer = new byte[readChunkInBytes];
		}

		public bool Open(string fileName)
		{
			m_myFStream = new FileStream(fileName,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
			if (m_myFStream == null)
				return false;
			return true;
		}

		public bool Close()
		{
			m_myFStream.Close();
			return true;
		}

		public long Seek(long position)
		{
			long pos = m_myFStream.Seek(position,SeekOrigin.Begin);
			return pos;
		}

		public int Read(int[] buffer, int bufferOffset, int byteLength)
		{
			if (bufferOffset + byteLength > buffer.Length*4)
				throw new ApplicationException("DataCache : exceed array range");
			
			int bufStart = bufferOffset/4;
			int len;

			len = byteLength/4;
			
			int numIntInCache = readChunkInBytes/4;

			int k = 0;
			int readBytes = 0;
			while (k < len) 
			{
				// Reads are chunked like Write, but 25600 ints (102400 bytes) at a time.
				if ((len-k) > numIntInCache)
				{
					readBytes = m_myFStream.Read(m_byteBuffer,0,readChunkInBytes);

					// A short read, such as one that hits end of file, returns 0 even though
					// earlier chunks are already in buffer and the stream has moved.
					if (readBytes !=  readChunkInBytes)
						return 0;
		 
					for (int j = 0; j < numIntInCache; j++)
					{
						buffer[bufStart + k + j] = BitConverter.ToInt32(m_byteBuffer,j*4);	
					}
					k += numIntInCache;
				}
				else
				{
					readBytes = m_myFStream.Read(m_byteBuffer,0,(len-k)*4);

					if (readBytes != (len-k)*4)
						return 0;
		 
					for (int j = 0; j < (len-k); j++)
					{
						buffer[bufStart + k + j] = BitConverter.ToInt32(m_byteBuffer,j*4);	
					}
					k += (len-k);
				}
			}
			
			return k*4;
		}
	}
}
