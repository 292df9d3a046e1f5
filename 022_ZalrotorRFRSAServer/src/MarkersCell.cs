/*
 * Holds the marker settings of the instrument state database and five marker cells: a reference
 * marker numbered 0 and free markers numbered 1 to 4, stored in a MarkersCollectionCell child. The
 * constructor creates the mode, peak and DPx setting cells first, then the collection and its
 * markers. Update reacts to a mode change by passing the mode to every marker and, in Delta mode,
 * making marker 0 the reference of markers 1 to 4. Measurement views added through AddMeasurement
 * are forwarded to every marker, and their traces go into one AssociatedTraces map that all
 * markers share.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>This class is an instance of a Cell that contains all marker related data
    /// and provides access to them.  This Cell will contain Markers.</summary>
    /// 
    public class MarkersCell
        : CompositeCell
        , IMarkers
    {
        #region flags
        /// <summary>
        /// Members are distinct powers of two, so several can be combined in one value.
        /// </summary>
        [Flags]
        public enum changeReason
        {
            ActiveMarkerChanged = 32,
            MarkersAdded = 64,
            MarkersRemoved = 128,
            MeasurementViewsChanged = 256,
            TraceAssociationsChanged = 512,
        }
        #endregion

        #region Member Data

        /// <summary>
        /// Marker mode; a change to its value is picked up in Update and applied to every marker
        /// through setModeInternal.
        /// </summary>
        EnumCell<MarkerMode> m_mode;
        NumericCell m_peakThreshold;
        NumericCell m_peakExcursion;
        NumericCell m_dpxThreshold;
        NumericCell m_dpxExcursion;
        NumericCell m_dpxSmoothing;

        /// <summary>
        /// Identifiers of the registered measurement views. AddMeasurement and RemoveMeasurement
        /// keep each identifier at most once. The same collection is handed to AddMarkers, so
        /// markers created there are registered with every view already present.
        /// </summary>
        StringCollection m_measurements = new StringCollection();

        /// <summary>
        /// Two-level map from a measurement view identifier to an inner ListDictionary, which is
        /// keyed by TraceSelection and holds IMarkerTrace values. Every operation locks the outer
        /// dictionary's SyncRoot, so the inner maps are only touched under that same lock.
        /// </summary>
        private class AssociatedTraces : IMarkerTraceAssociations
        {
            // Key = measurementView; Value = (key = trace, value = Trace)
            ListDictionary m_measurementTraces = new ListDictionary();
            public AssociatedTraces()
            {

            }

            #region IMarkerTraceAssociations Members

            /// <summary>
            /// Adds the trace under the selection it carries and creates the view's inner map on
            /// first use. A second Add with the same view and the same trace.Trace overwrites the
            /// earlier entry instead of throwing, as ListDictionary.Add would.
            /// </summary>
            public void Add(string measurementView, IMarkerTrace trace)
            {
                lock (m_measurementTraces.SyncRoot)
                {
                    if (m_measurementTraces.Contains(measurementView))
                    {
                        ListDictionary traces = (ListDictionary)m_measurementTraces[measurementView];
                        if (traces != null)
                        {
                            if (!traces.Contains(trace.Trace))
                            {
                                traces.Add(trace.Trace, trace);
                            }
                            else
                            {
                                traces[trace.Trace] = trace;
                            }
                        }
                    }
                    else
                    {
                        // This is the first trace for the view, so its inner map is built and then
                        // stored in the outer map.
                        ListDictionary traces = new ListDictionary();
                        traces.Add(trace.Trace, trace);
                        m_measurementTraces.Add(measurementView, traces);
                    }
                }
            }

            /// <summary>
            /// Removes only the entry under trace.Trace. The view's inner map stays even when it
            /// becomes empty, so GetSupportedTraceSelections then returns an empty array rather
            /// than null.
            /// </summary>
            public void Remove(string measurementView, IMarkerTrace trace)
            {
                lock (m_measurementTraces.SyncRoot)
                {
                    if (m_measurementTraces.Contains(measurementView))
                    {
                        ListDictionary traces = (ListDictionary)m_measurementTraces[measurementView];
                        if (traces != null)
                        {
                            if (traces.Contains(trace.Trace))
                            {
                                traces.Remove(trace.Trace);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Drops the view's whole inner map; an unknown view is ignored.
            /// </summary>
            public void RemoveAll(string measurementView)
            {
                lock (m_measurementTraces.SyncRoot)
                {
                    if (m_measurementTraces.Contains(measurementView))
                    {
                        m_measurementTraces.Remove(measurementView);
                    }
                }
            }

            /// <summary>
            /// Returns null when either the view or the trace selection has no entry; otherwise
            /// returns the stored IMarkerTrace.
            /// </summary>
            public IMarkerTrace GetAssociatedTrace(string measurementView, TraceSelection trace)
            {
                IMarkerTrace retval = null;
                lock (m_measurementTraces.SyncRoot)
                {
                    if (m_measurementTraces.Contains(measurementView))
                    {
                        ListDictionary traces = (ListDictionary)m_measurementTraces[measurementView];
                        if (traces != null)
                        {
                            if (traces.Contains(trace))
                            {
                                retval = traces[trace] as IMarkerTrace;
                            }
                        }
                    }
                }
                return retval;
            }

            public TraceSelection[] GetSupportedTraceSelections(string measurementView)
            {
                TraceSelection[] retval = null;
                lock (m_measurementTraces.SyncRoot)
                {
                    // The ListDictionary indexer returns null for a missing key, so an
                    // unregistered view yields null rather than an exception or an empty array.
                    ListDictionary traces = (ListDictionary)m_measurementTraces[measurementView];
                    if (traces != null)
                    {
                        retval = new TraceSelection[traces.Keys.Count];
                        traces.Keys.CopyTo(retval, 0);
                    }
                }
                return retval;
            }

            #endregion
        }

        /// <summary>
        /// This one instance is passed to the reference marker in CreateMarkers and to the free
        /// markers through AddMarkers.
        /// </summary>
        AssociatedTraces m_associatedTraces = new AssociatedTraces();

        #endregion Member Data

        #region Construction

        /// <summary>Construct a MarkersCell.</summary>
        /// <param name="db">instrument state database containing this cell</param>
        /// <param name="xDomains">The array of XDomains the measurements support</param>
        public MarkersCell(InstrumentStateDatabase db, IXDomainDescription[] xDomains)
            : base(db, "markers")
        {
            // The setting cells are created and added as children first. _Initialize then creates
            // m_markers, which Update and every marker accessor read.
            CreateChildren();
            this._Initialize(xDomains);
        }

        public IXDomainDescription[] XDomains
        {
            get { return m_xDomains; }
        }


        #endregion

        #region IMarkers Members

        /// <summary>
        /// Marker number 0 is the reference marker created in CreateMarkers. The indexer subtracts
        /// the first marker number, which is 0, so this reads slot 0.
        /// </summary>
        public IMarkerParameter ReferenceMarker
        {
            get
            {
                IMarkerParameter retval;
                using (ITransaction trans = ISDB.BeginImplicitTransaction())
                {
                    retval = m_markers[0];
                }
                return retval;
            }
        }

        /// <summary>
        /// Returns the marker the collection recorded as active, but only when that marker is both
        /// enabled and flagged active; otherwise returns null.
        /// </summary>
        public IMarkerParameter ActiveMarker
        {
            get
            {
                IMarkerParameter retval;
                using (ITransaction trans = ISDB.BeginImplicitTransaction())
                {
                    retval = null;
                    MarkerCell mc = m_markers.GetActive();
                    if (mc != null)
                    {
                        if (mc.Enabled && mc.Active)
                        {
                            retval = mc;
                        }
                    }
                }
                return retval;
            }
        }

        public IMarkerParameter[] Markers
        {
            get
            {
                IMarkerParameter[] retval;
                using (ITransaction trans = ISDB.BeginImplicitTransaction())
                {
                    // Fills a newly allocated array sized to the marker count, so each caller gets
                    // its own array in slot order starting at marker 0.
                    MarkerCell[] cells = new MarkerCell[m_markers.Count];
                    m_markers.GetMarkers(ref cells, 0);
                    retval = cells;
                }
                return retval;
            }
        }

        public int Count
        {
            get
            {
                int retval;
                using (ITransaction trans = ISDB.BeginImplicitTransaction())
                {
                    retval = this.m_markers.Count;
                }
                return retval;
            }
        }

        public IEnumParameter<MarkerMode> Mode
        {
            get { return m_mode; }
        }

        public INumericParameter PeakThreshold
        {
            get { return m_peakThreshold; }
        }

        public INumericParameter PeakExcursion
        {
            get { return m_peakExcursion; }
        }

        public INumericParameter DPxThreshold
        {
            get { return m_dpxThreshold; }
        }

        public INumericParameter DPxExcursion
        {
            get { return m_dpxExcursion; }
        }

        public INumericParameter DPxSmoothing
        {
            get { return m_dpxSmoothing; }
        }

        public string[] Measurements
        {
            get
            {
                string[] retval;
                using (ITransaction trans = ISDB.BeginImplicitTransaction())
                {
                    retval = new string[m_measurements.Count];
                    m_measurements.CopyTo(retval, 0);
                }

                return retval;
            }
        }

        /// <summary>
        /// Gets the number of enabled markers
        /// </summary>
        public int EnabledMarkerCount
        {
            get
            {
                // Counts the leading run of enabled markers and stops at the first disabled one,
                // which matches the in-order enabling done by EnableNextMarker and
                // DisableLastMarker. Example: enabled flags true, true, false, true, false give 2,
                // not 3.
                IMarkerParameter[] markers = this.Markers;
                //Determine the number of enabled markers.
                for (int index = 0; index < markers.Length; index++)
                {
                    IMarkerParameter marker = markers[index];
                    if (marker.Enabled == false)
                    {
                        return index;
                    }
                }
                return markers.Length;
            }
        }

        #region Global Marker Methods

        /// <summary>
        /// Does nothing if the view is already registered, so repeated calls add no duplicate
        /// traces or marker registrations. A null traces array registers the view with no trace
        /// associations. Change4 is raised once for each newly added view.
        /// </summary>
        public void AddMeasurement(string measurementViewIdentifier, IMarkerTrace[] traces)
        {
            using (ITransaction trans = ISDB.BeginImplicitTransaction())
            {
                if (!m_measurements.Contains(measurementViewIdentifier))
                {
                    if (traces != null)
                    {
                        foreach (IMarkerTrace trace in traces)
                        {
                            this.m_associatedTraces.Add(
                                measurementViewIdentifier, trace);
                        }
                    }
                    this.m_markers.AddMeasurement(measurementViewIdentifier);
                    m_measurements.Add(measurementViewIdentifier);
                    Changed(ChangeReason.Change4);
                }
            }
        }

        /// <summary>
        /// Reverses AddMeasurement: drops all of the view's trace associations, unregisters the
        /// view from every marker, forgets the identifier and raises Change4. An unknown identifier
        /// is ignored.
        /// </summary>
        public void RemoveMeasurement(string measurementViewIdentifier)
        {
            using (ITransaction trans = ISDB.BeginImplicitTransaction())
            {
                if (m_measurements.Contains(measurementViewIdentifier))
                {
                    this.m_associatedTraces.RemoveAll(
                        measurementViewIdentifier);
                    this.m_markers.RemoveMeasurement(
                        measurementViewIdentifier);
                    m_measurements.Remove(measurementViewIdentifier);
                    Changed(ChangeReason.Change4);
                }
            }
        }

        /// <summary>
        /// The index is a marker number, with 0 for the reference marker. The collection indexer
        /// returns null for numbers at or past the marker count.
        /// </summary>
        public IMarkerParameter GetMarker(int index)
        {
            IMarkerParameter retval;
            using (this.ISDB.BeginImplicitTransaction())
            {
                retval = this.m_markers[index];
            }
            return retval;
        }

        #endregion

        #region Global Measurement Marker Methods

        #region Methods
        public void SetAvailableMarkerCapabilities(
            string measurementViewIdentifier,
            AvailableMarkerCapabilities enabledModes)
        {
            // Runs from 0 to NumFreeMarkers inclusive, i.e. markers 0 through 4, so the reference
            // marker is covered along with the four free ones.
            for (int index = 0; index <= NumFreeMarkers; index++)
            {
                this.m_markers[index].SetAvailableMarkerCapabilities(
                    measurementViewIdentifier, enabledModes);
            }
        }

        /// <summary>
        /// Enables and activates the lowest-numbered disabled marker, which can be the reference
        /// marker 0. If every marker is already enabled, nothing changes.
        /// </summary>
        public void EnableNextMarker()
        {
            IMarkerParameter[] markers = this.Markers;

            foreach(IMarkerParameter marker in markers)
            {
                if (marker.Enabled == false)
                {
                    marker.Enabled = true;
                    marker.Activate();
                    break;
                }
            }
        }

        /// <summary>
        /// Scans from the end and disables the highest-numbered enabled marker; nothing changes if
        /// none is enabled.
        /// </summary>
        public void DisableLastMarker()
        {
            IMarkerParameter[] markers = this.Markers;

            for (int index = markers.Length - 1; index >= 0; index--)
            {
                IMarkerParameter marker = markers[index];
                if (marker.Enabled == true)
                {
                    marker.Enabled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Disables every marker, including the reference marker.
        /// </summary>
        public void DisableAllMarkers()
        {
            IMarkerParameter[] markers = this.Markers;
            foreach (IMarkerParameter marker in markers)
            {
                marker.Enabled = false;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Each event maps to one base change reason. Change1 is the reason raised by
        /// MarkerIsActive, so handlers added here run when the active marker is set.
        /// </summary>
        public event EventHandler ActiveMarkerChanged
        {
            add { addEvent(value, ChangeReason.Change1) ; }
            remove { removeEvent(value, ChangeReason.Change1); }
        }
        public event EventHandler MarkersAdded
        {
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }
       public event EventHandler MarkersRemoved
        {
            add { addEvent(value, ChangeReason.Change3); }
            remove { removeEvent(value, ChangeReason.Change3); }
        }

        #endregion

        #region Common Methods

        /// <summary>
        /// Builds the setting cells after the base children. Each NumericCell gets its allowed
        /// range, and the two peak cells also get coarse (Larger) and fine (Smaller) increment
        /// sizes.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_mode = new EnumCell<MarkerMode>(ISDB, "mode", MarkerMode.Absolute, MarkerMode.Delta);
            // Works together with the ValueChanged check in Update, which applies a new mode to
            // the markers.
            MakeDependentOn(m_mode);
            AddChild(m_mode);

            // General marker settings.
            m_peakThreshold = new NumericCell(ISDB, "peakThreshold", -150m, -150m);
            // The peak threshold ranges from -170 to 130 with no units, and steps by 10 or by 1.
            m_peakThreshold.InitRange(-170.0m, 130.0m);
            m_peakThreshold.InitIncrementSize(
                IncrementPolicySet.Larger, 10.0m);
            m_peakThreshold.InitIncrementSize(
                IncrementPolicySet.Smaller, 1.0m);
            m_peakThreshold.SetDisplayAttributes(
                "peakThreshold",
                "Peak Search Threshold",
                UnitsType.None);
            AddChild(m_peakThreshold);

            m_peakExcursion = new NumericCell(ISDB, "peakExcursion", 6m, 6m, 0);
            // The excursion is in dB, ranges from 0 to 100, and steps by 10 or by 1.
            m_peakExcursion.InitRange(0.0m, 100.0m);
            m_peakExcursion.InitIncrementSize(
                IncrementPolicySet.Larger, 10.0m);
            m_peakExcursion.InitIncrementSize(
                IncrementPolicySet.Smaller, 1.0m);
            m_peakExcursion.SetDisplayAttributes(
                "peakExcursion",
                "Peak Search Excursion",
                UnitsType.dB);
            AddChild(m_peakExcursion);

            m_dpxThreshold = new NumericCell(ISDB, "dpxThreshold", 500m, 500m);
            // The DPx threshold and the DPx excursion share a range of 1 to 50000 in sample units;
            // neither gets increment sizes here.
            m_dpxThreshold.InitRange(1m, 50000m);
            m_dpxThreshold.SetDisplayAttributes(
                new DisplayAttributes(
                    "dpxThreshold",
                    "DPx Signal Density Threshold",
                    UnitsType.Samples));
            AddChild(m_dpxThreshold);

            m_dpxExcursion = new NumericCell(ISDB, "dpxExcursion", 50m, 50m);
            m_dpxExcursion.InitRange(1m, 50000m);
            m_dpxExcursion.SetDisplayAttributes(
                new DisplayAttributes(
                    "dpxExcursion",
                    "DPx Signal Density Excursion",
                    UnitsType.Samples));
            AddChild(m_dpxExcursion);

            m_dpxSmoothing = new NumericCell(ISDB, "dpxSmoothing", 5m, 5m);
            m_dpxSmoothing.InitRange(1m, 20m);
            // Smoothing is put in integer mode, with a range of 1 to 20 samples.
            m_dpxSmoothing.IntegerMode = true;
            m_dpxSmoothing.SetDisplayAttributes(
                "dpxSmoothing",
                "DPx Smoothing",
                UnitsType.Samples);
            AddChild(m_dpxSmoothing);
        }

        /// <summary>
        /// Only a change to the mode value causes work here, and the markers are updated before
        /// base.Update is called.
        /// </summary>
        public override void Update()
        {
            if (ISDB.CellChangeReasonIncludes(
                m_mode,
                ChangeReason.ValueChanged))
            {
                setModeInternal(m_mode.Value);
            }

            base.Update();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the mode on every marker. In Delta mode, markers 1 to 4 get marker 0 as their
        /// reference; otherwise they get null. Marker 0 itself is never given a reference here. The
        /// code reads m_mode.Value, which on the Update path equals newMode.
        /// </summary>
        private void setModeInternal(MarkerMode newMode)
        {
            m_markers.SetMode(newMode);

            MarkerCell referenceMarker =
                (m_mode.Value == MarkerMode.Delta) ? m_markers[0] : null;
            for (int index = 1; index <= NumFreeMarkers; index++)
            {
                m_markers[index].SetReferenceMarker(referenceMarker);
            }
        }



        #endregion

        #region Data
        private MarkersCollectionCell m_markers;
        IXDomainDescription[] m_xDomains;
        #endregion

        #region Internal Methods

        /// <summary>
        /// SetActive may pick a different marker, the first enabled one, when the given marker is
        /// disabled or not in the collection. Change1 is raised in every case.
        /// </summary>
        internal void MarkerIsActive(MarkerCell activeMarker)
        {
            m_markers.SetActive(activeMarker);
            Changed(ChangeReason.Change1);
        }

        #endregion

        #region Private Methods

        private void _Initialize(IXDomainDescription[] xDomains)
        {
            m_cellType = "Markers";
            m_xDomains = xDomains;
            SetDisplayAttributes("M", string.Empty);
            // The capacity NumFreeMarkers + 1 gives 5 slots: the reference marker plus four free
            // markers.
            m_markers = new MarkersCollectionCell(
                ISDB,
                "markers",
                this,
                xDomains,
                NumFreeMarkers + 1);
            // The collection receives this cell's ShortName as its own display name. AddMarkers
            // names each free marker from the collection's ShortName plus the marker's number.
            m_markers.SetDisplayAttributes(ShortName, string.Empty);
            AddChild(m_markers);
            CreateMarkers();
        }

        /// <summary>
        /// Creates the reference marker as number 0. It then creates markers 1 to NumFreeMarkers
        /// (4) in Absolute mode with that marker as their reference, passing in the current
        /// measurement views and the shared trace associations.
        /// </summary>
        private void CreateMarkers()
        {
            MarkerCell reference = null;
            // First create the reference marker.
            reference = new MarkerCell(
                ISDB,
                0,
                true,
                this.m_associatedTraces,
                this,
                this.m_xDomains);
            reference.SetDisplayAttributes(ShortName + "R", string.Empty);
            // This must be set before AddMarker, which subtracts it from the marker number to find
            // the slot.
            m_markers.FirstMarkerNumber = 0;
            reference.SetReferenceMarker(null);
            m_markers.AddMarker(reference);

            // Create the free markers and use the reference previously created
            // as their reference marker.
            m_markers.AddMarkers(
                1,
                NumFreeMarkers,
                reference,
                MarkerMode.Absolute,
                this.m_measurements,
                this.m_associatedTraces);
        }

        /// <summary>
        /// Fixed at 4, so marker numbers run from 0 to 4, and loops over 1..NumFreeMarkers reach
        /// every free marker.
        /// </summary>
        private int NumFreeMarkers
        {
            get
            {
                return 4;
            }
        }

        #endregion

        #region IMarkers Members


        /// <summary>
        /// Answers only while the instrument state database has a transaction active; outside one
        /// it returns null without reading the map.
        /// </summary>
        public IMarkerTrace GetAssociatedTrace(string measurementViewIdentifier, TraceSelection trace)
        {
            if (ISDB.TransactionActive)
            {
                return this.m_associatedTraces.GetAssociatedTrace(measurementViewIdentifier, trace);
            }

            return null;
        }

        #endregion
    }

    /// <summary>
    /// A fixed-size slot array of MarkerCell addressed by marker number minus m_firstMkrNumber,
    /// plus a record of which marker is active. AddMarker and AddMarkers fill the slots, and every
    /// marker created here gets the owning MarkersCell.
    /// </summary>
    internal class MarkersCollectionCell : CompositeCell
    {
        RSAArray<MarkerCell> m_markers;

        int m_firstMkrNumber; // The cell number of the first cell in m_markers
        MarkersCell m_parent;
        /// <summary>
        /// The marker last chosen by SetActive, or null when none was; GetActive reads it back.
        /// </summary>
        MarkerCell m_active;
        IXDomainDescription[] m_xDomains;

        public MarkersCollectionCell(
            InstrumentStateDatabase db,
            string name,
            MarkersCell parent,
            IXDomainDescription[] xDomains,
            int numMarkers)
            : base(db, name)
        {
            // Count is set to the full capacity at once, so every slot exists before AddMarker and
            // AddMarkers fill it by index. AddMarkers treats a non-null slot as already created.
            m_markers = new RSAArray<MarkerCell>(numMarkers);
            m_markers.Count = numMarkers;
            m_cellType = "Markers";
            m_parent = parent;
            m_xDomains = xDomains;
        }

        /// <summary>
        /// Retrieves the markers from this cell and places them in the
        /// given destination array.
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="destIndex"></param>
        public void GetMarkers(ref MarkerCell[] destination, int destIndex)
        {
            // Throws when the space from destIndex to the end is smaller than the marker count.
            // Example: with 5 markers, an array of length 5 and destIndex 1 leaves room for 4, so
            // it throws.
            if ((destination.Length - destIndex) < m_markers.Count)
            {
                throw new ArgumentOutOfRangeException(
                    "destination too small");
            }
            // Given the check above, destIndex can equal the length only when the count is 0, and
            // then there is nothing to copy.
            if (destination.Length != destIndex)
            {
                m_markers.CopyTo(destination, destIndex);
            }
        }

        public int Count
        {
            get
            {
                return m_markers.Count;
            }
        }

        /// <summary>
        /// Maps a marker number to a slot by subtracting the first marker number; numbers at or
        /// beyond the end give null. Example: with first number 0, index 4 reads slot 4 and index 5
        /// returns null.
        /// </summary>
        public MarkerCell this[int index]
        {
            get
            {
                int realIndex = index - m_firstMkrNumber;
                if (realIndex < m_markers.Count)
                {
                    return m_markers[realIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Sets the mode on every slot without a null check, so all slots must already be filled.
        /// </summary>
        public void SetMode(MarkerMode mode)
        {
            foreach (MarkerCell cell in m_markers)
            {
                cell.Mode = mode;
            }
        }
        /// <summary>
        /// Stores the cell in the slot for its own MarkerNumber and makes it a child;
        /// FirstMarkerNumber must already be set.
        /// </summary>
        public void AddMarker(MarkerCell cell)
        {
            int realIndex = cell.MarkerNumber - m_firstMkrNumber;
            m_markers[realIndex] = cell;
            AddChild(cell);
        }

        public void AddMarkers(
            int startMarkerNumber,
            int endMarkerNumber,
            MarkerCell referenceMarker,
            MarkerMode mode,
            StringCollection measViews,
            IMarkerTraceAssociations traceAssociations)
        {
            // A reversed range, or one whose end lies outside the slots, is silently ignored.
            // Example: with first number 0 and 5 slots, end numbers up to 4 are allowed.
            if (startMarkerNumber > endMarkerNumber
                || endMarkerNumber >= m_firstMkrNumber + m_markers.Count)
            {
                return;
            }

            // First, check if they already exist.
            for (int index = startMarkerNumber;
                index <= endMarkerNumber; index++)
            {
                // If any slot in the range is already filled, nothing is created, so the whole
                // range is added or none of it is.
                if (m_markers[index - m_firstMkrNumber] != null)
                {
                    return;
                }
            }

            MarkerCell markerCell = null;
            for (int index = startMarkerNumber;
                index <= endMarkerNumber; index++)
            {
                markerCell = new MarkerCell(
                    ISDB,
                    index,
                    false,
                    traceAssociations,
                    m_parent,
                    m_xDomains);

                // Each new marker gets the given reference and mode, is named from the
                // collection's ShortName plus its number, and is registered with every current
                // measurement view before it is stored and added as a child.
                markerCell.SetReferenceMarker(referenceMarker);
                markerCell.Mode = mode;

                markerCell.SetDisplayAttributes(
                    ShortName + index.ToString(),
                    string.Empty);
                if (measViews != null)
                {
                    foreach (string measView in measViews)
                    {
                        markerCell.AddMeasurement(measView);
                    }
                }
                m_markers[index - m_firstMkrNumber] = markerCell;
                AddChild(markerCell);
            }
        }

        /// <summary>
        /// Disposes every marker numbered above markerNumber and shrinks Count to match; a number
        /// below the first clamps to 0 and removes all markers. Example: with first number 0 and 5
        /// slots, markerNumber 2 gives realIndex 3, disposes slots 3 and 4, and leaves Count at 3.
        /// </summary>
        public void RemoveAbove(int markerNumber)
        {
            int realIndex = (markerNumber - m_firstMkrNumber) + 1;
            if (realIndex < 0)
            {
                realIndex = 0;
            }

            for (int index = realIndex; index < m_markers.Count; index++)
            {
                m_markers[index].Dispose();
            }
            m_markers.Count = realIndex;
        }

        public int FirstMarkerNumber
        {
            set
            {
                m_firstMkrNumber = value;
            }
        }

        public void AddMeasurement(string measurementViewIdentifier)
        {
            // Forwards the view to every slot, so every slot must be filled.
            foreach (MarkerCell cell in m_markers)
            {
                cell.AddMeasurement(measurementViewIdentifier);
            }
        }
        public void RemoveMeasurement(string measurementViewIdentifier)
        {
            // Forwards the removal to every slot, so every slot must be filled.
            foreach (MarkerCell cell in m_markers)
            {
                cell.RemoveMeasurement(measurementViewIdentifier);
            }
        }

        public MarkerCell SetActive(int markerNumber)
        {
            MarkerCell activeMarker = null;
            try
            {
                // Any exception from the indexer is swallowed and treated as no marker, which
                // makes SetActive fall back to the first enabled marker.
                activeMarker = this[markerNumber];
            }
            catch { }
            return SetActive(activeMarker);

        }

        /// <summary>
        /// When the given marker is in the collection and enabled, it becomes the only active
        /// marker. When it is disabled, every marker is cleared first and the fallback below picks
        /// one.
        /// </summary>
        public MarkerCell SetActive(MarkerCell activeMarker)
        {
            MarkerCell active = null;
            if (activeMarker != null)
            {

                foreach (MarkerCell cell in m_markers)
                {
                    if (activeMarker == cell && activeMarker.Enabled)
                    {
                        cell.Active = true;
                        active = cell;
                    }
                    else
                    {
                        cell.Active = false;
                    }
                }
            }
            // Fallback: the first enabled marker in slot order, or null when no marker is enabled.
            // m_active records the result either way.
            if (active == null)
            {
                // Grab the next enabled marker to then make it active.
                // If there are no enabled markers, leave every cell inactive.
                foreach (MarkerCell cell in m_markers)
                {
                    if (cell.Enabled)
                    {
                        active = cell;
                        active.Active = true;
                        break;
                    }
                }
            }
            m_active = active;
            return active;
        }

        /// <summary>
        /// Returns the marker last chosen by SetActive, which may have been disabled since;
        /// ActiveMarker checks for that.
        /// </summary>
        public MarkerCell GetActive()
        {
            return m_active;
        }
    }
}
