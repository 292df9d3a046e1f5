/*
 * Lists the spurs of the results' spur collection in a read-only table where one whole row can be
 * selected, and passes the user's row choice on to the parameters' SpurNumber. Initialize must
 * create the eight columns before results arrive, because the rows are filled by position. Setting
 * Results subscribes to the collection's ValueChanged, and each change refills the rows. The
 * filling flag keeps those refills from being taken as user selections.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Read-only table of the spurs found, one row per spur, refilled whenever the spur collection
    /// changes. Selecting a row makes that spur the selected spur number (1 based).
    /// </summary>
    public class SpuriiGrid : DataGridView
    {
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private ISpuriousParameters parameters;
        private ISpuriousResults results;
        /// <summary>
        /// True while OnSpursChanged writes the rows, so any selection change it causes is not
        /// passed on to SpurNumber.
        /// </summary>
        private bool filling;

        public SpuriiGrid()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                helper.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the grid's columns.
        /// </summary>
        public void Initialize()
        {
            base.ReadOnly = true;
            base.AllowUserToAddRows = false;
            base.AllowUserToDeleteRows = false;
            base.MultiSelect = false;
            base.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            base.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            base.RowHeadersVisible = false;
            base.Columns.Clear();
            foreach (string header in new string[] { "#", "Range", "Frequency", "Abs Ampl", "Abs Limit", "Rel Ampl", "Rel Limit", "Status" })
            {
                DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                col.HeaderText = header;
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
                base.Columns.Add(col);
            }
        }

        /// <summary>
        /// Until this is set, selecting a row changes nothing.
        /// </summary>
        public ISpuriousParameters Parameters
        {
            set { parameters = value; }
        }

        public ISpuriousResults Results
        {
            set
            {
                results = value;
                helper.Add(results.SpurCollection, "ValueChanged", OnSpursChanged, true);
                helper.Initialize();
            }
        }

        private void OnSpursChanged(object sender, EventArgs e)
        {
            ISpurii spurs = results.SpurCollection;
            filling = true;
            // The rows are rebuilt only when the number of spurs changes; else their values are
            // refilled in place, so a row clicked stays selected over the acquisitions.
            bool rebuild = base.Rows.Count != spurs.Count;
            if (rebuild)
                base.Rows.Clear();
            // The collection is indexed from 1, so spur i goes into row i - 1 and is shown with
            // the number i.
            for (int i = 1; i <= spurs.Count; i++)
            {
                ISpurious spur = spurs[i];
                // The order of these values must match the column headers in Initialize. Status
                // shows Fail when the spur violates its limits and Pass otherwise.
                object[] values = new object[] {
                    i.ToString(),
                    spur.Range,
                    spur.Frequency.ToString(),
                    spur.PeakAbsoluteAmplitude.ToString(),
                    spur.LimitAtPeakAbsolute.ToString(),
                    spur.PeakRelativeAmplitude.ToString(),
                    spur.LimitAtPeakRelative.ToString(),
                    spur.ViolatesLimits ? "Fail" : "Pass" };
                if (rebuild)
                    base.Rows.Add(values);
                else
                    base.Rows[i - 1].SetValues(values);
            }
            // After a rebuild, any selection the grid set on the new rows is cleared, so no spur
            // is chosen until the user clicks one. Because filling is still true, SpurNumber is
            // left unchanged.
            if (rebuild)
                base.ClearSelection();
            filling = false;
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            if (filling || parameters == null || base.SelectedRows.Count == 0)
                return;
            // Row indices start at 0 and spur numbers at 1, so the third row, index 2, sets spur
            // 3.
            parameters.SpurNumber.Value = base.SelectedRows[0].Index + 1;
        }
    }
}
