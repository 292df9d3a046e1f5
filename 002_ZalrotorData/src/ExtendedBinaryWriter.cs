/*
 * Subclasses the framework binary writer and reader; each constructor hands its stream, and an
 * optional text encoding, straight to the base class, so reading and writing behave as in the base
 * types.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Zalrotor.Data
{
	public class ExtendedBinaryWriter : BinaryWriter
	{
		/// <summary>
		/// Byte count of one Int32 value, the same as sizeof(int).
		/// </summary>
		const int sizeOfInt32 = 4;

		[DllImport( "kernel32", SetLastError = true)]
		unsafe static extern bool WriteFile(
			IntPtr hFile,
			void* pBuffer,
			int NumberOfBytesToWrite,
			int* pNumberOfBytesWritten,
			int Overlapped);

		public ExtendedBinaryWriter(Stream input) : base(input)
		{
		}

		/// <summary>
		/// The encoding governs only how the base class writes chars and strings; the one-argument
		/// constructor keeps the base default of UTF-8.
		/// </summary>
		public ExtendedBinaryWriter(Stream input, System.Text.Encoding encoding) : base(input, encoding)
		{
		}
	}	// class ExtendedBinaryWriter : BinaryWriter

	public class ExtendedBinaryReader : BinaryReader
	{
		const int sizeOfInt32 = 4;

		[DllImport( "kernel32", SetLastError = true)]
		unsafe static extern bool ReadFile(
			IntPtr hFile,
			void* pBuffer,
			int NumberOfBytesToRead,
			int* pNumberOfBytesRead,
			int Overlapped);
		
		public ExtendedBinaryReader(Stream input) : base(input)
		{
		}

		/// <summary>
		/// As with the writer, the encoding only affects char and string reads.
		/// </summary>
		public ExtendedBinaryReader(Stream input, System.Text.Encoding encoding) : base(input, encoding)
		{
		}
	}	// class ExtendedBinaryReader : BinaryReader
}	// namespace Zalrotor.Data
