namespace Zalrotor.RF.RSA.Server
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// This class represents Measurement Markers
    /// </summary>
    public class MeasurementMarker : CompositeCell, IMeasurementMarkerParameter
    {
        /// <summary>
        /// collection of x domains
        /// </summary>
        private MeasurementMarkerXDomainCollection m_domains = null;

        /// <summary>
        /// the trace domains
        /// </summary>
        private IXDomainDescription[] m_traceDomains = null;

        /// <summary>
        /// the x values on the trace for the given domains
        /// </summary>
        private MarkerXValue[] m_traceXValues = null;

        #region members for interface IMeasurementMarkerParameter

        /// <summary>
        /// the capabilities cell
        /// </summary>
        private EnumCell<AvailableMarkerCapabilities> m_capabilities = null;

        /// <summary>
        /// a reference to our parent measurement marker
        /// </summary>
        private MarkerCell m_parent;

        /// <summary>
        /// the trace connection
        /// </summary>
        private TraceSelection m_traceConnection = TraceSelection.None;

        /// <summary>
        /// the trace connected to
        /// </summary>
        private IMarkerTrace m_trace;

        /// <summary>
        /// the reference marker
        /// when non-null, makes this a delta marker
        /// </summary>
        private MeasurementMarker m_referenceMeasMarker = null;

        /// <summary>
        /// forces the trace connection
        /// </summary>
        private bool m_internalForceTraceConnection;

        /// <summary>
        /// the waveform point connected to
        /// </summary>
        private WaveformValue m_wfmValue = new WaveformValue(0.0f);

        /// <summary>
        /// the point connected to
        /// </summary>
        private long m_wfmPointIndex;

        /// <summary>
        /// the current value of a delta marker
        /// </summary>
        private WaveformValue m_delta = new WaveformValue(0.0f);

        /// <summary>
        /// the measurement name
        /// </summary>
        private string m_measurement;

        /// <summary>
        /// extension
        /// </summary>
        private IMeasurementMarkerParameterExtension m_extension;

        /// <summary>
        /// is this object disposed?
        /// </summary>
        private bool m_disposed = false;

        /// <summary>
        /// forces disable of measurement marker
        /// </summary>
        private bool m_internalForceDisable = false;

        #endregion

        /// <summary>
        /// constructs the cell
        /// </summary>
        /// <param name="db">the db</param>
        /// <param name="parent">the parent which is what we mirror</param>
        /// <param name="measurementView">the measurement view identifier</param>
        public MeasurementMarker(InstrumentStateDatabase db, MarkerCell parent, string measurementView) :
            base(db, parent.Name + "_" + measurementView)
        {
            // The cell name joins the parent name and the view with an underscore, so parent "M1"
            // in view "Spec" gives "M1_Spec". Each view of one parent therefore needs a distinct
            // view identifier.
            this.Initialize(parent, measurementView);
        }

        #region IMeasurementMarkerParameter Members

        /// <summary>
        /// the different events
        /// </summary>
        [Flags]
        public enum changeReason
        {
            /// <summary>
            /// no change
            /// </summary>
            NoChange = 1,

            /// <summary>
            /// the y value change
            /// </summary>
            YValueChanged = 2,

            /// <summary>
            /// the trace connection changed
            /// </summary>
            TraceConnectionChanged = 32,

            /// <summary>
            /// the x value
            /// </summary>
            XValueChanged = 64,

            /// <summary>
            /// the enabled event
            /// </summary>
            EnabledChanged = 128,

            /// <summary>
            /// the trace enabled
            /// </summary>
            TraceEnabledChanged = 256
        }

        /// <summary>
        /// connected x domains
        /// </summary>
        public IMeasurementMarkerXDomainCollection X
        {
            get
            {
                // The collection is built once in InitializeXDomains and holds one entry per
                // parent x domain, with duplicates dropped by AddDomain.
                return this.m_domains;
            }
        }

        /// <summary>
        /// the marker y value
        /// </summary>
        public double YValue
        {
            get
            {
                double val;

                using (this.ISDB.BeginImplicitTransaction())
                {
                    // Only the maximum is reported. Readers that need both extremes use GetValue.
                    val = this.m_wfmValue.yMaximum;
                }

                return val;
            }
        }

        /// <summary>
        /// the delta y value for a peak trace
        /// </summary>
        public double DeltaYValue
        {
            get
            {
                // With no reference marker this returns 0.0, not InvalidValue. If either side is
                // invalid, the result is InvalidValue, so callers must test for both.
                using (ITransaction t = this.ISDB.BeginImplicitTransaction())
                {
                    double val = 0.0;

                    if (this.m_referenceMeasMarker != null)
                    {
                        double refVal = this.m_referenceMeasMarker.YValue;

                        if ((this.m_wfmValue.yMaximum != WaveformValue.InvalidValue) && (refVal != WaveformValue.InvalidValue))
                        {
                            // The value is the current maximum minus the reference marker's
                            // maximum. For example, -20 dBm here and -30 dBm on the reference
                            // gives 10.
                            val = this.m_wfmValue.yMaximum - refVal;
                        }
                        else
                        {
                            val = WaveformValue.InvalidValue;
                        }
                    }

                    return val;
                }
            }
        }

        /// <summary>
        /// gets the x on the trace
        /// </summary>
        public long TracePointIndex
        {
            get
            {
                long index;

                using (this.ISDB.BeginImplicitTransaction())
                {
                    index = this.m_wfmPointIndex;
                }

                return index;
            }
        }

        /// <summary>
        /// the trace connection
        /// </summary>
        public TraceSelection TraceConnection
        {
            get
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    // When forced, the connection follows the reference marker. This repeats down
                    // a chain of forced delta markers.
                    if (this.m_internalForceTraceConnection == false)
                    {
                        return this.m_traceConnection;
                    }
                    else
                    {
                        // only valid for delta markers
                        if (this.m_referenceMeasMarker == null)
                        {
                            return this.m_traceConnection;
                        }

                        // return the reference trace connection
                        return this.m_referenceMeasMarker.TraceConnection;
                    }
                }
            }
            set
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    // The setter changes nothing while the connection is forced. It also skips
                    // setTraceConnection and the event when the value is unchanged.
                    if ((this.m_internalForceTraceConnection == false) && (this.m_traceConnection != value))
                    {
                        // The field must be stored before setTraceConnection, because that method
                        // reads the connection back through the getter.
                        this.m_traceConnection = value;
                        this.setTraceConnection();
                        this.Changed(ChangeReason.Change1);
                    }
                }
            }
        }

        /// <summary>
        /// the supported trace connections
        /// </summary>
        public TraceSelection[] SupportedTraceConnections
        {
            get
            {
                // Supported selections come from the parent and depend on this view's measurement
                // name.
                return this.m_parent.GetSupportedTraceSelections(this.m_measurement);
            }
        }

        /// <summary>
        /// the measurement
        /// </summary>
        public string Measurement
        {
            get
            {
                return this.m_measurement;
            }
        }

        /// <summary>
        /// y units of the spanned trace
        /// </summary>
        public UnitsType YUnits
        {
            get
            {
                using (this.ISDB.BeginImplicitTransaction())
                {
                    if (this.m_trace != null)
                    {
                        // Units come from the connected trace. With no trace this returns Invalid.
                        return this.m_trace.YUnits;
                    }

                    return UnitsType.invalid;
                }
            }
        }

        /// <summary>
        /// sets a client extension object
        /// </summary>
        /// <remarks>
        ///     intended for client only use
        /// </remarks>
        public IMeasurementMarkerParameterExtension Extension
        {
            get
            {
                return this.m_extension;
            }

            set
            {
                this.m_extension = value;
                this.m_extension.MeasurementMarker = this;
            }
        }

        /// <summary>
        /// gets the parent marker to work on
        /// </summary>
        public IMarkerParameter MarkerParent
        {
            get
            {
                return this.m_parent;
            }
        }

        /// <summary>
        /// trace enabled flag
        /// </summary>
        public bool TraceEnabled
        {
            get
            {
                // With no connected trace, the trace counts as disabled.
                if (this.m_trace != null)
                {
                    return this.m_trace.TraceEnabled;
                }

                return false;
            }
        }

        /// <summary>
        /// the capabilities enum cell
        /// </summary>
        public IEnumSetting<AvailableMarkerCapabilities> Capabilities
        {
            get
            {
                return this.m_capabilities;
            }
        }

        /// <summary>
        /// set the peak search width
        /// </summary>
        public double LocalPeakSearchWidth
        {
            set
            {
                // The width goes to the parent, so it applies to every view that mirrors the same
                // parent.
                this.m_parent.LocalPeakSearchWidth = value;
            }
        }

        /// <summary>
        /// the connected traces supported domains
        /// </summary>
        public IXDomainDescription[] ConnectedTraceDomains
        {
            get
            {
                // This holds the copy taken in setTraceConnection, or null when no trace or no
                // supported domains are present.
                return this.m_traceDomains;
            }
        }

        #region methods for IMeasurementMarkerParameter

        /// <summary>
        /// clamps a value and returns the clamped value and a string representing it
        /// </summary>
        /// <param name="attribute">the attribute to convert</param>
        /// <returns>the array of strings</returns>
        public string[] ToStrings(MarkerAttribute attribute)
        {
            using (ITransaction t = this.ISDB.BeginImplicitTransaction())
            {
                // Attributes other than YValue and DeltaYValue are formatted from 0.0.
                double y = 0.0;

                switch (attribute)
                {
                    case MarkerAttribute.YValue:
                    {
                        y = this.YValue;
                        break;
                    }

                    case MarkerAttribute.DeltaYValue:
                    {
                        y = this.DeltaYValue;
                        break;
                    }
                }

                // The invalid marker value is passed as a flag. InternalToStrings then replaces
                // the trace's text with the "---" placeholder.
                string[] values = this.InternalToStrings(y, !(y == WaveformValue.InvalidValue), attribute);

                // HACK:
                //      this is a HACK to aggregate dB and dBm into one set of strings
                //      it should be removed when ref level magnitude is removed from the
                //      system.  Currently we do not strictly adhere to the interfaces contract
                //      and retur the actual set of units
                if (attribute == MarkerAttribute.DeltaYValue &&
                    values != null &&
                    values.Length > 1 &&
                    values[1] != null &&
                    values[1].Length > 1 &&
                    values[1].Substring(0, 2) == "dB")
                {
                    values[1] = "dB";
                }

                return values;
            }
        }

        /// <summary>
        /// clamps a value and returns the clamped value and a string representing it
        /// </summary>
        /// <param name="val">the value to convert</param>
        /// <param name="attribute">the attribute being converted</param>
        /// <returns>the array of strings</returns>
        public string[] ToStrings(double val, MarkerAttribute attribute)
        {
            using (ITransaction t = this.ISDB.BeginImplicitTransaction())
            {
                // The value is invalid only if it equals WaveformValue.InvalidValue exactly.
                return this.InternalToStrings(val, !(val == WaveformValue.InvalidValue), attribute);
            }
        }

        /// <summary>
        /// gets the point value of the marker
        /// </summary>
        /// <param name="pointValue">the point value</param>
        public void GetValue(out WaveformValue pointValue)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                // The caller gets a new instance with only the two y extremes copied in. Later
                // updates to this marker do not change it.
                pointValue = new WaveformValue(0.0f);
                pointValue.yMaximum = this.m_wfmValue.yMaximum;
                pointValue.yMinimum = this.m_wfmValue.yMinimum;
            }
        }

        /// <summary>
        /// Set the x values of the marker given the search mode. It will update all valid given x domains
        /// </summary>
        /// <param name="mode">the search mode</param>
        /// <param name="xValues">one or more x values</param>
        /// <returns>the success of setting the value</returns>
        public SetVal SetXValues(SearchMode mode, params IMarkerXValue[] xValues)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                // The capabilities cell gates the search. A disabled mode returns
                // MarkerNotSupported without reaching the parent.
                if (this.SearchModeEnabled(mode))
                {
                    return this.m_parent.SetXValuesUsingSearch(mode, this.m_trace, xValues);
                }

                return SetVal.MarkerNotSupported;
            }
        }

        /// <summary>
        /// Set the delta x values of the marker given the search mode. It will update all valid given x domains
        /// </summary>
        /// <param name="mode">the search mode</param>
        /// <param name="deltaXValues">one or more delta x values</param>
        /// <returns>the success of setting the value</returns>
        public SetVal SetDeltaXValues(SearchMode mode, params IMarkerXValue[] deltaXValues)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                if (this.SearchModeEnabled(mode))
                {
                    // Delta setting needs a reference marker. Plain markers report MarkerNonDelta
                    // even when the mode is allowed.
                    if (this.m_referenceMeasMarker != null)
                    {
                        return this.m_parent.SetDeltaXValuesUsingSearch(mode, this.m_trace, deltaXValues);
                    }
                    else
                    {
                        // non delta marker
                        return SetVal.MarkerNonDelta;
                    }
                }

                return SetVal.MarkerNotSupported;
            }
        }

        /// <summary>
        /// Increments the x value of the marker by a given amount.
        /// </summary>
        /// <param name="policySet">the pre or post decimal setting</param>
        /// <param name="incrementAmount">amount to increment</param>
        /// <param name="domain">domain to increment</param>
        /// <returns>the success of setting the value</returns>
        public SetVal IncrementXValue(IncrementPolicySet policySet, long incrementAmount, IXDomainDescription domain)
        {
            // NOTE: Policy set is ignored.  We change the magnitude instead
            if (policySet == IncrementPolicySet.Decimal)
            {
                incrementAmount *= 10;
            }

            if (this.m_trace == null)
            {
                return SetVal.MarkerNotSupported;
            }

            // update marker
            IMarkerXValue[] values = this.m_trace.IncrementXValue(this.MarkerNumber, incrementAmount, domain, this.m_traceXValues);

            // this affects x values so update the marker
            return this.m_parent.SetXValuesDirect(this.m_trace, values);
        }

        /// <summary>
        /// Decrements the marker by a given amount
        /// </summary>
        /// <param name="policySet">the pre or post decimal setting</param>
        /// <param name="decrementAmount">amount to decrement</param>
        /// <param name="domain">domain to decrement</param>
        /// <returns>the success of setting the value</returns>
        public SetVal DecrementXValue(IncrementPolicySet policySet, long decrementAmount, IXDomainDescription domain)
        {
            // NOTE: Policy set is ignored.  We change the magnitude instead
            if (policySet == IncrementPolicySet.Decimal)
            {
                // This mirrors the increment path: with Decimal, an amount of 3 becomes 30.
                decrementAmount *= 10;
            }

            if (this.m_trace == null)
            {
                return SetVal.MarkerNotSupported;
            }

            // update marker
            IMarkerXValue[] values = this.m_trace.DecrementXValue(this.MarkerNumber, decrementAmount, domain, this.m_traceXValues);

            // this affects x values so update the marker
            return this.m_parent.SetXValuesDirect(this.m_trace, values);
        }

        #endregion

        #region events for interface IMeasurementMarkerParameter

        /// <summary>
        /// the y value of the connected waveform has changed
        /// we need this event to optimize routines
        /// </summary>
        public event EventHandler YValueChanged
        {
            add
            {
                // The public event maps onto the cell's ValueChanged reason. That same reason is
                // raised for both plain and delta y updates.
                this.addEvent(value, ChangeReason.ValueChanged);
            }

            remove
            {
                this.removeEvent(value, ChangeReason.ValueChanged);
            }
        }

        /// <summary>
        /// the trace connection has changed
        /// </summary>
        public event EventHandler TraceConnectionChanged
        {
            add
            {
                // TraceConnectionChanged is carried by the Change1 reason, which Update also
                // checks on the reference marker.
                this.addEvent(value, ChangeReason.Change1);
            }

            remove
            {
                this.removeEvent(value, ChangeReason.Change1);
            }
        }

        /// <summary>
        /// the trace enabled has changed
        /// </summary>
        public event EventHandler TraceEnabledChanged
        {
            add
            {
                // TraceEnabledChanged is carried by Change4, which OnTraceEnabledChanged raises.
                this.addEvent(value, ChangeReason.Change4);
            }

            remove
            {
                this.removeEvent(value, ChangeReason.Change4);
            }
        }

        #endregion
        #endregion

        #region IMarkerParameter Members
        /// <summary>
        /// marker's enabled state
        /// </summary>
        public bool Enabled
        {
            get
            {
                // The capabilities cell can hide this view's marker even when the parent is
                // enabled. Setting Enabled does not clear that.
                return !this.m_internalForceDisable && this.m_parent.Enabled;
            }

            set
            {
                // Writes go to the parent and affect every view of the marker, while the read also
                // honors the local forced disable.
                this.m_parent.Enabled = value;
            }
        }

        /// <summary>
        /// marker's active
        /// </summary>
        public bool Active
        {
            get
            {
                return this.m_parent.Active;
            }

            set
            {
                this.m_parent.Active = value;
            }
        }

        /// <summary>
        /// reference state of marker.  when non-null, causes marker to become a delta marker
        /// </summary>
        public bool Reference
        {
            get
            {
                return this.m_parent.Reference;
            }
        }

        /// <summary>
        /// Delta pair
        /// </summary>
        public bool Delta
        {
            get
            {
                return this.m_parent.Delta;
            }

            // read only
        }

        /// <summary>
        /// marker's track reference
        /// </summary>
        public bool TrackReference
        {
            get
            {
                return this.m_parent.TrackReference;
            }

            set
            {
                this.m_parent.TrackReference = value;
            }
        }

        /// <summary>
        /// a marker number, prefixed to make it non-friendly to display ony gui devices
        /// </summary>
        public int MarkerNumber
        {
            get
            {
                return this.m_parent.MarkerNumber;
            }
        }

        /// <summary>
        /// the marker label
        /// </summary>
        public string MarkerLabel
        {
            get
            {
                return this.m_parent.MarkerLabel;
            }
        }

        /// <summary>
        /// connected x domains
        /// </summary>
        public IMarkerXDomainCollection Xs
        {
            get
            {
                return this.m_parent.Xs;
            }
        }

        /// <summary>
        /// gets a reference to the parent collection
        /// </summary>
        public IMarkers ParentCollection
        {
            get
            {
                return this.MarkerParent.ParentCollection;
            }
        }

        /// <summary>
        /// gets a measurement marker for a different measurement
        /// </summary>
        /// <param name="measurementViewIdentifier">the measurement view identifier</param>
        /// <returns>the given measurement marker</returns>
        public IMeasurementMarkerParameter GetMeasurementMarker(string measurementViewIdentifier)
        {
            return this.m_parent.GetMeasurementMarker(measurementViewIdentifier);
        }

        /// <summary>
        /// an action helper method to activate a marker
        /// </summary>
        public void Activate()
        {
            this.m_parent.Activate();
        }

        /// <summary>
        /// the x value has changed
        /// </summary>
        public event EventHandler XValueChanged
        {
            add
            {
                // XValueChanged is carried by Change2, which is raised both by XHasChanged and by
                // a units change on the trace.
                this.addEvent(value, ChangeReason.Change2);
            }

            remove
            {
                this.removeEvent(value, ChangeReason.Change2);
            }
        }

        /// <summary>
        /// the enabled has changed
        /// </summary>
        public event EventHandler EnabledChanged
        {
            add
            {
                // EnabledChanged is carried by Change3, which is raised by capability changes and
                // by EnabledHasChanged.
                this.addEvent(value, ChangeReason.Change3);
            }

            remove
            {
                this.removeEvent(value, ChangeReason.Change3);
            }
        }

        /// <summary>
        /// the active has changed
        /// </summary>
        public event EventHandler ActiveChanged
        {
            add
            {
                // Handlers attach directly to the parent, so the sender they see is the parent
                // marker.
                this.m_parent.ActiveChanged += value;
            }

            remove
            {
                this.m_parent.ActiveChanged -= value;
            }
        }

        /// <summary>
        /// the track reference has changed
        /// </summary>
        public event EventHandler TrackReferenceChanged
        {
            add
            {
                this.m_parent.TrackReferenceChanged += value;
            }

            remove
            {
                this.m_parent.TrackReferenceChanged -= value;
            }
        }
        #endregion

        /// <summary>
        /// Creates @Cell objects that are children of this
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // All capabilities start allowed. The cell is neither saved nor reset to default, so
            // it always starts from the constructor value.
            this.m_capabilities = new EnumCell<AvailableMarkerCapabilities>(this.ISDB, "availableCapabilities", AvailableMarkerCapabilities.All, AvailableMarkerCapabilities.All);
            this.m_capabilities.Savable = false;
            this.m_capabilities.Defaultable = false;
            // The dependency lets Update see changes to the capabilities cell in the same pass.
            this.MakeDependentOn(this.m_capabilities);
            this.AddChild(this.m_capabilities);
        }

        /// <summary>
        /// update, do any work after all cells processed
        /// </summary>
        public override void Update()
        {
            // The base update runs first, so this method sees change reasons already recorded for
            // the dependent cells.
            base.Update();

            // update the delta on a change in reference trace
            if (this.ISDB.CellChangeReasonIncludes(this.m_referenceMeasMarker, ChangeReason.Change1) ||
                this.ISDB.CellChangeReasonIncludes(this.m_referenceMeasMarker, ChangeReason.ValueChanged))
            {
                // if we are enabled
                if (this.Enabled)
                {
                    this.UpdateDeltaYValue();
                }
            }

            // if the capabilities have changed
            if (this.ISDB.CellChangeReasonIncludes(this.m_capabilities, ChangeReason.ValueChanged))
            {
                // force the disable
                bool forceDisable = !(((int)this.m_capabilities.Value & (int)AvailableMarkerCapabilities.DisableMarker) == 0);

                // Change3 fires only on a real transition, so repeated capability writes do not
                // spam EnabledChanged.
                if (forceDisable != this.m_internalForceDisable)
                {
                    this.m_internalForceDisable = forceDisable;

                    // fire events
                    this.Changed(ChangeReason.Change3);
                }
            }
        }

        /// <summary>
        /// disposed member
        /// </summary>
        public override void Dispose()
        {
            // remove references
            base.Dispose();

            using (this.ISDB.BeginImplicitTransaction())
            {
                if (this.m_disposed == false)
                {
                    this.m_disposed = true;

                    // detach from the connected trace
                    this.UnsubscribeTraceEvents();

                    // dispose of the extension
                    if (this.m_extension != null)
                    {
                        this.m_extension.Dispose();
                    }

                    // dispose of domain
                    if (this.m_domains != null)
                    {
                        this.m_domains.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// an async helper method to reset a parameter to current default
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();

            // The default goes through the public setter, so it is ignored while the connection is
            // forced.
            this.TraceConnection = TraceSelection.Trace1;
        }

        /// <summary>
        /// sets the reference trace
        /// </summary>
        /// <param name="referenceMeasMarker">the reference marker, can be null</param>
        public void SetReference(MeasurementMarker referenceMeasMarker)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                // if the references changed
                if (referenceMeasMarker != this.m_referenceMeasMarker)
                {
                    // remove references
                    this.RemoveDependencyOn(this.m_referenceMeasMarker);

                    // set the reference
                    this.m_referenceMeasMarker = referenceMeasMarker;

                    // update the delta y
                    this.UpdateDeltaYValue();

                    // add dependency
                    if (referenceMeasMarker != null)
                    {
                        this.MakeDependentOn(referenceMeasMarker);
                    }

                    // Every x domain keeps its own reference pointer, so it must be refreshed
                    // here. Otherwise the delta x values keep using the previous reference.
                    this.SetReferenceXDomains(referenceMeasMarker);
                }
            }
        }

        /// <summary>
        /// this causes the x values to be updated
        /// </summary>
        public void XHasChanged()
        {
            // Without a connected trace, nothing is recomputed and XValueChanged is not raised.
            if (this.m_trace != null)
            {
                // force update
                this.OnTraceChanged(this.m_trace, EventArgs.Empty);

                // changed
                this.Changed(ChangeReason.Change2);
            }
        }

        /// <summary>
        /// causes a channel of notifications when the marker is enabled
        /// </summary>
        /// <param name="visible">the marker is visible</param>
        public void EnabledHasChanged(bool visible)
        {
            // Trace events are taken only while visible, which matches the Enabled checks in
            // setTraceConnection. Both branches raise EnabledChanged.
            if (visible)
            {
                this.SubscribeTraceEvents();
                this.Changed(ChangeReason.Change3);
            }
            else
            {
                this.UnsubscribeTraceEvents();
                this.Changed(ChangeReason.Change3);
            }
        }

        /// <summary>
        /// the connected trace
        /// </summary>
        public IMarkerTrace ConnectedTrace
        {
            get
            {
                return this.m_trace;
            }
        }

        /// <summary>
        /// the selected trace connection or the forced delta marker connection
        /// in a transaction
        /// </summary>
        public TraceSelection InternalTraceConnection
        {
            get
            {
                // Both branches return the selected connection, so the forced delta connection is
                // never returned here.
                if (this.ISDB.TransactionActive)
                {
                    // connection may change on update of delta
                    return this.m_traceConnection;
                }

                return this.m_traceConnection;
            }
        }

        /// <summary>
        /// forces the trace connection
        /// </summary>
        /// <remarks>
        ///     there are two cases when a trace should be forced connected to
        ///     1) if the marker is paired within a delta marker
        ///     2) if the marker is associated with a plot pair 
        /// </remarks>
        public bool ForceTraceConnection
        {
            get
            {
                return this.m_internalForceTraceConnection;
            }

            set
            {
                // only force connection for delta markers
                if (this.m_referenceMeasMarker == null)
                {
                    return;
                }

                // if the value is different
                if (this.m_internalForceTraceConnection != value)
                {
                    // The flag must be set before setTraceConnection, which reads the forced-aware
                    // getter.
                    this.m_internalForceTraceConnection = value;

                    // if the trace connection is different
                    if (this.m_referenceMeasMarker.TraceConnection != this.m_traceConnection)
                    {
                        // update
                        setTraceConnection();

                        // changed
                        this.Changed(ChangeReason.Change1);
                    }
                }
            }
        }

        /// <summary>
        /// intilizes the cell
        /// </summary>
        /// <param name="parent">the parent marker</param>
        /// <param name="measurementView">the associated measuremetn view</param>
        private void Initialize(MarkerCell parent, string measurementView)
        {
            // The parent must be set before CreateChildren and InitializeXDomains, which both
            // depend on it.
            this.m_parent = parent;
            this.m_measurement = measurementView;

            // need to be saved out
            this.SaveSubsetMembership |= SaveSubset.Server;

            // create children
            this.CreateChildren();

            // initialize x domains
            this.InitializeXDomains();
        }

        /// <summary>
        /// initialzies the x domains collection
        /// </summary>
        private void InitializeXDomains()
        {
            // create domains
            this.m_domains = new MeasurementMarkerXDomainCollection();
            // The array is sized from the parent's domain count once. Domains added to the parent
            // later get no slot here.
            this.m_traceXValues = new MarkerXValue[this.m_parent.Xs.Count];

            // for each x domain of the parent marker
            int i = 0;
            // The trace value slots are built in the same order as the parent's domains.
            foreach (IMarkerXDomain parentDomain in this.m_parent.Xs)
            {
                // create domain
                MeasurementMarkerXDomain domain = new MeasurementMarkerXDomain(parentDomain.Info, this, this.m_referenceMeasMarker);

                // add
                this.m_domains.AddDomain(domain);

                // create trace value
                this.m_traceXValues[i++] = new MarkerXValue(parentDomain.Info);
            }
        }

        /// <summary>
        /// updates the x values
        /// </summary>
        private void UpdateYValue()
        {
            // if we are connected to a trace
            if (this.m_trace != null)
            {
                // update x values
                foreach (MarkerXValue xTrace in this.m_traceXValues)
                {
                    // Each slot is matched back to the parent domain by its Info.
                    IMarkerXDomain xMarker = this.m_parent.Xs[xTrace.Info];

                    // The marker's x is loaded first so that ConvertXToTrace reads it in the
                    // marker's units. The result then replaces it with the trace position.
                    xTrace.XValue = xMarker.XValue;

                    // update the x value & points index
                    xTrace.XValue = this.m_trace.ConvertXToTrace(this.MarkerNumber, xTrace, xMarker.Info.Units);
                }

                // update the y value
                this.m_trace.GetValue(this.MarkerNumber, this.m_traceXValues, out this.m_wfmValue, out this.m_wfmPointIndex);

                // fire event
                this.Changed(ChangeReason.ValueChanged);
            }
        }

        /// <summary>
        /// updates the value the delta marker
        /// </summary>
        private void UpdateDeltaYValue()
        {
            // The delta needs both a reference and a trace on it. Otherwise the previous delta
            // stays.
            if ((this.m_referenceMeasMarker != null) && (this.m_referenceMeasMarker.ConnectedTrace != null))
            {
                WaveformValue refVal = new WaveformValue();
                this.m_referenceMeasMarker.GetValue(out refVal);

                // The maximum and minimum are subtracted separately. For example, a max of -20 and
                // min of -25 against a reference with max -30 and min -32 gives 10 and 7.
                this.m_delta.yMaximum = this.m_wfmValue.yMaximum - refVal.yMaximum;
                this.m_delta.yMinimum = this.m_wfmValue.yMinimum - refVal.yMinimum;

                this.Changed(ChangeReason.ValueChanged);
            }
        }

        /// <summary>
        /// sets the trace connection
        /// </summary>
        private void setTraceConnection()
        {
            // the trace to change to
            TraceSelection traceSel = this.TraceConnection;
            // This reads the forced-aware getter, so a forced delta marker resolves the
            // reference's trace selection within this view's measurement.
            IMarkerTrace newTrace = this.m_parent.GetAssociatedTrace(this.m_measurement, traceSel);

            // if changed
            if (newTrace != this.m_trace)
            {
                // The domains are copied so that later changes to the trace's array do not change
                // this marker's list. The copy is refreshed only when the trace object changes.
                this.m_traceDomains = newTrace != null && newTrace.SupportedDomains != null ? newTrace.SupportedDomains.Clone() as IXDomainDescription[] : null;

                // unsubscribe events
                if (this.m_trace != null && this.Enabled)
                {
                    this.UnsubscribeTraceEvents();
                }

                // set the trace
                this.m_trace = newTrace;

                // subscribe events
                if ((this.m_trace != null) && this.Enabled)
                {
                    this.SubscribeTraceEvents();
                }
            }
        }

        /// <summary>
        /// unsubscribes to trace events
        /// </summary>
        private void UnsubscribeTraceEvents()
        {
            if (this.m_trace != null)
            {
                // Removal works with a new delegate because delegates compare equal when target
                // and method match.
                this.m_trace.ValueChanged -= new EventHandler(this.OnTraceChanged);
                this.m_trace.XUnitsChanged2 -= new EventHandler(this.OnTraceXUnitsChanged);
                this.m_trace.TraceEnabledChanged -= new EventHandler(this.OnTraceEnabledChanged);
            }
        }

        /// <summary>
        /// subscribes to trace events
        /// </summary>
        private void SubscribeTraceEvents()
        {
            if (this.m_trace != null)
            {
                this.m_trace.ValueChanged += new EventHandler(this.OnTraceChanged);
                this.m_trace.XUnitsChanged2 += new EventHandler(this.OnTraceXUnitsChanged);
                this.m_trace.TraceEnabledChanged += new EventHandler(this.OnTraceEnabledChanged);

                // force update
                this.OnTraceXUnitsChanged(this, EventArgs.Empty);

                // force update
                this.OnTraceChanged(this, EventArgs.Empty);
            }
        }

        #region events

        /// <summary>
        /// the trace units changed
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">event args</param>
        private void OnTraceXUnitsChanged(object sender, EventArgs e)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                try
                {
                    // A negative point index means no point is connected, so the value stays
                    // InvalidValue and nothing changes.
                    if (this.m_trace != null)
                    {
                        WaveformValue wfmVal = new WaveformValue(WaveformValue.InvalidValue);

                        if (this.m_wfmPointIndex >= 0)
                        {
                            wfmVal = this.m_trace[this.m_wfmPointIndex];
                        }

                        // An invalid sample keeps the last value and raises no event.
                        if (wfmVal.yMaximum != WaveformPoint.InvalidValue)
                        {
                            this.m_wfmValue = wfmVal;

                            // fire event
                            this.Changed(ChangeReason.Change2);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// on trace enable changed
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">event args</param>
        private void OnTraceEnabledChanged(object sender, EventArgs e)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                this.Changed(ChangeReason.Change4);
            }
        }

        /// <summary>
        /// on any event that updates a marker
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">event args</param>
        private void OnTraceChanged(object sender, EventArgs e)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                // The y value must be refreshed before the delta, because the delta subtracts from
                // m_wfmValue.
                this.UpdateYValue();
                this.UpdateDeltaYValue();
            }
        }

        #endregion
        /// <summary>
        /// invalid output
        /// </summary>
        private static string[] s_invalid = { "---", null };

        /// <summary>
        /// clamps a value and returns the clamped value and a string representing it
        /// </summary>
        /// <param name="val">the value to convert</param>
        /// <param name="valid">valid status of value</param>
        /// <param name="attribute">the attribute being converted</param>
        /// <returns>the array of strings</returns>
        private string[] InternalToStrings(double val, bool valid, MarkerAttribute attribute)
        {
            string[] retVal = null;

            if (this.m_trace != null)
            {
                // Strings come from the trace even for an invalid value, so the trace decides the
                // null case. Without a trace the result is null.
                retVal = this.m_trace.ToStrings(this.MarkerNumber, val, attribute);

                // The placeholder replaces the text only when the trace produced some. A null
                // result stays null.
                if (retVal != null && !valid)
                {
                    retVal = s_invalid;
                }
            }

            return retVal;
        }

        /// <summary>
        /// sets reference domain
        /// </summary>
        /// <param name="referenceMeasMarker">the reference measurement marker</param>
        private void SetReferenceXDomains(MeasurementMarker referenceMeasMarker)
        {
            foreach (MeasurementMarkerXDomain domain in this.m_domains)
            {
                domain.SetReference(referenceMeasMarker);
            }
        }

        /// <summary>
        /// Called by trace objects to determine if a search mode is supported
        /// </summary>
        /// <param name="mode">the search mode</param>
        /// <returns>the search mode is enabled</returns>
        private bool SearchModeEnabled(SearchMode mode)
        {
            // Modes not listed below are always allowed.
            bool enabled = true;
            AvailableMarkerCapabilities current = this.m_capabilities.Value;

            switch (mode)
            {
                case SearchMode.Peak:
                case SearchMode.NextPeak:
                {
                    // Peak and next peak share the peak search capability bit.
                    enabled = !((current & AvailableMarkerCapabilities.MinimumMaximum) == 0);
                    break;
                }

                case SearchMode.Center:
                case SearchMode.CenterDelta:
                {
                    enabled = !((current & AvailableMarkerCapabilities.MarkerToCenter) == 0);
                    break;
                }

                case SearchMode.Reference:
                case SearchMode.ReferenceDelta:
                {
                    enabled = !((current & AvailableMarkerCapabilities.AllowsReferenceEntry) == 0);
                    break;
                }
            }

            return enabled;
        }

        #region nested classes
        /// <summary>
        /// this class represents the measurement marker x domain
        /// </summary>
        public class MeasurementMarkerXDomain : RemotableObject, IMeasurementMarkerXDomain
        {
            /// <summary>
            /// the domain to connect to
            /// </summary>
            private IXDomainDescription m_domain;

            /// <summary>
            /// a reference to our parent
            /// </summary>
            private MeasurementMarker m_parent;

            /// <summary>
            /// the reference measurement marker
            /// </summary>
            private MeasurementMarker m_reference;

            /// <summary>
            /// the parent marker domain
            /// </summary>
            private MarkerCell.MarkerXDomain m_markerXDomain;

            /// <summary>
            /// the x value
            /// </summary>
            private MarkerXValue m_xValue;

            /// <summary>
            /// the delta x value
            /// </summary>
            private MarkerXValue m_deltaXValue;

            /// <summary>
            /// temporay storage for public methods
            /// </summary>
            private MarkerXValue m_tempXValue;

            /// <summary>
            /// constructs the domain using the given info
            /// </summary>
            /// <param name="domain">the domain info</param>
            /// <param name="parent">thw parent measurement marker</param>
            /// <param name="reference">the reference measurement marker</param>
            public MeasurementMarkerXDomain(IXDomainDescription domain, MeasurementMarker parent, MeasurementMarker reference)
            {
                this.m_domain = domain;
                this.m_parent = parent;
                this.m_reference = reference;

                // get the parent marker domain
                this.m_markerXDomain = this.m_parent.m_parent.Xs[this.m_domain] as MarkerCell.MarkerXDomain;

                // create the x values
                this.m_xValue = new MarkerXValue(domain);
                // Separate buffers keep the delta and display values from overwriting m_xValue,
                // which XValue and the setters use as scratch.
                this.m_deltaXValue = new MarkerXValue(domain);
                this.m_tempXValue = new MarkerXValue(domain);
            }

            /// <summary>
            /// sets the reference trace
            /// </summary>
            /// <param name="reference">teh reference measurement marker</param>
            public void SetReference(MeasurementMarker reference)
            {
                this.m_reference = reference;
            }

            /// <summary>
            /// the units of the x domain
            /// </summary>
            public UnitsType TraceUnits
            {
                get
                {
                    using (ITransaction t = this.m_parent.ISDB.BeginImplicitTransaction())
                    {
                        UnitsType units = UnitsType.invalid;

                        if (this.m_parent.m_trace != null)
                        {
                            // The first x units entry with a matching DomainID wins. With no
                            // match, or no trace, the result is Invalid.
                            foreach (IMarkerTraceXUnits xunits in this.m_parent.m_trace.XUnits)
                            {
                                if (xunits.Info.DomainID == this.m_domain.DomainID)
                                {
                                    units = xunits.Units;
                                    break;
                                }
                            }
                        }

                        return units;
                    }
                }
            }

            /// <summary>
            /// sets the value of the marker
            /// </summary>
            /// <param name="x">the value in the coordinates of the domain info</param>
            /// <returns>the success of setting the value</returns>
            public SetVal SetValue(double x)
            {
                SetVal retVal;

                using (this.m_parent.ISDB.BeginImplicitTransaction())
                {
                    // m_xValue is reused as a scratch value, and the next XValue read overwrites
                    // it.
                    this.m_xValue.XValue = x;
                    retVal = this.m_parent.m_parent.SetXValueDirect(this.m_parent.m_trace, this.m_xValue);
                }

                return retVal;
            }

            /// <summary>
            /// sets the delta value of the marker
            /// </summary>
            /// <param name="x">the delta value in the coordinates of the domain info</param>
            /// <returns>the success of setting the value</returns>
            public SetVal SetDeltaValue(double x)
            {
                SetVal retVal;

                using (this.m_parent.ISDB.BeginImplicitTransaction())
                {
                    // The delta path shares the same scratch buffer as SetValue and hands it to
                    // the parent's delta setter.
                    this.m_xValue.XValue = x;
                    retVal = this.m_parent.m_parent.SetDeltaXValueDirect(this.m_parent.m_trace, this.m_xValue);
                }

                return retVal;
            }

            /// <summary>
            /// increments the x value
            /// </summary>
            /// <param name="policySet">the increment policy</param>
            /// <param name="incrementAmount">the increment amount</param>
            /// <returns>the success of setting the value</returns>
            public SetVal Increment(IncrementPolicySet policySet, long incrementAmount)
            {
                SetVal retVal;

                using (this.m_parent.ISDB.BeginImplicitTransaction())
                {
                    // The domain is forwarded so the trace steps only along this axis.
                    retVal = this.m_parent.IncrementXValue(policySet, incrementAmount, this.m_domain);
                }

                return retVal;
            }

            /// <summary>
            /// decrements the marker by a given amount
            /// </summary>
            /// <param name="policySet">the pre or post decimal setting</param>
            /// <param name="decrementAmount">amount to decrement</param>
            /// <returns>the success of setting the value</returns>
            public SetVal Decrement(IncrementPolicySet policySet, long decrementAmount)
            {
                SetVal retVal;

                using (this.m_parent.ISDB.BeginImplicitTransaction())
                {
                    retVal = this.m_parent.DecrementXValue(policySet, decrementAmount, this.m_domain);
                }

                return retVal;
            }

            /// <summary>
            /// converts x from the units to the trace unit
            /// </summary>
            /// <param name="x">value to convert</param>
            /// <param name="fromUnits">the current units</param>
            /// <returns>the new x</returns>
            public double ConvertToTrace(double x, UnitsType fromUnits)
            {
                using (this.m_parent.ISDB.BeginImplicitTransaction())
                {
                    if (this.m_parent.m_trace != null)
                    {
                        // Without a trace, the value comes back unchanged, with no conversion.
                        this.m_xValue.XValue = x;

                        // we must convert from our domain to the SCPI parsed units
                        return this.m_parent.m_trace.ConvertXToTrace(this.m_parent.MarkerNumber, this.m_xValue, fromUnits);
                    }

                    return x;
                }
            }

            /// <summary>
            /// converts x from the units to the current x units
            /// traverses to the trace domain
            /// </summary>
            /// <param name="x">value to convert</param>
            /// <param name="toUnits">the current units</param>
            /// <returns>the new x</returns>
            public double ConvertFromTrace(double x, UnitsType toUnits)
            {
                using (this.m_parent.ISDB.BeginImplicitTransaction())
                {
                    if (this.m_parent.m_trace != null)
                    {
                        this.m_xValue.XValue = x;

                        // we must convert from our domain to the SCPI units
                        return this.m_parent.m_trace.ConvertXFromTrace(this.m_parent.MarkerNumber, this.m_xValue, toUnits);
                    }

                    return x;
                }
            }

            /// <summary>
            /// Converts x from the units to the current x units
            /// traverses to the trace domain
            /// </summary>
            /// <param name="x">value to convert</param>
            /// <param name="fromUnits">the from units</param>
            /// <param name="toUnits">the to units</param>
            /// <returns>the new x</returns>
            public double Convert(double x, UnitsType fromUnits, UnitsType toUnits)
            {
                using (this.m_parent.ISDB.BeginImplicitTransaction())
                {
                    if (this.m_parent.m_trace != null)
                    {
                        this.m_xValue.XValue = x;

                        return this.m_parent.m_trace.ConvertX(this.m_parent.MarkerNumber, this.m_xValue, fromUnits, toUnits);
                    }

                    return x;
                }
            }

            /// <summary>
            /// the description of the x axis
            /// </summary>
            public IXDomainDescription Info
            {
                get
                {
                    return this.m_domain;
                }
            }

            /// <summary>
            /// Gets the x value of the marker
            /// </summary>
            public double XValue
            {
                get
                {
                    using (this.m_parent.ISDB.BeginImplicitTransaction())
                    {
                        if (this.m_parent.m_trace != null)
                        {
                            // The x is read from the trace at the connected point index. If the
                            // trace reports it invalid, the parent's set value is used.
                            this.m_parent.m_trace.GetXValue(this.m_parent.MarkerNumber, this.m_parent.m_wfmPointIndex, this.m_xValue);

                            // return the trace x value or the set value if invalid
                            if (this.m_xValue.Valid)
                            {
                                return this.m_xValue.XValue;
                            }
                            else
                            {
                                return this.m_parent.m_parent.Xs[this.m_domain].XValue;
                            }
                        }

                        // Without a trace this reports 0.0. XValueValid reports false in the same
                        // case.
                        return 0.0;
                    }
                }
            }

            /// <summary>
            /// Gets the x value is valid
            /// </summary>
            public bool XValueValid
            {
                get
                {
                    using (this.m_parent.ISDB.BeginImplicitTransaction())
                    {
                        if (this.m_parent.m_trace != null)
                        {
                            this.m_parent.m_trace.GetXValue(this.m_parent.MarkerNumber, this.m_parent.m_wfmPointIndex, this.m_xValue);

                            // check the trace x value or the set value if invalid
                            if (this.m_xValue.Valid)
                            {
                                return true;
                            }
                            else
                            {
                                return this.m_parent.m_parent.Xs[this.m_domain].XValueValid;
                            }
                        }

                        return false;
                    }
                }
            }

            /// <summary>
            /// Gets the delta between this marker and the reference marker
            /// </summary>
            public double DeltaXValue
            {
                get
                {
                    using (this.m_parent.ISDB.BeginImplicitTransaction())
                    {
                        if (this.m_reference != null)
                        {
                            // The delta is this x minus the reference's x in the same domain. For
                            // example, 1.2 GHz against 1.0 GHz gives 0.2 GHz.
                            this.m_deltaXValue.XValue = this.XValue - this.m_reference.X[this.m_domain].XValue;

                            return this.m_deltaXValue.XValue;
                        }

                        return 0.0;
                    }
                }
            }

            /// <summary>
            /// Gets the delta x value is valid
            /// </summary>
            public bool DeltaXValueValid
            {
                get
                {
                    using (this.m_parent.ISDB.BeginImplicitTransaction())
                    {
                        if (this.m_reference != null)
                        {
                            // Both markers must have valid x values for the delta to count as
                            // valid.
                            return this.XValueValid && this.m_reference.X[this.m_domain].XValueValid;
                        }

                        return false;
                    }
                }
            }

            /// <summary>
            /// Sets the increment size for this x domain
            /// </summary>
            /// <param name="policySet">pre or post decimal policy</param>
            /// <param name="fixedIncrementSize">fixed increment size</param>
            /// <returns>the success of setting the parameter</returns>
            public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize)
            {
                return this.m_parent.m_parent.Xs[this.m_domain].SetIncrementSize(policySet, fixedIncrementSize);
            }

            /// <summary>
            /// Gets the increment size for the trace
            /// </summary>
            /// <param name="policySet">policy enum</param>
            /// <returns>the increment size</returns>
            public double GetIncrementSize(IncrementPolicySet policySet)
            {
                return this.m_parent.m_parent.Xs[this.m_domain].GetIncrementSize(policySet);
            }

            /// <summary>
            /// gets a display string for this value
            /// </summary>
            /// <param name="attribute">the attribute being converted</param>
            /// <returns>the string for the given value</returns>
            public string[] ToStrings(MarkerAttribute attribute)
            {
                using (this.m_parent.ISDB.BeginImplicitTransaction())
                {
                    switch (attribute)
                    {
                        case MarkerAttribute.XValue:
                        {
                            // A separate buffer is needed because the XValue getter overwrites
                            // m_xValue. Attributes other than XValue and DeltaXValue format the
                            // previous contents.
                            this.m_tempXValue.XValue = this.XValue;
                            break;
                        }

                        case MarkerAttribute.DeltaXValue:
                        {
                            this.m_tempXValue.XValue = this.DeltaXValue;
                            break;
                        }
                    }

                    return this.InternalToStrings(this.m_tempXValue, attribute);
                }
            }

            /// <summary>
            /// gets a display string for this value
            /// </summary>
            /// <param name="val">the value to convert</param>
            /// <param name="attribute">the attribute being converted</param>
            /// <returns>the string for the given value</returns>
            public string[] ToStrings(IMarkerXValue val, MarkerAttribute attribute)
            {
                using (this.m_parent.ISDB.BeginImplicitTransaction())
                {
                    return this.InternalToStrings(val, attribute);
                }
            }

            /// <summary>
            /// helper for ToStrings and referenced X.ToStrings
            /// </summary>
            /// <param name="val">the value to convert</param>
            /// <param name="attribute">the attribute to convert</param>
            /// <returns>the strings repsenting the x marker</returns>
            private string[] InternalToStrings(IMarkerXValue val, MarkerAttribute attribute)
            {
                string[] retVal = null;

                if (this.m_parent.m_trace != null)
                {
                    if (val != null)
                    {
                        retVal = this.m_parent.m_trace.ToStrings(this.m_parent.MarkerNumber, val, attribute);

                        // An invalid value is shown as the shared "---" placeholder only when the
                        // trace produced strings.
                        if (retVal != null && !val.Valid)
                        {
                            retVal = s_invalid;
                        }
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// this class represents a collection of measurement marker x domains
        /// </summary>
        public class MeasurementMarkerXDomainCollection : RemotableObject, IMeasurementMarkerXDomainCollection, IEnumerator
        {
            /// <summary>
            /// the internal list
            /// </summary>
            private ListDictionary m_domains = new ListDictionary();

            /// <summary>
            /// the enumerator
            /// </summary>
            private IEnumerator m_enumerator;

            /// <summary>
            /// constructs the collection
            /// </summary>
            public MeasurementMarkerXDomainCollection()
            {
            }

            /// <summary>
            /// adds  a domain to the list
            /// </summary>
            /// <param name="domain">the domain to add</param>
            public void AddDomain(IMeasurementMarkerXDomain domain)
            {
                // A duplicate Info is ignored, and the first domain added is kept.
                if (!this.m_domains.Contains(domain.Info))
                {
                    this.m_domains.Add(domain.Info, domain);
                }
            }

            /// <summary>
            /// gets the given x domain
            /// </summary>
            /// <param name="domain">the domain description</param>
            /// <returns>the desired domain</returns>
            public IMeasurementMarkerXDomain this[IXDomainDescription domain]
            {
                get
                {
                    IMeasurementMarkerXDomain retVal = null;

                    // An unknown domain gives null rather than throwing.
                    if (this.m_domains.Contains(domain))
                    {
                        retVal = this.m_domains[domain] as IMeasurementMarkerXDomain;
                    }

                    return retVal;
                }
            }

            /// <summary>
            /// gets the count of domains in the collection
            /// </summary>
            public int Count
            {
                get
                {
                    return this.m_domains.Count;
                }
            }

            #region IEnumerable Members

            /// <summary>
            /// gets the enumerator for the collection
            /// </summary>
            /// <returns>an enumerator of x domains</returns>
            public IEnumerator GetEnumerator()
            {
                // The collection is its own enumerator with one shared cursor. Each GetEnumerator
                // call restarts it, so two enumerations running at once on the same collection
                // move the same position.
                this.m_enumerator = this.m_domains.GetEnumerator();

                return this;
            }

            #endregion

            #region IEnumerator Members

            /// <summary>
            /// resets the current position
            /// </summary>
            public void Reset()
            {
                if (this.m_enumerator != null)
                {
                    this.m_enumerator.Reset();
                }
            }

            /// <summary>
            /// gets the current enumerated object
            /// </summary>
            public object Current
            {
                get
                {
                    object retVal = null;

                    if (this.m_enumerator != null)
                    {
                        try
                        {
                            // Before the first MoveNext, or after the end, the inner enumerator
                            // throws. This returns null instead.
                            retVal = ((DictionaryEntry)this.m_enumerator.Current).Value;
                        }
                        catch
                        {
                        }
                    }

                    return retVal;
                }
            }

            /// <summary>
            /// advances to the next item in the collection
            /// </summary>
            /// <returns>success of advancing</returns>
            public bool MoveNext()
            {
                // Before GetEnumerator has been called, enumeration yields nothing.
                return this.m_enumerator != null && this.m_enumerator.MoveNext();
            }

            #endregion
        }
        #endregion
    }
}
