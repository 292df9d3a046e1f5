/*
 * Loads waveform samples from comma-separated text files that come in several layouts. Type looks
 * only at the first line to pick a layout, and Read passes the file to the matching reader, which
 * fills an INormalizedVector with samples, a horizontal spacing and a ZeroIndex (the sample index
 * that falls at time zero). ReadWfmDB is separate: it fills a two-dimensional IWaveformDB from the
 * "total rows" layout, which Read does not handle. Every reader walks the lines in order and uses
 * the line number to decide what each line holds, so header rows must sit in fixed positions. Each
 * filename-based call opens the file itself, so Read opens it at least twice: once in Type and
 * again to parse.
 */
using System;
using System.IO;
using System.Globalization;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Every member is static; each filename-based method opens and disposes its own StreamReader,
    /// so no state carries over between calls.
    /// </summary>
    internal class CSVReader
    {
        #region CSV file types
        /// <summary>
        /// The layouts that Type can report. Read handles four of them; PSPLDPO goes only to
        /// ReadWfmDB, and Unknown means the first line matched no rule.
        /// </summary>
        public enum BeltaraCSVType
        {
            VSPL2K,
            VSPL4K,
            PSPL,
            TimeValue,
            PSPLDPO,
            Unknown,
        }
        #endregion

        #region IsValidFile
        /// <summary>
        /// Default constructor--prevent creation of static reader class
        /// </summary>
        private CSVReader()
        {
        }

        /// <summary>
        /// Opens the file through Type, so a missing or unreadable file throws instead of returning
        /// false.
        /// </summary>
        public static bool IsValidFile(string filename)
        {
            return (Type(filename) != CSVReader.BeltaraCSVType.Unknown);
        }

        /// <summary>
        /// True only for the layout headed "total rows", the one ReadWfmDB reads.
        /// </summary>
        public static bool IsValidWfmDBFile(string filename)
        {
            return (Type(filename) == CSVReader.BeltaraCSVType.PSPLDPO);
        }
        #endregion

        #region File parsing
        /// <summary>
        /// Only the first line decides the result, and its first cell is matched case-insensitively
        /// with or without surrounding double quotes. An empty file, or a first line that matches
        /// no rule, gives Unknown.
        /// </summary>
        public static BeltaraCSVType Type(string filename)
        {
            using (StreamReader sr = new StreamReader(filename))
            {
                string s;
                if ((s = sr.ReadLine()) != null)
                {
                    // Split always returns at least one element, even for an empty line, so
                    // lineparts[0] can be read safely.
                    string[] lineparts = s.Split(',');
                    if (lineparts.Length > 0)
                    {
                        // The checks run in order: "total rows" gives PSPLDPO; "record length"
                        // gives VSPL2K when the third cell is empty (for example record
                        // length,600,,...) and PSPL otherwise; "model" gives VSPL4K.
                        if (String.Compare(lineparts[0], "\"total rows\"", true, CultureInfo.InvariantCulture) == 0)
                        {
                            return BeltaraCSVType.PSPLDPO;
                        }
                        else if (String.Compare(lineparts[0], "total rows", true, CultureInfo.InvariantCulture) == 0)
                        {
                            return BeltaraCSVType.PSPLDPO;
                        }
                        else if (String.Compare(lineparts[0], "\"record length\"", true, CultureInfo.InvariantCulture) == 0)
                        {
                            // Documentation on the different flavors:
                            // filename: 00000.csv
                            // memdepth = 1000 + 12 = 1012

                            // PSPL 
                            // filename: 01887.csv
                            // Header: "record length",1000,""
                            // nlines = memdepth = 1000
 
                            // vSPL 2K
                            // filename: 01912.csv
                            // Header: "record length",600
                            // nlines = memdepth - 2 = 598
 
                            // vSPL 4K
                            // filename: 01983.csv
                            // Header: "model","mso5204"
                            // nlines = memdepth - 12 + 2 = 1000

                            if (String.Compare(lineparts[2], "", true, CultureInfo.InvariantCulture) == 0)
                                return BeltaraCSVType.VSPL2K;
                            else
                                return BeltaraCSVType.PSPL;
                        }
                        else if (String.Compare(lineparts[0], "record length", true, CultureInfo.InvariantCulture) == 0)
                        {
                            // same as above
                            if (String.Compare(lineparts[2], "", true, CultureInfo.InvariantCulture) == 0)
                                return BeltaraCSVType.VSPL2K;
                            else
                                return BeltaraCSVType.PSPL;
                        }
                        else if (String.Compare(lineparts[0], "model", true, CultureInfo.InvariantCulture) == 0)
                        {
                            return BeltaraCSVType.VSPL4K;
                        }
                        else if (String.Compare(lineparts[0], "\"model\"", true, CultureInfo.InvariantCulture) == 0)
                        {
                            return BeltaraCSVType.VSPL4K;
                        }
                        else if (lineparts.Length >= 2 && Double.TryParse(lineparts[0], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out double temp) && Double.TryParse(lineparts[1], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out temp))
                        {
                            // A first line whose first two cells both parse as numbers is taken as
                            // plain time,value data. For example, "-0.001,0.25" gives TimeValue.
                            return BeltaraCSVType.TimeValue;
                        }
                    }
                }
            }
            return BeltaraCSVType.Unknown;
        }
        #endregion

        #region Read Waveform Database format files
        public static void ReadWfmDB(IWaveformDB wfmdb, string filename)
        {
            using (StreamReader sr = new StreamReader(filename))
            {
                try
                {
                    string s;
                    long cnt1 = 1; long numVect = 0; long numSamp = 0;
                    double vscale = 0;
                    double hscale = 0;
                    double vspace = 0;
                    while ((s = sr.ReadLine()) != null)
                    {
                        string[] lineparts = s.Split(',');
                        switch (cnt1)
                        {
                            case 1: // Lines 1-11 carry header information.
                                {
                                    numVect = wfmdb.Vertical.Count = long.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                    numSamp = wfmdb.Horizontal.Count = lineparts.Length - 2;
                                }
                                break;
                            case 2:
                                {
                                    double temp_zept2 = double.Parse(lineparts[1], CultureInfo.InvariantCulture); // ch1 zero and position
                                }
                                break;
                            case 3:
                                {
                                    vscale = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                }
                                break;
                            case 4:
                                {
                                    numSamp = long.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                    wfmdb.Horizontal.Count = numSamp;
                                }
                                break;
                            case 5:
                                {
                                    double temp_vzero = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                }
                                break;
                            case 6:
                                {
                                    hscale = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                }
                                break;
                            case 7:
                                {
                                    double temp_ypos = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                }
                                break;
                            case 8:
                                {
                                    wfmdb.Horizontal.Offset = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                }
                                break;
                            case 9:
                                {
                                    vspace = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                    wfmdb.Vertical.Spacing = vscale;
                                    wfmdb.Vertical.Units = "V";
                                    wfmdb.Horizontal.Spacing = hscale;
                                    wfmdb.Horizontal.Units = "s";
                                }
                                break;
                            case 10:
                                {
                                    if (lineparts[1].Length > 0)
                                        wfmdb.Vertical.Units = lineparts[1];
                                }
                                break;
                            case 11:
                                {
                                    if (lineparts[1].Length > 0)
                                        wfmdb.Horizontal.Units = lineparts[1];
                                }
                                break;

                        }

                        // Rows are stored only while cnt1 <= numVect, so lines past the rows named
                        // by the header are skipped. Cells beyond numSamp are skipped.
                        if(cnt1 <= numVect)
                        {
                            // Cells are parsed as ulong, so a negative or fractional sample fails
                            // the whole read.
                            for (int ii=2; ii< lineparts.Length; ii++)
                            {
                                if(ii-2<numSamp)
                                    wfmdb[cnt1 - 1, ii - 2] = ulong.Parse(lineparts[ii], CultureInfo.InvariantCulture);
                            }                            
                        }

                        // Advanced after the row store, so the header switch and the row index
                        // both use the same 1-based line number.
                        cnt1++;

                    }
                }
                catch
                {
                    // Any exception inside the loop is reported as an ArgumentException on
                    // filename. This includes exceptions from the wfmdb setters and from a missing
                    // cell 1.
                    throw new ArgumentException("File is not a recognized Zalrotor Scope CSV file", "filename");
                }
            }
        }
        #endregion

        #region Read lists of ASCII values
        /// <summary>
        /// Reads one number per line. The file is read twice: once by LineCount to size the array,
        /// then again to parse.
        /// </summary>
        public static double[] ReadDouble(string filename)
        {
            int cnt = 0;
            // The array is sized from a first pass over the file. If the file has more lines on
            // the second pass, the extra lines are parsed but dropped.
            double[] data = new double[LineCount(filename)];
            using (StreamReader sr = new StreamReader(filename))
            {
                string s;
                while ((s = sr.ReadLine()) != null)
                {
                    // A line that is not a single number throws FormatException to the caller;
                    // this method has no catch.
                    double d = double.Parse(s, CultureInfo.InvariantCulture);
                    if (cnt < data.Length)
                        data[cnt++] = d;
                }
                // Trims the array to the values actually stored, so a file that got shorter
                // between the two passes does not leave trailing zeros. An empty file gives an
                // empty array.
                Array.Resize(ref data, cnt);
            }
            return data;
        }
        #endregion

        #region Read files with Time,value pairs
        /// <summary>
        /// Returns null only when Read reports false, which happens for layouts Read does not
        /// handle. Errors inside a reader throw instead.
        /// </summary>
        public static INormalizedVector Read(string filename)
        {
            // Zalrotor CSV file formats
            NormalizedVector vector = new NormalizedVector();
            return (Read(vector, filename) ? vector : null);
        }
        /// <summary>
        /// Every reader either returns true or throws, so false here means only PSPLDPO or Unknown.
        /// </summary>
        public static bool Read(INormalizedVector v, string filename)
        {
            switch (Type(filename))
            {
                case BeltaraCSVType.TimeValue:
                    return ReadTimeValue(v, filename);
                case BeltaraCSVType.PSPL:
                    return ReadPSPL(v, filename);
                case BeltaraCSVType.VSPL2K:
                    return Read2K(v, filename);
                case BeltaraCSVType.VSPL4K:
                    return Read4K(v, filename);
            }
            return false;
        }
        #endregion

        #region TimeValue
        /// <summary>
        /// Counts lines as ReadLine sees them, so a final line with no newline still counts. An
        /// empty file counts 0.
        /// </summary>
        internal static long LineCount(string filename)
        {
            long cnt = 0;
            using (StreamReader sr = new StreamReader(filename))
            {
                while (sr.ReadLine() != null)
                    cnt++;
            }
            return cnt;
        }
        /// <summary>
        /// Expects time,value on every line. The spacing and zero point come from the first two
        /// times only, and later times are parsed but not checked against that spacing.
        /// </summary>
        internal static bool ReadTimeValue(INormalizedVector v, string filename)
        {
            v.Horizontal.Spacing = 1.0;
            v.Horizontal.ZeroIndex = 0.0;

            // Sets one sample slot for each line before parsing, so a line whose value is skipped
            // leaves its slot at whatever the vector holds by default.
            v.Count = LineCount(filename);

            double temp = 0;
            double holdtime = 0;
            using (StreamReader sr = new StreamReader(filename))
            {
                try
                {
                    string s;
                    long line = 1L;
                    while ((s = sr.ReadLine()) != null)
                    {
                        string[] lineparts = s.Split(',');
                        // The time cell is parsed on every line, so a non-numeric time anywhere
                        // fails the read, even on lines whose time is not otherwise used.
                        temp = double.Parse(lineparts[0], CultureInfo.InvariantCulture);
                        switch (line)
                        {
                            case 1:
                                {
                                    v[line - 1L] = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                }
                                break;
                            case 2:
                                {
                                    // For example, times -0.002 and -0.001 give spacing 0.001 and
                                    // ZeroIndex 0.002 / 0.001 = 2, so sample 2 is at time zero.
                                    // Equal times give spacing 0, and ZeroIndex becomes an
                                    // infinity or NaN.
                                    v.Horizontal.Spacing = temp - holdtime;
                                    v.Horizontal.ZeroIndex = -holdtime / v.Horizontal.Spacing;

                                    v[line - 1L] = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                }
                                break;
                            default:
                                {
                                    if ((lineparts.Length >= 2) && (lineparts[1].Length > 0))
                                        v[line - 1L] = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                }
                                break;
                        }

                        holdtime = temp;
                        line++;
                    }
                }
                catch
                {
                    // Replaces any parse or index error with an ArgumentException on filename.
                    throw new ArgumentException("File is not a recognized Zalrotor Scope CSV file", "filename");
                }
            }
            return true;
        }
        #endregion

        #region PSPL
        public static bool ReadPSPL(INormalizedVector v, StreamReader sr)
        {
            long reclength = 0;
            double horzSc = 1.0;
            v.Horizontal.Spacing = horzSc;
            v.Horizontal.ZeroIndex = 0.0;
            try
            {
                string s;
                long line = 1L;
                while ((s = sr.ReadLine()) != null)
                {
                    string[] lineparts = s.Split(',');
                    switch (line)
                    {
                        case 1:
                            {
                                // A wrong first label throws inside the try block, so the caller
                                // receives the generic ArgumentException from the catch, not this
                                // message.
                                if ((lineparts == null) || (lineparts.Length <= 0) || ((lineparts[0].ToLower() != "\"record length\"") && (lineparts[0].ToLower() != "record length")))
                                    throw new ArgumentException("File of incorrect type", "filename");
                                // The record length is parsed as a double and then truncated, so
                                // "1000.0" gives 1000 and "999.9" gives 999.
                                reclength = (long)double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                v.Count = reclength;
                                v[line - 1L] = double.Parse(lineparts[4], CultureInfo.InvariantCulture);
                            }
                            break;
                        case 2:
                            {
                                // time base is in seconds
                                horzSc = v.Horizontal.Spacing = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                v[line - 1L] = double.Parse(lineparts[4], CultureInfo.InvariantCulture);
                            }
                            break;
                        case 3:
                            {
                                // zero in seconds
                                v.Horizontal.ZeroIndex = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                v[line - 1L] = double.Parse(lineparts[4], CultureInfo.InvariantCulture);
                            }
                            break;
                        case 4:
                            {
                                // time in seconds
                                v.Horizontal.ZeroIndex -= double.Parse(lineparts[1], CultureInfo.InvariantCulture)/horzSc;
                                v[line - 1L] = double.Parse(lineparts[4], CultureInfo.InvariantCulture);
                            }
                            break;
                        default:
                            {
                                if ((line - 1) < reclength)
                                    v[line - 1] = double.Parse(lineparts[4], CultureInfo.InvariantCulture);
                            }
                            break;
                    }
                    line++;
                }
            }
            catch
            {
				throw new ArgumentException("File is not a recognized Zalrotor scope CSV file", "filename");
            }
            // This check is outside the try block, so it throws directly. An empty stream leaves
            // reclength at 0, so the check passes only if the vector's count was already 0.
            if (v.Count != reclength)
            {
				throw new ArgumentException("File is not a recognized Zalrotor scope CSV file", "filename");
            }
            return true;
        }
        /// <summary>
        /// Owns the StreamReader and disposes it once the stream overload returns or throws.
        /// </summary>
        internal static bool ReadPSPL(INormalizedVector v, string filename)
        {
            using (StreamReader sr = new StreamReader(filename))
            {
                return ReadPSPL(v, sr);
            }
        }
        #endregion

        #region 2000
        /// <summary>
        /// Owns the reader and returns a new vector, or null if the stream overload returns false.
        /// </summary>
        internal static INormalizedVector Read2K(string filename)
        {
            using (StreamReader sr = new StreamReader(filename))
            {
                return Read2K(sr);
            }
        }
        #region StreamReader - Read2K
        public static INormalizedVector Read2K(StreamReader sr)
        {
            NormalizedVector v = new NormalizedVector();
            return (Read2K(v, sr) ? v : null);
        }
        public static bool Read2K(INormalizedVector v, string filename)
        {
            using (StreamReader sr = new StreamReader(filename))
            {
                return Read2K(v, sr);
            }
        }
        public static bool Read2K(INormalizedVector v, StreamReader sr)
        {
            long reclength = 0;
            v.Horizontal.Spacing = 1.0;
            v.Horizontal.ZeroIndex = 0.0;

            try
            {
                string s;
                long line = 1L;
                while ((s = sr.ReadLine()) != null)
                {
                    string[] lineparts = s.Split(',');
                    switch (line)
                    {
                        case 1:
                            {
                                if ((lineparts == null) || (lineparts.Length <= 0) || ((lineparts[0].ToLower() != "\"record length\"") && (lineparts[0].ToLower() != "record length")))
                                    throw new ArgumentException("File of incorrect type", "filename");
                                reclength = (long)double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                v.Count = reclength;
                                v[line - 1L] = double.Parse(lineparts[4], CultureInfo.InvariantCulture);
                            }
                            break;
                        case 2:
                            {
                                v.Horizontal.Spacing = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                v[line - 1L] = double.Parse(lineparts[4], CultureInfo.InvariantCulture);
                            }
                            break;
                        case 3:
                            {
                                v.Horizontal.ZeroIndex = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                v[line - 1L] = double.Parse(lineparts[4], CultureInfo.InvariantCulture);
                            }
                            break;
                        // Lines from 4 onward store only their cell 4 sample, up to the record
                        // length.
                        default:
                            {
                                if ((line - 1) < reclength)
                                    v[line - 1] = double.Parse(lineparts[4], CultureInfo.InvariantCulture);
                            }
                            break;
                    }
                    line++;
                }
            }
            catch
            {
				throw new ArgumentException("File is not a recognized Zalrotor scope CSV file", "filename");
            }
            if (v.Count != reclength)
            {
				throw new ArgumentException("File is not a recognized Zalrotor scope CSV file", "filename");
            }
            return true;
        }
        #endregion

        #endregion

        #region 4000
        /// <summary>
        /// Owns the StreamReader and disposes it after the stream overload returns a new vector or
        /// null.
        /// </summary>
        internal static INormalizedVector Read4K(string filename)
        {
            using (StreamReader sr = new StreamReader(filename))
            {
                return Read4K(sr);
            }
        }
        internal static bool Read4K(INormalizedVector v, string filename)
        {
            using (StreamReader sr = new StreamReader(filename))
            {
                return Read4K(v, sr);
            }
        }

        #region StreamReader - Read4K
        /// <summary>
        /// Returns null only if the bool overload returns false; that overload returns true or
        /// throws.
        /// </summary>
        public static INormalizedVector Read4K(StreamReader sr)
        {
            NormalizedVector v = new NormalizedVector();
            return (Read4K(v, sr) ? v : null);
        }
        public static bool Read4K(INormalizedVector v, StreamReader sr)
        {
            long reclength = 0;
            double horzScale = 1.0;
            v.Horizontal.Spacing = horzScale;
            v.Horizontal.ZeroIndex = 0.0;

            double trigTime = 0.0;
            try
            {
                string s;
                long line = 1L;
                while ((s = sr.ReadLine()) != null)
                {
                    string[] lineparts = s.Split(',');

                    switch (line)
                    {
                        case 1:
                            {
                                if ((lineparts == null) || (lineparts.Length <= 0) || ((lineparts[0].ToLower() != "\"model\"") && (lineparts[0].ToLower() != "model")))
                                    throw new ArgumentException("File of incorrect type", "filename");
                            }
                            break;                            
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                            break;
                        case 7: // Horiz scale
                            horzScale = v.Horizontal.Spacing = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                            break;
                        // Truncated to a long, as in the other readers. It sets the slot count and
                        // limits how many data lines are stored.
                        case 8: // Record Length
                            reclength = (long)double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                            v.Count = reclength;
                            break;
                        // Only the first sample's time is used. For example, a time of -0.0002 and
                        // a spacing of 2e-7 give ZeroIndex 1000. Later times are not read.
                        case 15: // first point in file
                            trigTime = double.Parse(lineparts[0], CultureInfo.InvariantCulture);
                            v.Horizontal.ZeroIndex = -trigTime/horzScale;
                            v[line - 15] = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                            break;
                        default:
                            {
                                if ((line - 15) < reclength)
                                {
                                    // A data line with no value cell stores NaN, so the gap stays
                                    // visible and the indexes stay aligned.
                                    if (lineparts.Length >= 2)
                                        v[line - 15] = double.Parse(lineparts[1], CultureInfo.InvariantCulture);
                                    else
                                        v[line - 15] = double.NaN;
                                }
                            }
                            break;
                    }
                    line++;
                }
            }
            catch
            {
				throw new ArgumentException("File is not a recognized Zalrotor scope CSV file", "filename");
            }
            if (v.Count != reclength)
            {
				throw new ArgumentException("File is not a recognized Zalrotor scope CSV file", "filename");
            }
            return true;
        }
        #endregion
        #endregion

    }
}
