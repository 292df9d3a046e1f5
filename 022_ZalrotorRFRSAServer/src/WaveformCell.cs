/*
 * Holds one measured waveform trace in the instrument state database and serves it as a result, as
 * a marker trace and as a savable cell. Almost every read and write of the waveform runs inside an
 * implicit database transaction. Writes share one sequence: update the stored waveform, set the
 * result status, call NewValue, then call WaveformChanged. WaveformChanged passes the change
 * reason to the database and also raises this cell's own marker events. Marker positions come in
 * as IMarkerXValue arrays, and only the entries whose domain ID matches this trace's x domain are
 * read or written.
 */
namespace Zalrotor.RF.RSA.Server
{
    using System;
    using System.Collections;
    using Zalrotor.RF.RSA.Shared;

    public class WaveformCell : SavableTraceCell, IWaveformResult, IResult, IDisposed2, IMarkerTrace
    {
        /// <summary>
        /// Flag bits that WaveformChanged uses to read a ChangeReason after a cast. The cast keeps
        /// the same bits, so each value here must equal the ChangeReason bit it stands for, or the
        /// matching event is never raised.
        /// </summary>
        [Flags]
        public enum changeReason
        {
            ValueChanged = 2,
            CountChanged = 0x20,
            LimitResultChanged = 0x40,
            XUnitsChanged = 0x80,
            TraceEnabledChanged = 0x100,
            ValueChanged2 = 0x200,
            YUnitsChanged = 0x400
        }

        private const string s_wfmCellTypeName = "Waveform";
        private const string s_xstartElement = "XStart";
        private const string s_xstopElement = "XStop";
        private const string s_minMaxElement = "MinMax";
        /// <summary>
        /// Backs the IMarkerTrace.ValueChanged event. WaveformChanged raises it directly, not
        /// through the database's addEvent mechanism.
        /// </summary>
        private EventHandler ValueChangedEvent2;
        private EventHandler XUnitsChanged2Event;
        private EventHandler TraceEnabledChangedEvent;
        /// <summary>
        /// The stored waveform. Init leaves it null when no initial value is given, and many
        /// members check for null before using it.
        /// </summary>
        private IWaveformInternal m_waveform;
        /// <summary>
        /// Peak-search strategy supplied from outside through SearchHelper. While it is null, the
        /// peak-search methods return false and leave the new values untouched.
        /// </summary>
        private IFeatureSearch m_searchHelper;
        private ITraceParameters m_trace;
        /// <summary>
        /// The same object as the trace parameters, cast to the savable interface. It is null when
        /// the trace does not implement ISavableTraceParameters, and then Source falls back to the
        /// current acquisition.
        /// </summary>
        private ISavableTraceParameters m_saveParameters;
        /// <summary>
        /// Holds a single entry built from the x domain in Init. SetXUnits keeps it in step with
        /// the waveform's x units, so markers see the same units.
        /// </summary>
        private MarkerTraceXUnits[] m_xUnitsArray;
        private IXDomainDescription m_xDomain;
        /// <summary>
        /// Formatting state for marker position strings. SetXDisplayAttributes and
        /// GetXDisplayAttributes read and write its prefix, rounding mode and digit count.
        /// </summary>
        private FormattedDoubleNumber m_xFormattedNumber = new FormattedDoubleNumber();
        private FormattedDoubleNumber m_yFormattedNumber = new FormattedDoubleNumber();

        /// <summary>
        /// Each of the four constructors passes the trace to the base class as savable parameters
        /// and then calls Init. Overloads without a priority use StatePriority, and overloads
        /// without result information pass null.
        /// </summary>
        public WaveformCell(InstrumentStateDatabase db, string name, IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace, ResultLimitInformation resultInfo) : base(db, name, trace as ISavableTraceParameters, resultInfo)
        {
            this.Init(initialValue, xDomain, trace, NotifyPriority.StatePriority, resultInfo);
        }

        public WaveformCell(InstrumentStateDatabase db, string name, IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace, NotifyPriority priority, ResultLimitInformation resultInfo) : base(db, name, trace as ISavableTraceParameters, resultInfo)
        {
            this.Init(initialValue, xDomain, trace, priority, resultInfo);
        }

        public WaveformCell(InstrumentStateDatabase db, string name, IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace) : base(db, name, trace as ISavableTraceParameters, null)
        {
            this.Init(initialValue, xDomain, trace, NotifyPriority.StatePriority, null);
        }

        public WaveformCell(InstrumentStateDatabase db, string name, IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace, NotifyPriority priority) : base(db, name, trace as ISavableTraceParameters, null)
        {
            this.Init(initialValue, xDomain, trace, priority, null);
        }

        /// <summary>
        /// Reads the waveform's MinMax flag, or sets it through SetMinMax. No change notification
        /// is raised here.
        /// </summary>
        public bool MinMax
        {
            get
            {
                bool minMax;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    minMax = this.m_waveform.MinMax;
                }
                return minMax;
            }
            set
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    this.m_waveform.SetMinMax(value);
                }
            }
        }

        /// <summary>
        /// Returns the point at index from the stored waveform under a transaction. The bounds
        /// check is left to the waveform's own indexer.
        /// </summary>
        public WaveformPoint this[int index]
        {
            get
            {
                WaveformPoint point;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    point = this.m_waveform[index];
                }
                return point;
            }
        }

        public int Count
        {
            get
            {
                int count;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    count = this.m_waveform.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Gives None while no waveform is held, so callers such as ToStrings can format units
        /// before any data exists.
        /// </summary>
        public UnitsType XUnits
        {
            get
            {
                UnitsType units;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    units = UnitsType.None;
                    if (this.m_waveform != null)
                    {
                        units = this.m_waveform.XUnits;
                    }
                }
                return units;
            }
        }

        public UnitsType YUnits
        {
            get
            {
                UnitsType units = UnitsType.None;
                if (this.m_waveform != null)
                {
                    units = this.m_waveform.YUnits;
                }
                return units;
            }
        }

        public ITraceParameters Parameters
        {
            get
            {
                return this.m_trace;
            }
        }

        public bool EquallySpacedX
        {
            get
            {
                bool equallySpaced;
                using (this.ISDB.BeginImplicitTransaction())
                {
                    equallySpaced = this.m_waveform.EquallySpacedX;
                }
                return equallySpaced;
            }
        }

        /// <summary>
        /// Stores a copy of waveform as a full result.
        /// </summary>
        public SetVal SetValue(IWaveform waveform, AcquisitionTimeSpan timeSpan)
        {
            return this.SetValue(waveform, timeSpan, true);
        }

        /// <summary>
        /// Returns Rejected without changing anything when either waveform is null or the cell is
        /// read-only. When the point count changes, Change1 is added to the reason so CountChanged
        /// subscribers are notified too. The time span is set before the data is copied. The status
        /// becomes Full or Partial only while the trace is enabled, and None otherwise.
        /// </summary>
        public SetVal SetValue(IWaveform waveform, AcquisitionTimeSpan timeSpan, bool fullResults)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                if ((waveform == null) || (this.m_waveform == null))
                {
                    return SetVal.Rejected;
                }
                if (this.ReadOnly)
                {
                    return SetVal.Rejected;
                }
                ChangeReason reason = ChangeReason.ValueChanged;
                if (this.m_waveform.Count != waveform.Count)
                {
                    reason |= ChangeReason.Change1;
                }
                this.SetAcquisitionTimeSpan(timeSpan);
                this.m_waveform.CopyFromInternal(waveform);
                if (this.TraceEnabled)
                {
                    this.SetStatus(fullResults ? ResultStatus.Full : ResultStatus.Partial);
                }
                else
                {
                    this.SetStatus(ResultStatus.None);
                }
                this.NewValue();
                this.WaveformChanged(reason);
                return SetVal.Accepted;
            }
        }

        /// <summary>
        /// Swaps in a new waveform and returns the old one. It raises no change notification and
        /// does not call NewValue, so the caller must notify if the change should be seen.
        /// </summary>
        protected IWaveformInternal ReplaceWaveform(IWaveformInternal newWfm)
        {
            IWaveformInternal waveform = this.m_waveform;
            this.m_waveform = newWfm;
            return waveform;
        }

        /// <summary>
        /// The try/finally disposes the implicit transaction just as a using block would.
        /// </summary>
        public override void Invalidate()
        {
            ChangeReason reason;
            ITransaction transaction = ISDB.BeginImplicitTransaction();
            try
            {
                // The work is skipped for read-only cells and for cells whose status is already
                // None, so invalidating an empty result sends no notification.
                if (!this.ReadOnly && (base.Status != ResultStatus.None))
                {
                    base.Invalidate();
                    this.NewValue();
                    if (this.m_waveform != null)
                    {
                        this.m_waveform.Invalidate();
                    }
                    // Change5 is the reason that ValueChanged2 subscribers listen for.
                    reason = ChangeReason.ValueChanged | ChangeReason.Change5;
                    this.WaveformChanged(reason);
                }
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns a clone, so the caller can hold the result outside the transaction.
        /// </summary>
        public IWaveform GetPrefilteredValue()
        {
            IWaveform waveform;
            using (this.ISDB.BeginImplicitTransaction())
            {
                waveform = this.m_waveform.Clone();
            }
            return waveform;
        }

        /// <summary>
        /// Goes through GetPrefilteredValue, so the result is the same clone that
        /// GetPrefilteredValue returns.
        /// </summary>
        IWaveform IWaveformResult.GetValue()
        {
            IWaveform prefilteredValue;
            using (this.ISDB.BeginImplicitTransaction())
            {
                prefilteredValue = this.GetPrefilteredValue();
            }
            return prefilteredValue;
        }

        /// <summary>
        /// Copies the stored waveform into a waveform the caller supplies. Nothing happens when val
        /// is null.
        /// </summary>
        public void GetValue(IWaveform val)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                if (val != null)
                {
                    val.CopyFrom(this.m_waveform);
                }
            }
        }

        /// <summary>
        /// Gives WaveformPoint.Invalid unless the status is Full or Partial. The index found is
        /// thrown away.
        /// </summary>
        public WaveformPoint GetClosestPoint(double x)
        {
            long num;
            using (this.ISDB.BeginImplicitTransaction())
            {
                return this.InternalGetClosestPoint(x, out num);
            }
        }

        /// <summary>
        /// Computes the range on a cloned copy made through GetValue, not on the stored waveform
        /// directly.
        /// </summary>
        public void GetYRange(out float min, out float max)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                ((IWaveformResult) this).GetValue().GetYRange(out min, out max);
            }
        }

        public void GetXRange(out double min, out double max)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                this.m_waveform.GetXRange(out min, out max);
            }
        }

        /// <summary>
        /// Maps an x range on the trace to acquisition timestamps. When the waveform's internal x
        /// units are seconds, startX and endX are converted from the displayed x units into
        /// seconds. Otherwise the whole acquisition time span is used and the given x values are
        /// ignored. Both seconds values pass through RSAMath.SafeConvert before they become
        /// timestamps against the time span's reference.
        /// </summary>
        public void GetInputDataRange(double startX, double endX, out TimeStamp startTimestamp, out TimeStamp endTimestamp)
        {
            double dSec;
            double num2;
            using (this.ISDB.BeginImplicitTransaction())
            {
                if (this.m_waveform.XUnitsInternal == UnitsType.s)
                {
                    dSec = this.m_waveform.ConvertX(startX, this.m_waveform.XUnits, UnitsType.s);
                    num2 = this.m_waveform.ConvertX(endX, this.m_waveform.XUnits, UnitsType.s);
                }
                else
                {
                    dSec = base.TimeSpan.Start;
                    num2 = base.TimeSpan.End;
                }
                startTimestamp = new TimeStamp(base.TimeSpan.TimeReference, RSAMath.SafeConvert(dSec));
                endTimestamp = new TimeStamp(base.TimeSpan.TimeReference, RSAMath.SafeConvert(num2));
            }
        }

        public double ConvertX(double val, UnitsType fromUnits, UnitsType toUnits)
        {
            double num;
            using (this.ISDB.BeginImplicitTransaction())
            {
                num = this.m_waveform.ConvertX(val, fromUnits, toUnits);
            }
            return num;
        }

        public double ConvertY(float val, UnitsType fromUnits, UnitsType toUnits)
        {
            double num;
            using (this.ISDB.BeginImplicitTransaction())
            {
                num = this.m_waveform.ConvertY(val, fromUnits, toUnits);
            }
            return num;
        }

        /// <summary>
        /// Subscribes through the database's change-reason mechanism. Handlers run when a reason
        /// carrying ValueChanged reaches Changed.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.ValueChanged);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.ValueChanged);
            }
        }

        /// <summary>
        /// Fires for Change1, which SetValue and Restore add only when the point count differs.
        /// </summary>
        public event EventHandler CountChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.Change1);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change1);
            }
        }

        /// <summary>
        /// Fires for Change5, which Invalidate and a successful Restore add.
        /// </summary>
        public event EventHandler ValueChanged2
        {
            add
            {
                this.addEvent(value, ChangeReason.Change5);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change5);
            }
        }

        /// <summary>
        /// Fires for Change3, which SetXUnits adds only when the units really change.
        /// </summary>
        public event EventHandler XUnitsChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.Change3);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change3);
            }
        }

        /// <summary>
        /// Fires for Change6, which SetYUnits and SetYNumericDisplayAttributes add when the y units
        /// change.
        /// </summary>
        public event EventHandler YUnitsChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.Change6);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change6);
            }
        }

        /// <summary>
        /// Marks val invalid first, so a domain mismatch, an invalid point or an exception from the
        /// lookup all leave it invalid.
        /// </summary>
        public void GetXValue(int markerNumber, long traceIndex, IMarkerXValue val)
        {
            val.Valid = false;
            if (val.Info.DomainID == this.m_xDomain.DomainID)
            {
                try
                {
                    WaveformPoint point;
                    using (this.ISDB.BeginImplicitTransaction())
                    {
                        // traceIndex is narrowed from long to int before the lookup.
                        point = this.m_waveform[(int) traceIndex];
                    }
                    if (point.x != WaveformPoint.InvalidValue)
                    {
                        val.XValue = point.x;
                        val.Valid = true;
                    }
                    return;
                }
                catch
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Finds this trace's x value among the marker's values and then snaps it to the nearest
        /// point. traceIndex stays -1 when no valid x value exists for this domain. When the status
        /// is neither Full nor Partial, InternalGetClosestPoint also gives -1 and val is Invalid.
        /// </summary>
        public void GetValue(int markerNumber, IMarkerXValue[] xValues, out WaveformValue val, out long traceIndex)
        {
            double num;
            traceIndex = -1L;
            if (this.GetOurXValue(xValues, out num))
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    WaveformPoint point = this.InternalGetClosestPoint(num, out traceIndex);
                    if (point.x != WaveformPoint.InvalidValue)
                    {
                        val = new WaveformValue(point);
                    }
                    else
                    {
                        val = WaveformValue.Invalid;
                    }
                    return;
                }
            }
            val = WaveformValue.Invalid;
        }

        /// <summary>
        /// Formats a y value as a two-part string whose second part gets the y units appended. Only
        /// ActualValue and DomainValue are formatted. Every other attribute gives two empty
        /// strings, never null.
        /// </summary>
        public string[] ToStrings(int markerNumber, double val, MarkerAttribute attribute)
        {
            string[] strArray2;
            using (this.ISDB.BeginImplicitTransaction())
            {
                string[] strArray = null;
                switch (attribute)
                {
                    case MarkerAttribute.ActualValue:
                    case MarkerAttribute.DomainValue:
                        strArray = this.m_yFormattedNumber.GetNumberString(val);
                        strArray[1] = strArray[1] + AttributedEnum.ToString(this.YUnits);
                        break;
                }
                if (strArray == null)
                {
                    strArray = new string[2];
                    strArray[0] = strArray[1] = string.Empty;
                }
                strArray2 = strArray;
            }
            return strArray2;
        }

        /// <summary>
        /// Only Position and DeltaPosition in this trace's domain are formatted, with the x units
        /// appended. Every other case returns null, unlike the y overload above.
        /// </summary>
        public string[] ToStrings(int markerNumber, IMarkerXValue xValue, MarkerAttribute attribute)
        {
            string[] strArray2;
            using (this.ISDB.BeginImplicitTransaction())
            {
                string[] strArray = null;
                switch (attribute)
                {
                    case MarkerAttribute.Position:
                    case MarkerAttribute.DeltaPosition:
                        if (this.m_xDomain.DomainID == xValue.Info.DomainID)
                        {
                            strArray = this.m_xFormattedNumber.GetNumberString(xValue.XValue);
                            strArray[1] = strArray[1] + AttributedEnum.ToString(this.XUnits);
                        }
                        break;
                }
                strArray2 = strArray;
            }
            return strArray2;
        }

        /// <summary>
        /// Converts the marker's x value from the trace's current x units into toUnits. The result
        /// is 0.0 when the value is invalid, from another domain, or when no waveform is held.
        /// </summary>
        public double ConvertXFromTrace(int markerNumber, IMarkerXValue x, UnitsType toUnits)
        {
            double num = 0.0;
            if (this.ValidXValue(x))
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    if (this.m_waveform != null)
                    {
                        num = this.m_waveform.ConvertX(x.XValue, this.XUnits, toUnits);
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Converts the marker's x value from fromUnits into the trace's x units. The result is 0.0
        /// in the same cases as ConvertXFromTrace.
        /// </summary>
        public double ConvertXToTrace(int markerNumber, IMarkerXValue x, UnitsType fromUnits)
        {
            double num = 0.0;
            if (this.ValidXValue(x))
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    if (this.m_waveform != null)
                    {
                        num = this.m_waveform.ConvertX(x.XValue, fromUnits, this.XUnits);
                    }
                }
            }
            return num;
        }

        public double ConvertX(int markerNumber, IMarkerXValue x, UnitsType fromUnits, UnitsType toUnits)
        {
            double num = 0.0;
            if (this.ValidXValue(x))
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    if (this.m_waveform != null)
                    {
                        num = this.m_waveform.ConvertX(x.XValue, fromUnits, toUnits);
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Unlike NextPeak and LocalPeakSearch, this needs no current marker position. The search
        /// runs on the whole waveform.
        /// </summary>
        public bool PeakSearch(int markerNumber, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            bool flag = false;
            using (this.ISDB.BeginImplicitTransaction())
            {
                double xValue = 0.0;
                if (this.m_searchHelper != null)
                {
                    flag = this.m_searchHelper.PeakSearch(this.Waveform, out xValue);
                    // SetOurXValue also clears Valid on newXValues entries of other domains.
                    this.SetOurXValue(newXValues, xValue, flag);
                }
            }
            return flag;
        }

        public bool NextPeak(int markerNumber, MarkerNextPeakMode mode, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            double xValue;
            bool flag = false;
            // Nothing is searched when the marker has no valid x value in this trace's domain.
            if (this.GetOurXValue(currentXValues, out xValue))
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    if (this.m_searchHelper != null)
                    {
                        // The same variable is passed as the start position and receives the
                        // result.
                        flag = this.m_searchHelper.NextPeak(mode, this.Waveform, xValue, out xValue);
                        this.SetOurXValue(newXValues, xValue, flag);
                    }
                }
            }
            return flag;
        }

        public bool LocalPeakSearch(int markerNumber, IMarkerXValue[] currentXValues, double localPeakSearchWidth, IMarkerXValue[] newXValues)
        {
            double xValue;
            bool flag = false;
            if (this.GetOurXValue(currentXValues, out xValue))
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    if (this.m_searchHelper != null)
                    {
                        // localPeakSearchWidth is passed straight to the search helper, which
                        // decides what it means.
                        flag = this.m_searchHelper.LocalPeakSearch(this.Waveform, xValue, localPeakSearchWidth, out xValue);
                        this.SetOurXValue(newXValues, xValue, flag);
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Clamps the proposed x value into the waveform's x range. quantized reports whether
        /// clamping happened, and success is false when no proposed value exists for this domain or
        /// no waveform is held.
        /// </summary>
        public bool SetXValue(int markerNumber, IMarkerXValue[] proposedNewValues, IMarkerXValue[] newXValues, out bool quantized)
        {
            bool success = false;
            quantized = false;
            double proposedNewValue = 0.0;
            if (this.GetOurXValue(proposedNewValues, out proposedNewValue))
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    double xValue = this.QuantizeX(proposedNewValue, out quantized, out success);
                    this.SetOurXValue(newXValues, xValue, success);
                }
            }
            return success;
        }

        /// <summary>
        /// incrementAmount is narrowed from long to int before it is used as a point-index step.
        /// </summary>
        public IMarkerXValue[] IncrementXValue(int markerNumber, long incrementAmount, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            return this.AdjustXValue((int) incrementAmount, domain, currentXValues);
        }

        /// <summary>
        /// decrementAmount is negated and then narrowed to int, so the step moves toward lower
        /// indices.
        /// </summary>
        public IMarkerXValue[] DecrementXValue(int markerNumber, long decrementAmount, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            return this.AdjustXValue((int) -decrementAmount, domain, currentXValues);
        }

        string IMarkerTrace.Name
        {
            get
            {
                return base.ShortName;
            }
        }

        public TraceSelection Trace
        {
            get
            {
                return this.m_trace.Trace;
            }
        }

        /// <summary>
        /// Counts as enabled when no trace parameters are set. Otherwise both Enable and Valid must
        /// be true.
        /// </summary>
        public bool TraceEnabled
        {
            get
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    if (this.m_trace != null)
                    {
                        return (this.m_trace.Enable.Value && this.m_trace.Valid.Value);
                    }
                    return true;
                }
            }
        }

        IMarkerTraceXUnits[] IMarkerTrace.XUnits
        {
            get
            {
                return this.m_xUnitsArray;
            }
        }

        /// <summary>
        /// Marker indexer over the waveform. The long index is narrowed to int, and points whose x
        /// equals InvalidValue come back as WaveformValue.Invalid.
        /// </summary>
        WaveformValue IMarkerTrace.this[long index]
        {
            get
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    WaveformPoint point = this.m_waveform[(int) index];
                    if (point.x != WaveformPoint.InvalidValue)
                    {
                        return new WaveformValue(point);
                    }
                }
                return WaveformValue.Invalid;
            }
        }

        /// <summary>
        /// Gives a one-element array holding the x domain, or null when none was given.
        /// </summary>
        public IXDomainDescription[] SupportedDomains
        {
            get
            {
                if (this.m_xDomain != null)
                {
                    return new IXDomainDescription[] { this.m_xDomain };
                }
                return null;
            }
        }

        event EventHandler IMarkerTrace.ValueChanged
        {
            add
            {
                this.ValueChangedEvent2 += value;
            }
            remove
            {
                this.ValueChangedEvent2 -= value;
            }
        }

        /// <summary>
        /// Raised from WaveformChanged when the reason carries the x-units bit and not the value
        /// bit.
        /// </summary>
        public event EventHandler XUnitsChanged2
        {
            add
            {
                this.XUnitsChanged2Event += value;
            }
            remove
            {
                this.XUnitsChanged2Event -= value;
            }
        }

        /// <summary>
        /// Raised from WaveformChanged only when the reason carries neither the value bit nor the
        /// x-units bit. In Update that case comes from Change4, if Change4 maps to that bit.
        /// </summary>
        public event EventHandler TraceEnabledChanged
        {
            add
            {
                this.TraceEnabledChangedEvent += value;
            }
            remove
            {
                this.TraceEnabledChangedEvent -= value;
            }
        }

        /// <summary>
        /// Forwards straight to the waveform, with no transaction and no notification.
        /// </summary>
        public void InitializeDynamicXUnits(IUnitsConverter converter, UnitsType units)
        {
            this.m_waveform.InitializeDynamicXUnits(converter, units);
        }

        public void InitializeDynamicYUnits(IUnitsConverter converter, UnitsType units)
        {
            this.m_waveform.InitializeDynamicYUnits(converter, units);
        }

        /// <summary>
        /// Does nothing when the units are unchanged or no waveform is held. Otherwise it updates
        /// the waveform and the marker units entry together and raises ValueChanged with Change3.
        /// </summary>
        public void SetXUnits(UnitsType units)
        {
            if ((this.m_waveform != null) && (this.m_waveform.XUnits != units))
            {
                this.m_waveform.SetXUnits(units);
                this.m_xUnitsArray[0].SetUnits(units);
                this.NewValue();
                ChangeReason reason = ChangeReason.ValueChanged | ChangeReason.Change3;
                this.WaveformChanged(reason);
            }
        }

        /// <summary>
        /// Does nothing when the units are unchanged or no waveform is held.
        /// </summary>
        public void SetYUnits(UnitsType units)
        {
            if ((this.m_waveform != null) && (this.m_waveform.YUnits != units))
            {
                this.m_waveform.SetYUnits(units);
                this.NewValue();
                this.WaveformChanged(ChangeReason.ValueChanged | ChangeReason.Change6);
            }
        }

        /// <summary>
        /// Applies the base units directly to the waveform and copies the number format. It raises
        /// no change notification and leaves the marker units array alone, unlike SetXUnits.
        /// </summary>
        public void SetXDisplayAttributes(DisplayAttributes attributes)
        {
            if (attributes != null)
            {
                if (this.m_waveform != null)
                {
                    this.m_waveform.SetXUnits(attributes.BaseUnits);
                }
                this.m_xFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
                this.m_xFormattedNumber.RoundingMode = attributes.RoundingMode;
                this.m_xFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;
            }
        }

        /// <summary>
        /// Builds the attributes from the current x units and the x formatter. Returns null while
        /// no waveform is held.
        /// </summary>
        public DisplayAttributes GetXDisplayAttributes()
        {
            if (this.m_waveform != null)
            {
                return new DisplayAttributes(base.ShortName, base.LongName, this.m_waveform.XUnits, this.m_xFormattedNumber.UnitsPrefix, this.m_xFormattedNumber.RoundingMode, this.m_xFormattedNumber.NumberDigits);
            }
            return null;
        }

        /// <summary>
        /// Applies the base units directly to the waveform and copies the number format, with no
        /// notification. Init uses it to apply the result information's attributes.
        /// </summary>
        public void SetYDisplayAttributes(DisplayAttributes attributes)
        {
            if (attributes != null)
            {
                if (this.m_waveform != null)
                {
                    this.m_waveform.SetYUnits(attributes.BaseUnits);
                }
                this.m_yFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
                this.m_yFormattedNumber.RoundingMode = attributes.RoundingMode;
                this.m_yFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;
            }
        }

        public DisplayAttributes GetYDisplayAttributes()
        {
            if (this.m_waveform != null)
            {
                return new DisplayAttributes(base.ShortName, base.LongName, this.m_waveform.YUnits, this.m_yFormattedNumber.UnitsPrefix, this.m_yFormattedNumber.RoundingMode, this.m_yFormattedNumber.NumberDigits);
            }
            return null;
        }

        /// <summary>
        /// Always raises a value change, even when only the formatting changed, so displays pick up
        /// the new prefix, rounding and digits. Change6 is added only when the units differ.
        /// </summary>
        public void SetYNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode mode, int digits)
        {
            ChangeReason reason = ChangeReason.ValueChanged;
            if (this.m_waveform.YUnits != units)
            {
                this.m_waveform.SetYUnits(units);
                reason |= ChangeReason.Change6;
            }
            this.m_yFormattedNumber.UnitsPrefix = prefix;
            this.m_yFormattedNumber.RoundingMode = mode;
            this.m_yFormattedNumber.NumberDigits = digits;
            this.NewValue();
            this.WaveformChanged(reason);
        }

        /// <summary>
        /// Reports the reason to the database through Changed first, then raises at most one of
        /// this cell's own events. The checks run in order: value, then x units, then trace
        /// enabled. For example, a reason of ValueChanged | Change3 raises only ValueChangedEvent2.
        /// When the value bit is set but no value handler is attached, the later checks are still
        /// skipped.
        /// </summary>
        public void WaveformChanged(ChangeReason reason)
        {
            this.Changed(reason);
            changeReason flags = (changeReason) reason;
            if ((flags & changeReason.ValueChanged) != 0)
            {
                if (this.ValueChangedEvent2 != null)
                {
                    this.ValueChangedEvent2(this, EventArgs.Empty);
                    return;
                }
            }
            else if ((flags & changeReason.XUnitsChanged) != 0)
            {
                if (this.XUnitsChanged2Event != null)
                {
                    this.XUnitsChanged2Event(this, EventArgs.Empty);
                    return;
                }
            }
            else if (((flags & changeReason.TraceEnabledChanged) != 0) && (this.TraceEnabledChangedEvent != null))
            {
                this.TraceEnabledChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clamps to the range given by GetXRange. For example, a range of 0 to 10 with a proposed
        /// 12 gives 10 with quantized set to true, and a proposed 5 comes back unchanged. success
        /// is set whenever a waveform exists, even after clamping.
        /// </summary>
        private double QuantizeX(double proposedNewValue, out bool quantized, out bool success)
        {
            double num = proposedNewValue;
            quantized = false;
            success = false;
            if (this.m_waveform != null)
            {
                double num2;
                double num3;
                this.m_waveform.GetXRange(out num2, out num3);
                // The upper bound is tested first. When the range is reversed so that both tests
                // hit, the lower bound wins.
                if (proposedNewValue > num3)
                {
                    num = num3;
                    quantized = true;
                }
                if (proposedNewValue < num2)
                {
                    num = num2;
                    quantized = true;
                }
                success = true;
            }
            return num;
        }

        /// <summary>
        /// Moves each marker value in this domain by delta points and snaps it onto a real point.
        /// The input array is returned unchanged when the domain differs. Otherwise a new array
        /// holds only the entries of this domain, so entries of other domains are left out.
        /// </summary>
        private IMarkerXValue[] AdjustXValue(int delta, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            if (domain.DomainID != this.m_xDomain.DomainID)
            {
                return currentXValues;
            }
            ArrayList list = new ArrayList();
            for (int i = 0; i < currentXValues.Length; i++)
            {
                IMarkerXValue info = currentXValues[i];
                if (info.Info.DomainID == this.m_xDomain.DomainID)
                {
                    int index = -1;
                    try
                    {
                        // A failed lookup leaves index at -1, and the marker then snaps to the
                        // first point.
                        index = this.m_waveform.GetIndexOfClosestPoint(info.XValue);
                    }
                    catch
                    {
                    }
                    // Clamps the target index to the valid point range. For example, with 8
                    // points, index 3 and delta -5 give -2 and then 0. Index 6 and delta 4 give 10
                    // and then 7.
                    int num3 = index + delta;
                    if ((index < 0) || (num3 < 0))
                    {
                        num3 = 0;
                    }
                    if (num3 > (this.m_waveform.Count - 1))
                    {
                        num3 = this.m_waveform.Count - 1;
                    }
                    // With an empty waveform the clamp gives -1 and the entry is dropped.
                    if (num3 >= 0)
                    {
                        WaveformPoint point = this.m_waveform[num3];
                        list.Add(new MarkerXValue(info.Info, point.x));
                    }
                }
            }
            return (MarkerXValue[]) list.ToArray(typeof(MarkerXValue));
        }

        /// <summary>
        /// Returns the point nearest x along with its index, or Invalid and -1 when there is no
        /// usable result. The outer catch also covers the indexer, so an out-of-range index gives
        /// Invalid instead of an exception.
        /// </summary>
        private WaveformPoint InternalGetClosestPoint(double x, out long index)
        {
            WaveformPoint invalid;
            try
            {
                index = -1L;
                int num = -1;
                // Data is looked up only while the status is Full or Partial.
                if (((base.Status == ResultStatus.Full) || (base.Status == ResultStatus.Partial)) && (this.m_waveform != null))
                {
                    try
                    {
                        num = this.m_waveform.GetIndexOfClosestPoint(x);
                    }
                    catch
                    {
                    }
                    index = num;
                }
                if (num >= 0)
                {
                    WaveformPoint point = this.m_waveform[num];
                    return point;
                }
                invalid = WaveformPoint.Invalid;
            }
            catch (Exception)
            {
                index = -1L;
                return WaveformPoint.Invalid;
            }
            return invalid;
        }

        /// <summary>
        /// Takes the first entry whose domain matches this trace and returns that entry's Valid
        /// flag. When no entry matches, the result is false and xValue is 0.0.
        /// </summary>
        private bool GetOurXValue(IMarkerXValue[] xValues, out double xValue)
        {
            bool valid = false;
            xValue = 0.0;
            foreach (IMarkerXValue value2 in xValues)
            {
                if (value2.Info.DomainID == this.m_xDomain.DomainID)
                {
                    xValue = value2.XValue;
                    valid = value2.Valid;
                    break;
                }
            }
            return valid;
        }

        /// <summary>
        /// Every entry is invalidated first. Only the entries in this trace's domain then receive
        /// the new value and validity.
        /// </summary>
        private void SetOurXValue(IMarkerXValue[] xValues, double xValue, bool valid)
        {
            foreach (IMarkerXValue value2 in xValues)
            {
                value2.Valid = false;
                if (value2.Info.DomainID == this.m_xDomain.DomainID)
                {
                    value2.XValue = xValue;
                    value2.Valid = valid;
                }
            }
        }

        private bool ValidXValue(IMarkerXValue val)
        {
            return ((val.Info.DomainID == this.m_xDomain.DomainID) && val.Valid);
        }

        /// <summary>
        /// Exposes the stored waveform object itself, not a clone. The search helpers receive it
        /// through this property.
        /// </summary>
        public IWaveform Waveform
        {
            get
            {
                return this.m_waveform;
            }
        }

        public IFeatureSearch SearchHelper
        {
            get
            {
                return this.m_searchHelper;
            }
            set
            {
                this.m_searchHelper = value;
            }
        }

        /// <summary>
        /// A null value is ignored. Otherwise the cell is made dependent on the Enable and Valid
        /// parameters, which are the two that Update watches.
        /// </summary>
        public ITraceParameters TraceParameters
        {
            set
            {
                if (value != null)
                {
                    this.m_trace = value;
                    base.MakeDependentOn(this.m_trace.Enable);
                    base.MakeDependentOn(this.m_trace.Valid);
                }
            }
        }

        /// <summary>
        /// Init always adds UseOnlyForPartialSave. The getter removes that flag while the trace
        /// exists and is disabled.
        /// </summary>
        public override SaveSubset SaveSubsetMembership
        {
            get
            {
                if (((base.SaveSubsetMembership & SaveSubset.UseOnlyForPartialSave) != SaveSubset.None) && ((this.m_trace != null) && !this.m_trace.Enable.Value))
                {
                    return (base.SaveSubsetMembership & ~SaveSubset.UseOnlyForPartialSave);
                }
                return base.SaveSubsetMembership;
            }
            set
            {
                base.SaveSubsetMembership = value;
            }
        }

        /// <summary>
        /// The content setting from the savable trace parameters, or CurrentAcquisition when there
        /// are none.
        /// </summary>
        private TraceDataSource Source
        {
            get
            {
                if (this.m_saveParameters != null)
                {
                    return this.m_saveParameters.TraceContent.Value;
                }
                return TraceDataSource.CurrentAcquisition;
            }
        }

        /// <summary>
        /// Gives three strings: an empty value, the x units and the y units.
        /// </summary>
        public override string[] ToStrings()
        {
            string[] strArray2;
            using (this.ISDB.BeginImplicitTransaction())
            {
                strArray2 = new string[] { string.Empty, AttributedEnum.ToString(this.XUnits), AttributedEnum.ToString(this.YUnits) };
            }
            return strArray2;
        }

        /// <summary>
        /// When no waveform is held, nothing is written at all, not even the base cell data.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            if (this.m_waveform != null)
            {
                base.Save(archive, saveWhat);
                this.m_waveform.Save(archive.Writer);
            }
        }

        /// <summary>
        /// The point count is captured before restoring, so a size change can add Change1. On a
        /// successful restore the status becomes Full and the reason carries Change5. When the
        /// restore fails, the reason stays NoChange, restore parameters are not updated, and
        /// WaveformChanged is still called with NoChange.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            base.Restore(archive, restoreWhat);
            if (this.m_waveform != null)
            {
                int count = this.m_waveform.Count;
                ChangeReason reason = ChangeReason.NoChange;
                if (this.m_waveform.Restore(archive.Reader))
                {
                    reason = ChangeReason.ValueChanged | ChangeReason.Change5;
                    this.SetStatus(ResultStatus.Full);
                    this.NewValue();
                    if (count != this.m_waveform.Count)
                    {
                        reason |= ChangeReason.Change1;
                    }
                }
                if (reason != ChangeReason.NoChange)
                {
                    this.UpdateRestoreParameters(archive, restoreWhat);
                }
                this.WaveformChanged(reason);
            }
        }

        /// <summary>
        /// When Enable or Valid changed in this round, the cell signals Change4 and updates its
        /// disabled state. Once the trace counts as disabled, the cell also invalidates its data.
        /// base.Update runs last in every case.
        /// </summary>
        public override void Update()
        {
            if (this.m_trace != null)
            {
                if (this.ISDB.ParameterChangeReasonIncludes(this.m_trace.Enable, ChangeReason.ValueChanged) || this.ISDB.ParameterChangeReasonIncludes(this.m_trace.Valid, ChangeReason.ValueChanged))
                {
                    this.WaveformChanged(ChangeReason.Change4);
                    base.SetDisabled(!this.TraceEnabled);
                    if (!this.TraceEnabled)
                    {
                        this.Invalidate();
                    }
                }
            }
            base.Update();
        }

        /// <summary>
        /// Shared by all constructors. It stores the clone produced by CloneInternal instead of the
        /// caller's object, and the waveform stays null when no initial value is given. The marker
        /// x-units array is built here from the x domain. Display attributes are applied from the
        /// result information when it is given.
        /// </summary>
        private void Init(IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace, NotifyPriority priority, ResultLimitInformation resultInfo)
        {
            base.m_cellType = "Waveform";
            if (initialValue != null)
            {
                this.m_waveform = initialValue.CloneInternal();
            }
            this.m_xDomain = xDomain;
            // Going through the property setter also registers the Enable and Valid dependencies
            // when trace is not null.
            this.TraceParameters = trace;
            this.m_saveParameters = trace as ISavableTraceParameters;
            this.m_xUnitsArray = new MarkerTraceXUnits[] { new MarkerTraceXUnits(xDomain) };
            base.ConstraintPriority = priority;
            if (resultInfo != null)
            {
                this.SetYDisplayAttributes(resultInfo.ResultAttributes);
            }
            base.SaveSubsetMembership |= SaveSubset.UseOnlyForPartialSave;
        }
    }
}
