using System;
using System.Xml;
using System.Collections;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Wrapper class for Unframework Markers object.
    /// The Marker Cell implements the ISA IMarkerParameter interface.
    /// This type of cell is created/destroyed dynamically as needed by user.
    /// </summary>
    public class MarkerCell : Cell, IMarkerParameter, IParameter, IDisposed2, IDefaultable
    {
        //XML serialization tags

        /// <summary>CellType tag</summary>
        private const string s_saveType = "MarkerParam";

        /// <summary>Active tag</summary>
        private const string s_activeElementName = "Active";

        /// <summary>Enabled tag</summary>
        private const string s_enabledElementName = "Enabled";

        /// <summary>Track Reference tag</summary>
        private const string s_trackReferenceElementName = "TrackRef";

        /// <summary>X domain element attribute tag</summary>
        private const string s_xDomainElementAttribute = "domain";

        /// <summary>Marker X value tag</summary>
        private const string s_xValueElementName = "XValue";

        /// <summary>Attached trace tag</summary>
        private const string s_traceSelectionElementName = "AttachedTrace";

        /// <summary>Trace selection measurement attribute tag</summary>
        private const string s_traceSelectionMeasAttributeName = "meas";

        /// <summary>
        /// Marker cell attribute names.
        /// </summary>
        private enum markerCellAttribute
        {
            /// <summary>Active/Inactive attribute</summary>
            active,
            /// <summary>Enabled/Disabled attribute</summary>
            enabled,
            /// <summary>Track Measurement Reference attribute</summary>
            trackReference,
            /// <summary>Reference attribute</summary>
            reference,
            /// <summary>Delta attribute</summary>
            delta,
            /// <summary>Internal to force enable</summary>
            internalForceEnable
        }

        [Flags]
        public enum changeReason
        {
            /// <summary>
            /// The flag values are not contiguous and NoChange is 1, not 0, so testing for it with
            /// a mask also matches any odd value.
            /// </summary>
            NoChange = 1,
            IncrementSizeChanged = 32,
            EnabledChanged = 64,
            ActiveChanged = 128,
            TraceReferenceChanged = 256,
            XValueChanged = 1024,
        }

        /// <summary>
        /// Trace selection remembered for a measurement.
        /// </summary>
        private class MeasurementTraceSelection
        {
            public TraceSelection Trace;
            public string Measurement;

            public MeasurementTraceSelection(string measurement, TraceSelection sel)
            {
                Trace = sel;
                Measurement = measurement;
            }
        }

        /// <summary>
        /// Class containing the values of the x domains for a given Marker.
        /// There is only one Measurement Marker cell, applying to all measurementts 
        /// using it.
        /// </summary>
        public class MarkerXDomainCollection : RemotableObject, IMarkerXDomainCollection, IEnumerable, IEnumerator
        {
            private ListDictionary m_domains = new ListDictionary();
            private IEnumerator m_enumerator;

            /// <summary>
            /// Default constructor
            /// </summary>
            public MarkerXDomainCollection()
            {
            }

            /// <summary>
            /// Release memory used by data structures.
            /// </summary>
            public override void Dispose()
            {
                base.Dispose();
                // Every stored value is cast to IDisposable and disposed; Dispose is called on the
                // result of the cast with no null check.
                foreach (DictionaryEntry entry in m_domains)
                {
                    IDisposable disp = (entry.Value as IDisposable);
                    disp.Dispose();
                }
            }

            /// <summary>
            /// Add an XValue to the collection.
            /// </summary>
            public void AddDomain(IMarkerXDomain domain)
            {
                // A domain whose Info is already a key is silently ignored, so the first domain
                // added for a description wins.
                if (!m_domains.Contains(domain.Info))
                    m_domains.Add(domain.Info, domain);
            }

            /// <summary>
            /// Query the collection for a specified domain value
            /// </summary>
            /// <param name="domain">
            /// The domain description to query the collection with.
            /// </param>
            /// <returns> The value for the specified domain. </returns>
            public IMarkerXDomain this[IXDomainDescription domain]
            {
                get
                {
                    IMarkerXDomain val = null;
                    if (m_domains.Contains(domain))
                        val = (m_domains[domain] as IMarkerXDomain);
                    return val;
                }
            }

            /// <summary>
            /// Returns the number of XValues in the collection.
            /// </summary>
            public int Count
            {
                get
                {
                    return m_domains.Count;
                }
            }

            #region IEnumerable, IEnumerator support
            /// <summary>IEnumerable public method.</summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                // Enumeration state lives on the collection itself, so each GetEnumerator restarts
                // it and two loops over the same collection at once share one cursor.
                m_enumerator = m_domains.GetEnumerator();
                return this;
            }
            /// <summary>IEnumerator public method.</summary>
            public void Reset()
            {
                if (m_enumerator != null)
                    m_enumerator.Reset();
            }
            /// <summary>IEnumerator public method.</summary>
            public object Current
            {
                get
                {
                    object val = null;
                    if (m_enumerator != null)
                    {
                        try
                        {
                            DictionaryEntry kV = (DictionaryEntry)m_enumerator.Current;
                            val = kV.Value;
                        }
                        catch (Exception)
                        {
                            // swallow.  If the list has been modified during iteration,
                            // the exception is thrown.  Not a problem for this purpose.
                        }
                    }
                    return val;
                }
            }
            /// <summary>IEnumerator public method.</summary>
            public bool MoveNext()
            {
                // Before any GetEnumerator call, MoveNext is false, so the collection looks empty.
                return m_enumerator == null ? false : m_enumerator.MoveNext();
            }
            #endregion
        }

        /// <summary>
        /// This class represents the proper x domain (i.e. x string, x value and 
        /// delta x value, increment size, and increment knob size) for a given 
        /// marker in a given measurement.
        /// </summary>
		public class MarkerXDomain : RemotableObject, IMarkerXDomain, IDisposable
		{
			private MarkerCell m_parent;
			private IXDomainDescription m_domain;
			private MarkerXValue m_value;
			private MarkerCell m_reference;
			/// <summary>
			/// A one-entry scratch value reused by ToStrings, so formatting does not allocate; it
			/// is overwritten on each call and is not safe for concurrent callers.
			/// </summary>
			private MarkerXValue[] m_tempXValueArray;

			/// <summary>
			/// There is one increment size per policy, indexed through GetPolicyIndex, and both
			/// start at 1.
			/// </summary>
			private double[] m_incrementSize = {1,1};

			public MarkerXDomain(IXDomainDescription domain, MarkerCell parent, MarkerCell reference)
			{
				m_domain = domain;
				m_parent = parent;
				m_reference = reference;
				m_value = new MarkerXValue(domain);
				m_tempXValueArray = new MarkerXValue [1];
				m_tempXValueArray[0] = new MarkerXValue(domain);
			}

			public void SetReference(MarkerCell reference)
			{
				m_reference = reference;
			}

			internal SetVal SetXValue(double x)
			{
				SetVal ret = SetVal.Unchanged;
				// This is an exact compare; a value that differs only by floating point error
				// still counts as a change.
				if (x != m_value.XValue)
				{
					m_value.XValue = x;
					// Change6 is the reason the XValueChanged event listens on, so any set that
					// changes the value in one domain fires that event on the owning cell.
					m_parent.Changed(ChangeReason.Change6); // XValueChanged
					ret = SetVal.Changed;
				}
				return ret;
			}

			#region IMarkerXDomain Members

			public IXDomainDescription Info
			{
				get
				{
					return m_domain;
				}
			}

			public double XValue
			{
				get
				{
					using (m_parent.ISDB.BeginImplicitTransaction())
					{
						return m_value.XValue;
					}
				}
			}

			public bool XValueValid
			{
				get
				{
					using (m_parent.ISDB.BeginImplicitTransaction())
					{
						return m_value.Valid;
					}
				}
			}

			public double DeltaXValue
			{
				get
				{
					using (m_parent.ISDB.BeginImplicitTransaction())
					{
						// Delta exists only for a non-reference marker that has a reference;
						// otherwise it is 0. For example, an x of 1.5e9 against a reference at
						// 1.2e9 gives 3e8.
						if (!m_parent.Reference && m_reference != null)
							return m_value.XValue - m_reference.Xs[m_domain].XValue;
						return 0;
					}
				}
			}
			public bool DeltaXValueValid
			{
				get
				{
					using (m_parent.ISDB.BeginImplicitTransaction())
					{
						// Delta is valid only when both this value and the reference's value are
						// valid; with no reference it is always false.
						if (!m_parent.Reference && m_reference != null)
							return (m_value.Valid && m_reference.Xs[m_domain].XValueValid);
						return false;
					}
				}
			}

			public SetVal SetIncrementSize(IncrementPolicySet policySet, double incrementSize)
			{
				SetVal ret;
				using (ITransaction trans = m_parent.ISDB.BeginImplicitTransaction())
				{
					ret = SetVal.Unchanged;
					double old = GetIncrementSizeInternal(policySet);
					if (old != incrementSize)
					{
						m_incrementSize[GetPolicyIndex(policySet)] = incrementSize;
						// Change1 is raised for any increment size change in any domain or policy,
						// not only on x value changes.
						m_parent.Changed(ChangeReason.Change1);
						ret = SetVal.Changed;
					}
				}
				return ret;
			}

			public double GetIncrementSize(IncrementPolicySet policySet)
			{
				using (m_parent.ISDB.BeginImplicitTransaction())
					return GetIncrementSizeInternal(policySet);
			}

			public string[] ToStrings(MarkerAttribute attribute)
			{
				string[] val;
				using (m_parent.ISDB.BeginImplicitTransaction())
				{
					MarkerXValue xvalue = m_tempXValueArray[0];

					// Attributes other than the two handled cases format whatever value the
					// scratch entry held from the previous call.
					switch (attribute)
					{
						case MarkerAttribute.MarkerXValue:
							xvalue.XValue = this.XValue;
							break;
						case MarkerAttribute.DeltaXValue:
							xvalue.XValue = this.DeltaXValue;
							break;
					}
					val = ToStrings(xvalue, attribute);
				}
				return val;
			}

			public string[] ToStrings(IMarkerXValue val, MarkerAttribute attribute)
			{
				using (m_parent.ISDB.BeginImplicitTransaction())
				{
					// Only a value in this domain is formatted; a value from any other domain
					// gives null.
					if (val.Info.DomainID == m_domain.DomainID)
					{
						return m_domain.ToStrings(val.XValue);
					}
					return null;
				}
			}

			private double GetIncrementSizeInternal(IncrementPolicySet policySet)
			{
				return m_incrementSize[GetPolicyIndex(policySet)];
			}

			/// <summary>
			/// Coupled uses slot 0 and Independent slot 1; any other policy also falls to slot 0,
			/// so it shares the coupled size.
			/// </summary>
			private int GetPolicyIndex(IncrementPolicySet policySet)
			{
				int policy = 0;
				switch (policySet)
				{
					case IncrementPolicySet.CoupledPolicy:
						policy = 0;
						break;
					case IncrementPolicySet.IndependentPolicy:
						policy = 1;
						break;
				}
				return policy;
			}

			#endregion
		}

        private MarkerCell m_referenceCell;
        private ListDictionary m_measurementMarkers = new ListDictionary();
        private IMarkerTraceAssociations m_traceAssociations;
        private ListDictionary m_measurementTraces = new ListDictionary();
        private MarkerMode m_mode;
        private MarkersCell m_parent;
        private MarkerXDomainCollection m_domains;
        // State for method calls
        private IXDomainDescription[] m_xDomains; // Set up during initialization.
		private MarkerXValue[] m_markerXValues;
        private MarkerXValue[] m_markerXValuesOut; // Scratchpad array for holding xvalues coming from port

        private bool m_active;
        private bool m_enabled;
        private bool m_trackReference;
        private bool m_reference;
        private bool m_internalForceEnable;
        private bool m_internalForceTrackReference;
        private int m_markerNumber;
        private double localPeakSearchWidth;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="db">
        /// ISupportsDB database instance object for initializing the
        /// underlying BaseDB.
        /// </param>
        /// <param name="markerNumber">
        /// The number of the marker being created
        /// </param>
        /// <param name="reference"></param>
        /// <param name="traceAssociations">
        /// Marker/Trace associations.
        /// </param>
        /// <param name="parent"></param>
        /// <param name="xDomains"></param>
        public MarkerCell(InstrumentStateDatabase db, int markerNumber, bool reference,
            IMarkerTraceAssociations traceAssociations, MarkersCell parent, IXDomainDescription[] xDomains)
            : base(db, markerNumber.ToString())
        {
            _Initialize(markerNumber, reference, traceAssociations, parent,
                xDomains);
        }

        /// <summary>
        /// Gets and sets the value of the Enabled state of a marker
        /// Sets the state to Enabled or Disabled
        /// When a marker is disabled, it is no longer active either.
        /// true == Marker is OPEN (Enabled)
        /// false == Marker is CLOSED (Disabled)
        /// </summary>
        public bool Enabled
        {
            get { return boolGet(markerCellAttribute.enabled); }
            set
            {
                boolSet(markerCellAttribute.enabled, value);
                // Disabling also clears active; enabling leaves active unchanged.
                if (!value)
                    boolSet(markerCellAttribute.active, value);
            }
        }

        /// <summary>
        /// Gets, sets, and indicates whether the marker is the current active
        /// marker of the Markers.
        /// true == Marker is the Active marker of the parent Markers.
        /// false == Marker is not the Active marker
        ///    of the parent Markers.
        /// </summary>
        public bool Active
        {
            get { return boolGet(markerCellAttribute.active); }
            set { boolSet(markerCellAttribute.active, value); }
        }

        /// <summary>
        /// Gets whether this marker is the reference marker.
        /// </summary>
        public bool Reference
        {
            get { return boolGet(markerCellAttribute.reference); }
        }

        /// <summary>
        /// Gets whether the markers X value is the difference
        /// between this markers value, and that of the markers
        /// reference value.
        /// </summary>
        public bool Delta
        {
            get { return boolGet(markerCellAttribute.delta); }
        }

        /// <summary>
        /// Gets and sets whether or not the marker's value is tied to the
        /// measurement channel's center frequency.
        /// </summary>
        public bool TrackReference
        {
            get { return boolGet(markerCellAttribute.trackReference); }
            set { boolSet(markerCellAttribute.trackReference, value); }
        }

        /// <summary>
        /// Gets the marker number of this marker.
        /// </summary>
        public int MarkerNumber
        {
            get { return m_markerNumber; }
        }

        /// <summary>
        /// Gets the marker label of the markers.
        /// </summary>
        public string MarkerLabel
        {
            get { return this.ShortName; }
        }

        /// <summary>
        /// List of x Values in this marker.
        /// </summary>
        public IMarkerXDomainCollection Xs
        {
            get { return m_domains; }
        }

        /// <summary>
        /// Gets the IMarkers object that this interface came from.
        /// </summary>
        public IMarkers ParentCollection
        {
            get { return m_parent; }
        }

        /// <summary>
        /// Gets the specified measurement-based marker
        /// </summary>
        /// <param name="measurementViewIdentifier">
        /// The measurementView to retrieve the marker of.
        /// </param>
        /// <returns>
        /// The measuremenet-based marker.
        /// </returns>
        public IMeasurementMarkerParameter GetMeasurementMarker(string measurementViewIdentifier)
        {
            IMeasurementMarkerParameter val;
            using (ISDB.BeginImplicitTransaction())
                val = GetMeasurementMarkerInternal(measurementViewIdentifier);
            return val;
        }

        /// <summary>
        /// Makes this marker the active marker for the parent Markers.
        /// </summary>
        public void Activate()
        {
            // Make this marker the active marker for its parent Markers Object
            boolSet(markerCellAttribute.active, true);
        }

		#region Events
        /// <summary>
        /// The x value of this marker has changed.
        /// </summary>
        public event EventHandler XValueChanged
        {
            add { addEvent(value, ChangeReason.Change6); }
            remove { removeEvent(value, ChangeReason.Change6); }
        }

        /// <summary>
        /// The status of this marker has been enabled or disabled.
        /// </summary>
        public event EventHandler EnabledChanged
        {
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }

        /// <summary>
        /// The status of this marker has activated or deactivated.
        /// </summary>
        public event EventHandler ActiveChanged
        {
            add { addEvent(value, ChangeReason.Change3); }
            remove { removeEvent(value, ChangeReason.Change3); }
        }

        /// <summary>
        /// The trackreference state of this marker has changed.
        /// </summary>
        public event EventHandler TrackReferenceChanged
        {
            add { addEvent(value, ChangeReason.Change4); }
            remove { removeEvent(value, ChangeReason.Change4); }
        }
		#endregion

        /// <summary>
        /// Update the cell
        /// </summary>
        public override void Update()
        {
            // overridden from Cell class

            base.Update();
        }

        /// <summary>
        /// Save self to passed in Archive.  We do this for the reflist as well
        /// so the archive has the info it needs to properly re-set-up everything.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            // overridden from Cell class

            base.Save(archive, saveWhat);

            archive.Writer.WriteElementString(s_activeElementName,
                XmlConvert.ToString(m_active));
            archive.Writer.WriteElementString(s_enabledElementName,
                XmlConvert.ToString(m_enabled));
            archive.Writer.WriteElementString(s_trackReferenceElementName,
                XmlConvert.ToString(m_trackReference));
            foreach (IMarkerXDomain domain in m_domains)
            {
                archive.Writer.WriteStartElement(s_xValueElementName);
                archive.Writer.WriteAttributeString(s_xDomainElementAttribute,
                    domain.Info.Description);
                archive.Writer.WriteString(XmlConvert.ToString(domain.XValue));
                archive.Writer.WriteEndElement();
            }

            // Selections are refreshed from the live measurement markers before writing, so the
            // archive holds their current traces and not stale cached ones.
            this.UpdateTraceSelectionCollection();

            // Selections stay cached even for measurements removed since, so those are saved as
            // well.
            foreach (MeasurementTraceSelection traceSelection in m_measurementTraces.Values)
            {
                archive.Writer.WriteStartElement(s_traceSelectionElementName);
                archive.Writer.WriteAttributeString(s_traceSelectionMeasAttributeName, traceSelection.Measurement);
                archive.Writer.WriteString(traceSelection.Trace.ToString());
                archive.Writer.WriteEndElement();
            }
        }
        
        /// <summary>
        /// Restore self from passed in Archive.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // overridden from Cell class

            bool active = XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_activeElementName));
            this.setEnabled(XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_enabledElementName)));
            this.setTrackReference(XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_trackReferenceElementName)));
            // this has to be done last so that the Marker doesn't think it has to
            // tell the parent, which would cause recursion.
            this.setActive(active);
            RestoreXValues(archive, restoreWhat);
            RestoreTraceSelections(archive, restoreWhat);
        }

        /// <summary>
        /// Restores the xvalues part of the marker using data from the specified
        /// archive.
        /// </summary>
        /// <param name="archive">
        /// The archive to obtain data from.
        /// </param>
        /// <param name="restoreWhat">
        /// The subset of the datamodel to restore.
        /// </param>
        private void RestoreXValues(CellArchive archive, SaveSubset restoreWhat)
        {
            bool anyrestored = false;
            while (true)
            {
                // Values are read in a loop while the next element is an XValue; the first element
                // of another name ends the loop, so the order must match what Save writes.
                archive.Reader.MoveToElement();
                if (archive.AtElement(s_xValueElementName))
                {
                    string domainStr = archive.Reader.GetAttribute(s_xDomainElementAttribute);
                    // An XValue with no domain attribute is skipped, but its end element is still
                    // consumed.
                    if (domainStr != null)
                    {
                        // Skip to the data
                        archive.SkipToElementContent();

                        // Get the next text element
                        string xvalueStr = archive.Reader.ReadString();

                        // Find the domain on which this xvalue is set
                        foreach (MarkerXDomain domain in m_domains)
                        {
                            // Domains are matched by their description text; a saved domain that
                            // no longer exists is dropped without error.
                            if (domain.Info.Description == domainStr)
                            {
                                domain.SetXValue(XmlConvert.ToDouble(xvalueStr));
                                anyrestored = true;
                                break;
                            }
                        }
                    }
                    archive.Reader.ReadEndElement();
                }
                else
                    break;
            }
            
            // At least one thing set?  Then send out the changed event since we're
            // bypassing the normal set path here.
            if (anyrestored)
                InformMeasurementMarkersOfXChange(SetVal.Changed);
        }

        /// <summary>
        /// Restores the trace selection part of the marker using data from the specified
        /// archive.
        /// </summary>
        /// <param name="archive">
        /// The archive to obtain data from.
        /// </param>
        /// <param name="restoreWhat">
        /// The subset of the datamodel to restore.
        /// </param>
        private void RestoreTraceSelections(CellArchive archive, SaveSubset restoreWhat)
        {
            // Clear out the current selections.
            // Removal of measurement traces will automatically restore the default
            // in the markers.
            m_measurementTraces.Clear();
            while (true)
            {
                archive.Reader.MoveToElement();
                if (archive.AtElement(s_traceSelectionElementName))
                {
                    string measurement = archive.Reader.GetAttribute(s_traceSelectionMeasAttributeName);
                    TraceSelection selection = TraceSelection.None;
                    if (measurement != null)
                    {
                        // Skip to the data
                        archive.SkipToElementContent();

                        // Get the next text element
                        string selMatch = archive.Reader.ReadString();
                        // Find the enum type
                        Type enumType = typeof(TraceSelection);
                        // Get the names of all the enums
                        string[] names = Enum.GetNames(enumType);
                        // Find the index of the enum we're looking for
                        int index = Array.IndexOf(names, selMatch);
                        // Find the name in it
                        if (index >= 0)
                            // Get the value from the same index in the array of values
                            selection = (TraceSelection)Enum.GetValues(enumType).GetValue(index);
                        
                        this.addTraceSelection(measurement, selection);
                    }
                    archive.Reader.ReadEndElement();
                }
                else
                    break;
            }
        }

        /// <summary>
        /// Clears out trace selections, setting defaults.
        /// </summary>
        private void DefaultTraceSelections()
        {
            // Clear out the current selections.
            // Removal of measurement traces will automatically restore the default
            // in the markers.
            m_measurementTraces.Clear();
        }

        /// <summary>
        /// Make the default values current
        /// </summary>
        override public void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();
            // Defaults go through the same setters, so each change raises its events; active is
            // cleared last, after enabled.
            this.setEnabled(false);
            this.setTrackReference(false);
            this.setActive(false);

            this.DefaultTraceSelections();
            // Each measurement marker is reset after the cached trace selections are cleared.
            foreach (DictionaryEntry entry in m_measurementMarkers)
            {
                MeasurementMarker m = entry.Value as MeasurementMarker;
                if (m != null)
                    m.MakeDefaultCurrent();
            }
        }

        /// <summary>
        /// Release memory used by data structures.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // The measurement markers and domains are disposed after the base cell, inside their
            // own transaction.
            using (ISDB.BeginImplicitTransaction())
            {
                foreach (MeasurementMarker marker in m_measurementMarkers.Values)
                    marker.Dispose();
                if (m_domains != null)
                    m_domains.Dispose();
            }
        }

        #region MarkerCell Internal interface

        /// <summary>
        /// Gets and sets the mode of the marker.
        /// </summary>
        public MarkerMode Mode
        {
			get
			{
				return m_mode;
			}
            set
            {
                // Outside an active transaction the mode set is silently ignored.
                if (ISDB.TransactionActive)
                    setMode(value);
            }
        }

        /// <summary>
        /// Sets the local peak search width indication.
        /// </summary>
        public double LocalPeakSearchWidth
        {
            set
            {
                localPeakSearchWidth = value;
            }
        }

        /// <summary>
        /// Adds a marker to this marker cell for the specified measurement.
        /// </summary>
        /// <param name="measurementIdentifier">
        /// The identifier for the measurement view to attach this marker to.
        /// </param>
        public void AddMeasurement(string measurementIdentifier)
        {
            // If we're not tracking measurementIdentifier, add it.
            using (ISDB.BeginImplicitTransaction())
            {
                if (!m_measurementMarkers.Contains(measurementIdentifier))
                {
                    MeasurementMarker measMarker = CreateMeasurementMarker(measurementIdentifier);
                    m_measurementMarkers.Add(measurementIdentifier, measMarker);
                }
            }
        }

        /// <summary>
        /// Removes a measurement marker from this marker cell from the
        /// specified measurement.
        /// </summary>
        /// <param name="measurementIdentifier">
        /// The identifier for the measurement to remove the marker from.
        /// </param>
        public void RemoveMeasurement(string measurementIdentifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                MeasurementMarker measMarker = GetMeasurementMarkerInternal(measurementIdentifier);
                if (measMarker != null)
                {
                    DeleteMeasurementMarker(measurementIdentifier);
                    m_measurementMarkers.Remove(measurementIdentifier);
                }
            }
        }

        /// <summary>
        /// Sets the reference marker for this marker.
        /// </summary>
        /// <param name="referenceMarkerCell">
        /// The markercell to use as the reference marker.
        /// </param>
        public void SetReferenceMarker(MarkerCell referenceMarkerCell)
        {
            // Outside an active transaction the reference change is silently ignored.
            if (ISDB.TransactionActive)
            {
                // All dependees are removed on every call, even when the reference does not
                // change.
                RemoveAllDependees();

                // Only a new reference cell rewires the measurement markers and every domain; the
                // same cell passed again is ignored.
                if ((referenceMarkerCell != m_referenceCell))
                {
                    RemoveDependencyOn(m_referenceCell);
                    m_referenceCell = referenceMarkerCell;
                    SetMeasurementMarkersReference(m_referenceCell);
                    SetReferenceXDomains(referenceMarkerCell);
                }
            }
        }

        /// <summary>
        /// Returns the trace in use for the specified measurement and trace association.
        /// </summary>
        /// <param name="measurementIdentifier">
        /// The measurement identifier to query by.
        /// </param>
        /// <param name="trace">
        /// The trace selection to query by.
        /// </param>
        /// <returns>
        /// The trace in use for the specified measurement and selection parameters.
        /// </returns>
        public IMarkerTrace GetAssociatedTrace(string measurementIdentifier, TraceSelection trace)
        {
            // If we've not got associations, nothing to do.
            if (m_traceAssociations != null)
                return m_traceAssociations.GetAssociatedTrace(measurementIdentifier, trace);
            return null;
        }

        /// <summary>
        /// Gets the supported trace selections for the specified measurement
        /// identifier.
        /// </summary>
        /// <param name="measurementIdentifier">
        /// The measurement identifier to query for supported trace selections.
        /// </param>
        /// <returns>
        /// The supported trace selections for the specified measurement.
        /// </returns>
        public TraceSelection[] GetSupportedTraceSelections(string measurementIdentifier)
        {
            // If we've not got associations, nothing to do.
            if (m_traceAssociations != null)
                return m_traceAssociations.GetSupportedTraceSelections(measurementIdentifier);
            return null;
        }

		/// <summary>
		/// Sets the xvalue of the marker using a search function, which is performed
		/// independent of the measurement. 
		/// This function returns a ISetReturn indicating the return status
		/// of the function. If the function produced a search out of bounds
		/// error, for example, that status is returned in SetVal.OutOfBounds.
		/// If the function finished properly, the status is returned in
		/// SetVal.Return.
		/// If the search results in a change in value, the flag SetVal.Changed
		/// is also set in the returned ISetReturn object. In any case, the
		/// flags remain set until the next call to SetXValueInDomain or
		/// SetXValueInDomains.
		/// If the search produces a value that was different than the current
		/// value, OR the value is produced by a search that returned out of the
		/// bounds of the trace, the flag SetVal.OutOfBounds is set in this call.
		/// This flag remains set until the next call to SetValue.
		/// </summary>
		/// <param name="xvalues">
		/// The domain values to use.
		/// </param>
		/// <param name="mode">
		/// The mode and searchmethod to use.
		/// </param>
		/// <param name="trace">
		/// The trace on which to base the value search.
		/// the new values.
		/// </param>
		/// <returns>
		/// A result describing what effect the setting had.
		/// </returns>
		public SetVal SetXValuesUsingSearch(SearchMode mode, IMarkerTrace trace, params IMarkerXValue[] xValuesIn)
		{
			IMarkerXValue[] xValues = SetupInputXValues(trace, false, true, xValuesIn);
			return SetXValuesUsingSearchHelper(mode, trace, xValues, true);
		}

		/// <summary>
		/// Sets the delta xvalue of the marker using a search function, which is performed
		/// independent of the measurement. 
		/// This function returns a ISetReturn indicating the return status
		/// of the function. If the function produced a search out of bounds
		/// error, for example, that status is returned in SetVal.OutOfBounds.
		/// If the function finished properly, the status is returned in
		/// SetVal.Return.
		/// If the search results in a change in value, the flag SetVal.Changed
		/// is also set in the returned ISetReturn object. In any case, the
		/// flags remain set until the next call to SetXValueInDomain or
		/// SetXValueInDomains.
		/// If the search produces a value that was different than the current
		/// value, OR the value is produced by a search that returned out of the
		/// bounds of the trace, the flag SetVal.OutOfBounds is set in this call.
		/// This flag remains set until the next call to SetValue.
		/// </summary>
		/// <param name="deltaXValues">
		/// The domain values to use.
		/// </param>
		/// <param name="mode">
		/// The mode and searchmethod to use.
		/// </param>
		/// <param name="trace">
		/// The trace on which to base the value search.
		/// the new values.
		/// </param>
		/// <returns>
		/// A result describing what effect the setting had.
		/// </returns>
		public SetVal SetDeltaXValuesUsingSearch(SearchMode mode, IMarkerTrace trace, params IMarkerXValue[] deltaXValuesIn)
		{
			IMarkerXValue[] deltaXValues = SetupInputXValues(trace, true, true, deltaXValuesIn);
			return SetXValuesUsingSearchHelper(mode, trace, deltaXValues, true);
		}

		/// <summary>
		/// Sets xvalues directly on the localtrace.  This is different than SetXValueUsingSearch
		/// because it doesn't use 'search' to set the value. With a search value, the measurement
		/// will typically use one of the search functions to help determine the 'real value' the user
		/// wanted.  For example, a spectrum measurement might look for the nearest peak to the
		/// value input using SetXValueUsingSearch instead of SetXValueDirect because it wants
		/// the marker to appear on a peak.
		/// This function allows the caller to set the mode for use in conjunction with whatever
		/// domain is included in the value.  For instance, if given a time domain, with 'trace plane'
		/// mode, the arbitrary trace mode functions will set their xvalue to the closest equivalent
		/// trace plane value.
		/// </summary>
		/// <param name="trace">
		/// Trace to perform the search on.
		/// </param>
		/// <param name="measDomainValue">
		/// Value to use to position the marker.
		/// </param>
		public SetVal SetXValueDirect(IMarkerTrace trace, IMarkerXValue xValue)
		{
			IMarkerXValue[] xValues = SetupInputXValues(trace, false, false, xValue);
			return SetXValuesUsingSearchHelper(SearchMode.None, trace, xValues, false);
		}

		/// <summary>
		/// Sets the delta value of the marker off the localtrace.  This is different than SetXValueUsingSearch
		/// because it doesn't use 'search' to set the value. With a search value, the measurement
		/// will typically use one of the search functions to help determine the 'real value' the user
		/// wanted.  For example, a spectrum measurement might look for the nearest peak to the
		/// value input using SetXValueUsingSearch instead of SetXValueDirect because it wants
		/// the marker to appear on a peak.
		/// This function allows the caller to set the mode for use in conjunction with whatever
		/// domain is included in the value.  For instance, if given a time domain, with 'trace plane'
		/// mode, the arbitrary trace mode functions will set their xvalue to the closest equivalent
		/// trace plane value.
		/// </summary>
		public SetVal SetDeltaXValueDirect(IMarkerTrace trace, IMarkerXValue deltaXValue)
		{
			IMarkerXValue[] xValues = SetupInputXValues(trace, true, false, deltaXValue);
			return SetXValuesUsingSearchHelper(SearchMode.None, trace, xValues, false);
		}

        /// <summary>
        /// Sets xvalues directly on the local trace.  This is different than
        /// SetXValueUsingSearch because it doesn't use 'search' to set the
        /// value.  With a search value, the measurement will typically use
        /// one of the search functions to help determine the 'real value' the
        /// user wanted.  For example, a spectrum measurement might look for
        /// the nearest peak to the value input using SetXValueUsingSearch
        /// instead of SetXValueDirect because it wants
        /// the marker to appear on a peak.
        /// </summary>
        /// <param name="trace">
        /// Trace to perform the search on.
        /// </param>
        /// <param name="xValues">
        /// Values to use to position the marker.
        /// </param>
        public SetVal SetXValuesDirect(IMarkerTrace trace, IMarkerXValue[] xValues)
        {
            // This path passes the caller's values straight to SetXValues, with no call into the
            // trace to set or search first, and treats them as valid and unquantized.
            return (SetXValues(trace, true, false, SetVal.Changed, xValues));
        }

        /// <summary>
        /// Sets the enabled modes for the specified measurement marker.
        /// </summary>
        /// <param name="measurementIdentifier">
        /// The measurement identifier to obtain the measurement-based marker from.
        /// </param>
        /// <param name="enabledModes">
        /// The modes to enable for the specified marker.
        /// </param>
        public void SetAvailableMarkerCapabilities(string measurementIdentifier, AvailableMarkerCapabilities enabledModes)
        {
            IMeasurementMarkerParameter meas = GetMeasurementMarker(measurementIdentifier);
            if (meas != null)
            {
                meas.Capabilities.Value = enabledModes;
            }
        }
        #endregion

		#region Internal methods

        private void _Initialize(int markerNumber, bool reference, IMarkerTraceAssociations traceAssociations,
            MarkersCell parent, IXDomainDescription[] xDomains)
        {
            m_reference = reference;
            m_cellType = s_saveType;
            m_traceAssociations = traceAssociations;
            // A reference marker is always numbered 0, whatever number is passed in.
            if (m_reference)
                m_markerNumber = 0;
            else
                m_markerNumber = markerNumber;
            m_parent = parent;
            InitializeXDomains(xDomains);

            // The default marker value saves data to instrument state
            SaveSubsetMembership |= SaveSubset.MarkerDefaultData;

            // Establish the marker as normal mode
            m_mode = MarkerMode.Delta;
            setMode(MarkerMode.Absolute);
        }

        /// <summary>
        /// Initializes for the specified number of domains.
        /// </summary>
        /// <param name="xDomains">
        /// Array of x domain descriptors to set up markers based on.
        /// </param>
        private void InitializeXDomains(IXDomainDescription[] xDomains)
        {
            // Save the array for use in calls that require an XDomainDescription
            // for each domain being referenced.
            m_xDomains = xDomains;
            m_domains = new MarkerXDomainCollection();
            m_markerXValues = new MarkerXValue [xDomains.Length];
            m_markerXValuesOut = new MarkerXValue[xDomains.Length];

            int i = 0;
            foreach (IXDomainDescription domain in xDomains)
            {
                // Domains are built with the reference cell current at this point, normally null,
                // and are rewired later by SetReferenceXDomains.
                MarkerXDomain mD = new MarkerXDomain(domain, this, m_referenceCell);
                m_domains.AddDomain(mD);
                m_markerXValues[i] = new MarkerXValue(domain);
                m_markerXValuesOut[i++] = new MarkerXValue(domain);
            }
        }
        
        /// <summary>
        /// Gets the measurement views that this marker exists in.
        /// </summary>
        private string[] MeasurementViews
        {
            get
            {
                // The result is a snapshot copy of the keys, so the caller may change
                // m_measurementMarkers while it uses the array.
                string[] measurementViews = new string [m_measurementMarkers.Count];
                m_measurementMarkers.Keys.CopyTo(measurementViews, 0);
                return measurementViews;
            }
        }

        /// <summary>
        /// Creates a measurement-based marker for the specified measurement.
        /// </summary>
        /// <param name="measurementViewIdentifier">
        /// The intrument state identifier to create the marker in.
        /// </param>
        /// <returns>
        /// The measurement-based marker.
        /// </returns>
        private MeasurementMarker CreateMeasurementMarker(string measurementViewIdentifier)
        {
            MeasurementMarker measMarker = new MeasurementMarker(this.ISDB, this, measurementViewIdentifier);
            measMarker.EnabledHasChanged(this.Enabled);
            // The reference is wired per view by looking up the reference cell's marker for the
            // same view; if that view is missing there, the marker gets a null reference.
            SetReferenceMeasurementMarker(m_referenceCell, measMarker, measurementViewIdentifier);
            // A new measurement marker takes any cached selection for its view; with none (None,
            // which is also recorded) it takes its default trace, as MakeDefaultCurrent gives it.
            TraceSelection trace = GetOrAddTraceSelection(measurementViewIdentifier).Trace;
            measMarker.TraceConnection = (trace == TraceSelection.None) ? TraceSelection.Trace1 : trace;
            measMarker.ForceTraceConnection = false;
            return measMarker;
        }

        /// <summary>
        /// Deletes the specified measurement-based marker.
        /// </summary>
        /// <param name="measurementViewIdentifier">
        /// The instrument state identifier to delete the marker from.
        /// </param>
        private void DeleteMeasurementMarker(string measurementViewIdentifier)
        {
            MeasurementMarker measMarker = GetMeasurementMarkerInternal(measurementViewIdentifier);
            if (measMarker != null)
            {
                // The trace connection is copied back into the cache before disposal, so re-adding
                // the measurement restores that trace.
                MeasurementTraceSelection traceSelection = GetOrAddTraceSelection(measurementViewIdentifier);
                traceSelection.Trace = measMarker.TraceConnection;
                measMarker.Dispose();
            }
        }

        /// <summary>
        /// Obtains the specified measurement trace selection.
        /// </summary>
        /// <param name="measurementViewIdentifier">
        /// The instrument state identifier to obtain the selection for.
        /// </param>
        /// <returns>
        /// The active trace selection for the specified measurement.
        /// </returns>
        private MeasurementTraceSelection GetOrAddTraceSelection(string measurementViewIdentifier)
        {
            MeasurementTraceSelection tsel = GetTraceSelectionInternal(measurementViewIdentifier);
            if (tsel == null)
            {
                tsel = new MeasurementTraceSelection(measurementViewIdentifier, TraceSelection.None);
                m_measurementTraces.Add(measurementViewIdentifier, tsel);
            }
            return tsel;
        }

        /// <summary>
        /// Performs internal operations for setting the reference marker.
        /// </summary>
        /// <param name="referenceMarkerCell">
        /// The markercell to use as the reference for this marker.
        /// </param>
        private void SetMeasurementMarkersReference(MarkerCell referenceMarkerCell)
        {
            foreach (DictionaryEntry entry in m_measurementMarkers)
            {
                string iState = entry.Key as string;
                MeasurementMarker mm = entry.Value as MeasurementMarker;
                SetReferenceMeasurementMarker(referenceMarkerCell, mm, iState);
            }
        }

        /// <summary>
        /// Sets the reference marker for the specified measurement marker.
        /// </summary>
        /// <param name="referenceMarkerCell">
        /// The reference marker to employ.
        /// </param>
        /// <param name="measMarker">
        /// The measurement marker to set the reference for.
        /// </param>
        /// <param name="measView">
        /// The measurement view to set the reference for.
        /// </param>
        private void SetReferenceMeasurementMarker(MarkerCell referenceMarkerCell, MeasurementMarker measMarker, string measView)
        {
            if (measMarker != null)
            {
                if (referenceMarkerCell == null)
                {
                    measMarker.SetReference(null);
                }
                else
                {
                    MeasurementMarker refMarker = referenceMarkerCell.GetMeasurementMarkerInternal(measView);
                    measMarker.SetReference(refMarker);
                }
            }
        }

        /// <summary>
        /// Gets the measurement marker as a MeasurementMarker
        /// </summary>
        /// <param name="measurementView">
        /// The measurement view to query by.
        /// </param>
        /// <returns>
        /// The measurement marker.
        /// </returns>
        private MeasurementMarker GetMeasurementMarkerInternal(string measurementView)
        {
            MeasurementMarker measMark = null;
            // A null or unknown view gives null, never an exception.
            if (measurementView != null && m_measurementMarkers.Contains(measurementView))
                measMark = m_measurementMarkers[measurementView] as MeasurementMarker;
            return measMark;
        }

        /// <summary>
        /// Sets up the internal input array with either the input values, or the current values if
        /// such a default is requested.  That array is then returned to the caller.
        /// The comparisons done here are not floating point comparisons because the xvalue from
        /// an input can only ever be equal to the corresponding domain value in this class or
        /// different entirely.  It is entirely appropriate to bypass an epsilon check because
        /// the client could be alternating between domains, many of which might require translations
        /// that may introduce some floating point error.
        /// </summary>
        /// <param name="trace">
        /// The trace to pull domain descriptions from.
        /// </param>
        /// <param name="delta">
        /// True indicates that xValues represent deltas from the reference value.
        /// </param>
        /// <param name="defaultToCurrent">
        /// True indicates that the currently valid xvalue should be copied to the
        /// array entry.
        /// </param>
        /// <param name="xValues">
        /// The x values to set up for use in a given call.
        /// </param>
        /// <returns>
        /// The x values, tinkered with to suit internal usage.
        /// </returns>
        private IMarkerXValue[] SetupInputXValues(IMarkerTrace trace, bool delta, bool defaultToCurrent, params IMarkerXValue[] xValues)
        {
            // The new xvalue array to set up for internal usage.
            IMarkerXValue[] xValuesTemp = m_markerXValues;
            foreach (MarkerXValue val in xValuesTemp)
            {
                // Clear the valid flag
                val.Valid = false;
                // For each xvalue desired
                // From the input values, get the one that matches the domain id
                if (xValues != null)
                {
                    foreach (IMarkerXValue x in xValues)
                    {
                        // If the domain matches...
                        if (x.Info.DomainID == val.Info.DomainID)
                        {
                            // Set the value in the internal array for passing to 
                            // marker functions.
                            double refOffset = 0.0;
                            // A delta input is turned into an absolute value by adding the
                            // reference's current x. With no reference the offset is 0. For
                            // example, a delta of -1e6 with the reference at 2e9 gives 1.999e9.
                            if (delta)
                                if (m_referenceCell != null)
                                    refOffset = m_referenceCell.Xs[val.Info].XValue;
                            val.XValue = x.XValue + refOffset;
                            break;
                        }
                    }
                }
                // Domains with no input take the marker's current value only when defaultToCurrent
                // is set, which the search paths do and the direct paths do not.
                if (!val.Valid && defaultToCurrent)
                {
                    IMarkerXDomain mD = m_domains[(val as MarkerXValue).Info];
                    MarkerXValue mx = new MarkerXValue(mD);
                    if (mx.Valid)
                    {
                        // Find the corresponding domain in the actual marker values
                        IMarkerXDomain xd = Xs[mD.Info];
                        if (xd.XValueValid)
                        {
                            mx.XValue = xd.XValue;

                            // Convert to the received domain type because values in
                            // the domain arrays must follow that domain pattern.
                            val.XValue = trace.ConvertXToTrace (MarkerNumber, (IMarkerXValue)mx,
                                mx.Info.Units);
                        }
                    }
                }
            }
            return xValuesTemp;
        }

        /// <summary>
        /// Performs the actual act of setting up for and calling into model functionality
        /// to make something happen.
        /// </summary>
        /// <param name="mode">
        /// Search mode to use.
        /// </param>
        /// <param name="trace">
        /// The trace to set values up to.
        /// </param>
        /// <param name="xValues">
        /// The xValues to search with.
        /// </param>
        /// <param name="doSearch">
        /// True indicates that a search should be performed for a value.
        /// </param>
        /// <returns>value returned from the call to SetXValue</returns>
        private SetVal SetXValuesUsingSearchHelper(SearchMode mode, IMarkerTrace trace,
            IMarkerXValue[] xValues, bool doSearch)
        {
            SetVal resultOfSet = SetVal.Unchanged;

            if (trace != null)
            {
                bool newXValuesValid;
                bool quantized;
                // Direct mode bypasses PerformSearch even when a search is requested, and goes
                // straight to the plain set on the trace.
                if (doSearch && (mode != SearchMode.Direct))
                {
                    newXValuesValid = PerformSearch(xValues, mode, trace, m_markerXValuesOut, out quantized);
                }
                else
                {
                    // Results go into the shared m_markerXValuesOut scratch array, which
                    // SetXValues then reads.
                    newXValuesValid = trace.SetXValue(MarkerNumber, xValues, m_markerXValuesOut, out quantized);
                }
                // The starting result is always Unchanged here, so the final value comes from the
                // domain sets and the quantized or invalid handling.
                resultOfSet = SetXValues(trace, newXValuesValid, quantized, resultOfSet, m_markerXValuesOut);
            }
            return resultOfSet;
        }

        /// <summary>
        /// Does contained domain level sets using the supplied xvalues array.
        /// </summary>
        /// <param name="trace">
        /// Trace that has the markers.
        /// </param>
        /// <param name="newXValuesValid">
        /// True if xvalues were set.
        /// </param>
        /// <param name="quantized">
        /// True if xvalues were set and were quantized.
        /// </param>
        /// <param name="setVal">
        /// The initial result of the set process to that point.
        /// </param>
        /// <param name="xValues">The new xvalues to actually set on each domain.
        /// These new values should have units in the domain desired for the
        /// marker in question.
        /// </param>
        /// <returns></returns>
        private SetVal SetXValues(IMarkerTrace trace, bool newXValuesValid, bool quantized, SetVal setVal, IMarkerXValue[] xValues)
        {
            SetVal resultOfSet = setVal;
            if (newXValuesValid)
            {
                if (trace != null)
                {
                    foreach (IMarkerXValue val in xValues)
                    {
                        SetVal v;

                        // Only those items whose domain is valid will be touched.
                        if (val.Valid)
                        {

                            // Convert to the received domain type
                            // Check to see if this means that the marker value is in
                            // range on the trace.  If so, all domains must have the
                            // same domain mathematics as the trace so their values
                            // make sense to the receiver of the events they will
                            // generate.
                            val.XValue = trace.ConvertXFromTrace(MarkerNumber, val, val.Info.Units);

                            // Domains are looked up by the value's Info; a value whose description
                            // is not in the collection gives null and the SetXValue call fails.
                            MarkerXDomain xd = (m_domains[val.Info] as MarkerXDomain);
                            v = xd.SetXValue(val.XValue);
                            resultOfSet = CombineSetVal(resultOfSet, v);
                        }
                    }
                }

                // Broadcast in case of changes
                InformMeasurementMarkersOfXChange(resultOfSet);

                // A quantized result is reported as Quantized when something changed, and as
                // OutOfBounds when nothing did.
                if (quantized)
                {
                    if (resultOfSet == SetVal.Changed)
                        resultOfSet = SetVal.Quantized;
                    else if (resultOfSet == SetVal.Unchanged)
                        resultOfSet = SetVal.OutOfBounds;
                }
            }
            else
            {
                // An invalid result from the trace becomes OutOfBounds only if no earlier step has
                // set a status; no domain is touched.
                if (resultOfSet == SetVal.Unchanged)
                    resultOfSet = SetVal.OutOfBounds;
            }
            return resultOfSet;
        }

        /// <summary>
        /// When the xvalue has changed on this domain, send notifications
        /// to any measurement marker stuff that wants it.
        /// </summary>
        /// <param name="resultOfSet"></param>
        private void InformMeasurementMarkersOfXChange(SetVal resultOfSet)
        {
            // Only Changed or Quantized results notify; OutOfBounds and Unchanged do not, even
            // when some domain did move.
            if (resultOfSet == SetVal.Changed ||
                resultOfSet == SetVal.Quantized)
            {
                foreach (DictionaryEntry entry in m_measurementMarkers)
                {
                    MeasurementMarker mm = (entry.Value as MeasurementMarker);
                    if (mm != null)
                        mm.XHasChanged();
                }
            }
        }

        /// <summary>
        /// When the marker's Enable has changed, send notifications
        /// to any measurement markers.
        /// </summary>
        private void InformMeasurementMarkersOfEnabledChange()
        {
            foreach (DictionaryEntry entry in m_measurementMarkers)
            {
                MeasurementMarker mm = (entry.Value as MeasurementMarker);
                if (mm != null)
                    mm.EnabledHasChanged(this.Enabled);
            }
        }

        /// <summary>
        /// bool getters for Cell
        /// </summary>
        private bool boolGet(markerCellAttribute attr)
        {
            bool val;
            using (ISDB.BeginImplicitTransaction())
            {
                switch (attr)
                {
                    case markerCellAttribute.active: // Active Attribute
                        val = m_active;
                        break;
                    case markerCellAttribute.enabled:
                        // The internal force flag overrides the stored flag, so Enabled can read
                        // true while m_enabled is false; Save writes m_enabled, not this combined
                        // value.
                        val = m_internalForceEnable || m_enabled;
                        break;
                    case markerCellAttribute.reference: // (Reference Marker?) Attribute
                        val = m_reference;
                        break;
                    case markerCellAttribute.delta:
                        // Delta is derived, never stored: a reference marker is never delta, and
                        // any mode other than Normal makes a non-reference marker delta.
                        val = !(m_reference ||
                            (m_mode == MarkerMode.Absolute));
                        break;
                    case markerCellAttribute.trackReference: // Track Reference attribute
                        // The forced flag ORs with the stored flag, the same as for enable; Save
                        // writes only m_trackReference.
                        val = m_internalForceTrackReference || m_trackReference;
                        break;
                    default:
                        val = false;
                        break;
                }
            }
            return val;
        }

        /// <summary>
        /// bool setters for Cell
        /// </summary>
        private SetVal boolSet(markerCellAttribute attr, bool newValue)
        {
            SetVal retVal;
            using (ISDB.BeginImplicitTransaction())
            {
                // Attributes with no setter, such as reference and delta, fall through and report
                // OutOfBounds.
                retVal = SetVal.OutOfBounds;

                switch (attr)
                {
                    case markerCellAttribute.active:
                        retVal = setActive(newValue);
                        break;
                    case markerCellAttribute.enabled:
                        retVal = setEnabled(newValue);
                        break;
                    case markerCellAttribute.trackReference:
                        retVal = setTrackReference(newValue);
                        break;
                    case markerCellAttribute.internalForceEnable:
                        retVal = setInternalForceEnable(newValue);
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Set method for Active flag, and Change notification.
        /// </summary>
        /// <param name="val">Bool value to set</param>
        private SetVal setActive(bool val)
        {
            if (m_active != val)
            {
                m_active = val;

                // If we are setting this marker to be the one that is active,
                // then mark it so.
                if (m_active)
                    InformParentActive();

                // Change3 is the reason the ActiveChanged event listens on.
                Changed(ChangeReason.Change3);

                return SetVal.Changed;
            }
            else
                return SetVal.Unchanged;
        }

        private void InformParentActive()
        {
            // If there is a parent to set as well, pass along active state
            if (m_parent != null)
                m_parent.MarkerIsActive(this);
        }

        /// <summary>
        /// Set method for Enabled flag, and Change notification.
        /// </summary>
        /// <param name="val">Bool value to set</param>
        private SetVal setEnabled(bool val)
        {
            // The previous value is read through Enabled, which includes the force flag, so
            // changing m_enabled while forced on yields no change and no events.
            bool prevEnabled = this.Enabled;
            m_enabled = val;
            return UpdateEnabled(prevEnabled);
        }

        private SetVal setInternalForceEnable(bool val)
        {
            bool prevEnabled = this.Enabled;
            m_internalForceEnable = val;
            return UpdateEnabled(prevEnabled);
        }

        private SetVal UpdateEnabled(bool previousEnabled)
        {
            // Only a change in the combined enabled state counts; when nothing changes the result
            // is OutOfBounds, not Unchanged, unlike the other setters.
            if (this.Enabled != previousEnabled)
            {
                // Becoming enabled resets every domain to its default x value, so a marker that is
                // re-enabled never keeps its old position.
                if (this.Enabled)
                {
                    // Xs is cast to IEnumerable so the loop runs over the domain objects, which
                    // are then reset through SetXValue.
                    foreach (MarkerXDomain mD in (IEnumerable)Xs)
                        mD.SetXValue(mD.Info.DefaultValue);
                }

                // An active marker that changes enabled state tells the parent again, so the
                // parent can re-evaluate which marker is active.
                if (this.Active)
                    InformParentActive();

                InformMeasurementMarkersOfEnabledChange();
                
                // Change2 is the reason the EnabledChanged event listens on.
                Changed(ChangeReason.Change2);
                return SetVal.Changed;
            }
            else
                return SetVal.OutOfBounds;
        }

        /// <summary>
        /// Set method for TrackReference flag, and Change notification.
        /// </summary>
        /// <param name="val">Bool value to set</param>
        private SetVal setTrackReference(bool val)
        {
            bool prev = this.TrackReference;
            m_trackReference = val;

            if (this.TrackReference != prev)
            {
                bool actualTrackRef = this.TrackReference;
                // Change4 is the reason the TrackReferenceChanged event listens on.
                Changed(ChangeReason.Change4); //TrackRefChanged
                return SetVal.Changed;
            }
            else
                return SetVal.Unchanged;
        }

        /// <summary>
        /// Internal function to set the mode of the marker
        /// </summary>
        /// <param name="mode"></param>
        private SetVal setMode(MarkerMode mode)
        {
            SetVal ret = SetVal.Unchanged;
            if (m_mode != mode)
            {
                m_mode = mode;
				// Leaving any mode drops every internal forcing, so a forced-on enable or track
				// reference never carries over into the new mode.
				InternalForceEnable(false);
				InternalForceTraceConnections(false);
				InternalForceTrackReference(false);
                ret = SetVal.Changed;
            }

            return ret;
        }

        /// <summary>
        /// Add a trace selection for the specified measurement.
        /// </summary>
        /// <param name="measurementIdentifier">
        /// The measurement to add the trace selection for.
        /// </param>
        /// <param name="traceSelection">
        /// The trace selection to add for the specified measurement.
        /// TraceSelection.None is allowed, and causes the measurement to
        /// query the active instrument state for a default value.
        /// </param>
        private void addTraceSelection(string measurementIdentifier, TraceSelection traceSelection)
        {
            // Create the selection for the measurement.
            MeasurementTraceSelection tsel = new MeasurementTraceSelection(measurementIdentifier, traceSelection);
            m_measurementTraces[measurementIdentifier] = tsel;
            // Apply it to the measurement marker
            MeasurementMarker mm = GetMeasurementMarkerInternal(measurementIdentifier);
            if (mm != null)
                mm.TraceConnection = traceSelection;
        }

        /// <summary>
        /// Updates the trace selection collection from the cached marker selections.
        /// </summary>
        private void UpdateTraceSelectionCollection()
        {
            foreach (DictionaryEntry entry in m_measurementMarkers)
            {
                string measurementView = entry.Key as string;
                MeasurementMarker mm = entry.Value as MeasurementMarker;
                if (measurementView != null && mm != null)
                {
                    MeasurementTraceSelection tsel = GetOrAddTraceSelection(measurementView);
                    if (tsel != null)
                        tsel.Trace = mm.InternalTraceConnection;
                }
            }
        }

        /// <summary>
        /// Returns the measurement trace selection for the specified measurement.
        /// </summary>
        /// <param name="measurementIdentifier">
        /// The measurement to obtain the selection for.
        /// </param>
        /// <returns>
        /// The selection for the specified measurement.
        /// </returns>
        private MeasurementTraceSelection GetTraceSelectionInternal(string measurementIdentifier)
        {
            if (m_measurementTraces.Contains(measurementIdentifier))
                return m_measurementTraces[measurementIdentifier] as MeasurementTraceSelection;
            return null;
        }

		/// <summary>
		/// This function forces a cell into a 'enabled' state on all domains.
		/// It is used by the bulk of the external markers to make them 'visible'
		/// when required by the measurement.
		/// </summary>
		/// <param name="visible"></param>
		private void InternalForceEnable(bool visible)
		{
            // The force state only changes through boolSet, so the usual enabled change handling
            // and events run.
            if (m_internalForceEnable != visible)
                boolSet(markerCellAttribute.internalForceEnable, visible);
		}

		/// <summary>
		/// This function forces trace connections to be updated.  It is used because
		/// when the internal force enable function forces a marker visible, the trace
		/// connection doesn't get re-established until the measurement gets
		/// 'resumeRealTime' called on it.  It is required the first time the marker
		/// is to appear.
		/// </summary>
		/// <param name="force"></param>
        private void InternalForceTraceConnections(bool force)
        {
            // This applies only to measurement markers that exist now; later ones start with
            // ForceTraceConnection false.
            foreach (MeasurementMarker mm in m_measurementMarkers.Values)
                mm.ForceTraceConnection = force;
        }

		/// <summary>
		/// This function forces the marker's 'track reference' flag on, even if
		/// the 'normal' flag is off.  This doesn't get reflected in the accompanying
		/// 'get' functions for other cell functionality.
		/// </summary>
		/// <param name="force"></param>
		private void InternalForceTrackReference(bool force)
		{
		    // The force flag is stored before boolSet runs, and boolSet sets the stored track
		    // reference flag as well; turning the force off therefore also clears the user's own
		    // track reference.
		    if (m_internalForceTrackReference != force)
		    {
		        m_internalForceTrackReference = force;
                boolSet(markerCellAttribute.trackReference, force);
		    }
		}

        /// <summary>
        /// This function performs the appropriate search for the supplied mode
        /// and trace, in that order.
        /// </summary>
        /// <param name="xValues">
        /// XValues, one for each domain supported by the marker.  The we use the
        /// indicated domain to perform the search, which implies a domain conversion.
        /// </param>
        /// <param name="mode">The mode to perform the search with.</param>
        /// <param name="trace">The trace to search.</param>
        /// <param name="newXValues">The new xvalue to use for this marker.</param>
        /// <param name="quantized">True indicates that the value was quantized.</param>
        /// <returns>
        /// True if the search produced valid x values.
        /// </returns>
        private bool PerformSearch(IMarkerXValue[] xValues, SearchMode mode,
            IMarkerTrace trace, IMarkerXValue[] newXValues, out bool quantized)
        {
            quantized = false;
            bool newXValuesValid = false;
            // Any exception from the trace search is swallowed, and the search then reports
            // invalid values, which the caller turns into OutOfBounds.
            try
            {
                switch (mode)
                {
                    case SearchMode.LocalPeak:
                        newXValuesValid = trace.LocalPeakSearch(MarkerNumber, xValues,
                            localPeakSearchWidth, newXValues);
                        break;
                    case SearchMode.NextPeakUp:
                        newXValuesValid = trace.NextPeak(MarkerNumber,
                            MarkerNextPeakMode.Up, xValues, newXValues);
                        break;
                    case SearchMode.NextPeakDown:
                        newXValuesValid = trace.NextPeak(MarkerNumber,
                            MarkerNextPeakMode.Down, xValues, newXValues);
                        break;
                    case SearchMode.NextPeakLeft:
                        newXValuesValid = trace.NextPeak(MarkerNumber,
                            MarkerNextPeakMode.Left, xValues, newXValues);
                        break;
                    case SearchMode.NextPeakRight:
                        newXValuesValid = trace.NextPeak(MarkerNumber,
                            MarkerNextPeakMode.Right, xValues, newXValues);
                        break;
                    case SearchMode.PeakSearch:
                    // Any mode without its own case runs a full peak search.
                    default:
                        newXValuesValid = trace.PeakSearch(MarkerNumber, xValues,
                            newXValues);
                        break;
                    case SearchMode.Direct:
                        newXValuesValid = trace.SetXValue(MarkerNumber, xValues,
                            newXValues, out quantized);
                        break;
                    // None leaves the output untouched and reports invalid.
                    case SearchMode.None:
                        break;
                }
            }
            catch
            {
            }
            return (newXValuesValid);
        }

        /// <summary>
        /// Used to combine setVals, when setting an xvalue has an impact
        /// on more than one domain.
        /// </summary>
        private SetVal CombineSetVal(SetVal s1, SetVal s2)
        {
            // The start value of 0 is returned only when s1 or s2 holds a value that no case
            // handles.
            SetVal val = 0;
            switch (s1)
            {
                // Neutral results defer to the second result, so combining Unchanged with Changed
                // gives Changed.
                case SetVal.Unchanged:
                case SetVal.OutOfBoundsUnchanged:
                case SetVal.Invalid:
                    val = s2;
                    break;
                case SetVal.Changed:
                    switch (s2)
                    {
                        case SetVal.Unchanged:
                        case SetVal.Changed:
                        case SetVal.OutOfBoundsUnchanged:
                        case SetVal.Invalid:
                            val = SetVal.Changed;
                            break;
                        // If either call was out of bounds, then the return value
                        // will indicate that, although the first call resulted in
                        // a change (i.e. the set out of bounds did not affect
                        // the value returned by the search.
                        case SetVal.Quantized:
                        case SetVal.OutOfBounds:
                            val = s2;
                            break;
                    }
                    break;

                // Once a bounds or quantize status is set it sticks, whatever later domains
                // return.
                case SetVal.Quantized:
                case SetVal.OutOfBounds:
                    val = s1;
                    break;

            }
            return val;
        }

        /// <summary>
        /// Broadcasts the new x domains to all the domains, so that they'll
        /// be members of the same domain as the reference, if there is one.
        /// </summary>
        /// <param name="referenceMarkerCell"></param>
        private void SetReferenceXDomains(MarkerCell referenceMarkerCell)
        {
            foreach (MarkerXDomain mD in m_domains)
                mD.SetReference(referenceMarkerCell);
        }

        #endregion
    }
}
