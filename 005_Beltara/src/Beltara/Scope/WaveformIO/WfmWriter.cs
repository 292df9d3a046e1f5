/*
 * Serializes waveforms into a binary file made of a fixed-layout header, a curve of samples and a
 * trailing checksum, and provides simple axis and vector types to carry the data. Each
 * stream-based Write emits the header field by field through one BinaryWriter, then the samples,
 * then flushes. It then appends a checksum that WfmReader.CalculateChecksum computes from a
 * BinaryReader over the same stream, so that stream must be readable as well as writable. The
 * filename overloads create or overwrite the file and pass it to the stream overloads. MinMax
 * scans the data, and the vector writer uses the result to derive a vertical scale and offset.
 * NormalizedVector serves samples either from a buffer filled by callers or from a window of a
 * larger record that it loads on demand through an IReadWaveformData reader.
 */
using System;
using System.IO;
using System.Text;

namespace Beltara.Scope.WaveformIO
{
    public class WfmWriter
    {
        /// <summary>
        /// Scans every sample once and returns true with the smallest and largest value; null or
        /// empty input returns false and leaves both NaN. For 2, -1, 5 it gives min -1 and max 5.
        /// Comparisons with NaN are false, so a NaN after the first sample never replaces a bound,
        /// while a NaN first sample leaves both bounds NaN.
        /// </summary>
        public static bool MinMax(INormalizedVector v, ref double min, ref double max)
        {
            min = max = double.NaN; // flag invalid
            if (v != null && v.Count > 0)
            {
                max = min = v[0];
                for (int i = 1; i < v.Count; ++i)
                {
                    double y = v[i];
                    if (max < y)
                        max = y;
                    if (min > y)
                        min = y;
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Same scan over every cell of the grid, with the vertical index first in the indexer. On
        /// null or an empty axis it returns false with min 0 and max ulong.MaxValue.
        /// </summary>
        public static bool MinMax(IWaveformDB v, ref ulong min, ref ulong max)
        {
            min = 0;
            max = ulong.MaxValue; // flag invalid
            if (v != null && v.Horizontal.Count > 0 && v.Vertical.Count > 0)
            {
                max = min = v[0, 0];
                for (int j = 0; j < v.Vertical.Count; ++j)
                {
                    for (int i = 0; i < v.Horizontal.Count; ++i)
                    {
                        ulong y = v[j, i];
                        if (max < y)
                            max = y;
                        if (min > y)
                            min = y;
                    }
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Null arguments throw ArgumentException before any byte is written. The header is built
        /// from the vector's axes and units, and the vertical scale from the range that MinMax
        /// finds.
        /// </summary>
        public static void Write(INormalizedVector v, Stream file)
        {
            if (v == null)
                throw new ArgumentException("Argument must not be null", "v");

            if (file == null)
                throw new ArgumentException("Argument must not be null", "file");

            // Both wrappers share the stream. With ASCII encoding each Write(char) emits exactly
            // one byte, which the fixed-width fields below depend on. Neither wrapper is disposed,
            // so the caller still owns and closes the stream.
            BinaryWriter outfile = new BinaryWriter(file, Encoding.ASCII);
            BinaryReader infile = new BinaryReader(file, Encoding.ASCII);

            //
            // WFM Header
            //
            outfile.Write((ushort)0x0F0F);
            outfile.Write(':');
            outfile.Write('W');
            outfile.Write('F');
            outfile.Write('M');
            outfile.Write('#');
            outfile.Write('0');
            outfile.Write('0');
            outfile.Write('1');
            // Byte count stored in the header: 824 fixed bytes plus 4 per sample, less 11. For
            // 1000 samples this is 4813.
            long number_of_bytes_in_curve_block = (int)(824 + (v.Count * 4)) - 11;
            // One byte holding the rounded-up Log10 of that count; Log10(4813) is about 3.68, so 4
            // is written.
            outfile.Write((byte)
                Math.Ceiling(
                    Math.Log10(number_of_bytes_in_curve_block)));
            // BinaryWriter writes this int and every later number little-endian, at the width of
            // the cast type.
            outfile.Write((int)number_of_bytes_in_curve_block);
            outfile.Write((byte)4);
            //
            // Header Block
            //
            outfile.Write((int)820);          // total bytes in Header Block
            outfile.Write((int)1);            // num WFM in file
            outfile.Write((float)0.0f);       // Vertical Scale Factor
            outfile.Write((double)1.0);       // Horizontal Scale Factor
            outfile.Write((float)0.0f);       // Vertical Offset
            for (int i = 0; i < 32; ++i)      // Max Screen Position
                outfile.Write('\0');
            outfile.Write((uint)0);           // Setup Form
            outfile.Write((ushort)512);       // Wfm Update Specification count
            outfile.Write((uint)0);           // Imp. Updates before setup update
            outfile.Write((uint)1);           // Expl. Dimensions
            outfile.Write((ulong)0);          // Real Point Spacing
            outfile.Write((ulong)0);          // Type of Vertical Acquire
            outfile.Write((int)5);
            outfile.Write((int)0);            // Scaner Test
            for (int i = 0; i < 3; ++i)
                outfile.Write((uint)1);       // X Zero
            outfile.Write((uint)2);           // Number of Horizontal Points
            outfile.Write((ulong)0);          // Disregard Curve Flag
            outfile.Write((uint)1);           // ? Maybe Cal Data Size
            outfile.Write((uint)1);           // ? Probably Unit Block Size
            outfile.Write((uint)1);           // Time Base 1
            outfile.Write((uint)0);           // Time Base 2
            outfile.Write((uint)0);
            outfile.Write((int)0);
            outfile.Write((ulong)0);          // Waveform Configuration
            outfile.Write((double)1.0);       // Hires Factor
            outfile.Write((double)0.0f);
            outfile.Write((uint)0);           // Wfm Update Spec Token
            // Unit strings fill fixed 20-byte fields: each character becomes one byte, units
            // longer than 20 characters are cut, and shorter ones are padded with zero bytes. "V"
            // is written as one letter followed by 19 zeros.
            for (int i = 0; i < 20; ++i)      // Vert Units
                if (i < v.Vertical.Units.Length)
                    outfile.Write(v.Vertical.Units[i]);
                else
                    outfile.Write('\0');

            outfile.Write((double)0.0); 
            outfile.Write((double)0.0);
            outfile.Write((double)1.0);
            outfile.Write((double)0.0);
            outfile.Write((int)4);            // y Data Format (Default FLOAT)
            outfile.Write((int)0);            // y Data Scale
            outfile.Write(float.NaN);         // High Limit
            outfile.Write(float.PositiveInfinity);         // Low Limit
            outfile.Write(float.NegativeInfinity);         // Low Limit
            outfile.Write((int)0);            // Vertical Philips DeflFact
            outfile.Write((int)0);            // Horizontal Philips DeflFact
            // If MinMax fails on an empty vector, offV stays 0 and the else branch writes the
            // fixed 0.1 where vertUnit would go.
            double min = double.NaN;
            double max = double.NaN;
            double off = 0.0;
            double offV = 0.0;
            double vertUnit = 1.0;
            if (MinMax(v, ref min, ref max))
            {
                // Five vertical units span the data range, centred on its midpoint; for min -1 and
                // max 3 this gives off 1, vertUnit 0.8 and offV -1.25. A flat trace has no range,
                // so it takes the empty vector's vertical unit of 0.1, still centred on its value.
                double y_diff = max - min;
                off = (max + min) / 2.0;
                vertUnit = y_diff > 0 ? y_diff / 5.0 : 0.1;
                offV = -off / vertUnit;

                outfile.Write(vertUnit);
            }
            else
                outfile.Write(0.1);
            for (int i = 0; i < 20; ++i)      // Vert Units
                if (i < v.Vertical.Units.Length)
                    outfile.Write(v.Vertical.Units[i]);
                else
                    outfile.Write('\0');
            outfile.Write((double)offV);       // Vertical Offset
            outfile.Write((int)1);
            outfile.Write((double)50.0);      // Trigger Horiz Bar Pos
            outfile.Write((double)0.0);       // DelTime / HorInterval
            outfile.Write((double)0.0);
            outfile.Write((double)0.0);
            outfile.Write((uint)0);           // Trigger Source
            for (int i = 0; i < 20; ++i)      // Trigger source
                outfile.Write('\0');

            outfile.Write((double)0.0);       // reserved for lpBuffer
            outfile.Write((double)0.0);       // Trigger Level
            outfile.Write((double)0.0);
            outfile.Write((double)0.0);

            outfile.Write((int)6);
            outfile.Write((int)6);
            outfile.Write((int)0);
            outfile.Write((int)0);
            outfile.Write((int)0);
            outfile.Write((int)0);
            outfile.Write((int)0);            // State
            outfile.Write((double)0.0);
            for (int i = 0; i < 20; ++i)      // Trigger source
                outfile.Write('\0');
            outfile.Write((double)0.0);
            outfile.Write((int)1);            // s per unit
            outfile.Write((double)50.0);
            outfile.Write((double)0.0);       // Offset
            // Sample spacing, then the time of sample 0. With ZeroIndex 100 and Spacing 1e-6, the
            // second value is -1e-4.
            outfile.Write((double)(v.Horizontal.Spacing));
            outfile.Write((double)(-(v.Horizontal.ZeroIndex * v.Horizontal.Spacing)));
            // The sample count, which together with 4 bytes per float must agree with the byte
            // counts written in the preamble and near the end of the header.
            outfile.Write((uint)(v.Count));
            for (int i = 0; i < 20; ++i)      // Horiz Units
                if (i < v.Horizontal.Units.Length)
                    outfile.Write(v.Horizontal.Units[i]);
                else
                    outfile.Write('\0');

            outfile.Write((double)0.0);       // Acq Offset
            outfile.Write((double)0.0);       // Collection Range
            outfile.Write((double)0.0);       // Filter Frequency
            outfile.Write((double)0.0);
            outfile.Write((int)0);            // Fractional Sample Shift
            // A tenth of the record's time span: 1000 samples at 1e-6 give 1e-4.
            outfile.Write((double)(v.Horizontal.Spacing * v.Count / 10.0));
            for (int i = 0; i < 20; ++i)      // Horiz Units
                if (i < v.Horizontal.Units.Length)
                    outfile.Write(v.Horizontal.Units[i]);
                else
                    outfile.Write('\0');

            outfile.Write((double)0.0);
            outfile.Write((int)1);
            outfile.Write((double)0.0);
            outfile.Write((double)0.0);
            outfile.Write((double)0.0);        
            outfile.Write((double)0.0);        // Trigger Time
            outfile.Write((uint)0);
            for (int i = 0; i < 20; ++i)      // Horiz Units
                if (i < v.Horizontal.Units.Length)
                    outfile.Write(v.Horizontal.Units[i]);
                else
                    outfile.Write('\0');
            outfile.Write((double)0.0);       // reserved for lpBuffer
            outfile.Write((double)0.0);       // Trigger Level
            outfile.Write((double)0.0);
            outfile.Write((double)0.0);
            outfile.Write((int)0);
            outfile.Write((double)0.0);        
            for (int i = 0; i < 20; ++i)      // Trigger source
                outfile.Write('\0');
            outfile.Write((double)0.0);
            outfile.Write((int)1);   // s per unit
            outfile.Write((double)0.0);
            outfile.Write((double)0.0);
            outfile.Write((uint)1);
            outfile.Write((int)1);
            outfile.Write((int)0);  // State
            outfile.Write((uint)0); //Digital Sample rate
            outfile.Write((int)3);  // Trigger Type
            outfile.Write((int)3);  // Trigger Polarity
            outfile.Write((uint)0);
            outfile.Write((double)0.0);
            outfile.Write((double)0.0);
            outfile.Write((int)0);  // Trigger Polarity
            outfile.Write((uint)162);
            outfile.Write((int)0);
            outfile.Write((short)0);
            outfile.Write((uint)0);
            outfile.Write((uint)0);
            // All three fields hold the curve's byte length at 4 bytes per sample; 1000 samples
            // give 4000.
            outfile.Write((uint)(v.Count) * 4);
            outfile.Write((uint)(v.Count) * 4);
            outfile.Write((uint)(v.Count) * 4);

            // Samples are narrowed from double to float, so digits beyond single precision are
            // dropped and values outside the float range become infinities.
            for (int i = 0; i < v.Count; ++i)
                outfile.Write((float)(v[i]));

            // The flush pushes every buffered byte into the stream before the checksum reader uses
            // it. The checksum call is given the header byte count plus 7 (4820 for 1000 samples);
            // its result is appended after the curve and flushed in turn.
            outfile.Flush();
            outfile.Write(WfmReader.CalculateChecksum(0, (number_of_bytes_in_curve_block + 7), (number_of_bytes_in_curve_block + 7), (infile)));
            outfile.Flush();
        }

        /// <summary>
        /// Does nothing for a null vector. Otherwise it creates or overwrites the file, opened for
        /// both reading and writing as the checksum needs, with a 10000-byte buffer, and closes it
        /// after writing.
        /// </summary>
        public static void Write(INormalizedVector v, string filename)
        {
            if(v == null)
                return; // nothing to save
            FileStream outfile = File.Create(filename, 10000, FileOptions.RandomAccess);
            Write(v, outfile);
            outfile.Close();
            outfile.Dispose();
        }

        /// <summary>
        /// Same as the vector overload, but for a waveform database.
        /// </summary>
        public static void Write(IWaveformDB wfmdb, string filename)
        {
            if (wfmdb == null)
                return; // nothing to save
            FileStream outfile = File.Create(filename, 10000, FileOptions.RandomAccess);
            Write(wfmdb, outfile);
            outfile.Close();
            outfile.Dispose();
        }

        /// <summary>
        /// Writes a two-dimensional grid: header fields in the manner of the vector writer, then
        /// every cell with 8 bytes counted per cell, then the checksum.
        /// </summary>
        public static void Write(IWaveformDB v, FileStream file)
        {
            if (v == null)
                throw new ArgumentException("Argument must not be null", "v");

            if (file == null)
                throw new ArgumentException("Argument must not be null", "file");

            BinaryWriter outfile = new BinaryWriter(file, Encoding.ASCII);
            BinaryReader infile = new BinaryReader(file, Encoding.ASCII);

            ulong min = 0ul;
            ulong max = 0ul;
            WfmWriter.MinMax(v, ref min, ref max);

            //
            // WFM Header
            //
            outfile.Write((ushort)0x0F0F);
            outfile.Write(':');
            outfile.Write('W');
            outfile.Write('F');
            outfile.Write('M');
            outfile.Write('#');
            outfile.Write('0');
            outfile.Write('0');
            outfile.Write('3');
            // Header byte count: 842 fixed bytes plus 8 per cell, less 11. A 100 by 50 grid gives
            // 842 + 40000 - 11 = 40831, and Log10 of that rounds up to 5 for the next byte.
            long number_of_bytes_in_curve_block = (int)(842 + (v.Horizontal.Count * v.Vertical.Count * 8)) - 11;
            outfile.Write((byte)
                Math.Ceiling(
                    Math.Log10((double)number_of_bytes_in_curve_block)));
            outfile.Write((int)number_of_bytes_in_curve_block);
            outfile.Write((byte)8);

            //
            // Header Block
            //
            outfile.Write((int)838);          // total bytes in Header Block
            outfile.Write((int)1);            // num WFM in file
            outfile.Write((float)0.0f);       // Vertical Scale Factor
            outfile.Write((double)1.0);       // Horizontal Scale Factor
            outfile.Write((float)0.0f);       // Vertical Offset
            for (int i = 0; i < 32; ++i)      // Max Screen Position
                outfile.Write('\0');
            outfile.Write((uint)0);           // Setup Form
            outfile.Write((ushort)760);       // Wfm Update Specification count
            outfile.Write((uint)0);           // Imp. Updates before setup update
            outfile.Write((uint)1);           // Expl. Dimensions
            // This field's width follows the type of WriteCount, so changing that type moves every
            // later field.
            outfile.Write(v.WriteCount);
            outfile.Write((ulong)0);          // Type of Vertical Acquire
            outfile.Write((int)1);
            outfile.Write((int)0);            // Scaner Test
            // These three literals have no cast, so each is written as a 4-byte int.
            outfile.Write(1);
            outfile.Write(2);
            outfile.Write(1);
            outfile.Write((uint)3);           // Number of Horizontal Points
            outfile.Write((ulong)0);          // Disregard Curve Flag
            outfile.Write((uint)1);           // ? Maybe Cal Data Size
            outfile.Write((uint)1);           // ? Probably Unit Block Size
            outfile.Write((uint)1);           // Time Base 1
            outfile.Write((uint)0);           // Time Base 2
            outfile.Write((uint)0);
            outfile.Write((ushort)0);
            outfile.Write((int)1);
            outfile.Write((ulong)0);          // Waveform Configuration
            outfile.Write((double)1.0);       // Hires Factor
            outfile.Write((double)0.0f);
            outfile.Write((uint)0);           // Wfm Update Spec Token
            for(int i = 0; i < 20; ++i)      // Vert Units
                if (i < v.Vertical.Units.Length)
                    outfile.Write(v.Vertical.Units[i]);
                else
                    outfile.Write('\0');

            outfile.Write((double)0.0);
            outfile.Write((double)0.0);
            outfile.Write((double)1.0);
            outfile.Write((double)0.0);
            outfile.Write((int)3);            // y Data Format
            outfile.Write((int)0);            // y Data Scale
            outfile.Write(float.NaN);         // High Limit
            outfile.Write(float.PositiveInfinity);         // Low Limit
            outfile.Write(float.NegativeInfinity);         // Low Limit
            outfile.Write((int)0);            // Vertical Philips DeflFact
            outfile.Write((int)0);            // Horizontal Philips DeflFact
            outfile.Write((double)0.0);         
            for (int i = 0; i < 20; ++i)
                outfile.Write('\0');

            outfile.Write((double)0.0);
            outfile.Write((double)1.0);      // Vertical Scale
            outfile.Write((double)0.0);      // Vertical Position
            outfile.Write((double)0.0);      // Vertical Offset
            outfile.Write((double)0.0);
            outfile.Write((double)0.0);       // reserved for lpBuffer
            outfile.Write((uint)0);           // Wfm Update Spec Token
            for (int i = 0; i < 20; ++i)      // Vert Units
                outfile.Write('\0');

            outfile.Write((double)0.0);       // reserved for lpBuffer
            outfile.Write((double)0.0);       // Vertical Position
            outfile.Write((double)0.0);       // Vertical Scale
            outfile.Write((double)0.0);       // Horizontal Position

            outfile.Write((int)9);            // Pt Format
            outfile.Write((int)6);
            outfile.Write((int)0);            // dyn high range
            outfile.Write((int)0);            // dyn low range
            outfile.Write((int)0);            // use variable curve scale
            outfile.Write((int)0);            // 2408 compatibility probe access
            outfile.Write((int)0);            // scale
            outfile.Write((double)0.0);        // acq mode
            for (int i = 0; i < 20; ++i)      // x unit string
                outfile.Write('\0');
            outfile.Write((double)0.0);
            outfile.Write((double)1.0);       // Horizontal Scale
            outfile.Write((double)50.0);
            outfile.Write((double)0.0);       // Offset
            outfile.Write((double)(v.Horizontal.Spacing));
            // Here the horizontal offset comes directly from v.Horizontal.Offset, whereas the
            // vector writer derives it from ZeroIndex and Spacing.
            outfile.Write((double)v.Horizontal.Offset);         // offset
            outfile.Write((uint)(v.Horizontal.Count));
            for (int i = 0; i < 20; ++i)      // Horiz Units
                if (i < v.Horizontal.Units.Length)
                    outfile.Write(v.Horizontal.Units[i]);
                else
                    outfile.Write('\0');

            // Values at the first and last horizontal index; for a 100-column axis these are
            // IndexToValue(0) and IndexToValue(99).
            outfile.Write((double)v.Horizontal.IndexToValue(0));       // Acq Offset
            outfile.Write((double)v.Horizontal.IndexToValue(v.Horizontal.Count-1));       // Collection Range
            outfile.Write((double)v.Horizontal.Spacing);
            outfile.Write((double)0.0);
            outfile.Write((int)1);            // curve in waveformdb
            // A tenth of the horizontal span, computed as in the vector writer.
            outfile.Write((double)(v.Horizontal.Spacing * v.Horizontal.Count / 10.0));
            for (int i = 0; i < 20; ++i)      // Horiz Units
                if (i < v.Horizontal.Units.Length)
                    outfile.Write(v.Horizontal.Units[i]);
                else
                    outfile.Write('\0');

            outfile.Write((double)0.0);       //gpibaddress
            outfile.Write((double)1.0);      //scale
            outfile.Write((double)0.0);
            outfile.Write((double)0.0);

            // These are written without a cast, so their byte widths follow the property types of
            // the vertical axis.
            outfile.Write(v.Vertical.Spacing);
            outfile.Write(v.Vertical.Offset);
            outfile.Write((uint)v.Vertical.Count);
            for (int i = 0; i < 20; ++i)      // Vert Units
                if (i < v.Vertical.Units.Length)
                    outfile.Write(v.Vertical.Units[i]);
                else
                    outfile.Write('\0');

            // Values at the first and last vertical index, matching the horizontal pair above.
            outfile.Write((double)v.Vertical.IndexToValue(0));
            outfile.Write((double)v.Vertical.IndexToValue(v.Vertical.Count -1));
            outfile.Write((double)1.0);        // units
            outfile.Write((double)0.0);        // units
            outfile.Write((int)0);        // Single point method
            // Absolute value of a tenth of the vertical span over Count - 2 steps; 50 bins at
            // spacing -0.02 give |(-0.02 × 48) / 10| = 0.096.
            outfile.Write((double)Math.Abs(v.Vertical.Spacing * (v.Vertical.Count - 2) / 10.0));
            for (int i = 0; i < 20; ++i)      // Vert Units
                if (i < v.Vertical.Units.Length)
                    outfile.Write(v.Vertical.Units[i]);
                else
                    outfile.Write('\0');

            outfile.Write((double)0.0);
            outfile.Write((double)1.0);        // gpibaddr
            outfile.Write((double)0.0);
            outfile.Write((double)0.0);
            outfile.Write((uint)0);
            outfile.Write((int)1);        // units
            outfile.Write((int)0);
            outfile.Write((uint)0);
            outfile.Write((int)1);        // units
            outfile.Write((int)0);
            outfile.Write((uint)0);
            outfile.Write((double)0.0);        // units
            outfile.Write((double)0.0);        // units
            
            outfile.Write((int)0);         // source waveform
            outfile.Write((uint)162);

            outfile.Write((int)0); //unknown
            outfile.Write((ushort)0); 
            outfile.Write((uint)0); //compfflag
            outfile.Write((uint)0); //XZEro32

            // All three fields hold the grid's byte length at 8 bytes per cell; 100 by 50 gives
            // 40000.
            outfile.Write((uint)(v.Horizontal.Count) * (uint)(v.Vertical.Count) * 8);
            outfile.Write((uint)(v.Horizontal.Count) * (uint)(v.Vertical.Count) * 8);
            outfile.Write((uint)(v.Horizontal.Count) * (uint)(v.Vertical.Count) * 8);

            int count = (int)v.Horizontal.Count;
            int vcount = (int)v.Vertical.Count;
            // Cells are written column by column, taking every vertical index for each horizontal
            // index. A 2 by 3 grid therefore goes v[0,0], v[1,0], v[2,0], v[0,1], and so on. The
            // indexer takes the vertical index first, as in MinMax.
            for (int j = 0; j < count; ++j)
            {
                for (int i = 0; i < vcount; ++i)
                    outfile.Write(v[i, j]);
            }
            // Flush before the checksum, for the same reason as in the vector writer.
            outfile.Flush();
            outfile.Write(WfmReader.CalculateChecksum(0, (number_of_bytes_in_curve_block + 7), (number_of_bytes_in_curve_block + 7), (infile)));
            outfile.Flush();
        }
    }

    /// <summary>
    /// Horizontal axis that maps sample indices to values with a linear rule. It stores only
    /// spacing, zero index and units; the other properties are fixed and ignore assignment.
    /// </summary>
    public class NormalizedHorizontal : INormalizedHorizontal
    {
        /// <summary>
        /// Default unit string, written into the 20-byte unit fields unless it is replaced.
        /// </summary>
        private string unit = "S";
        private double xincr;
        private double zeroIndex;

        #region INormalizedHorizontal Members

        public double Spacing
        {
            get
            {
                return xincr;
            }
            set
            {
                xincr = value;
            }
        }

        /// <summary>
        /// Always 0; assignments to it are discarded, as for PostchargeCount below.
        /// </summary>
        public long PrechargeCount
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public long PostchargeCount
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public double ZeroIndex
        {
            get
            {
                return zeroIndex;
            }
            set
            {
                zeroIndex = value;
            }
        }

        /// <summary>
        /// Floor of ZeroIndex: for -2.25 this is -3, and FractionalZeroIndex is 0.75, so the two
        /// always add back to ZeroIndex. Both setters discard the value.
        /// </summary>
        public int IntegerZeroIndex
        {
            get
            {
                return (int)Math.Floor(ZeroIndex);
            }
            set
            {
            }
        }

        public double FractionalZeroIndex
        {
            get
            {
                return ZeroIndex - Math.Floor(ZeroIndex);
            }
            set
            {
            }
        }

        /// <summary>
        /// Value = (index - zeroIndex) × spacing, and ValueToIndex inverts it. With zero index 100
        /// and spacing 0.5, index 104 maps to 2.0 and 2.0 maps back to 104. With spacing 0,
        /// ValueToIndex follows floating-point division and yields infinity or NaN.
        /// </summary>
        public double IndexToValue(double index)
        {
            return (index - zeroIndex) * xincr;
        }

        public double ValueToIndex(double hv)
        {
            return (hv / xincr) + zeroIndex;
        }

        public string Units
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Vertical axis with settable units, "V" by default. Position and Offset always read 0 and
    /// Increment reads 1; their setters discard the value.
    /// </summary>
    public class NormalizedVertical : INormalizedVertical
    {
        private string unit = "V";

        #region INormalizedVertical Members

        public string Units
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
            }
        }

        #endregion

        #region INormalizedVertical Additional Members
        public double Position
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public double Offset
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public double Increment
        {
            get
            {
                return 1;
            }
            set
            {
            }
        }
        #endregion
    }

    /// <summary>
    /// Sample vector whose values live in m_data, a window of m_chunk samples starting at absolute
    /// index m_position. It is filled either directly through the indexer setter or, once
    /// ReadVector is set, in chunks read on demand from that reader; the two modes exclude each
    /// other.
    /// </summary>
    public class NormalizedVector : INormalizedVector, System.IDisposable
    {
        #region INormalizedVector Members
        public NormalizedVector()
        {
        }

        /// <summary>
        /// Wraps the array without copying; count and window both equal its length, and the
        /// window already holds the data.
        /// </summary>
        public NormalizedVector(double[] values)
        {
            m_data = values;
            m_count = values.Length;
            m_chunk = values.Length;
            m_position = 0;
        }

        /// <summary>
        /// Write-only. Setting it switches the vector to on-demand loading, and Dispose later
        /// disposes this reader.
        /// </summary>
        public IReadWaveformData ReadVector
        {
            set { readData = value; }
        }

        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }

        public INormalizedVertical Vertical
        {
            get
            {
                return vert;
            }
        }

        public INormalizedHorizontal Horizontal
        {
            get
            {
                return horiz;
            }
        }

        public long Count
        {
            get
            {
                return m_count;
            }

            // The buffer is resized to the smaller of the count and ChunkSize, keeping existing
            // values up to that length, and the window is marked unloaded so the next read reloads
            // it. With 50 million samples and the default chunk size, the buffer holds 20 million.
            set
            {
                m_count = (int)value;
                m_chunk = Math.Min((int)value, ChunkSize);
                Array.Resize<double>(ref m_data, m_chunk);
                m_position = -1;
                m_lastGet = -1;
            }
        }

        public double this[long index]
        {
            get
            {
                long absoluteIndex = index;
                // Out-of-window reads pull a chunk from ReadVector, so ReadVector must be set
                // before data is read unless the array constructor or the setter filled the whole
                // buffer.
                index = Reposition((int)index, GetRepositionHint(index));
                // The absolute index is kept so the next read can detect forward or backward
                // stepping.
                m_lastGet = absoluteIndex;
                return m_data[index];
            }

            set
            {
                // Without a ReadVector object the buffer holds the whole vector, as the text
                // readers fill it; with one, the data comes from the reader only.
                if (readData != null)
                    throw new InvalidOperationException("not supported - class uses ReadVector object instead");
                // The index is used as a direct buffer position, so direct writes can only reach
                // indices below the buffer length. Setting m_position to 0 marks the buffer as a
                // window starting at 0, so later in-range reads skip the reader.
                m_data[index] = value;
                m_position = 0;
            }
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the public indexer.
        /// </summary>
        double INormalizedVector.this[long index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = value;
            }
        }

        /// <summary>
        /// Restores a full ChunkSize buffer and an unloaded window holding no samples.
        /// </summary>
        public void Clear()
        {
            Array.Resize<double>(ref m_data, ChunkSize);
            m_count = 0;
            m_position = -1;
            m_chunk = ChunkSize;
            m_lastGet = -1;
        }

        public double XIncr
        {
            get
            {
                return horiz.Spacing;
            }
            set
            {
                horiz.Spacing = value;
            }
        }

        public double ZeroIndex
        {
            get
            {
                return horiz.ZeroIndex;
            }
            set
            {
                horiz.ZeroIndex = value;
            }
        }

        /// <summary>
        /// Changes the chunk size used by the next Count assignment or Clear; the current buffer
        /// and window stay as they are.
        /// </summary>
        public int WindowSize
        {
            get
            {
                return ChunkSize;
            }

            set
            {
                ChunkSize = value;
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes only the reader; the buffer is left to the garbage collector.
        /// </summary>
        public void Dispose()
        {
            if (readData != null)
                readData.Dispose();
        }

        #endregion

        #region implementation
        private enum RepositionHint { Beginning, End, Mid };

        private NormalizedHorizontal horiz = new NormalizedHorizontal();
        private NormalizedVertical vert = new NormalizedVertical();
        private int ChunkSize = 20000000; // Must be big if we are going to do analysis processing first on waveforms
        /// <summary>
        /// Buffer for the current window; its indices are relative to m_position.
        /// </summary>
        private double[] m_data;
        /// <summary>
        /// Number of samples the window can hold, never more than ChunkSize when set through Count
        /// or Clear.
        /// </summary>
        private int m_chunk;
        private int m_count;
        private string sourceName = "";
        /// <summary>
        /// Absolute index of the window's first sample; -1 means nothing is loaded.
        /// </summary>
        private int m_position = -1;
        private IReadWaveformData readData;
        /// <summary>
        /// Absolute index of the last read, reset to -1 by Count and Clear; GetRepositionHint
        /// compares against it.
        /// </summary>
        private long m_lastGet;

        /// <summary>
        /// A read one past the previous index counts as forward stepping, one before it as backward
        /// stepping, and anything else as a jump.
        /// </summary>
        private RepositionHint GetRepositionHint(long index)
        {
            if (index == m_lastGet + 1)
                return RepositionHint.Beginning;
            else if (index == m_lastGet - 1)
                return RepositionHint.End;
            else
                return RepositionHint.Mid;
        }

        /// <summary>
        /// Returns absIndex minus the window start, first loading a new window through readData if
        /// absIndex lies outside the current one. Forward stepping starts the window at the index,
        /// backward stepping ends it there, and a jump centres it. With a 1000-sample window, a
        /// jump to 5000 loads 4500 to 5499, and a backward step to 5000 loads 4001 to 5000.
        /// </summary>
        private int Reposition(int absIndex, RepositionHint hint)
        {
            // Outside the window, the window is reloaded. The first load starts at 0 when the index
            // lies in the first window.
            if (m_position < 0 || absIndex < m_position || absIndex > (m_position + m_chunk - 1))
            {
                if (m_position < 0 && absIndex < m_chunk)
                    m_position = 0;
                else
                {
                    switch (hint)
                    {
                        case RepositionHint.Beginning: m_position = Math.Max(0, absIndex); break;
                        case RepositionHint.End: m_position = Math.Max(0, absIndex - m_chunk + 1); break;
                        case RepositionHint.Mid:
                        default: m_position = Math.Max(0, absIndex - m_chunk / 2); break;
                    }
                }
                // The start is clamped to the last sample and the length to the samples remaining.
                // With 1200 samples, a 1000-sample window and a forward read at 1100, only 100
                // samples are read, starting at 1100. A short read throws, so the window never
                // holds fewer samples than requested.
                m_position = Math.Min(m_position, m_count - 1);
                long n = Math.Min(m_chunk, m_count - m_position);
                long read = readData.Read(m_position, n, m_data);
                if (read != n)
                    throw new InvalidOperationException("Unable to read waveform data");
            }
            return absIndex - m_position;
        }

        #endregion
   }
}
