/*
 * Holds a two-dimensional histogram of hit counts for a scope-style display and fills it from a
 * sampled waveform. WaveformDB owns a ulong grid indexed [vertical, horizontal] and two
 * WaveformDBDirection objects. Each direction maps bin indexes to physical values with a linear
 * spacing and offset. Setting a direction's Count calls back into its owning WaveformDB to resize
 * the grid, which keeps the two sizes and the grid dimensions in step. ToWaveformDB picks the time
 * window and volts per division, sets both mappings, clears every bin and then adds one hit for
 * each waveform sample that lands on screen.
 */
using System;
using System.Runtime.Serialization;

namespace Beltara.Scope.WaveformIO
{
    #region WaveformDirection
    [Serializable()]
    public class WaveformDBDirection : IWaveformDBDirection, ISerializable
    {
        private double _offset;
        private double _spacing = 0.01; // distance between samples
        private long _count; // number of samples
        private WaveformDB _wfmdb;
        /// <summary>
        /// Selects which grid dimension the Count setter resizes: true for the first (row)
        /// dimension, false for the second (column) dimension.
        /// </summary>
        private bool _isVertical;
        private string _units = ""; // units of the direction
        private double _scale = 1; // distance represented by one division on the screen

        private WaveformDBDirection()
        {
        }
        /// <summary>
        /// The owning database must already exist, since setting Count calls straight into it.
        /// </summary>
        public WaveformDBDirection(WaveformDB wfmdb, bool isVertical)
        {
            _wfmdb = wfmdb;
            _isVertical = isVertical;
        }
        public long Count
        {
            get
            {
                return _count;
            }
            set
            {
                //Resize the db to account for Count change
                //This method of resizing which copies the
                //array is very inefficient when messing with large
                //amounts of data.
                _count = value;
                // Count is stored before the resize. The resize keeps existing bins up to the
                // smaller of the old and new sizes and zero-fills any new ones.
                if (_isVertical)
                {

                    _wfmdb.ChangeVertical(value);
                }
                else
                {
                    _wfmdb.ChangeHorizontal(value);
                }
            }

        }
        public double Spacing
        {
            get
            {
                return _spacing;
            }
            set
            {
                _spacing = value;
            }
        }
        public double Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }
        public string Units
        {
            get { return _units; }
            set { _units = value; }
        }
        public double Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }


        /// <summary>
        /// Linear map from a possibly fractional bin index to a physical value. With the default
        /// spacing 0.01 and offset 0, index 5 gives 0.05.
        /// </summary>
        public double IndexToValue(double index)
        {
            return index * _spacing + _offset;
        }
        /// <summary>
        /// Inverse of IndexToValue, and the result may be fractional or out of range, so callers
        /// round and range-check it. Because this is double arithmetic, a spacing of zero gives an
        /// infinite or NaN result rather than an exception.
        /// </summary>
        public double ValueToIndex(double value)
        {
            return (value - _offset) / _spacing;
        }
        /// <summary>
        /// Writes spacing, offset, units, count and scale under their field names.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("_spacing", _spacing);
            info.AddValue("_offset", _offset);
            info.AddValue("_units", _units);
            info.AddValue("_count", _count);
            info.AddValue("_scale", _scale);

        }
    }
    #endregion
    [Serializable()]
    public class WaveformDB : IWaveformDB, ISerializable
    {
        private WaveformDBDirection _vert;
        private WaveformDBDirection _horiz;
        private ulong _writecount;
        private string _sourcename = "";
        /// <summary>
        /// The initial size matches the parameterless constructor's Count values, so those
        /// assignments find equal sizes and copy nothing.
        /// </summary>
        private ulong[,] _data = new ulong[252,
                                        1000]; // [vertical, horizontal]

        public WaveformDB(int vcount, int hcount)
        {
            _vert = new WaveformDBDirection(this, true);
            _horiz = new WaveformDBDirection(this, false);
            // Rows are resized first while the columns stay at 1000, and then the columns are
            // resized. Each step reallocates the grid and copies the bins that survive.
            _vert.Count = vcount;
            _horiz.Count = hcount;
        }

        public WaveformDB()
        {
            _vert = new WaveformDBDirection(this, true);
            _horiz = new WaveformDBDirection(this, false);
            _vert.Count = 252;
            _horiz.Count = 1000;
        }

        /// <summary>
        /// Reallocates the grid with the same row count and count columns, copying the first
        /// min(old, new) columns of each row. For example, going from 1000 to 500 keeps columns 0
        /// through 499, while going from 500 to 1000 leaves columns 500 through 999 at zero. An
        /// unchanged size does nothing.
        /// </summary>
        internal void ChangeHorizontal(long count)
        {
            ulong vlength = (ulong)_data.GetLongLength(0);
            ulong hlength = (ulong)_data.GetLongLength(1);
            if (hlength != (ulong)count)
            {
                //We have work to do
                ulong[,] data = new ulong[vlength, count];
                //Copy keeper data from data to data
                long i;
                //Determine the side of the smaller row for data copy
                long maxCount = (count < (long)hlength ? count : (long)hlength);
                for (long j = 0; j < (long)vlength; j++) //Each row
                {
                    for (i = 0; i < maxCount; i++) //Each column to the smallest row size - column count
                    {
                        data[j, i] = this._data[j, i];
                    }
                }
                _data = data;
            }
        }
        /// <summary>
        /// Works like ChangeHorizontal but on rows: it keeps the first min(old, new) rows with all
        /// their columns and zero-fills any added rows.
        /// </summary>
        internal void ChangeVertical(long count)
        {
            ulong vlength = (ulong)_data.GetLongLength(0);
            ulong hlength = (ulong)_data.GetLongLength(1);
            if (vlength != (ulong)count)
            {
                //We have work to do
                ulong[,] data = new ulong[count, hlength];
                //Copy keeper data from data to data
                long j;
                //Determine the side of the smaller row for data copy
                long maxCount = (count < (long)vlength ? count : (long)vlength);
                for (j = 0; j < maxCount; j++) //Each row
                {
                    for (long i = 0; i < (long)hlength; i++) //Each column to the smallest row size - column count
                    {
                        data[j, i] = this._data[j, i];
                    }
                }
                _data = data;
            }
        }
        public IWaveformDBDirection Vertical
        {
            get
            {
                return _vert;
            }
        }
        public IWaveformDBDirection Horizontal
        {
            get
            {
                return _horiz;
            }
        }

        ///<summary>
        /// Get or set the count of hits in the bin specified by vert and horiz
        /// The first bin is {0,0} which is in the upper left of the screen.
        /// Vertical is down the left of the screen. Horizontal is across the bottom.
        ///</summary>
        public ulong this[long vIndex, long hIndex]
        {
            get
            {
                // Relies on the array's own bounds check, so an index outside the current Count
                // values throws IndexOutOfRangeException.
                return _data[vIndex, hIndex];
            }
            set
            {
                _data[vIndex, hIndex] = value;
            }
        }
        public string SourceName
        {
            get
            {
                return _sourcename;
            }
            set
            {
                _sourcename = value;
            }
        }
        public ulong WriteCount
        {
            get
            {
                return _writecount;
            }
            set
            {
                _writecount = value;
            }
        }
        /// <summary>
        /// Stores the source name, both direction objects, the whole grid and the write count.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("_sourcename", _sourcename);
            info.AddValue("_vert", _vert);
            info.AddValue("_horiz", _horiz);
            info.AddValue("_data", _data);
            info.AddValue("_writecount", _writecount);
        }

        /// <summary>
        /// Builds a fresh default-size database holding a smooth dome of hits with a solid top-left
        /// block. Each bin gets about 1000 times the product of two half-sine ramps, plus up to 50
        /// of random noise. At row 125 of 252 and column 499 of 1000 both sines equal 1, so that
        /// bin gets 1000 to 1050.
        /// </summary>
        public static IWaveformDB TestPattern
        {
            get
            {
                IWaveformDB wfmdb = new WaveformDB();
                wfmdb.Horizontal.Scale = 100e-6; //100us/div
                wfmdb.Horizontal.Units = "S";
                wfmdb.Vertical.Scale = 0.5; //0.5 V/div
                wfmdb.Vertical.Units = "V";
                Random r = new Random();
                for (int h = 0; h < wfmdb.Vertical.Count; h++)
                {
                    double hPhase = Math.Sin((h + 1) * Math.PI / wfmdb.Vertical.Count);
                    for (int v = 0; v < wfmdb.Horizontal.Count; v++)
                    {
                        double vPhase = Math.Sin((v + 1) * Math.PI / wfmdb.Horizontal.Count);
                        // Bins whose product is not positive are skipped and stay at zero.
                        if (hPhase * vPhase > 0)
                        {
                            wfmdb[(long)h, (long)v] = (ulong)(hPhase * vPhase * 1000 + (r.NextDouble() * 50));
                        }
                    }
                }
                //Darken corner 10x10
                for (long x = 0; x < 10; x++)
                {
                    for (long y = 0; y < 10; y++)
                    {
                        // Forces the top-left 10 by 10 bins to 1000, overwriting the dome values
                        // there.
                        wfmdb[x, y] = 1000;
                    }
                }
                return wfmdb;
            }

        }
        ///<summary>
        /// Round up to the nearest 1 sig-fig (following 1-2-5 convention)
        ///</summary>
        private static double Round125(double scale)
        {
            double[] vals =
            {
                1e-16, 2e-16, 5e-16,
                1e-15, 2e-15, 5e-15,
                1e-14, 2e-14, 5e-14, 
                1e-13, 2e-13, 5e-13,
                1e-12, 2e-12, 5e-12,
                1e-11, 2e-11, 5e-11,
                1e-10, 2e-10, 5e-10,
                1e-9, 2e-9, 5e-9,
                1e-8, 
                2e-8, 
                5e-8,
                1e-7, 
                2e-7, 
                5e-7,
                1e-6, 
                2e-6, 
                5e-6,
                1e-5, 
                2e-5, 
                5e-5,
                1e-4, 
                2e-4, 
                5e-4,
                1e-3, 
                2e-3, 
                5e-3,
                1e-2, 
                2e-2, 
                5e-2,
                1e-1, 
                2e-1, 
                5e-1, 
                1, 
                2, 
                5, 
                10, 
                20, 
                50};

            // Returns the first table entry strictly greater than scale, so 0.168 becomes 0.2 and
            // exactly 0.5 becomes 1. A scale of 50 or more matches no entry and is returned
            // unchanged.
            foreach (double val in vals)
            {
                if (scale < val)
                    return val;
            }
            return scale;

        }

    static private double DetermineVerticalScale(INormalizedVector wfm)
    {
        // A null or empty waveform is rejected with ArgumentNullException before any sample is
        // read.
        if (wfm == null || wfm.Count <= 0)
        {
            throw new ArgumentNullException();
        }

        //Estimate the ADC Full scale.
        //Assume symetrical ADC. Find the min and max.
        double min = wfm[0];
        double max = wfm[0];
        for (int i = 1; i < (int)wfm.Count; i++)
        {
            double d;
            d = wfm[i];
            if (d > max)
                max = d;
            if (d < min)
                min = d;
        }
        // The larger absolute peak is doubled, spread over 10 divisions and given 5% headroom. For
        // min -0.8 and max 0.6: 0.8 * 2 / 10 * 1.05 = 0.168, which Round125 turns into 0.2.
        double vertScale = ((Math.Abs(min) > Math.Abs(max)) ? Math.Abs(min) * 2 : Math.Abs(max) * 2) / 10 * 1.05;

        return Round125(vertScale);
    }

    /// <summary>
    /// Shows the whole record: the window runs from the time of sample 0 to the time of the last
    /// sample, and the vertical scale is chosen automatically.
    /// </summary>
    static public void ToWaveformDB(ref IWaveformDB wfmdb, INormalizedVector wfm)
    {
        ToWaveformDB(ref wfmdb, wfm,
        wfm.Horizontal.IndexToValue(0),
        wfm.Horizontal.IndexToValue(wfm.Count - 1),
        DetermineVerticalScale(wfm));
    }

    /// <summary>
    /// Maps the waveform onto the database's current grid size and replaces any previous contents.
    /// The ref parameter is never reassigned.
    /// </summary>
    static public void ToWaveformDB(ref IWaveformDB wfmdb, INormalizedVector wfm,
        double startTime, double endTime, double vScale)
    {
        Random r = new Random();
        int vcount = (int)wfmdb.Vertical.Count;
        int hcount = (int)wfmdb.Horizontal.Count;

        // Divides the requested time window evenly over hcount bins, with bin 0 at startTime.
        wfmdb.Horizontal.Spacing = (endTime - startTime) / (double)(hcount);
        wfmdb.Horizontal.Offset = startTime;
        // Negative spacing with an offset of +5 divisions puts bin 0 at the top. With vcount 252
        // and vScale 0.2, spacing is -0.008 and offset is 1.0, so 1.0 maps to bin 0, 0 to bin 125
        // and -1.0 to bin 250.
        wfmdb.Vertical.Spacing = -(vScale * 10) / (vcount - 2); //2 loacations for the offscreen divs
        wfmdb.Vertical.Offset = vScale * 5;

        wfmdb.Vertical.Units = wfm.Vertical.Units;
        wfmdb.Horizontal.Units = wfm.Horizontal.Units;
        wfmdb.Vertical.Scale = vScale;
        // Spreads the waveform's full record length over 10 horizontal divisions.
        wfmdb.Horizontal.Scale = wfm.Horizontal.Spacing * wfm.Count / 10;

        // Clears every bin so that the counts reflect only this waveform.
        for (int r2 = 0; r2 < vcount; r2++)
        {
            for (int r3 = 0; r3 < hcount; r3++)
            {
                wfmdb[r2, r3] = 0;
            }
        }
        // Floor and Ceiling widen the sample range to cover both edges of the window, and the
        // clamp below keeps it inside the record.
        int startIndex = (int)(Math.Floor(wfm.Horizontal.ValueToIndex(startTime)));
        int stopIndex = (int)(Math.Ceiling(wfm.Horizontal.ValueToIndex(endTime)));
        //Range checking.
        if (startIndex < 0)
            startIndex = 0;
        if (stopIndex >= wfm.Count)
            stopIndex = (int)wfm.Count - 1;
        for (int i = startIndex; i <= stopIndex; i++)
        {
            double wfmvalue = wfm[i];
            double wfmtime = wfm.Horizontal.IndexToValue(i);
            //If the value is outside of the display. Do not add it to the
            //WaveformDB
            int vindex = (int)Math.Round(wfmdb.Vertical.ValueToIndex(wfmvalue));
            int hindex = (int)Math.Round(wfmdb.Horizontal.ValueToIndex(wfmtime));
            if (vindex < 0 || vindex >= vcount)
                continue;
            if (hindex < 0 || hindex >= hcount)
                continue;
            wfmdb[vindex, hindex] += 1;
        }

    }

    }
}
