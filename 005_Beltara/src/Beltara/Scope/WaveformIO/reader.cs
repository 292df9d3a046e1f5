using System;
using System.IO;


namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// static class providing an general static method for reading
    /// IWaveformDB and IVectors from
    /// files. This class automatically determines the File Type.
    /// </summary>
    /// <remarks>
    /// The static <see cref="Writer"/>class is the complement of this class.
    /// 
    /// The reader class provides the following static methods:
    /// <list type="bullet">
    /// <item><term>Identify</term><description>Attempts to identify the type of a file.</description></item>
    /// <item><term>Read</term><description>Reads a file of unknown type and returns the value.
    /// Value assigned to the calling function.  Returned object should be type-checked
    /// before usage.</description></item>
    /// <item><term>Read(ref INormalizedVector v, string filename)</term><description>Reads a file into an INormalizedVector.
    /// If the path references a non-Vector file type, this method will throw an exception.</description></item>
    /// <item><term>Read(ref IWaveformDB w, string filename)</term><description>Reads a file into an IWaveformDB.</description></item>
    /// </list>
    /// </remarks>
    public sealed class Reader
    {

        /// <summary>
        /// Private constructor: only static members.
        /// </summary>
        private Reader() { }

        /// <summary>
        /// Identifies the file type of the given filename based on the contents
        /// of the file.
        /// </summary>
        /// <param name="filename">the filename to check</param>
        /// <returns>the file type identifier</returns>
        public static FileType Identify(string filename)
        {
            if (WfmReader.IsValidVectorFile(filename))
            {
                return FileType.Vector;
            }
            else if (WfmReader.IsValidWfmDBFile(filename) || CSVReader.IsValidWfmDBFile(filename))
            {
                return FileType.WfmDb;
            }
            else if (ISFReader.IsValidFile(filename) || CSVReader.IsValidFile(filename))
            {
                return FileType.Vector;
            }
            else
            {
                return FileType.Unknown;
            }
        }

        /// <summary>
        /// Read a waveform of unknown type from a file.
        /// </summary>
        /// <param name="filename">the waveform file to read</param>
        /// <returns>either an INormalizedVector, an IWaveformDB, or null 
        /// if the file is of an unknown type</returns>
        public static object Read(string filename)
        {
            // Type comes from file content, but the concrete reader is then chosen by extension in
            // ReadVector.
            FileType ft = Identify(filename);
            switch (ft)
            {
                case FileType.WfmDb:
                    return ReadWfmDB(filename);
                case FileType.Vector:
                    return ReadVector(filename);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Read a waveform from a file, filling in the provided
        /// INormalizedVector.
        /// </summary>
        /// <param name="v">the INormalizedVector to have values 
        /// read from the file </param>
        /// <param name="filename">the file to read</param> 
        public static void Read(ref INormalizedVector v, string filename)
        {
            // v is not reassigned despite being passed by ref; the existing object is filled in
            // place.
            FileType ft = Identify(filename);
            switch (ft)
            {
                case FileType.Vector:
                    ReadVector(v, filename);
                    break;
                default:
                    String msg = "file is not compatiable with INormalizedVector";
                    throw new ArgumentException(msg);
            }
        }

        /// <summary>
        /// Read a waveform from a file, assigning to the given IWaveformDB
        /// </summary>
        /// <param name="w">an IWaveformDB to be assigned values read from the file</param>
        /// <param name="filename">the file to be read</param> 

        public static void Read(ref IWaveformDB w, string filename)
        {
            FileType ft = Identify(filename);
            if (ft == FileType.WfmDb)
            {

                // Check for invalid input
                if (filename == null)
                {
                    throw new ArgumentNullException();
                }

                // get the extension and convert to lower case...use that
                String ext = Path.GetExtension(filename);
                String sfx = "";
                if (ext != null)
                {
                    sfx = ext.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                }


                if (sfx == ".wfm")
                {
                    WfmReader.ReadWfmDB(w, filename);
                }
                else if (sfx == ".csv")
                {
                    CSVReader.ReadWfmDB(w, filename);
                }
                else
                {
                    String msg = "unrecognized file suffix";
                    throw new ArgumentException(msg);
                }
            }
            else
            {
                String msg = "file is not compatiable with IWaveformDB";
                throw new ArgumentException(msg);
            }
        }



        /// <summary>
        /// Reads an IWaveformDB from the given fileame.
        /// </summary>
        /// <param name="filename">the name of the file to read</param>
        /// <returns>an IWaveformDB containing the waveform data</returns>
        /// <exception cref="ArgumentNullException">if fileName is null</exception>
        private static IWaveformDB ReadWfmDB(string filename)
        {
            // Starts as an empty 0 x 0 database, which is returned unchanged if the suffix is
            // neither .wfm nor .csv.
            IWaveformDB wv = new WaveformDB(0, 0);

            // Check for invalid input
            if (filename == null)
            {
                throw new ArgumentNullException();
            }

            // get the extension and convert to lower case...use that
            String ext = Path.GetExtension(filename);
            String sfx = "";
            if (ext != null)
            {
                sfx = ext.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            }

            if (sfx == ".wfm")
            {
                WfmReader.ReadWfmDB(wv, filename);
            }
            else if (sfx == ".csv")
            {
                CSVReader.ReadWfmDB(wv, filename);
            }
            return wv;
        }

        /// <summary>
        /// Reads an IVector from the given fileame.
        /// </summary>
        /// <param name="filename">the file to be read</param>
        /// <returns>an IVector containing the waveform data</returns>
        /// <exception cref="ArgumentNullException">if fileName is null</exception>
        private static INormalizedVector ReadVector(string filename)
        {
            NormalizedVector v = new NormalizedVector();
            ReadVector(v, filename);
            return v;
        }

        /// <summary>
        /// Reads an IVector from given the fileame.
        /// </summary>
        /// <param name="v">the INormalizedVector in which to store the data</param>
        /// <param name="filename">the file to be read</param>
        /// <exception cref="ArgumentNullException">if fileName is null</exception>
        private static void ReadVector(INormalizedVector v, string filename)
        {
            // Check for invalid input
            if (filename == null)
            {
                throw new ArgumentNullException();
            }

            // get the extension and convert to lower case...use that
            String ext = Path.GetExtension(filename);
            String sfx = "";
            if (ext != null)
            {
                sfx = ext.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            }

            // .isf is only accepted for vectors; the database readers do not handle it.
            if (sfx == ".isf")
            {
                ISFReader.Read(v, filename);
            }
            else if (sfx == ".wfm")
            {
                WfmReader.Read(v, filename);
            }
            else if (sfx == ".csv")        
            {
                CSVReader.Read(v, filename);
            }
            else
            {
                String msg = "unrecognized file suffix";
                throw new ArgumentException(msg);

            }
        }
    }
}
