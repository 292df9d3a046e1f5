using System;
using System.IO;
using System.Globalization;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// static class providing a means for writing
    /// IWaveformDB objects as various file types.
    /// </summary>
    /// <remarks>
    /// The static <see cref="Reader"/> class is the complement of this class.
    /// 
    /// The writer class provides the following static methods:
    /// <list type="bullet">
    /// <item><term>Write</term><description>Writes an IWaveformDB object to a file</description></item>
    /// </list>
    /// </remarks>
    public sealed class Writer
    {

        /// <summary>
        /// Private constructor: Writer only has static members.
        /// </summary>
        private Writer()
        {

        }

        /// <summary>
        /// Writes an <see cref="INormalizedVector"/> object to
        /// a file.
        /// </summary>
        /// <param name="v">the source <see cref="INormalizedVector"/> object</param>
        /// <param name="filename">the path of the file where the waveform 
        /// will be stored</param>
        /// <exception cref="ArgumentException">if the filename doesn't have a recognized file suffix
        /// or if v or filename are null.</exception>
        public static void Write(INormalizedVector v, string filename)
        {
            // Check for invalid inputs
            if (v == null)
            {
                // Null checks come before Path.GetExtension so that a null filename is reported as
                // an ArgumentException naming the parameter.
                String msg = "Argument must not be null";
                throw new ArgumentException(msg, "v");
            }
            if (filename == null)
            {
                String msg = "Argument must not be null";
                throw new ArgumentException(msg, "filename");
            }
            // get the extension and convert to lower case...use that
            String ext = Path.GetExtension(filename);
            String sfx = "";
            if (ext != null)
            {
                // Invariant lower-casing makes ".CSV" and ".csv" match the same branch regardless
                // of the current culture.
                sfx = ext.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            }
            // Only the exact lower-case suffixes below are accepted; any other extension,
            // including none, falls to the exception branch.
            if (sfx == ".wfm")
            {
                WfmWriter.Write(v, filename);
            }
            else if (sfx == ".csv")
            {
                CSVWriter.Write(v, filename);
            }
            else if (sfx == ".txt")
            {
                TxtWriter.Write(v, filename);
            }
            else if (sfx == ".bmp" || sfx == ".png" || sfx == ".jpg")
            {
                // Image suffixes are converted to a WaveformDB and sent to the IWaveformDB
                // overload, which has no image branch, so they end in its "Unsupported file
                // extension" exception.
                IWaveformDB wfmdb = new WaveformDB();
                WaveformDB.ToWaveformDB(ref wfmdb, v);
                Write(wfmdb, filename);
            }
            else
            {
                String msg = "Unsupported file extension";
                throw new ArgumentException(msg, "filename");
            }
        }

        /// <summary>
        /// Writes an <see cref="IWaveformDB"/> object in a recognized binary format.
        /// </summary>
        /// <param name="wfmdb">the source <see cref="IWaveformDB"/> object</param>
        /// <param name="filename">the path of the file where the waveform 
        /// will be stored</param>
        /// <exception cref="ArgumentException">if the filename doesn't have a recognized file suffix
        /// or if wfmdb or filename are null.</exception>
        public static void Write(IWaveformDB wfmdb, string filename)
        {

            // Default display settings: intensity 75, TEMPERATURE palette and an empty comment.
            Write(wfmdb, filename, 75, ColorPalette.TEMPERATURE, "");
        }

        /// <summary>
        /// Writes a <see cref="IWaveformDB"/> object as
        /// a file in a recognized format.
        /// </summary>
        /// <param name="wfmdb">the source <see cref="IWaveformDB"/> object</param>
        /// <param name="filename">the path of the file where the waveform
        /// will be stored</param>
        /// <param name="intensity">the display intensity</param>
        /// <param name="palette">the color palette</param>
        /// <param name="comment">a comment string</param>
        /// <exception cref="ArgumentException">if the filename doesn't have a recognized
        /// extension or if wfmdb or filename are null.</exception>
        public static void Write(IWaveformDB wfmdb, string filename,
            double intensity, ColorPalette palette, string comment)
        {
            // Check for invalid inputs
            if (wfmdb == null)
            {
                String msg = "Argument must not be null";
                throw new ArgumentException(msg, "wfmdb");
            }
            if (filename == null)
            {
                String msg = "Argument must not be null";
                throw new ArgumentException(msg, "filename");
            }
            // get the extension and convert to lower case...use that
            String ext = Path.GetExtension(filename);
            String sfx = "";
            if (ext != null)
            {
                sfx = ext.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            }
            // intensity, palette and comment are not passed to any of the writers below, so they
            // have no effect on the written file.
            if (sfx == ".wfm")
            {
                WfmWriter.Write(wfmdb, filename);
            }
            else if (sfx == ".csv")
            {
                CSVWriter.Write(wfmdb, filename);
            }
            else if (sfx == ".txt")
            {
                TxtWriter.Write(wfmdb, filename);
            }
            else
            {
                String msg = "Unsupported file extension";
                throw new ArgumentException(msg, "filename");
            }
        }

        /// <summary>
        /// Writes an <see cref="INormalizedVector"/> object to
        /// a stream
        /// </summary>
        /// <param name="v">the source <see cref="INormalizedVector"/> object</param>
        /// <param name="stream">the FileStream to write to</param>
        /// <param name="type">what format of data to write</param>
        public static void Write(INormalizedVector v, FileStream stream, TextFileType type)
        {
            // The StreamWriter is neither closed nor disposed here; the nested writer flushes it,
            // and the stream stays owned and open for the caller.
            TextWriter tw = new StreamWriter(stream);
            Write(v, tw, type);
        }

        /// <summary>
        /// Writes an <see cref="INormalizedVector"/> object to
        /// a stream
        /// </summary>
        /// <param name="v">the source <see cref="INormalizedVector"/> object</param>
        /// <param name="stream">the MemoryStream to write to</param>
        /// <param name="type">what format of data to write</param>
        public static void Write(INormalizedVector v, MemoryStream stream, TextFileType type)
        {
            TextWriter tw = new StreamWriter(stream);
            Write(v, tw, type);
        }

        /// <summary>
        /// Writes an <see cref="INormalizedVector"/> object to
        /// a stream
        /// </summary>
        /// <param name="v">the source <see cref="INormalizedVector"/> object</param>
        /// <param name="tw">the TextWriter to write to</param>
        /// <param name="type">what format of data to write</param>
        public static void Write(INormalizedVector v, TextWriter tw, TextFileType type)
        {
            // Any TextFileType value outside the four cases writes nothing and raises no error.
            switch (type)
            {
                case TextFileType.PSPLCSV:
                    CSVWriter.WritePSPL(tw, v);
                    break;
                case TextFileType.VSPLCSV:
                    CSVWriter.WriteVSPL(tw, v);
                    break;
                case TextFileType.PSPLTXT:
                    TxtWriter.WritePSPL(tw, v);
                    break;
                case TextFileType.VSPLTXT:
                    TxtWriter.WriteVSPL(tw, v);
                    break;
            }
        }

        /// <summary>
        /// PSPL variants write the four-line header layout; VSPL variants write only time/value
        /// pairs.
        /// </summary>
        public enum TextFileType
        {
            PSPLCSV = 0,
            VSPLCSV = 1,
            PSPLTXT = 2,
            VSPLTXT = 3
        };

    }
}
