/*
 * Shows measurement ranges in a read-only Windows Forms grid, with one column per range and one
 * row per property, and each cell holds an object that applies redaction again whenever the grid
 * repaints. Setting RangeCollection builds the columns and rows. FormLoaded then splits the
 * visible height among the rows once the control has its size. A change in the redactor's security
 * level only invalidates the control, and the repaint reads each cell's text again through
 * CellValue.ToString. The notify helper and every CellValue created are gathered in one disposable
 * container that is released when the grid is disposed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    public class RangesGrid<T> : DataGridView
    where T : IMeasurementRange
    {
        private System.ComponentModel.IContainer components;
        private IMeasurementRangesParameters<T> ranges;

        /// <summary>
        /// Holds objects that must be released with the grid. RangeCollection adds each CellValue
        /// here, so repeated assignments keep adding to it until Dispose.
        /// </summary>
        DisposableContainer disposables = new DisposableContainer();
        IsdbNotifyHelper helper = new IsdbNotifyHelper();
        Redactor redactor = new Redactor();

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        public RangesGrid()
        {
            InitializeComponent();
            // Sets the grid's behaviour through the base properties, because the `new` getter-only
            // wrappers below hide their setters on this type.
            this.InitializeGuardedProperties();
            this.disposables.Add(this.helper);

            // signed up to redactor security changed event
            this.helper.Add(this.redactor, "SecurityLevelChanged", new EventHandler(this.OnSecurityLevelChanged), false);
        }

        /// <summary>
        /// Stored as the cell value instead of a plain string, so the displayed text is produced by
        /// ToString at paint time and follows the current redaction state rather than a snapshot.
        /// </summary>
        private class CellValue : IDisposable
        {
            private string val;
            private DataGridView parent;
            private int rowIndex, colIndex;
            private Redactor redactor = new Redactor();

            public CellValue(DataGridView parent, PropertyValue propVal, int rowIndex, int colIndex)
            {
                this.parent = parent;
                this.rowIndex = rowIndex;
                this.colIndex = colIndex;
                if(propVal != null)
                {
                    // The text is the value followed directly by its unit name, with no separator.
                    // With no units, only the value is used. A null property value leaves val
                    // null, so ToString returns an empty string.
                    this.val = propVal.Value + (propVal.Units.HasValue ? AttributedEnum.ToString(propVal.Units.Value) : string.Empty);
                }
            }

            public override string ToString()
            {
                if (this.val != null)
                {
                    // Redaction runs on every call, not once at construction, so a repaint after a
                    // security change shows the new result.
                    return this.redactor.RedactString(val);
                }
                else
                {
                    return string.Empty;
                }
            }

            public void Dispose()
            {
            }
        }

        public IMeasurementRangesParameters<T> RangeCollection
        {
            set
            {
                this.ranges = value;

                // ranges is stored before this check, so a null property set still replaces the
                // collection but leaves the existing columns and rows untouched.
                var rangeProps = this.ranges.GetRangesProperties();

                if (rangeProps == null)
                    return;

                // Creates one column per range, indexed like the collection, so Columns[i] lines
                // up with ranges[i].
                base.ColumnCount = this.ranges.Count;

                for (int i = 0; i < this.ranges.Count; i++ )
                {
                    T range = this.ranges[i];
                    if (range != null)
                    {
                        DataGridViewColumn col = this.Columns[i];
                        // A disabled range keeps its column slot but is hidden, so column
                        // positions stay aligned with the per-row values.
                        if (range.Enabled.Value)
                            col.Name = range.RangeName;
                        else
                            col.Visible = false;

                        col.SortMode = DataGridViewColumnSortMode.NotSortable;
                    }
                }

                // One array is reused for every row. SetValues copies the references into the
                // row's cells, so overwriting the array for the next row does not change earlier
                // rows.
                var cellLinks = new CellValue[this.ranges.Count];

                base.RowCount = rangeProps.Count;
                base.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;

                int k = 0;
                // Each entry becomes a row: its key is the row header, and its values fill the
                // columns left to right by position.
                foreach (var item in rangeProps)
                {
                    this.Rows[k].HeaderCell.Value = item.Key;
                    int j = 0;
                    foreach (var pv in item.Value)
                    {
                        cellLinks[j] = new CellValue(this, pv, k, j);
                        this.disposables.Add(cellLinks[j]);
                        ++j;
                    }
               
                    this.Rows[k].SetValues(cellLinks as object[]);
                    ++k;
                }

                // Clears the selection left on the grid after filling, so no cell starts
                // highlighted.
                base.ClearSelection();
            }
        }

        public void FormLoaded()
        {
            // This also prevents a divide by zero in the row-height calculation.
            if (this.Rows.Count == 0)
                return;

            // The available height is the client area minus the column header and, when it is
            // shown, the horizontal scroll bar.
            int height = this.ClientRectangle.Height - ColumnHeadersHeight;
            if (this.HorizontalScrollBar.Visible)
            {
                height -= SystemInformation.HorizontalScrollBarHeight;
            }

            // Integer division. For example, 260 pixels over 3 rows gives 86 each, so the first
            // two rows take 172 and the last row gets 88.
            int rowHeight = height / this.Rows.Count;

            int usedHeight = 0;
            for (int i = 0; i < this.Rows.Count - 1; i++)
            {
                this.Rows[i].Height = rowHeight;
                usedHeight += rowHeight;
            }

            //the last row gets the left over to avoid round off error.
            this.Rows[this.Rows.Count-1].Height = height - usedHeight;
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Releases the helper, together with its event hookup, and all CellValue objects
                // created by RangeCollection.
                this.disposables.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
        }

        private void OnSecurityLevelChanged(object sender, EventArgs e)
        {
            this.Invalidate(); // causes the redaction of the results
        }

        private void InitializeGuardedProperties()
        {
            this.ReadOnly = true;
            base.ShowCellErrors = false;
            base.ShowCellToolTips = false;
            base.AllowUserToAddRows = false;
            base.AllowUserToDeleteRows = false;
            base.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            base.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            base.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            base.MultiSelect = false;
            base.SelectionMode = DataGridViewSelectionMode.CellSelect;
        }

        /// <summary>
        /// Each of these `new` getter-only properties hides the inherited setter from code typed as
        /// RangesGrid. They also keep the value out of the designer's property grid and serialized
        /// code, leaving the setting made in InitializeGuardedProperties.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool ShowCellErrors
        {
            get
            {
                return base.ShowCellErrors;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool ShowCellToolTips
        {
            get
            {
                return base.ShowCellToolTips;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool AllowUserToAddRows
        {
            get
            {
                return base.AllowUserToAddRows;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool AllowUserToDeleteRows
        {
            get
            {
                return base.AllowUserToDeleteRows;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            get
            {
                return base.AutoSizeColumnsMode;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewColumnHeadersHeightSizeMode ColumnHeadersHeightSizeMode
        {
            get
            {
                return base.ColumnHeadersHeightSizeMode;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewAutoSizeRowsMode AutoSizeRowsMode
        {
            get
            {
                return base.AutoSizeRowsMode;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool MultiSelect
        {
            get
            {
                return base.MultiSelect;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewSelectionMode SelectionMode
        {
            get
            {
                return base.SelectionMode;
            }
        }

    }
}
