/*
 * Displays demodulated symbols in a table and colours the cells where markers sit. Setting Results
 * subscribes to the symbol waveform. On each change, every point's yMaximum is copied into the
 * array the base table shows, the columns are recomputed when the count changes, the sync-word
 * span is recorded for an alternate font, and then the table is repopulated and the markers are
 * re-evaluated. Setting Markers records each marker that has a measurement marker for this
 * measurement in a label-keyed dictionary of MarkerInfo; its stored index, active and enabled
 * flags let the handlers clear old cells and colour new ones. Left-dragging moves the active
 * marker's time to the symbol under the cursor. Releasing over a cell held by another enabled
 * marker activates that marker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <inheritdoc/>
    [ToolboxBitmap(typeof(ListView))]
    public class SymbolReadoutTable : SymbolTable
    {
        private Container components;
        /// <summary>
        /// Kept here and also handed to the base table through Parameters.
        /// </summary>
        IGPDigitalDemodParameters demodParameters;
        /// <summary>
        /// Collection passed to Markers; it is only walked in that setter.
        /// </summary>
        public IMarkers markers;
        /// <summary>
        /// Source of the symbol waveform, the sync-word position and length, and marker
        /// quantisation; null until Results is set, and OnResultsChanged returns early while it is.
        /// </summary>
        ISymbolTableResults m_results;
        /// <summary>
        /// Last waveform fetched by GetWaveform; marker index and x lookups use it, so they work on
        /// the same data the table shows.
        /// </summary>
        IWaveform m_waveform;
        /// <summary>
        /// Symbol count from the previous update; the column layout is recomputed only when a new
        /// count differs. Starts at 0.
        /// </summary>
        int m_count = 0;
        /// <summary>
        /// Last marker seen turning active, with its MarkerInfo in the next field; used for
        /// dragging and for finding a marker that shares a cell. Neither field is cleared when the
        /// marker turns inactive.
        /// </summary>
        IMarkerParameter m_activeMarker;
        MarkerInfo m_activeMarkerInfo;
        /// <summary>
        /// False until the first EvaluateMarkers pass, which is the only pass that replays the
        /// enabled and active handlers to set the initial highlights.
        /// </summary>
        bool m_markersInitialized;
        /// <summary>
        /// Set by a left press and cleared on the matching left release, so the release logic runs
        /// only for a press that began in this table.
        /// </summary>
        bool m_onMouseDown;

        /// <summary>
        /// Holds the subscriptions to the results' symbol parameter and to each tracked marker's X,
        /// active and enabled events.
        /// </summary>
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        /// <summary>
        /// Handed to the base table in the constructor; each results change rewrites its count and
        /// contents in place.
        /// </summary>
        ShortArray m_symbolArray = new ShortArray();
        ResultsConsumerSynchronization m_synchronizer = new ResultsConsumerSynchronization();
        /// <summary>
        /// Per-marker state keyed by marker label; Dictionary.Add throws if a label is added twice.
        /// </summary>
        Dictionary<string, MarkerInfo> m_markers = new Dictionary<string, MarkerInfo>();
        /// <summary>
        /// Inclusive range of sync-word cells; -1 means none is known yet, and both RenderSyncWord
        /// and SubitemInitialized check for it.
        /// </summary>
        int m_syncWordStart = -1;
        int m_syncWordEnd = -1;
        /// <summary>
        /// Colour for an enabled marker that is not active, and for a shared cell that another
        /// marker has just left.
        /// </summary>
        Color m_marker_color = Color.LightGray;
        Color m_active_marker_color = Color.LightGreen;



		/// <summary>
		///  Constructor
		/// </summary>
        public SymbolReadoutTable()
        {
            // The same array instance stays assigned; updates change its contents rather than
            // replacing it.
            SymbolArray = m_symbolArray;
        }

        /// <summary>
        /// Designer components are released only when disposing is true, while the notify helper
        /// and synchronizer are disposed on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            m_notifyHelper.Dispose();
            if (m_synchronizer != null)
                m_synchronizer.Dispose();
            
            base.Dispose(disposing);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            
            // Only a left press arms the release handling in OnMouseUp.
            if (e.Button == MouseButtons.Left)
                m_onMouseDown = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // While the left button is held, each move sets the active marker's time to the x of
            // the symbol under the cursor; an ArrayIndex below 0 means no symbol cell and nothing
            // changes.
            if (e.Button == MouseButtons.Left && m_activeMarker != null)
            {
                IMeasurementMarkerParameter measMarker = m_activeMarker.GetMeasurementMarker(SymbolTableMeasurement.MeasId);
                if (measMarker != null)
                {
                    int rowIndex;
                    int colIndex;
                    GetRowColAt(e.X, e.Y, out rowIndex, out colIndex);
                    if (ArrayIndex(rowIndex, colIndex) >= 0)
                    {
                        // ComputeMarkerX gives the waveform point's x, or 0.0 when no waveform has
                        // been loaded.
                        double x = ComputeMarkerX(ArrayIndex(rowIndex, colIndex));
                        measMarker.X[MarkerX.Time].SetValue(x);
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // If the release cell differs from the active marker's recorded cell and another
            // enabled marker is recorded at that cell, the other marker is activated. Example:
            // active A recorded at 5, B at 9, release on 9 activates B.
            if (e.Button == MouseButtons.Left && m_onMouseDown)
            {
                m_onMouseDown = false;
                if (m_activeMarker != null)
                {
                    IMeasurementMarkerParameter measMarker = m_activeMarker.GetMeasurementMarker(SymbolTableMeasurement.MeasId);
                    if (measMarker != null)
                    {
                        int rowIndex;
                        int colIndex;
                        GetRowColAt(e.X, e.Y, out rowIndex, out colIndex);

                        int arrayIndex = ArrayIndex(rowIndex, colIndex);
                        if (arrayIndex >= 0 && m_activeMarkerInfo.CurrentArrayIndex != arrayIndex)
                        {
                            string label = OtherMarkerSameLocation(measMarker.MarkerLabel, arrayIndex);
                            if (label != null)
                            {
                                // Matches the returned label to its MarkerInfo to reach that
                                // marker's measurement marker.
                                foreach (KeyValuePair<string, MarkerInfo> p in m_markers)
                                {
                                    if (label == p.Key)
                                    {
                                        p.Value.MeasurementMarker.Activate();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected override void SubitemInitialized(int arrayIndex, ListViewItem.ListViewSubItem subItem)
        {
            // Each enabled marker recorded at this index paints the cell, in the active colour if
            // it is active and the plain colour otherwise; when several markers share a cell, the
            // last one in dictionary order wins.
            foreach (KeyValuePair<string, MarkerInfo> p in m_markers)
            {
                if (p.Value.CurrentArrayIndex == arrayIndex && p.Value.CurrentlyEnabled)
                {
                    if (p.Value.CurrentlyActive)
                    {
                        SetSubitemHighlight(subItem, m_active_marker_color, true);
                    }
                    else
                    {
                        SetSubitemHighlight(subItem, m_marker_color, true);
                    }
                }
            }

            // Cells inside the inclusive sync-word range get the alternate font; for example,
            // start 10 and end 13 mark cells 10 to 13.
            if (m_syncWordStart >= 0 &&
                (arrayIndex >= m_syncWordStart && arrayIndex <= m_syncWordEnd))
            {
                SetSubitemAlternateFont(GetSubItem(arrayIndex), true);
            }
        }

        /// <summary>
        /// Hidden from the designer's property grid; the value is also passed to the base
        /// Parameters property.
        /// </summary>
        [Browsable(false)]
        public IGPDigitalDemodParameters DemodParameters
        {
            set
            {
                this.demodParameters = value;
                Parameters = demodParameters;
            }
        }

        public IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                // Only forwarded to the synchronizer; nothing else in this class reads it.
                m_synchronizer.ResultsToSynchronize = value;
            }
        }

        /// <summary>
        /// Only the Symbols parameter is watched; the sync-word values are read from m_results
        /// during each symbols change.
        /// </summary>
        public ISymbolTableResults Results
        {
            set
            {
                m_results = value;
                m_notifyHelper.Add(m_results.Symbols,
                    new EventHandler(OnResultsChanged));
            }
        }

        /// <summary>
        /// Markers with no measurement marker for SymbolTableMeasurement.MeasId are skipped, so
        /// only markers tied to this measurement are tracked.
        /// </summary>
        public IMarkers Markers
        {
            set
            {
                markers = value;
                for (int i = 0; i < markers.Markers.Length; i++)
                {
                    IMarkerParameter marker = markers.Markers[i];
                    IMeasurementMarkerParameter measMarker =
                        marker.GetMeasurementMarker(SymbolTableMeasurement.MeasId);
                    if (measMarker != null)
                    {
                        AddMarker(measMarker);
                    }
                }
            }
        }

        /// <summary>
        /// On the first pass the enabled and active handlers run for each marker to build its flags
        /// and colours; every pass then recomputes its cell from the new waveform. Enabled runs
        /// before active because the active handler colours a cell only when the enabled flag is
        /// already set.
        /// </summary>
        private void EvaluateMarkers()
        {
            foreach (KeyValuePair<string, MarkerInfo> p in m_markers)
            {
                if (!m_markersInitialized)
                {
                    OnMarkerEnabledChanged(p.Value.MeasurementMarker, EventArgs.Empty);
                    OnMarkerActiveChanged(p.Value.Marker, EventArgs.Empty);
                }
                OnMarkerXValueChanged(p.Value.MeasurementMarker, EventArgs.Empty);
            }
            m_markersInitialized = true;
        }

        /// <summary>
        /// MarkerInfo starts at index -1, inactive and disabled, so the first evaluation sees every
        /// live state as a change.
        /// </summary>
        private void AddMarker(IMeasurementMarkerParameter marker)
        {
            m_notifyHelper.Add(marker, "XValueChanged",
                new EventHandler(OnMarkerXValueChanged));
            m_notifyHelper.Add(marker, "ActiveChanged",
                new EventHandler(OnMarkerActiveChanged));
            m_notifyHelper.Add(marker, "EnabledChanged",
                new EventHandler(OnMarkerEnabledChanged));
            m_markers.Add(marker.MarkerLabel, new MarkerInfo(marker));
        }

        /// <summary>
        /// Refreshes m_waveform when results exist; otherwise returns the previous waveform, which
        /// may be null.
        /// </summary>
        private IWaveform GetWaveform()
        {
            if (m_results != null)
            {
                m_waveform = m_results.Symbols.GetValue();
            }
            return m_waveform;
        }

        /// <summary>
        /// Returns the x of the waveform point at arrayIndex. A failing indexer is swallowed,
        /// leaving the point built from WaveformPoint.InvalidValue; with no waveform the result is
        /// 0.0.
        /// </summary>
        private double ComputeMarkerX(int arrayIndex)
        {
            double markerX = 0.0;
            if (m_waveform != null)
            {
                WaveformPoint x = new WaveformPoint(WaveformPoint.InvalidValue);
                try
                {
                    x = m_waveform[arrayIndex];
                }
                catch { }
                markerX = x.x;
            }

            return markerX;
        }

        /// <summary>
        /// For events raised by the parent marker; info is null when its label is not in the
        /// dictionary.
        /// </summary>
        private void GetMarkerInfo(object sender, out IMarkerParameter marker, out MarkerInfo info)
        {
            marker = sender as IMarkerParameter;
            InternalGetMarkerInfo(marker.MarkerLabel, out info);
        }

        /// <summary>
        /// For events raised by a measurement marker; the lookup uses the parent marker's label.
        /// </summary>
        private void GetMeasurementMarkerInfo(object sender, out IMarkerParameter marker, out MarkerInfo info)
        {
            IMeasurementMarkerParameter measMarker = sender as IMeasurementMarkerParameter;
            marker = measMarker.MarkerParent;
            InternalGetMarkerInfo(marker.MarkerLabel, out info);
        }

        /// <summary>
        /// A missing label gives null instead of throwing, and every caller checks for it.
        /// </summary>
        private void InternalGetMarkerInfo(string label, out MarkerInfo info)
        {
            if (m_markers.ContainsKey(label))
            {
                info = m_markers[label];
            }
            else
            {
                info = null;
            }
        }

        /// <summary>
        /// Sets or clears the alternate font across the stored inclusive range; OnResultsChanged
        /// calls it with false before replacing the range, so the old span is cleared first.
        /// </summary>
        private void RenderSyncWord(bool enable)
        {
            if (m_syncWordStart >= 0)
            {
                for (int i = m_syncWordStart; i <= m_syncWordEnd; i++)
                {
                    SetSubitemAlternateFont(GetSubItem(i), enable);
                }
            }
        }

        /// <summary>
        /// Returns the label of another enabled marker recorded at arrayIndex, or null. The active
        /// marker is checked first, so it wins when it shares the cell; otherwise the first match
        /// in dictionary order is returned. Example: A and B both enabled at 4 with A active;
        /// asking for B at 4 gives A.
        /// </summary>
        private string OtherMarkerSameLocation(string label, int arrayIndex)
        {
            string otherLabel = null;
            if (m_activeMarker != null && 
                    m_activeMarker.MarkerLabel != label && 
                    m_activeMarkerInfo.CurrentArrayIndex == arrayIndex && 
                    m_activeMarkerInfo.CurrentlyEnabled)
            {
                otherLabel = m_activeMarker.MarkerLabel;
            }
            else
            {
                foreach (KeyValuePair<string, MarkerInfo> p in m_markers)
                {
                    if (label != p.Key && p.Value.CurrentArrayIndex == arrayIndex && p.Value.CurrentlyEnabled)
                    {
                        otherLabel = p.Key;
                        break;
                    }
                }
            }
            return otherLabel;
        }

        /// <summary>
        /// Quantises the marker position to result points, converts it to symbol units and takes
        /// the closest waveform index. A null waveform or any exception leaves -1, the same value
        /// MarkerInfo starts with.
        /// </summary>
        private int ComputeMarkerArrayIndex(IWaveform symbolWaveform, IMarkerParameter marker)
        {
            int index = -1;
            if (symbolWaveform != null)
            {
                try
                {
                    double x;
                    bool atPoint;
                    IMeasurementMarkerParameter measMarker =
                        marker.GetMeasurementMarker(SymbolTableMeasurement.MeasId);
                    m_results.GetMarkerLocationQuantizedToResultPoints(measMarker,
                        out x, out atPoint);
                    double lookupValue =
                        measMarker.X[MarkerX.Time].ConvertToTrace(x,
                                               UnitsType.Sym);
                    index = symbolWaveform.GetIndexOfClosestPoint(lookupValue);
                }
                catch{}
            }
            return index;
        }

        private void OnResultsChanged(object sender, EventArgs e)
        {
            // Ignored after disposal or before Results is set.
            if (m_disposed || m_results == null)
            {
                return;
            }
            IWaveform symbolWaveform = GetWaveform();
            if (symbolWaveform != null)
            {
                // assuming 1 symbol per waveform index
                int count = m_symbolArray.Count = m_waveform.Count;
                if (m_count != count)      // if table size has changed
                {
                    ComputeNumberOfColumns(count);
                    m_count = count;
                }
                // Clears the font on the old span before the new position and length replace it.
                RenderSyncWord(false);
                m_syncWordStart = (int)m_results.SyncWordPosition.Value;
                // Inclusive end; for example, position 20 and length 8 give cells 20 to 27.
                m_syncWordEnd = (int)m_results.SyncWordLength.Value + m_syncWordStart - 1;

                for (int i = 0; i < count; i++)
                {
                    // Each symbol value is the point's yMaximum cast to short.
                    m_symbolArray[i] = (short)m_waveform[i].yMaximum;
                }
                // The table is repopulated before the markers are evaluated, so the cells the
                // marker handlers colour belong to the new table.
                PopulateTable();
                EvaluateMarkers();
            }
        }

        /// <summary>
        /// Moves a marker's highlight when its symbol index changes. The old cell is cleared, or
        /// kept in the plain colour if another enabled marker is recorded there. The new cell is
        /// coloured only for an enabled marker, and a non-active marker leaves it alone when
        /// another marker already holds it.
        /// </summary>
        private void OnMarkerXValueChanged(object sender, EventArgs e)
        {
            IMarkerParameter marker;
            MarkerInfo markerInfo;
            GetMeasurementMarkerInfo(sender, out marker, out markerInfo);
            if (marker != null && markerInfo != null)
            {
                int index = ComputeMarkerArrayIndex(m_waveform, marker);
                if (markerInfo.CurrentArrayIndex != index)
                {
                    ListViewItem.ListViewSubItem oldSubItem = GetSubItem(markerInfo.CurrentArrayIndex);
                    ListViewItem.ListViewSubItem newSubItem = GetSubItem(index);
                    string label = OtherMarkerSameLocation(marker.MarkerLabel, markerInfo.CurrentArrayIndex);
                    if (label == null)
                        SetSubitemHighlight(oldSubItem, Color.Empty, false);
                    else
                        SetSubitemHighlight(oldSubItem, m_marker_color, true);
                    if (markerInfo.CurrentlyEnabled)
                    {
                        if (markerInfo.CurrentlyActive)
                        {
                            SetSubitemHighlight(newSubItem, m_active_marker_color, true);
                        }
                        else
                        {
                            label = OtherMarkerSameLocation(marker.MarkerLabel, index);
                            if (label == null)
                                SetSubitemHighlight(newSubItem, m_marker_color, true);
                        }
                    }
                    // Recorded even for a disabled marker, so enabling it later colours the
                    // current cell.
                    markerInfo.CurrentArrayIndex = index;
                }
            }
        }

        private void OnMarkerActiveChanged(object sender, EventArgs e)
        {
            IMarkerParameter marker;
            MarkerInfo markerInfo;
            GetMarkerInfo(sender, out marker, out markerInfo);
            // Acts only when Active differs from the stored flag, so the first-pass replay does
            // nothing for a marker that is still inactive.
            if (marker != null && markerInfo != null && markerInfo.CurrentlyActive != marker.Active)
            {
                if (marker.Active)
                {
                    m_activeMarker = marker;
                    m_activeMarkerInfo = markerInfo;
                }
                // A disabled marker gets no colour change, but its active flag is still updated
                // below.
                if (markerInfo.CurrentlyEnabled)
                {
                    if (marker.Active)
                    {
                        SetSubitemHighlight(GetSubItem(markerInfo.CurrentArrayIndex), m_active_marker_color, true);
                    }
                    else
                    {
                        SetSubitemHighlight(GetSubItem(markerInfo.CurrentArrayIndex), m_marker_color, true);
                    }
                }
                markerInfo.CurrentlyActive = marker.Active;
            }
        }

        private void OnMarkerEnabledChanged(object sender, EventArgs e)
        {
            IMarkerParameter marker;
            MarkerInfo markerInfo;
            GetMeasurementMarkerInfo(sender, out marker, out markerInfo);
            if (marker != null && markerInfo != null)
            {
                ListViewItem.ListViewSubItem subItem = GetSubItem(markerInfo.CurrentArrayIndex);
                // Enabling shows the active colour only when this marker is active, otherwise the
                // plain colour; disabling clears the cell, then restores the plain colour if another
                // marker shares it.
                SetSubitemHighlight(subItem, markerInfo.CurrentlyActive ? m_active_marker_color : m_marker_color, marker.Enabled);
                if (!marker.Enabled)
                {
                    string label = OtherMarkerSameLocation(marker.MarkerLabel, markerInfo.CurrentArrayIndex);
                    if (label != null)
                        SetSubitemHighlight(subItem, m_marker_color, true);
                }
                // Stored after painting; OnMarkerActiveChanged, SubitemInitialized and
                // OtherMarkerSameLocation read this flag.
                markerInfo.CurrentlyEnabled = marker.Enabled;
            }
        }
    }

    /// <summary>
    /// Last drawn state for one marker; the handlers compare it with the live marker to decide what
    /// to repaint. The defaults of index -1, inactive and disabled mean nothing has been drawn yet.
    /// </summary>
    internal class MarkerInfo
    {
        public IMarkerParameter Marker;
        public IMeasurementMarkerParameter MeasurementMarker;
        public int CurrentArrayIndex = -1;
        public bool CurrentlyActive = false;
        public bool CurrentlyEnabled = false;

        public MarkerInfo(IMeasurementMarkerParameter measMarker)
        {
            MeasurementMarker = measMarker;
            Marker = measMarker.MarkerParent;
        }
    }
}
