/*
 * Holds a density bitmap of hit counts as a row-by-column matrix and lets markers read it and
 * search it. Columns map linearly from start to stop frequency, and rows map from top amplitude
 * (row 0) down to bottom amplitude. SetBitmapValue stores the matrix and these axis limits, and
 * every marker conversion, search and readout then depends on them. A marker carries two X values,
 * one frequency and one amplitude, and reads the smoothed count at that cell. Peak searches first
 * pick a frequency on a per-column upper-envelope waveform, then pick an amplitude on that
 * column's count histogram.
 */
using System;
using System.Xml;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// The bitmap's axis limits are not set in the constructor; until SetBitmapValue or Restore
    /// supplies them, the coordinate helpers work from zeroed start, stop, top and bottom values.
    /// </summary>
    public class DPSABitmapResultCell : TwoDMatrixResultCell, IDPSABitmapResult, IMarkerTrace
    {
        [Flags]
        public enum changeReason
        {
            /// <summary>
            /// Has the same value as the reason that the IMarkerTrace.ValueChanged event is
            /// registered under, so handlers of either are raised by the same change.
            /// </summary>
            ValueChanged = ChangeReason.CellSpecific
        }

        /// <summary>
        /// Feature search used along a single column's amplitude histogram: it takes its threshold
        /// and excursion from the DPx marker settings and reports only positive peaks.
        /// </summary>
        class DPxFeatureSearch : BasicFeatureSearch
        {
            public DPxFeatureSearch(IMarkers markers)
                : base(markers.DPxThreshold, markers.DPxExcursion)
            {
            }

            protected override bool FindNegativePeaks
            {
                get { return false; }
            }
        }

        #region private constants
        /// <summary>
        /// Element names written by SaveParameters and matched by RestoreParameters; changing one
        /// makes saved archives unreadable for that value.
        /// </summary>
        private const string s_xStartElementName = "XStart";
        private const string s_xStopElementName = "XStop";
        private const string s_topElementName = "TopAmplitude";
        private const string s_bottomElementName = "BottomAmplitude";
        private const string s_densityElementName = "DensityNormalizationFactor";
        #endregion

        #region Private Fields

        /// <summary>
        /// Formatters for frequency X readouts, amplitude X readouts and Y count readouts,
        /// configured by the matching Set...DisplayAttributes methods.
        /// </summary>
        private FormattedDoubleNumber frequencyFormattedNumber = new FormattedDoubleNumber();

        private FormattedDoubleNumber amplitudeFormattedNumber = new FormattedDoubleNumber();
        private FormattedDoubleNumber yFormattedNumber = new FormattedDoubleNumber();
        #endregion

        /// <summary>
        /// Trace settings supplied at construction; when null, Trace reports None and TraceEnabled
        /// reports true.
        /// </summary>
        private ITraceParameters trace;
        private IMarkers markers;

        /// <summary>
        /// Axis limits of the bitmap: columns span start to stop frequency, and row 0 is
        /// topAmplitude while the last row is bottomAmplitude.
        /// </summary>
        private double startFrequency;
        private double stopFrequency;
        private double topAmplitude;
        private double bottomAmplitude;

        // field is for save/recall only! Use UnitsType/ReadoutUnits for CAL and DB access.
        private AnalysisPowerUnits powerUnits;
        /// <summary>
        /// Base units of the amplitude axis; they decide whether SetBitmapValue derives a log-scale
        /// bottom, and they are the trace-side units in the X conversions.
        /// </summary>
        private UnitsType amplitudeUnits = UnitsType.dBm;
        /// <summary>
        /// Units of the count readout, used as the marker Y units and as the Y units of column
        /// histograms.
        /// </summary>
        private UnitsType readoutUnits = UnitsType.dBmPerHz;
        /// <summary>
        /// Stays 0 in archives that have no density element, which Restore uses to recompute it.
        /// </summary>
        private uint densityNormalizationFactor;

        public DPSABitmapResultCell(InstrumentStateDatabase db, string name, int rowCount, int colCount,
                                    IProcessedTraceParameters trace, IMarkers markers)
            : base(db, name, trace, rowCount, colCount)
        {
            // The processed trace is stored as ITraceParameters and is used only for its
            // selection, enable and validity state.
            Initialize(trace, markers);
        }

        private void Initialize(IProcessedTraceParameters trace, IMarkers markers)
        {
            this.trace = trace;
            this.markers = markers;
        }

        #region IDPSABitmapResult
        /// <summary>
        /// Replaces the bitmap and its axis limits in one locked step, so readers never see new
        /// data paired with old limits.
        /// </summary>
        void IDPSABitmapResult.SetBitmapValue(ushort[] data, AcquisitionTimeSpan timeSpan, double start, double stop,
                                              double top, double dbPerDiv, AnalysisPowerUnits units,
                                              uint densityNormalizationFactor)
        {
            using (GetLock())
            {
                // A read-only cell silently ignores the update and keeps all of its previous
                // values.
                if (ReadOnly) return;

                SetValue(data);

                this.powerUnits = units;
                this.densityNormalizationFactor = densityNormalizationFactor;

                // The log test uses the current display amplitude units, not the units passed in
                // with the data.
                bool isLog = amplitudeUnits.IsLogaramithic();

                topAmplitude = top;
                // The log-scale graph spans ten divisions below the top, so a top of 0 with 10 per
                // division gives a bottom of -100; in linear units the bottom is 0.
                bottomAmplitude = isLog ? top - (dbPerDiv*10) : 0;

                startFrequency = start;
                stopFrequency = stop;
            }
        }

        double IDPSABitmapResult.StartFrequency
        {
            get { return startFrequency; }
        }

        double IDPSABitmapResult.StopFrequency
        {
            get { return stopFrequency; }
        }

        double IDPSABitmapResult.TopOfGraph
        {
            get { return topAmplitude; }
        }

        double IDPSABitmapResult.BottomOfGraph
        {
            get { return bottomAmplitude; }
        }

        AnalysisPowerUnits IDPSABitmapResult.StoredBitmapPowerUnits
        {
            get { return powerUnits; }
        }

        uint IDPSABitmapResult.DensityNormalizationFactor
        {
            get { return densityNormalizationFactor; }
        }
        #endregion

        #region IMarkerTrace

        /// <summary>
        /// Reports None when no trace parameters were supplied.
        /// </summary>
        TraceSelection IMarkerTrace.Trace
        {
            get { return null == trace ? TraceSelection.None : trace.Trace; }
        }

        bool IMarkerTrace.TraceEnabled
        {
            get
            {
                // Reads the enable and validity flags inside an implicit transaction; a cell
                // without trace parameters counts as enabled.
                using (ISDB.BeginImplicitTransaction())
                    return trace != null ? trace.Enable.Value && trace.Valid.Value : true;
            }
        }

        UnitsType IMarkerTrace.YUnits
        {
            get { return readoutUnits; }
        }

        /// <summary>
        /// Returns a new array on each call, with frequency first and amplitude second.
        /// </summary>
        IMarkerTraceXUnits[] IMarkerTrace.XUnits
        {
            get
            {
                return new IMarkerTraceXUnits[] {
                    new MarkerTraceXUnits(MarkerX.Frequency), 
                    new MarkerTraceXUnits(MarkerX.Amplitude)
                };
            }
        }

        /// <summary>
        /// Returns the raw, unsmoothed count at a flat matrix index as both minimum and maximum;
        /// with no stored data it returns a default WaveformValue.
        /// </summary>
        WaveformValue IMarkerTrace.this[long index]
        {
            get
            {
                WaveformValue wfVal = new WaveformValue();
                ushort[] v = GetReadOnlyReferenceToValue();
                if (v != null)
                {
                    ushort val = v[index];
                    wfVal.yMaximum = wfVal.yMinimum = val;
                }

                return wfVal;
            }
        }

        IXDomainDescription[] IMarkerTrace.SupportedDomains
        {
            get
            {
                return new IXDomainDescription[] { MarkerX.Frequency, MarkerX.Amplitude };
            }
        }

        /// <summary>
        /// Splits a flat index into row and column through the base class, then reports either that
        /// row's amplitude or that column's frequency, depending on the requested domain.
        /// </summary>
        void IMarkerTrace.GetXValue(int markerNumber, long index, IMarkerXValue val)
        {
            // Stays invalid for negative indices, for an uninitialized result, and for domains
            // other than frequency and amplitude.
            val.Valid = false;

            if (index >= 0 && Status != ResultStatus.Uninitialized)
            {
                int row;
                int col;
                GetRowAndColumnForIndex((int)index, out row, out col);

                if (val.Info.DomainID == MarkerX.Amplitude.DomainID)
                {
                    val.XValue = GetAmplitudeForRow(row);
                    val.Valid = true;
                }
                else if (val.Info.DomainID == MarkerX.Frequency.DomainID)
                {
                    val.XValue = GetFrequencyForColumn(col);
                    val.Valid = true;
                }
            }
        }

        /// <summary>
        /// Expects xValues to hold both a frequency and an amplitude value; it quantizes them to a
        /// cell and reads the smoothed count there.
        /// </summary>
        void IMarkerTrace.GetValue(int markerNumber, IMarkerXValue[] xValues, out WaveformValue val, out long traceIndex)
        {
            val = WaveformValue.Invalid;

            IMarkerXValue markerAmplitude;
            IMarkerXValue markerFrequency;
            GetMarkerXValues(xValues, out markerAmplitude, out markerFrequency);

            // The row and column are not clamped here, so a point outside the bitmap leaves val
            // invalid while traceIndex is still computed from them.
            int row = GetRowForAmplitude(markerAmplitude.XValue);
            int col = GetColumnForFrequency(markerFrequency.XValue);
            traceIndex = GetIndex(row, col);

            // The smoothing setting is rounded to a whole number of cells;
            // GetDPxBitmapReadoutValue turns it into a square window.
            int smoothing = (int)Math.Round(markers.DPxSmoothing.Value);

            if (ValidDimensions(row, col))
                val.yMinimum = val.yMaximum = GetDPxBitmapReadoutValue(row, col, smoothing);
        }

        /// <summary>
        /// Local peak search is not offered on the bitmap and reports that no peak was found.
        /// </summary>
        bool IMarkerTrace.LocalPeakSearch(int markerNumber, IMarkerXValue[] currentXValues, double searchWidth, IMarkerXValue[] newXValues)
        {
            return false;
        }

        /// <summary>
        /// Two-stage search: it finds the strongest frequency on the upper-envelope waveform, then
        /// the amplitude of the strongest count in that frequency's column.
        /// </summary>
        bool IMarkerTrace.PeakSearch(int markerNumber, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            IWaveform trace = CreateMaxWaveform();
            BasicFeatureSearch fs = new BasicFeatureSearch(markers);
            double newFreq;

            // When no peak is found, newXValues is left unchanged and false is returned.
            bool peakFound = fs.PeakSearch(trace, out newFreq);
            if (peakFound)
            {
                foreach (IMarkerXValue nxv in newXValues)
                    if (nxv.Info.DomainID == MarkerX.Frequency.DomainID)
                    {
                        nxv.XValue = newFreq;
                        nxv.Valid = true;
                    }

                // The amplitude values are updated only if the column search succeeds; otherwise
                // they keep their previous contents, and the result still reports the frequency
                // peak as found.
                FindHighestSignal(newFreq, newXValues);
            }
            return peakFound;
        }

        /// <summary>
        /// The two higher-peak modes move the marker vertically within its current column; every
        /// other mode moves it horizontally along the upper envelope.
        /// </summary>
        bool IMarkerTrace.NextPeak(int markerNumber, MarkerNextPeakMode mode, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            if (mode == MarkerNextPeakMode.PeakHigherRight ||
                mode == MarkerNextPeakMode.PeakHigherLeft)
            {
                IMarkerXValue markerAmp;
                IMarkerXValue markerFrequency;
                GetMarkerXValues(currentXValues, out markerAmp, out markerFrequency);

                double searchFrequency = markerFrequency.XValue;

                // Builds the column histogram at the marker's current frequency and searches it
                // starting from the marker's current amplitude.
                IWaveform trace = CreateHistogram(searchFrequency);
                double searchAmp = markerAmp.XValue;

                DPxFeatureSearch fs = new DPxFeatureSearch(markers);

                double newAmp;
                // Maps PeakHigherLeft to an inclusive left search and PeakHigherRight to a right
                // search.
                MarkerNextPeakMode phMode = mode == MarkerNextPeakMode.PeakHigherLeft
                                                ? MarkerNextPeakMode.LeftInclusive
                                                : MarkerNextPeakMode.Right;

                bool peakFound = fs.NextPeak(phMode, trace, searchAmp, out newAmp);
                
                if (peakFound)
                {
                    foreach (IMarkerXValue nxv in newXValues)
                        if (nxv.Info.DomainID == MarkerX.Frequency.DomainID)
                        {
                            // A vertical move keeps the frequency and replaces only the amplitude.
                            nxv.XValue = markerFrequency.XValue;
                            nxv.Valid = true;
                        }
                        else if (nxv.Info.DomainID == MarkerX.Amplitude.DomainID)
                        {
                            nxv.XValue = newAmp;
                            nxv.Valid = true;
                        }
                }
                return peakFound;
            }

            // Horizontal case: the frequency search runs on the envelope waveform, and the
            // amplitude is then re-derived from the new column as in PeakSearch.
            IWaveform trace1 = CreateMaxWaveform();

            IMarkerXValue markerAmp2;
            IMarkerXValue markerFrequency2;
            GetMarkerXValues(currentXValues, out markerAmp2, out markerFrequency2);

            double searchFrequency2 = markerFrequency2.XValue;
            BasicFeatureSearch fs2 = new BasicFeatureSearch(markers);

            double newFreq;
            bool peakFound2 = fs2.NextPeak(mode, trace1, searchFrequency2, out newFreq);
            if (peakFound2)
            {
                foreach (IMarkerXValue nxv in newXValues)
                {
                    if (nxv.Info.DomainID == MarkerX.Frequency.DomainID)
                    {
                        nxv.XValue = newFreq;
                        nxv.Valid = true;
                    }
                }
                FindHighestSignal(newFreq, newXValues);
            }
            
            return peakFound2;
        }

        /// <summary>
        /// Snaps the proposed frequency and amplitude to the nearest cell and copies them to
        /// newXValues. For example, with 1.0 to 1.5 GHz over 501 columns, 1.0004 GHz rounds to
        /// column 0 and becomes 1.0 GHz, marked invalid and quantized.
        /// </summary>
        bool IMarkerTrace.SetXValue(int markerNumber, IMarkerXValue[] proposedNewValues, IMarkerXValue[] newXValues, out bool quantized)
        {
            IMarkerXValue markerAmplitude;
            IMarkerXValue markerFrequency;
            GetMarkerXValues(proposedNewValues, out markerAmplitude, out markerFrequency);
            quantized = false;

            int col = GetColumnForFrequency(markerFrequency.XValue);
            double newFrequency = GetFrequencyForColumn(col);
            // An exact match leaves the value and its Valid flag untouched; any change clears
            // Valid and sets quantized.
            if (markerFrequency.XValue != newFrequency)
            {
                markerFrequency.Valid = false;
                markerFrequency.XValue = newFrequency;
                quantized = true;
            }

            int row = GetRowForAmplitude(markerAmplitude.XValue);
            double newAmplitude = GetAmplitudeForRow(row);
            // Snapping also clamps: amplitudes above top or below bottom land on row 0 or the last
            // row.
            if (markerAmplitude.XValue != newAmplitude)
            {
                markerAmplitude.Valid = false;
                markerAmplitude.XValue = newAmplitude;
                quantized = true;
            }

            // The adjusted values are the objects taken from proposedNewValues, so those entries
            // are changed as well.
            SetMarkerXValues(newXValues, markerAmplitude, markerFrequency);

            // Always accepts the move, even when it was quantized.
            return true;
        }

        /// <summary>
        /// Moves the marker by whole cells through AdjustXValue; the long amount is narrowed to
        /// int.
        /// </summary>
        IMarkerXValue[] IMarkerTrace.IncrementXValue(int markerNumber, long incrementAmount, IXDomainDescription domain,
                                                     IMarkerXValue[] currentXValues)
        {
            return AdjustXValue(markerNumber, (int)incrementAmount, domain, currentXValues);
        }

        IMarkerXValue[] IMarkerTrace.DecrementXValue(int markerNumber, long decrementAmount, IXDomainDescription domain,
                                                     IMarkerXValue[] currentXValues)
        {
            // Negates the amount so that one helper serves both directions.
            return AdjustXValue(markerNumber, (int)-decrementAmount, domain, currentXValues);
        }

        /// <summary>
        /// Formats Y and YDelta readouts as a value and a unit suffix, with readout units appended
        /// to the second string.
        /// </summary>
        string[] IMarkerTrace.ToStrings(int markerNumber, double val, MarkerAttribute attribute)
        {
            string[] retVal = null;

            switch (attribute)
            {
                case MarkerAttribute.Y:
                case MarkerAttribute.YDelta:
                    retVal = yFormattedNumber.GetNumberString(val);
                    retVal[1] += AttributedEnum.ToString(((IMarkerTrace)this).YUnits);
                    break;

                default:
                    break;
            }

            // Any other attribute returns two empty strings rather than null.
            if (retVal == null)
            {
                retVal = new string[2];
                retVal[0] = retVal[1] = String.Empty;
            }

            return retVal;
        }

        /// <summary>
        /// Formats X and XDelta values with amplitude units or Hz depending on the domain; unlike
        /// the double overload, it returns null for other attributes or domains.
        /// </summary>
        string[] IMarkerTrace.ToStrings(int markerNumber, IMarkerXValue val, MarkerAttribute attribute)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                string[] retVal = null;

                switch (attribute)
                {
                    case MarkerAttribute.X:
                    case MarkerAttribute.XDelta:
                        if (val.Info.DomainID == MarkerX.Amplitude.DomainID)
                        {
                            retVal = amplitudeFormattedNumber.GetNumberString(val.XValue);
                            retVal[1] += AttributedEnum.ToString(amplitudeUnits);
                        }
                        else if (val.Info.DomainID == MarkerX.Frequency.DomainID)
                        {
                            retVal = frequencyFormattedNumber.GetNumberString(val.XValue);
                            retVal[1] += AttributedEnum.ToString(UnitsType.Hz);
                        }

                        break;

                    default:
                        break;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Only valid amplitude values are converted, from the axis units to toUnits through
        /// decimal arithmetic; frequencies and invalid values pass through unchanged.
        /// </summary>
        double IMarkerTrace.ConvertXFromTrace(int markerNumber, IMarkerXValue x, UnitsType toUnits)
        {
            double convXVal = x.XValue;

            if (x.Valid)
            {
                if (x.Info.DomainID == MarkerX.Amplitude.DomainID)
                    convXVal = (double)AmplitudeConverter.convert((decimal)x.XValue, amplitudeUnits, toUnits);
            }

            return convXVal;
        }

        /// <summary>
        /// The reverse of ConvertXFromTrace: it brings a valid amplitude from fromUnits into the
        /// axis units.
        /// </summary>
        double IMarkerTrace.ConvertXToTrace(int markerNumber, IMarkerXValue x, UnitsType fromUnits)
        {
            double convXVal = x.XValue;

            if (x.Valid)
            {
                if (x.Info.DomainID == MarkerX.Amplitude.DomainID)
                    convXVal = (double)AmplitudeConverter.convert((decimal)x.XValue, fromUnits, amplitudeUnits);
            }

            return convXVal;
        }

        double IMarkerTrace.ConvertX(int markerNumber, IMarkerXValue x, UnitsType fromUnits, UnitsType toUnits)
        {
            return 0;
        }

        /// <summary>
        /// this event is called when the trace/markers are changed.
        /// </summary>
        event EventHandler IMarkerTrace.ValueChanged
        {
            // Registers handlers under the cell-specific change reason, so they fire on the same
            // changes as changeReason.ValueChanged.
            add { addEvent(value, ChangeReason.CellSpecific); }
            remove { removeEvent(value, ChangeReason.CellSpecific); }
        }
        #endregion

        #region IMarkerTrace
        /// <summary>
        /// Raised by SetAmplitudeDisplayAttributes only when the amplitude base units actually
        /// change.
        /// </summary>
        public event EventHandler XUnitsChanged2;

        public event EventHandler TraceEnabledChanged;
        #endregion

        #region CellArchive
        /// <summary>
        /// Writes only the axis limits and the density factor; the matrix itself is handled by the
        /// base class.
        /// </summary>
        protected override void SaveParameters(CellArchive archive, SaveSubset saveWhat)
        {
            archive.Writer.WriteElementString(s_xStartElementName, XmlConvert.ToString(startFrequency));
            archive.Writer.WriteElementString(s_xStopElementName, XmlConvert.ToString(stopFrequency));
            archive.Writer.WriteElementString(s_topElementName, XmlConvert.ToString(topAmplitude));
            archive.Writer.WriteElementString(s_bottomElementName, XmlConvert.ToString(bottomAmplitude));
            archive.Writer.WriteElementString(s_densityElementName, XmlConvert.ToString(densityNormalizationFactor));
        }

        /// <summary>
        /// Reads elements in any order until the base class reports the end of the derived section;
        /// each branch consumes its element with ReadElementString.
        /// </summary>
        protected override void RestoreParameters(CellArchive archive, SaveSubset restoreWhat)
        {
            while (!EndOfDerivedParameterRecall(archive))
            {
                if (archive.Reader.Name == s_xStartElementName)
                {
                    this.startFrequency = XmlConvert.ToDouble(archive.Reader.ReadElementString(s_xStartElementName));
                }
                else if (archive.Reader.Name == s_xStopElementName)
                {
                    this.stopFrequency = XmlConvert.ToDouble(archive.Reader.ReadElementString(s_xStopElementName));
                }
                else if (archive.Reader.Name == s_topElementName)
                {
                    this.topAmplitude = XmlConvert.ToDouble(archive.Reader.ReadElementString(s_topElementName));
                }
                else if (archive.Reader.Name == s_bottomElementName)
                {
                    this.bottomAmplitude = XmlConvert.ToDouble(archive.Reader.ReadElementString(s_bottomElementName));
                }
                else if (archive.Reader.Name == s_densityElementName)
                {
                    this.densityNormalizationFactor =
                        XmlConvert.ToUInt32(archive.Reader.ReadElementString(s_densityElementName));
                }
            }
        }

        /// <summary>
        /// Restores through the base class, rebuilds a missing density factor, and then restores
        /// marker state when that was requested.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // Must be reset before base.Restore: an archive without the density element leaves it
            // at 0, which triggers the recomputation below.
            this.densityNormalizationFactor = 0; // set to default for detecting legacy files
            base.Restore(archive, restoreWhat);

            // Legacy File recall compatibility
            if (this.densityNormalizationFactor == 0)
            {
                int rows;
                int columns;
                GetDimensions(out rows, out columns);
                uint maxVariableValue = 0;
                // The rebuilt factor is the largest column sum of counts; for columns summing to
                // 5, 9 and 2 it becomes 9. It stays 0 if every column is empty.
                for (int col = 0; col < columns; col++)
                {
                    uint colSum = 0;
                    for (int row = 0; row < rows; row++)
                    {
                        colSum += GetElement(row, col);
                    }
                    if (maxVariableValue < colSum)
                        maxVariableValue = colSum;
                }

                this.densityNormalizationFactor = maxVariableValue;
            }

            // Marker parameters are restored only when the Markers flag is in restoreWhat.
            if ((restoreWhat & SaveSubset.Markers) != SaveSubset.None)
            {
                UpdateRestoreParameters(archive, restoreWhat);
            }
        }

        #endregion

        /// <summary>
        /// A null argument leaves the formatter unchanged.
        /// </summary>
        public void SetFrequencyDisplayAttributes(DisplayAttributes attributes)
        {
            if (attributes != null)
            {
                frequencyFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
                frequencyFormattedNumber.RoundingMode = attributes.RoundingMode;
                frequencyFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;
            }
        }

        /// <summary>
        /// Besides formatting, this sets the amplitude base units, which the log-bottom rule and
        /// the X conversions depend on.
        /// </summary>
        public void SetAmplitudeDisplayAttributes(DisplayAttributes attributes)
        {
            if (attributes != null)
            {
                amplitudeFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
                amplitudeFormattedNumber.RoundingMode = attributes.RoundingMode;
                amplitudeFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;
                // Compared before the assignment so the event fires only on a real change of
                // units.
                bool unitsChanged = amplitudeUnits != attributes.BaseUnits;
                amplitudeUnits = attributes.BaseUnits;
                if (unitsChanged && XUnitsChanged2 != null)
                    XUnitsChanged2(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Also sets the readout units without raising any event.
        /// </summary>
        public void SetYDisplayAttributes(DisplayAttributes attributes)
        {
            if (attributes != null)
            {
                yFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
                yFormattedNumber.RoundingMode = attributes.RoundingMode;
                yFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;
                readoutUnits = attributes.BaseUnits;
            }
        }

        /// <summary>
        /// Searches the histogram of the column at searchFrequency, starting from the top of the
        /// graph, and writes the found amplitude into the amplitude entries of newXValues.
        /// </summary>
        private bool FindHighestSignal(double searchFrequency, IMarkerXValue[] newXValues)
        {
            IWaveform trace = CreateHistogram(searchFrequency);

            DPxFeatureSearch fs = new DPxFeatureSearch(markers);

            double newAmp;
            // Starting at topAmplitude with an inclusive left search lets the top row itself count
            // as a candidate.
            bool peakFound = fs.NextPeak(MarkerNextPeakMode.LeftInclusive, trace, topAmplitude, out newAmp);
            if (peakFound)
            {
                foreach (IMarkerXValue nxv in newXValues)
                    if (nxv.Info.DomainID == MarkerX.Amplitude.DomainID)
                    {
                        nxv.XValue = newAmp;
                        nxv.Valid = true;
                    }
            }
            return peakFound;
        }

        /// <summary>
        /// Builds one point per row for a column: X is the row's amplitude and Y is the smoothed
        /// count, so point index matches row index and X falls as the index rises.
        /// </summary>
        private IWaveform CreateHistogram(double searchFrequency)
        {
            int col = GetColumnForFrequency(searchFrequency);
            int smoothing = (int)Math.Round(markers.DPxSmoothing.Value);

            int rows;
            int cols;
            this.GetDimensions(out rows, out cols);

            ExplicitXWaveform trace = new ExplicitXWaveform(rows, false);
            trace.SetYUnits(readoutUnits);
            // Rows are filled from the bottom amplitude up; because each point is set by its own
            // index, the order of filling does not change the result.
            for (int i = rows - 1; i >= 0; --i)
            {
                float x = (float)GetAmplitudeForRow(i);
                float bitmapVal = GetDPxBitmapReadoutValue(i, col, smoothing);

                trace.SetPoint(i, new WaveformPoint(x, bitmapVal, bitmapVal));
            }
            return trace;
        }

        /// <summary>
        /// Builds an upper envelope with one point per column: each point's Y is the amplitude of
        /// the highest row whose raw count exceeds the DPx threshold.
        /// </summary>
        private IWaveform CreateMaxWaveform()
        {
            // Sized for 501 points, matching the fixed 500 steps used by GetColumnForFrequency.
            ExplicitXWaveform trace = new ExplicitXWaveform(501, false);
            trace.SetYUnits(amplitudeUnits);

            double threshold = markers.DPxThreshold.Value;

            int rows;
            int cols;
            this.GetDimensions(out rows, out cols);

            // A column with no count above the threshold gets the bottom amplitude.
            for (int i = 0; i < cols; ++i)
            {
                float x = (float)GetFrequencyForColumn(i);
                float y = (float)bottomAmplitude;

                // Scanning from row 0 means the first hit found is the highest amplitude in the
                // column.
                for (int j = 0; j < rows; ++j)
                {
                    if (GetElement(j, i) > threshold)
                    {
                        y = (float)GetAmplitudeForRow(j);
                        break;
                    }
                }

                trace.SetPoint(i, new WaveformPoint(x, y, y));
            }

            return trace;
        }

        /// <summary>
        /// Picks out the frequency and amplitude entries by domain; a missing domain stays null,
        /// and if a domain repeats, the last entry wins.
        /// </summary>
        private void GetMarkerXValues(IMarkerXValue[] xValues,
                                      out IMarkerXValue markerAmplitude, out IMarkerXValue markerFrequency)
        {
            markerAmplitude = null;
            markerFrequency = null;

            foreach (IMarkerXValue xv in xValues)
            {
                if (xv.Info.DomainID == MarkerX.Frequency.DomainID)
                    markerFrequency = xv;
                else if (xv.Info.DomainID == MarkerX.Amplitude.DomainID)
                    markerAmplitude = xv;
            }
        }

        /// <summary>
        /// Copies value and validity onto entries of the matching domain; entries of other domains
        /// are left alone.
        /// </summary>
        private void SetMarkerXValues(IMarkerXValue[] xValues,
                                      IMarkerXValue markerAmplitude, IMarkerXValue markerFrequency)
        {
            SetMarkerXValues(xValues, markerAmplitude.XValue, markerAmplitude.Valid, markerFrequency.XValue, markerFrequency.Valid);
        }

        private void SetMarkerXValues(IMarkerXValue[] xValues,
        double amplitude, bool amplitudeValid, double frequency, bool frequencyValid)
        {
            foreach (IMarkerXValue mkrAxisVal in xValues)
            {
                if (mkrAxisVal.Info.DomainID == MarkerX.Frequency.DomainID)
                {
                    mkrAxisVal.XValue = frequency;
                    mkrAxisVal.Valid = frequencyValid;
                }
                else if (mkrAxisVal.Info.DomainID == MarkerX.Amplitude.DomainID)
                {
                    mkrAxisVal.XValue = amplitude;
                    mkrAxisVal.Valid = amplitudeValid;
                }
            }
        }

        /// <summary>
        /// Steps only values in the given domain and returns new MarkerXValue objects for them; if
        /// none match, it returns the input array unchanged.
        /// </summary>
        private IMarkerXValue[] AdjustXValue(int markerNumber, int delta, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            System.Collections.Generic.List<IMarkerXValue> retValHolder = new System.Collections.Generic.List<IMarkerXValue>();
            for (int i = 0; i < currentXValues.Length; i++)
            {
                IMarkerXValue curVal = currentXValues[i];
                if (curVal.Info.DomainID == domain.DomainID)
                {
                    if (curVal.Info.DomainID == MarkerX.Frequency.DomainID)
                    {
                        int col = GetColumnForFrequency(curVal.XValue) + delta;
                        double frequency = GetFrequencyForColumn(col);
                        retValHolder.Add(new MarkerXValue(curVal.Info, frequency));
                    }
                    else if (curVal.Info.DomainID == MarkerX.Amplitude.DomainID)
                    {
                        // Rows count downward from the top, so a positive increment lowers the row
                        // number, which raises the amplitude.
                        int row = GetRowForAmplitude(curVal.XValue) - delta;   // reverse for rows
                        double amplitude = GetAmplitudeForRow(row);
                        retValHolder.Add(new MarkerXValue(curVal.Info, amplitude));
                    }
                }
            }

            // Results are clamped to the bitmap edges by GetFrequencyForColumn and
            // GetAmplitudeForRow.
            if (retValHolder.Count > 0)
                return retValHolder.ToArray();
            
            return currentXValues;
        }

        /// <summary>
        /// Uses a fixed 500 steps across the span rather than the column count, and does not clamp;
        /// for 1.0 to 1.5 GHz, 1.25 GHz gives column 250.
        /// </summary>
        private int GetColumnForFrequency(double frequency)
        {
            return (int)Math.Round((500 * (frequency - startFrequency) / (stopFrequency - startFrequency)));
        }

        /// <summary>
        /// Inverse of GetAmplitudeForRow, without clamping: with 101 rows, top 0 and bottom -100,
        /// an amplitude of -30 gives round(100 × 0.3) = row 30.
        /// </summary>
        private int GetRowForAmplitude(double amplitude)
        {
            int rows;
            int cols;
            GetDimensions(out rows, out cols);
            return (int)Math.Round(((rows - 1) * (1 - (amplitude - bottomAmplitude) / (topAmplitude - bottomAmplitude))));
        }

        /// <summary>
        /// Clamps the column into range before mapping; for 1.0 to 1.5 GHz over 501 columns, column
        /// 250 gives 1.25 GHz and column 600 gives 1.5 GHz.
        /// </summary>
        private double GetFrequencyForColumn(int col)
        {
            int rows;
            int cols;
            GetDimensions(out rows, out cols);

            if (col < 0) col = 0;
            if (col >= cols) col = cols - 1;
            return startFrequency + col * (stopFrequency - startFrequency) / (cols - 1);
        }

        /// <summary>
        /// Clamps the row into range; row 0 maps to the top amplitude and the last row maps to the
        /// bottom amplitude.
        /// </summary>
        private double GetAmplitudeForRow(int row)
        {
            int rows;
            int cols;
            GetDimensions(out rows, out cols);

            if (row < 0) row = 0;
            if (row >= rows) row = rows - 1;
            return bottomAmplitude + (topAmplitude - bottomAmplitude) * (1 - row / (double)(rows - 1));
        }

        /// <summary>
        /// Averages raw counts over a square window centred on the cell, skipping cells outside the
        /// matrix, so a corner cell with a 3×3 window averages only 4 cells.
        /// </summary>
        private float GetDPxBitmapReadoutValue(int row, int col, int smoothing)
        {
            // Integer division makes the window side odd: a smoothing of 5 gives radius 2 (5×5), 4
            // gives radius 1 (3×3), and 1 or 2 gives the single cell.
            int rad = (smoothing - 1) / 2;
            double sum = 0;
            int nPts = 0;

            for (int i = row - rad; i <= row + rad; i++)
                for (int j = col - rad; j <= col + rad; j++)
                {
                    if (ValidDimensions(i, j))
                    {
                        sum += GetElement(i, j);
                        nPts++;
                    }
                }

            // When no cell in the window is inside the matrix, this is 0.0 / 0 and yields NaN.
            return (float)(sum / nPts);
        }

        /// <summary>
        /// Exposes the cell's base name to marker code.
        /// </summary>
        string IMarkerTrace.Name
        {
            get { return Name; }
        }
    }
}
