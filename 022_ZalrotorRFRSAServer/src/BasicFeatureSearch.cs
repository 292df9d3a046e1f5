/*
 * Finds peaks in a waveform and picks the peak a marker should move to. Each public entry first
 * sets the shared search state from the waveform's Y units and the marker settings, or from
 * explicit arguments. That state is the threshold, the excursion, the units, and whether
 * magnitudes of both signs count. FindPeaks then scans an index range with IsPeak, which walks
 * outward from each point, and wraps every hit in a Peak that records its span. RangePeakSearch
 * and NextPeak sort those peaks with one of the nested comparers and pick the result. Because the
 * search state lives in fields that each call overwrites, the setup call must come before
 * FindPeaks, and concurrent calls on one instance share those fields.
 */
using System;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Options;
using SA = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class BasicFeatureSearch : IFeatureSearch
    {
        /// <summary>
        /// Marker settings read for log-scaled waveforms; both stay null when the public
        /// constructor gets no markers.
        /// </summary>
        private INumericParameter thresholdParameter = null;
        private INumericParameter excursionParameter = null;

        /// <summary>
        /// Set by each DetermineSearchParameters call: true when the Y units are not logarithmic,
        /// so a point's magnitude is what counts.
        /// </summary>
        private bool findNegativePeaks = true;
        private float peakThreshold = -50;  //dBm(signal level above this value is required for a peak)
        private float peakExcursion = 6;    //dB(signal level must dip below a peak by this amount for the next higher peak to be recognized)
        private UnitsType? xUnits = null;
        private UnitsType? yUnits = null;
        /// <summary>
        /// When true, points are read through GetPoint converted to xUnits and yUnits; otherwise
        /// the waveform's own units are used.
        /// </summary>
        private bool useExplicitUnits = false;

        public BasicFeatureSearch(IMarkers markers)
        {
            if (markers != null)
            {
                thresholdParameter = markers.PeakThreshold;
                excursionParameter = markers.PeakExcursion;
            }
        }
        
        /// <summary>
        /// Lets a subclass supply the threshold and excursion parameters directly instead of taking
        /// them from IMarkers.
        /// </summary>
        protected BasicFeatureSearch(INumericParameter thresholdParameter, INumericParameter excursionParameter)
        {
            this.thresholdParameter = thresholdParameter;
            this.excursionParameter = excursionParameter;
        }

        /// <summary>
        /// Unlike the IFeatureSearch members, takes threshold, excursion and units from the caller,
        /// so points are read converted to those units; stop is exclusive.
        /// </summary>
        public Peak[] FindAllPeaks(IWaveform w, int start, int stop, UnitsType xUnits, UnitsType yUnits,
                                    double peakThreshold, double peakExcursion)
        {
            DetermineSearchParameters(w, xUnits, yUnits, peakThreshold, peakExcursion);

            return FindPeaks(w, start, stop);
        }

        #region IFeatureSearch Members

        /// <summary>
        /// Searches only a window of searchWidth centred on position, clamped to the waveform;
        /// position 100 and width 10 give the indices closest to 95 and 105. Returns false, with
        /// newXPosition 0, when position maps to no valid index or the window holds no peak.
        /// </summary>
        public bool LocalPeakSearch(IWaveform wfm, double position, double searchWidth, out double newXPosition)
        {
            newXPosition = 0.0;
            DetermineSearchParameters(wfm);
            double xStart, xStop;
            wfm.GetXRange(out xStart, out xStop);
            int index = wfm.GetIndexOfClosestPoint(position);
            if (index >= 0 && index < wfm.Count)
            {
                int start = Math.Max(0, wfm.GetIndexOfClosestPoint(position - (searchWidth / 2.0)));
                int stop = Math.Min(wfm.Count - 1, wfm.GetIndexOfClosestPoint(position + (searchWidth / 2.0)));                
                return RangePeakSearch(wfm, start, stop, out newXPosition);
            }
            return false;
        }

        /// <summary>
        /// Finds the highest peak over the whole waveform, by magnitude in linear units; Count
        /// serves as the exclusive stop.
        /// </summary>
        public bool PeakSearch(IWaveform wfm, out double newXPosition)
        {
            DetermineSearchParameters(wfm);
            return RangePeakSearch(wfm, 0, wfm.Count, out newXPosition);
        }

        /// <summary>
        /// Moves from position to the neighbouring peak in the direction the mode picks, by sorting
        /// the peaks so that the wanted one follows the one containing position.
        /// </summary>
        public bool NextPeak(MarkerNextPeakMode mode, IWaveform wfm, double position, out double newXPosition)
        {
            newXPosition = 0.0;
            
            // Find out all the peaks
            DetermineSearchParameters(wfm);
            Peak[] peaks = FindPeaks(wfm, 0, wfm.Count);
            if (peaks.Length < 1)
            {
                return false;	//nothing found
            }
            
            // Sort those peaks
            IComparer<Peak> comparer = null;
            // In each of these four modes the next peak sits at i + 1 after sorting: NextRight
            // sorts by ascending X, NextLeft by descending X, Higher by ascending Y and Lower by
            // descending Y.
            switch(mode)
            {
                case MarkerNextPeakMode.NextRight:
                    comparer = new AscendingXComparer();
                    break;
                case MarkerNextPeakMode.NextLeft:
                    comparer = new DescendingXComparer();
                    break;
                case MarkerNextPeakMode.Higher:
                    comparer = new AscendingYComparer(this.FindNegativePeaks);
                    break;
                case MarkerNextPeakMode.Lower:
                    comparer = new DescendingYComparer(this.FindNegativePeaks);
                    break;
            }
            Array.Sort(peaks, comparer);
            
            // Find current position
            WaveformPoint? current = wfm.GetClosestPoint(position);

            // i is the first sorted peak whose span [xStart, xStop] contains position, and -1 when
            // position lies between peaks.
            int i = -1;
            for (int j = 0; j < peaks.Length; j++)
            {
                if (peaks[j].ContainsX(position))
                {
                    i = j;
                    break;
                }
            }

            // For NextRight with peaks at X 10, 20 and 30, position 20 lies in the second peak, so
            // the result is 30.
            if (i >= 0 && i < peaks.Length - 1)
            {
                newXPosition = peaks[i + 1].X;
            }
            else if (mode == MarkerNextPeakMode.Higher || mode == MarkerNextPeakMode.Lower)
            {
                // Outside every peak, Higher goes to the lowest peak and Lower to the highest;
                // from inside the last peak in the order there is nothing further, so the result
                // is false.
                if (i == -1)
                {                    
                    newXPosition = peaks[0].X;
                }
                else
                {
                    return false;
                }
            }
            else if (mode == MarkerNextPeakMode.NextLeft || mode == MarkerNextPeakMode.NextRight)
            {
                //need to compare current position to closest peak point
                //current position points to the highest point we know about
                int peakIndex = -1;
                // Peaks are sorted in the search direction, so the first one past position is the
                // one closest to it.
                for (int j = 0; j < peaks.Length; j++)
                {
                    // Here position is outside every peak or inside the last one. With the example
                    // peaks, position 25 moving right gives 30, while position 30 or 35 finds none
                    // and returns false.
                    if (mode == MarkerNextPeakMode.NextLeft && position > peaks[j].X ||
                        mode == MarkerNextPeakMode.NextRight && position < peaks[j].X)
                    {
                        peakIndex = j;
                        break;
                    }
                }

                if (peakIndex != -1)
                {
                    newXPosition = peaks[peakIndex].X;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Returns the X of the largest peak in [start, stop), which the descending Y sort puts
        /// first. Array.Sort is not stable, so among peaks of equal height the chosen one is not
        /// fixed by position.
        /// </summary>
        private bool RangePeakSearch(IWaveform w, int start, int stop, out double newXPosition)
        {
            newXPosition = 0.0;
            Peak[] peaks = FindPeaks(w, start, stop);
            
            if (peaks.Length < 1)
            {
                return false;	//nothing found
            }

            //comparer function will determine which one wins
            IComparer<Peak> comparer = new DescendingYComparer(this.FindNegativePeaks);
            Array.Sort(peaks, comparer);

            Peak topPeak = peaks[0];
            newXPosition = topPeak.X;
            return true;
        }

         /// <summary>
         /// Scans [start, stop) left to right; after a hit it jumps to the peak's IndexStop, so
         /// points inside one peak's span are not reported again.
         /// </summary>
         private Peak[] FindPeaks(IWaveform w, int start, int stop)
        {
            List<Peak> peaks = new List<Peak>();
            for (int i = start; i < stop; i++)
            {
                if (IsPeak(w, i, start, stop))
                {
                    Peak peak = new Peak(w, i, peakExcursion, this.xUnits, this.yUnits);
                    peaks.Add(peak);
                    i = peak.IndexStop;
                }
            }

            return peaks.ToArray();
        }

        /// <summary>
        /// A point qualifies when it holds a valid value, reaches the threshold (by magnitude in
        /// linear units), and no point on either side rises above it before the trace has dipped by
        /// the excursion.
        /// </summary>
        private bool IsPeak(IWaveform w, int index, int start, int stop)
        {
            WaveformPoint pt = GetPoint(w, index);
            return pt.yMaximum != WaveformPoint.InvalidValue 
                    && GetY(pt) >= peakThreshold 
                    && IsPeakFromOneSide(w, index, start, stop, -1)
                    && IsPeakFromOneSide(w, index, start, stop, 1);
        }

        /// <summary>
        /// Walks from index in the direction of increment, staying within [start, stop), and a
        /// higher neighbour met before the walk ends disqualifies the point. The walk ends after
        /// the first neighbour whose raw value differs by more than peakExcursion, and that
        /// neighbour is still compared first. With excursion 6 and a point at -40, neighbours -42
        /// then -47 end the walk (difference 7), so that side passes, while a -38 before the dip
        /// fails it.
        /// </summary>
        private bool IsPeakFromOneSide(IWaveform w, int index, int start, int stop, int increment)
        {
            WaveformPoint pt = GetPoint(w, index);
            
            bool isPeak = true;
            for (int x = index + increment; x >= start && x < stop; x += increment)
            {
                WaveformPoint neighbor = GetPoint(w, x);
                if (GetY(neighbor) > GetY(pt))
                {
                    // In magnitude search, a larger neighbour of the opposite sign does not
                    // disqualify the point, so positive and negative excursions are judged
                    // separately.
                    if (!this.FindNegativePeaks || Math.Sign(neighbor.yMaximum) == Math.Sign(pt.yMaximum))
                    {
                        isPeak = false;
                        break;
                    }
                }

                if (Math.Abs(neighbor.yMaximum - pt.yMaximum) > peakExcursion)
                {
                    break;
                }
            }
            return isPeak;
        }

        private void DetermineSearchParameters(IWaveform wfm)
        {
            this.useExplicitUnits = false;
            this.xUnits = null;
            this.yUnits = null;

            // Log units such as dBm get positive-only search driven by the marker settings; any
            // other units search by magnitude.
            this.findNegativePeaks = !UnitsTypeHelper.IsLogaramithic(wfm.YUnits);

            if (this.FindNegativePeaks)
            {
                //so we need to find the largest possible negative peak from the amplitude range
                float yMin, yMax;
                wfm.GetYRange(out yMin, out yMax);
                this.peakThreshold = 0.0f;
                // The excursion is a tenth of the amplitude range, so yMin -2 and yMax 3 give 0.5;
                // the threshold 0 lets any magnitude qualify.
                this.peakExcursion = ((yMax - yMin) / 10.0f);
            }
            else
            {
                //the marker search settings are for positive peaks only and are expressed in log-type units (eg, dBm)
                this.peakThreshold = (float)thresholdParameter.Value;
                this.peakExcursion = (float)excursionParameter.Value;
            }
        }

        /// <summary>
        /// Sets explicit units, so every later point read, including the reads inside Peak, is
        /// converted to them.
        /// </summary>
        private void DetermineSearchParameters(IWaveform wfm, UnitsType xUnits, UnitsType yUnits, double threshold, double excursion)
        {
            this.xUnits = xUnits;
            this.yUnits = yUnits;
            this.useExplicitUnits = true;

            this.findNegativePeaks = !UnitsTypeHelper.IsLogaramithic(yUnits);

            this.peakThreshold = (float)threshold;
            this.peakExcursion = (float)excursion;
        }

        private WaveformPoint GetPoint(IWaveform w, int index)
        {
            if (this.useExplicitUnits)
            {
                return w.GetPoint(index, this.xUnits.Value, this.yUnits.Value);
            }
            else
            {
                return w[index]; 
            }
        }

        /// <summary>
        /// Gives the value used for comparisons: the magnitude in linear units, so -5 outranks 3,
        /// and the raw value in log units.
        /// </summary>
        private float GetY(WaveformPoint p)
        {
            float y = p.yMaximum;
            if (this.FindNegativePeaks)
            {
                y = Math.Abs(y);
            }
            return y;
        }

        /// <summary>
        /// Virtual so a subclass can override the choice DetermineSearchParameters makes; the
        /// searches and comparers read this property, not the field.
        /// </summary>
        protected virtual bool FindNegativePeaks
        {
            get { return this.findNegativePeaks; }
        }

        #region Internal classes
        /// <summary>
        /// Holds one detected peak: the apex value, plus the span of contiguous points within the
        /// excursion of it, as indices and X values.
        /// </summary>
        public class Peak
        {
            private double xPeak;
            private double yPeak;
            private double xStart;
            private double xStop;

            private int iStart;
            private int iStop;

            public Peak(IWaveform w, int index, float peakExcursion, UnitsType? xUnits, UnitsType? yUnits)
            {
                WaveformPoint apex = GetPoint(w, index, xUnits, yUnits);
                this.yPeak = apex.yMaximum;
                this.xStart = this.xStop = this.xPeak = apex.x;

                this.iStart = index;
                // Grows the span left while the next point differs from the apex by less than the
                // excursion; only the waveform's ends bound it, not the search range.
                while (iStart > 0 && (Math.Abs(this.yPeak - GetPoint(w, iStart - 1, xUnits, yUnits).yMaximum) < peakExcursion))
                {
                    this.xStart = GetPoint(w, this.iStart = this.iStart - 1, xUnits, yUnits).x;
                }

                this.iStop = index;
                // Grows the span right by the same rule, stopping at the last point of the
                // waveform.
                while (this.iStop < w.Count - 1 && (Math.Abs(this.yPeak - GetPoint(w, this.iStop + 1, xUnits, yUnits).yMaximum) < peakExcursion))
                {
                    this.xStop = GetPoint(w, this.iStop = this.iStop + 1, xUnits, yUnits).x;
                }

                // Counts the run of points equal to the apex starting at index itself, so a single
                // point already yields 2. With three equal points at index..index+2 and a wider
                // span, the count reaches 4 and the midpoint is index + 3/2 = index + 1, the
                // middle of the plateau.
                int numberOfPointsAtApex = 1;
                for (int i = index; i < this.IndexStop; i++)
                {
                    if (GetPoint(w, i, xUnits, yUnits).yMaximum != this.yPeak)
                    {
                        break;
                    }
                    numberOfPointsAtApex++;
                }

                if (numberOfPointsAtApex > 1)
                {
                    int midpointIndex = index + (numberOfPointsAtApex - 1) / 2;
                    WaveformPoint wp = GetPoint(w, midpointIndex, xUnits, yUnits);
                    this.xPeak = wp.x;
                }
            }

            /// <summary>
            /// Inclusive on both ends; NextPeak uses it to find the peak a marker sits on.
            /// </summary>
            public bool ContainsX(double x)
            {
                return x >= this.xStart && x <= this.xStop;
            }

            public double X
            {
                get { return this.xPeak; }
            }
            public double Y
            {
                get { return this.yPeak; }
            }
            public int IndexStart
            {
                get { return this.iStart; }
            }
            public int IndexStop
            {
                get { return this.iStop; }
            }

            /// <summary>
            /// Converts only when both units are given; the search passes nulls when it is not
            /// using explicit units.
            /// </summary>
            private WaveformPoint GetPoint(IWaveform w, int index, UnitsType? xUnits, UnitsType? yUnits)
            {
                if (xUnits.HasValue && yUnits.HasValue)
                {
                    return w.GetPoint(index, xUnits.Value, yUnits.Value);
                }
                else
                {
                    return w[index];
                }
            }
        }
        /// <summary>
        /// Orders peaks by X from left to right; NextRight uses it.
        /// </summary>
        private class AscendingXComparer : IComparer<Peak>
        {
            #region IComparer<Peak> Members

            public int Compare(Peak px, Peak py)
            {
                if (px.X < py.X)
                {
                    return -1;
                }
                else if (px.X > py.X)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            #endregion
        }
        /// <summary>
        /// Orders peaks by X from right to left; NextLeft uses it.
        /// </summary>
        private class DescendingXComparer : IComparer<Peak>
        {
            #region IComparer<Peak> Members

            public int Compare(Peak px, Peak py)
            {
                if (px.X < py.X)
                {
                    return 1;
                }
                else if (px.X > py.X)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }

            #endregion
        }
        /// <summary>
        /// Orders peaks by height, lowest first, comparing magnitudes when findNegativePeaks is
        /// set; Higher uses it.
        /// </summary>
        private class AscendingYComparer : IComparer<Peak>
        {
            private bool findNegativePeaks = true;

            public AscendingYComparer(bool findNegativePeaks)
            {
                this.findNegativePeaks = findNegativePeaks;
            }

            #region IComparer<Peak> Members

            public int Compare(Peak p1, Peak p2)
            {
                double v1 = p1.Y; 
                double v2 = p2.Y;
                if (this.findNegativePeaks)
                {
                    v1 = Math.Abs(v1);
                    v2 = Math.Abs(v2);
                }

                if (v1 < v2)
                {
                    return -1;
                }
                else if (v1 > v2)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            #endregion
        }
        /// <summary>
        /// Orders peaks highest first by the same rule; RangePeakSearch and Lower use it.
        /// </summary>
        private class DescendingYComparer : IComparer<Peak>
        {
            private bool findNegativePeaks = true;

            public DescendingYComparer(bool findNegativePeaks)
            {
                this.findNegativePeaks = findNegativePeaks;
            }

            #region IComparer<Peak> Members

            public int Compare(Peak p1, Peak p2)
            {
                double v1 = p1.Y;
                double v2 = p2.Y;
                if (this.findNegativePeaks)
                {
                    v1 = Math.Abs(v1);
                    v2 = Math.Abs(v2);
                }

                if (v1 < v2)
                {
                    return 1;
                }
                else if (v1 > v2)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }

            #endregion
        }

        #endregion
    }

}
