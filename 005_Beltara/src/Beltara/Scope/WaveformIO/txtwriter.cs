/*
 * Turns waveform data into tab-delimited text, either from a TextWriter the caller supplies or
 * from a file it creates. The database form writes one line per row, with an eleven-row
 * label/value block beside the data. The vector forms come in two layouts: one writes a position
 * and value per line; the other adds a four-line header block before the sample columns. The
 * file-based overloads open the file, delegate to these layouts, then close it, while the
 * TextWriter-based ones only flush and leave closing to the caller.
 */
using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// static class for writing waveforms to tab-delimited
    /// strings.  Tab delimited files are easily read into many
    /// computer programs.
    /// </summary>
    internal class TxtWriter
    {

        /// <summary>
        /// Every member is static, so the private constructor stops instances from being made.
        /// </summary>
        private TxtWriter() { }

        /// <summary>
        /// Writes an IWaveformDB to the tab-delimitted .TXT file format
        /// </summary>
        /// <param name="wfmdb">the IWaveformDB to write</param>
        /// <param name="filename">the filename to write to</param>
        public static void Write(IWaveformDB wfmdb, string filename)
        {
            // StreamWriter creates the file or overwrites an existing one, using the current
            // culture for the formatted numbers below.
            TextWriter tw = new StreamWriter(filename);
            long rowCount = wfmdb.Vertical.Count;
            long colCount = wfmdb.Horizontal.Count;
            // Each database row becomes one text line: two header fields, then every column value
            // for that row.
            for (long row = 0; row < rowCount; ++row)
            {
                // Rows 0 to 10 carry a label and value in the first two fields. Later rows get two
                // empty fields so their data stays under the same columns. With fewer than 11 rows
                // the later labels are never written; for example, 3 rows give only Total Rows,
                // Top Row and Row Increment.
                switch (row)
                {
                    case 0:
                        tw.Write("Total Rows\t{0}\t", rowCount);
                        break;
                    case 1:
                        tw.Write("Top Row\t{0}\t", wfmdb.Vertical.IndexToValue(0));
                        break;
                    case 2:
                        tw.Write("Row Increment\t{0}\t", wfmdb.Vertical.Spacing);
                        break;
                    case 3:
                        tw.Write("Total Columns\t{0}\t", wfmdb.Horizontal.Count);
                        break;
                    case 4:
                        tw.Write("Left Column\t{0}\t", wfmdb.Horizontal.IndexToValue(0));
                        break;
                    case 5:
                        tw.Write("Column Incrment\t{0}\t", wfmdb.Horizontal.Spacing);
                        break;
                    case 6:
                        tw.Write("Horizontal Offset\t{0}\t", wfmdb.Horizontal.Offset);
                        break;
                    case 7:
                        tw.Write("Vertical Offset\t{0}\t", wfmdb.Vertical.Offset);
                        break;
                    case 8:
                        tw.Write("Sample Interval\t{0}\t", wfmdb.Horizontal.Spacing);
                        break;
                    case 9:
                        tw.Write("Row Units\t{0}\t", wfmdb.Vertical.Units);
                        break;
                    case 10:
                        tw.Write("Column Units\t{0}\t", wfmdb.Horizontal.Units);
                        break;
                    default:
                        tw.Write("\t\t"); 
                        break;
                }
                long col;
                for (col = 0; col < colCount; ++col)
                {
                    // Only the last column omits the trailing tab, so a line with N columns has
                    // exactly N-1 separators after the header fields.
                    if (col < colCount-1)
                    {
                        tw.Write("{0}\t", wfmdb[row,col]);
                    }
                    else
                    {
                        tw.Write("{0}", wfmdb[row, col]);
                    }
                }
                tw.WriteLine(); // carriage return        
            }
            tw.Close();
            tw.Dispose();
        }
        
        /// <summary>
        /// Writes one line per sample as position, tab, value, using the invariant culture. It
        /// flushes but does not close tw, so the caller still owns it.
        /// </summary>
        public static void WriteVSPL(TextWriter tw, INormalizedVector v)
        {
            for (int i = 0; i < v.Count; i++)
            {
                tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,"{0}\t{1}", v.Horizontal.IndexToValue(i), v[i]));
            }

            tw.Flush();
        }

        public static void WritePSPL(TextWriter tw, INormalizedVector v)
        {
            // valid only if v has at least 6 samples and tw is set
            if ((v != null) && (v.Count > 5) && (tw != null))
            {
                tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,"\"Record Length\"\t{0}\t\"Points\"\t{1}\t{2}",
                    v.Count, v.Horizontal.IndexToValue(0), v[(long)0]));
                // The sample interval is the difference between the positions of samples 1 and 0.
                tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "\"Sample Interval\"\t{0}\t\"{1}\"\t{2}\t{3}",
                    v.Horizontal.IndexToValue(1) - v.Horizontal.IndexToValue(0),
                    v.Horizontal.Units, v.Horizontal.IndexToValue(1), v[1]));
                // The trigger point is the index whose horizontal value is zero.
                tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "\"Trigger Point\"\t{0}\t\"Samples\"\t{1}\t{2}",
                    v.Horizontal.ValueToIndex(0), v.Horizontal.IndexToValue(2), v[(long)2]));
                tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "\"Trigger Time\"\t{0}\t\"{1}\"\t{2}\t{3}",
                    0d, v.Horizontal.Units, v.Horizontal.IndexToValue(3), v[(long)3]));

                // Three leading tabs keep the remaining samples in the same two columns as samples
                // 0 to 3.
                for (int i = 4; i < v.Count; ++i)
                {
                    tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "\t\t\t{0}\t{1}", v.Horizontal.IndexToValue(i), v[i]));
                }
                tw.Flush();

            }
        }

        /// <summary>
        /// Writes an INormalizedVector to the tab-delimitted text format .TXT.
        /// </summary>
        /// <param name="v">the INormalizedVector object to be written</param>
        /// <param name="filename">name of the file where the data will be stored.  A .TXT 
        /// extension is NOT appended to this filename.</param>
        public static void Write(INormalizedVector v, string filename)
        {
            // If the vector has fewer than 6 samples, WritePSPL writes nothing and the file is
            // left empty.
            TextWriter tw = new StreamWriter(filename);
            WritePSPL(tw, v);
            tw.Close();
            tw.Dispose();
        }

        /// <summary>
        /// Writes one value per line with no positions; the numbers use the StreamWriter's
        /// current-culture formatting.
        /// </summary>
        public static void Write(String filename, double[] v)
        {
            TextWriter tw = new StreamWriter(filename);
            foreach (double d in v)
            {
                tw.WriteLine((double)d);
            }
            tw.Close();
            tw.Dispose();
        }
    }
}
