using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// static class for writing waveforms to comma-separated-value 
    /// strings, typically saved to a .CSV file.  .CSV files are 
    /// easy to read into Microsoft Excel, allowing
    /// arbitrary report printing capability.
    /// </summary>
    internal class CSVWriter
    {

        /// <summary>
        /// Private constructor: only static members.
        /// </summary>
        private CSVWriter() { }

        public static void WriteVSPL(TextWriter tw, INormalizedVector v)
        {
            for (int i = 0; i < v.Count; i++)
            {
                // Invariant culture keeps "." as the decimal separator so the comma stays an
                // unambiguous field delimiter.
                tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,"{0},{1}", v.Horizontal.IndexToValue(i), v[i]));
            }

            tw.Flush();
        }

        /// <summary>
        /// Writes four header rows that each also carry sample 0..3, then one row per remaining
        /// sample; e.g. 1000 samples give 4 header rows plus 996 data rows.
        /// </summary>
        public static void WritePSPL(TextWriter tw, INormalizedVector v)
        {
            // valid only if v has at least 6 samples and tw is set
            if ((v != null) && (v.Count > 5) && (tw != null))
            {
                tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,"\"Record Length\",{0},\"Points\", {1}, {2}",
                    v.Count, v.Horizontal.IndexToValue(0), v[(long)0]));
                tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "\"Sample Interval\",{0},\"{1}\", {2}, {3}",
                    v.Horizontal.IndexToValue(1) - v.Horizontal.IndexToValue(0), 
                    v.Horizontal.Units, v.Horizontal.IndexToValue(1), v[1]));
                tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "\"Trigger Point\",{0},\"Samples\", {1}, {2}",
                    v.Horizontal.ValueToIndex(0), v.Horizontal.IndexToValue(2), v[(long)2]));
                tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "\"Trigger Time\",{0},\"{1}\", {2}, {3}",
                    0d, v.Horizontal.Units, v.Horizontal.IndexToValue(3), v[(long)3]));

                for (int i = 4; i < v.Count; ++i)
                {
                    // Three leading commas line the data up under the fourth and fifth columns of
                    // the header rows.
                    tw.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, ",,,{0},{1}", v.Horizontal.IndexToValue(i), v[i]));
                }
                tw.Flush();

            }
        }

        /// <summary>
        /// Writes an INormalizedVector to the comma-separated text format .CSV.
        /// </summary>
        /// <param name="v">the INormalizedVector object to be written</param>
        /// <param name="filename">name of the file where the data will be stored.  A .CSV 
        /// extension is NOT appended to this filename.</param>
        public static void Write(INormalizedVector v, string filename)
        {
            // Write(v, filename) always uses the PSPL layout; the file is created or overwritten.
            TextWriter tw = new StreamWriter(filename);
            WritePSPL(tw, v);
            tw.Close();
            tw.Dispose();
        }

        public static void Write(String filename, double[] v)
        {
            TextWriter tw = new StreamWriter(filename);
            foreach (double d in v)
            {
                // Invariant culture keeps "." as the decimal separator so it cannot clash with
                // the comma delimiter.
                tw.WriteLine(((double)d).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            tw.Close();
            tw.Dispose();
        }

        /// <summary>
        /// Writes an IWaveformDB to the .CSV file format. This format is a
        /// database-like rows and columns format. 
        /// </summary>
        /// <param name="wfmdb">the IWaveformDB to write</param>
        /// <param name="filename">the filename to write to</param>
        /// <remarks> This format is different than the tabbed format.
        /// </remarks>
        public static void Write(IWaveformDB wfmdb, string filename)
        {
            TextWriter tw = new StreamWriter(filename);
            // Rows follow the vertical axis and columns the horizontal axis, so one line is
            // written per vertical index.
            long rowCount = wfmdb.Vertical.Count;
            long colCount = wfmdb.Horizontal.Count;
            for (long row = 0; row < rowCount; ++row)
            {
                // Metadata labels occupy the first two cells of rows 0-10; a database with fewer
                // than 11 rows loses the later labels.
                switch (row)
                {
                    case 0:
                        // Fractional numbers use invariant formatting, like the vector writers.
                        tw.Write("Total Rows,{0},", rowCount);
                        break;
                    case 1:
                        tw.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Top Row,{0},", wfmdb.Vertical.IndexToValue(0)));
                        break;
                    case 2:
                        tw.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Row Increment,{0},", wfmdb.Vertical.Spacing));
                        break;
                    case 3:
                        tw.Write("Total Columns,{0},", wfmdb.Horizontal.Count);
                        break;
                    case 4:
                        tw.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Left Column,{0},", wfmdb.Horizontal.IndexToValue(0)));
                        break;
                    case 5:
                        tw.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Column Increment,{0},", wfmdb.Horizontal.Spacing));
                        break;
                    case 6:
                        tw.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Horizontal Offset,{0},", wfmdb.Horizontal.Offset));
                        break;
                    case 7:
                        tw.Write("Trigger Time,0,");
                        break;
                    case 8:
                        tw.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Sample Interval,{0},", wfmdb.Horizontal.Spacing));
                        break;
                    case 9:
                        tw.Write("Row Units,{0},", wfmdb.Vertical.Units);
                        break;
                    case 10:
                        tw.Write("Column Units,{0},", wfmdb.Horizontal.Units);
                        break;
                    default:
                        // Two empty cells keep data columns aligned with the labelled rows above.
                        tw.Write(",,");
                        break;
                }
                long col;
                for (col = 0; col < colCount; ++col)
                {
                    // Separator after every cell but the last, so no row ends in a trailing comma.
                    if (col < colCount - 1)
                    {
                        tw.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},", wfmdb[row, col]));
                    }
                    else
                    {
                        tw.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", wfmdb[row, col]));
                    }
                }
                tw.WriteLine(); // carriage return        
            }
            tw.Close();
            tw.Dispose();
        }
    }
}
