using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// Results grid class.
    /// Displays analysis results in a grid.
    public class ResultsGrid : DataGridView
    {
        #region Private Classes

        /// <summary>
        /// Stored in each column's Tag so it can be mapped back to its result type and enable flag.
        /// </summary>
        private class ColumnInformation
        {
            public PulseResultType ResultType;
            public IBooleanParameter EnabledParameter;
        }

        #endregion Private Classes

        #region Private Data Member

        private IResultsTableParameters parameters;
        private IResultsTableResults results;
        private IPulseParameters analysisParams;

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private ResultsConsumerSynchronization synchronizer = new ResultsConsumerSynchronization();

        private int pulseNumber;
        private double currentTimeSpan;
        private bool m_ignoreSelectionChanges;
        private bool m_resultTypePending;
        private bool m_resultsChangedHandler;

        //Note: For Pulse Scan clients, we expect the result type not to change unless
        // pulse scan analysis is turned off.  However it is possible we can switch to
        // a result type temporarily that is turned off before the scan settings update
        // has had a chance to update all results view parameters.  
        private PulseResultType? m_resultTypeNotAllowed = null;  

        #endregion Private Data Member

        #region Constructor

        /// Our constructor.
        public ResultsGrid()
        {
            // Set some flags so that the result table isn't
            //  redrawn unnecessarily.
            SetStyle(ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer,
                     true);

            UpdateStyles();

            // Must run before any columns exist so the single-cell selection mode applies from the
            // start.
            InitializeGuardedProperties();
        }

        #endregion Constructor

        #region Public Methods

        /// Le initialize
        public void Initialize()
        {
            PulseResultType[] resultTypes = PulseResults.GetResultTypes();

            // Add columns to the results table with column heads
            //  being one from our set of grids.
            this.ColumnCount = resultTypes.Length;
            
            for (int i = 0; i < resultTypes.Length; i++)
            {
                DataGridViewColumn c = Columns[i];
                c.Name = AttributedEnum.ToStringAbbreviated((PulseResultType)resultTypes[i]);
                c.Width = 84;     
                c.SortMode = DataGridViewColumnSortMode.NotSortable;

                ColumnInformation ci = new ColumnInformation();
                // Stays null until the Parameters setter connects the enable flags; until then the
                // column is hidden.
                ci.EnabledParameter = null;      // Finish connection in Parameters property. 
                ci.ResultType = resultTypes[i];
                c.Tag = ci;
            }
        }

        #endregion Public Methods

        #region Public Properties

        /// Parameters
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public IResultsTableParameters Parameters
        {
            set
            {
                parameters = value;

                // A change of power units changes every displayed value, so the whole table is
                // refreshed.
                helper.Add(parameters.PowerUnits, this.OnCompleteResultsChanged);

                EventHandler handler = this.OnParametersChanged;   // cache the delegate
                foreach (DataGridViewColumn c in this.Columns)
                {
                    ColumnInformation ci = c.Tag as ColumnInformation;
                    if (ci != null)
                    {
                        IBooleanParameter param = parameters.GetEnableParameter(ci.ResultType);
                        ci.EnabledParameter = param;
                        helper.Add(param, handler);
                    }
                }
                helper.Initialize();
                OnParametersChanged(null, EventArgs.Empty);
            }
        }

        /// Results
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public IResultsTableResults Results
        {
            set
            {
                results = value;
                helper.Add(results.TotalNumOfPulses, this.OnTotalNumberPulsesChanged);

                // If you don't register the full data grid with the results view,
                // then you need to handle the case where the client reprocesses results.  
                //   Otherwise you are likely to run into the interprocess situation where
                //   the results are cleared completely but no changedmemory event occurs.
                // If you do register the grid but only update the visible columns, then you 
                // will still be missing the notifications often enough to be confusing
                // as we only send complete results notifications occasionally.
                helper.Add(results.ResultsReprocessed, this.OnCompleteResultsChanged);

            }
        }

        /// Sychronizes this results table to a results collection.
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                synchronizer.ResultsToSynchronize = value;

                // ResultsChanged may carry a bool telling whether the update is complete or only
                // adds new pulses.
                helper.Add( value, "ResultsChanged", this.OnResultsChanged, true );

                helper.Initialize();
            }
        }

        /// Analysis
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public IPulseParameters Analysis
        {
            set
            {
                analysisParams = value;

                // Both handlers run once when first registered, so the selection matches the
                // parameters right away.
                helper.Add(analysisParams.ZeroBasedPulseNumber, this.OnPulseNumberValueChanged, true);
                helper.Add(analysisParams.ResultType, this.OnResultTypeValueChanged, true);
                helper.Initialize();
            }
        }

        #endregion Public Properties

        #region Inherited Methods

        /// Handle component disposal
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                synchronizer.Dispose();
                helper.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Inherited Methods
        
        #region Inherited Events

        /// Selection changed handler.
        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);

            // The DataGridView can give us 2 separate types of notifications of
            //  user changes, selection via cell, and selection via row (by
            //  clicking on a row header).  We'll use only the cell selection change
            //  to make calls up into the application.
            if (!m_ignoreSelectionChanges && !m_resultsChangedHandler)
            {
                if (SelectedCells.Count > 0)
                {
                    DataGridViewCell c = SelectedCells[0];
                    if (analysisParams != null)
                    {
                        // The row index is the zero-based pulse number.
                        analysisParams.ZeroBasedPulseNumber.Value = c.RowIndex;

                        PulseResultType rt = SelectedResultType;
                        SetVal setVal = analysisParams.ResultType.SetValue(rt);
                        // A refused result type is remembered so SelectResult keeps highlighting
                        // the user's column instead of the parameter's unchanged value.
                        if (setVal == SetVal.NotAllowed)
                        {
                            //This can happen in a test preset conditions dialog where analysis
                            // parameters are simulated not to change. 
                            m_resultTypeNotAllowed = rt;  
                        }
                        else
                        {
                            m_resultTypeNotAllowed = null; 
                        }
                    }
                }
            }

            // A pending result type change is retried here, because the column may only become
            // selectable after the grid's own selection work finishes.
            if (m_resultTypePending)
            {
                SelectResult();
            }
        }

        /// Row header mouse up handler.
        protected override void OnRowHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnRowHeaderMouseClick(e);
            if (analysisParams != null)
            {
                analysisParams.ZeroBasedPulseNumber.Value = e.RowIndex;
            }
        }

        #endregion Inherited Events

        #region Private Methods

        private void UpdateResults(bool completeResults)
        {
            using (ITransaction trans = RSASystem.System.ISDB.BeginTransaction())
            {
                // check if the timespan has changed from the last time we were called -
                double dts = results.TriggerPosition.TimeSpan.Length;
                // A result pass with an unchanged trigger timespan keeps the current selection by
                // blanking surplus rows instead of shrinking RowCount; a changed timespan lets the
                // row count be reset.
                bool clearSelection = dts == currentTimeSpan;
                currentTimeSpan = dts;

                int start = (int)analysisParams.PulseNumber.Minimum;

                int total_pulse_count = (int)results.TotalNumOfPulses.ValueDecimal;
                int pulse_count = (int)results.NumberNewPulses.ValueDecimal;
                // Invalid results empty the table: the row count is set to zero and no rows are
                // filled.
                if (!results.ResultsAreValid.Value)
                {
                    total_pulse_count = 0;
                    clearSelection = false;
                }

                // If the number of pulses is smaller than our total - probably should be reset.
                
                // Here's a tricky part. If we reset completely and it changes row counts alot, then
                // the a scroll bar operation could lose focus and exit the application.
                if (completeResults && total_pulse_count < RowCount && total_pulse_count > 0 && RowCount - total_pulse_count > RowCount / 5) // if the total pulse is less than row count by 20% - we better just reset the row count.
                {
                    // Probably should do something more complex to preserve 
                    // the selection status of surviving rows if you had time.  
                    clearSelection = false;    
                }
	  
                // Rows are only blanked, never removed, while the selection is being kept, since
                // changing RowCount can drop the grid's selection. On a partial update nothing is
                // blanked and the extra rows keep their old text.
                if (total_pulse_count < RowCount &&
                    clearSelection != false)
                {
                    if (completeResults)
                    {
                        string[] rowValues = new string[this.ColumnCount];
                        for (int j = 0; j < rowValues.Length; j++)
                        {
                            rowValues[j] = "";
                        }
                        
                        // Okay, this is ridiculous - why can't I just adjust the row count 
                        // provided clearSelection == false? I know the rows being removed 
                        // are beginning nothing - so there's no reason for a DatagridView 
                        // to drop the current selection. This causes many problems while horizontal
                        // and vertical scroll bars are being used. ?????
                        for (int i = this.RowCount - 1; i > total_pulse_count - 1; i--)
                        {
                            this.Rows[i].SetValues(rowValues);
                            string s = "";
                            // Writes the header only when it differs, so unchanged rows raise no
                            // extra change or repaint.
                            if ((string)this.Rows[i].HeaderCell.Value != s)
                            {
                                this.Rows[i].HeaderCell.Value = s;
                            }
                        }
                    }
                }
                else
                {
                    RowCount = total_pulse_count;
                }

                ISinglePulseResultCollection resultsArray = results.SinglePulseResultsArray;
                String[] rowArray = new String[this.ColumnCount];

                // A complete update refills every row; otherwise only the newest NumberNewPulses
                // rows at the end are rewritten.
                if (completeResults)
                {
                    pulse_count = total_pulse_count;
                }

                // With 40 pulses and 5 new ones this fills rows 35 to 39. If the new count exceeds
                // the total, the start goes negative and those indices are skipped.
                for (int i = total_pulse_count - pulse_count; i < total_pulse_count; i++)
                {
                    if (i >= 0)
                    {
                        // get the text from the columns which are available (e.g. visible)
                        for (int j = 0; j < this.ColumnCount; j++)
                        {
                            String text = "";
                            ColumnInformation ci = this.Columns[j].Tag as ColumnInformation;
                            if (ci != null)
                            {
                                // Every column is filled, hidden or not, so showing a column later
                                // needs no refetch.
                                text = (resultsArray.GetResult(ci.ResultType, i)).ToString();
                            }
                            rowArray[j] = text;
                        }

                        // Guards against rows that the blanking path left out when RowCount was
                        // not reset.
                        if (i < this.Rows.Count)
                        {
                            this.Rows[i].SetValues(rowArray);

                            // set the row header to the pulse number
                            string s = (start + i).ToString("d");
                            PulseDetails? pulseDetails = results.SinglePulseResultsArray.GetDetails(i);
                            if (pulseDetails.HasValue &&
                                pulseDetails.Value.AcquisitionGap)
                            {
                                // An asterisk marks a pulse whose details report an acquisition
                                // gap.
                                s = s + "*";
                            }

                            if ((string)this.Rows[i].HeaderCell.Value != s)
                            {
                                this.Rows[i].HeaderCell.Value = s;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the grid selection to the cell for the current pulse number and result type. Does
        /// nothing until both parameter sets are attached and at least one pulse exists, so the
        /// pending flag stays set across empty results.
        /// </summary>
        private void SelectResult()
        {
            if (analysisParams == null || results == null) { return; }

            //Note: This code only depends on the following parameters/results:
            //  - analysisParams.PulseNumber
            //  - analysisParams.ResultType
            //  - results.TotalNumOfPulses.TotalNumOfPulses.ValueDecimal
            //  - a client controlled variable m_resultType notAllowed

            int pulsesFound = (int)results.TotalNumOfPulses.ValueDecimal;
            if (pulsesFound == 0) { return; }        

            int requestedPulseNumber = pulseNumber;
            int col = -1;
            // A result type the parameter refused takes priority over the parameter's current
            // value.
            PulseResultType rt = m_resultTypeNotAllowed == null ? analysisParams.ResultType.Value : m_resultTypeNotAllowed.Value;
            for (int i = 0; i < this.ColumnCount; i++)
            {
                ColumnInformation ci = this.Columns[i].Tag as ColumnInformation;
                // Only a visible column can be selected; a hidden match is treated as no column.
                if (this.Columns[i].Visible && ci.ResultType == rt)
                {
                    col = i;
                    break;
                }
            }

            // Negative pulse numbers are not guarded here; the row index must be at least zero.
            if (requestedPulseNumber < this.RowCount &&
                col != -1 && col < this.ColumnCount)
            {
                m_resultTypePending = false;  
                // The picked cell replaces the selection: under Mono, Selected adds it to the
                // cells the grid selected when its rows came back.
                m_ignoreSelectionChanges = true;
                ClearSelection();
                m_ignoreSelectionChanges = false;
                this.Rows[requestedPulseNumber].Cells[col].Selected = true;
            }
            else if (requestedPulseNumber < this.RowCount)
            {
                //If we can't select the requested column, the data grid perversely will always select row
                // 0 later when we try to assert the lack of a selection, and this will override any attempts
                // we make to do that we. (Remember not to call SelectResult from the selection changed event
                // of the data grid if this occurs )

                //We either ran into a case where pulse scan has shut down the result type parameter, and so
                // we can't select it (this is a situation where we expect no further pending changes), or
                // we are running into a timing issue where the parameter is still not yet updated, because
                // the remoting layer does not synchronize that closely.
                // Rather than do something complex here to synchronize timing, we simply fake a temporary
                // deselect so that we don't lose the record of the fact that our analysis has no 
                // selection at this moment, and so perform a mock operation that does not change 
                // the actual result type parameter. The next time the result table parameters update,
                // will will get back in sync.
                
                m_resultTypePending = false;
                // The cell is selected and then cleared so the grid records an explicit empty
                // selection instead of falling back to row 0.
                DeselectCell(requestedPulseNumber); 
            }
        }

        /// <summary>
        /// Clears the selection in the given row by toggling its first visible cell. Selection
        /// events are muted meanwhile so nothing is written back to the parameters. Does nothing if
        /// no column is visible.
        /// </summary>
        private void DeselectCell(int row)
        {
            m_ignoreSelectionChanges = true;

            for (int i = 0; i < this.ColumnCount; i++)
            {
                if (this.Columns[i].Visible)
                {
                    this.Rows[row].Cells[i].Selected = true;
                    this.Rows[row].Cells[i].Selected = false;
                    break;
                }
            }

            m_ignoreSelectionChanges = false;
        }

        #endregion Private Methods

        #region Handler Methods

        /// ParametersChanged
        private void OnParametersChanged(object sender, System.EventArgs e)
        {
            if (parameters == null) { return; }

            // Set column visibility.
            for (int i = 0; i < this.Columns.Count; i++)
            {
                ColumnInformation ci = this.Columns[i].Tag as ColumnInformation;
                if (ci != null)
                {
                    // A column with no enable parameter connected yet stays hidden.
                    bool vis = ((ci.EnabledParameter != null) ? ci.EnabledParameter.Value : false);
                    this.Columns[i].Visible = vis;
                    // Once Analysis is set, this re-selects the current cell after the column
                    // becomes visible again.
                    if (vis && analysisParams != null && ci.ResultType == analysisParams.ResultType.Value
                        && pulseNumber < RowCount)
                    {
                        Rows[pulseNumber].Cells[i].Selected = true;
                    }
                }
            }
        }

        private void OnResultsChanged(object sender, EventArgs e)
        {
            if (parameters == null || results == null) { return; }

            bool bCompleteResults = false;

            ClientNotifyArgs args = e as ClientNotifyArgs;
            if (args != null)
            {
                if (args.Argument != null)
                {
                    // The notification argument, when present, must be a bool telling whether the
                    // whole result set changed.
                    bCompleteResults = (bool)args.Argument;
                }
            }

            // The flag makes OnSelectionChanged ignore selection moves caused by rewriting rows.
            m_resultsChangedHandler = true;
            UpdateResults(bCompleteResults);
            m_resultsChangedHandler = false;
        }

        private void OnCompleteResultsChanged(object sender, EventArgs e)
        {
            if (parameters == null || results == null) { return; }

            m_resultsChangedHandler = true;
            UpdateResults(true);
            m_resultsChangedHandler = false;
        }

        private void OnPulseNumberValueChanged(object sender, EventArgs e)
        {
            pulseNumber = (int)analysisParams.ZeroBasedPulseNumber.ValueDecimal;
            SelectResult();
        }

        private void OnResultTypeValueChanged(object sender, EventArgs e)
        {
            m_resultTypeNotAllowed = null; 
            m_resultTypePending = true;
            SelectResult();
        }

        private void OnTotalNumberPulsesChanged(object sender, EventArgs e)
        {
            // After the pulse count drops to zero, the next selection change re-applies the result
            // type selection, since SelectResult returns early while no pulses exist.
            if (results.TotalNumOfPulses.ValueDecimal == 0)
            {
                m_resultTypePending = true;
            }
        }

        #endregion Handler Methods

        #region Private Properties

        /// ResultType
        private PulseResultType SelectedResultType
        {
            get
            {
                // With nothing selected this yields the enum's zero value, not a real column.
                PulseResultType rc = 0;
                DataGridViewSelectedCellCollection cells = this.SelectedCells;
                if (cells.Count > 0)
                {
                    int col = cells[0].ColumnIndex;
                    ColumnInformation ci = this.Columns[col].Tag as ColumnInformation;
                    if (ci != null)
                    {
                        rc = ci.ResultType;
                    }
                }
                return rc;
            }
       }

        #endregion Private Properties

        [Conditional("DEBUG_FILE")]
        private void OutputSelected(string msg)
        {
            if (SelectedCells.Count > 0)
            {
                int col = SelectedCells[0].ColumnIndex;
                int row = SelectedCells[0].RowIndex;

                DebugFile.dfile.Write(msg + " Selected row:" + row + " col:" + col);
            }
            else
            {
                DebugFile.dfile.Write(msg + " None Selected");
            }
        }

        #region Guarded Properties

        /// <summary>
        /// Fixed settings for a read-only, single-cell selection grid. The matching "new" get-only
        /// properties below hide the setters and keep these values out of the designer.
        /// </summary>
        private void InitializeGuardedProperties()
        {
            base.ReadOnly = true;
            base.ShowCellErrors = false;
            base.ShowCellToolTips = false;
            base.ShowEditingIcon = false;
            base.AllowUserToAddRows = false;
            base.AllowUserToDeleteRows = false;
            base.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            base.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllHeaders;
            base.RowHeadersWidth = 70;
            base.MultiSelect = false;
            base.SelectionMode = DataGridViewSelectionMode.CellSelect;
        }

        /// Columns
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new DataGridViewColumnCollection Columns
        {
            get { return base.Columns; }
        }

        /// ReadOnly
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new bool ReadOnly
        {
            get { return base.ReadOnly; }
        }

        /// ShowCellErrors
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new bool ShowCellErrors
        {
            get { return base.ShowCellErrors; }
        }

        /// ShowCellToolTips
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new bool ShowCellToolTips
        {
            get { return base.ShowCellToolTips; }
        }

        /// ShowEditingIcon
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new bool ShowEditingIcon
        {
            get { return base.ShowEditingIcon; }
        }

        /// AllowUserToAddRows
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new bool AllowUserToAddRows
        {
            get { return base.AllowUserToAddRows; }
        }

        /// AllowUserToDeleteRows
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new bool AllowUserToDeleteRows
        {
            get { return base.AllowUserToDeleteRows; }
        }

        /// ColumnHeadersHeightSizeMode
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new DataGridViewColumnHeadersHeightSizeMode ColumnHeadersHeightSizeMode
        {
            get { return base.ColumnHeadersHeightSizeMode; }
        }

        /// AutoSizeRowsMode
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new DataGridViewAutoSizeRowsMode AutoSizeRowsMode
        {
            get { return base.AutoSizeRowsMode; }
        }

        /// RowHeadersWidth
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new int RowHeadersWidth
        {
            get { return base.RowHeadersWidth; }
        }

        /// MultiSelect
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new bool MultiSelect
        {
            get { return base.MultiSelect; }
        }

        /// SelectionMode
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public new DataGridViewSelectionMode SelectionMode
        {
            get { return base.SelectionMode; }
        }

        #endregion Guarded Properties
    }

}
