/*
 * Shows scalar results as single-line text items in a one-column list. Each line is the result's
 * name followed by its value, units and optional extra text, all but the name passed through a
 * Redactor. Item text is rebuilt for every item when the result collection changes, a result's
 * base units change, the security level changes, or a result updates after a collection change.
 * The single column is resized to the client width after each size change.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class ScalarResultListView : DoubleBufferedListView
    {
        class ScalarResultItem
        {
            IScalarResult result;
            Redactor redactor;
            string elucidation;

            public ScalarResultItem(IScalarResult result, Redactor redactor, string elucidation)
            {
                this.result = result;
                this.redactor = redactor;
                this.elucidation = elucidation;
            }

            public override string ToString()
            {
                string[] resultStrings = result.ToStrings();
                string text = result.ResultInformation.Name + ": ";
                // The first two strings from ToStrings are joined with a space and the elucidation
                // is appended directly. For example, strings "-10.2" and "dBm" with elucidation "
                // avg" give "Name: " followed by the redacted "-10.2 dBm avg". A null elucidation
                // adds nothing.
                text += redactor.RedactString(resultStrings[0] + " " + resultStrings[1] + elucidation);
                return text;
            }
        }

        /// <summary>
        /// Set by a collection change and cleared by the first later result update that is neither
        /// Failed nor NotSuitable. Only that update triggers an extra refresh.
        /// </summary>
        bool m_resultsChanged = false;
        MethodInvoker m_setColumWidthDelegate;
        IsdbNotifyHelper helper = new IsdbNotifyHelper();
        ResultsConsumerSynchronization synchronizer = new ResultsConsumerSynchronization();
        Redactor redactor = new Redactor();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ScalarResultListView()
        {
            this.View = View.Details;
            this.HeaderStyle = ColumnHeaderStyle.None;
            ColumnHeader c = new ColumnHeader();
            // A single column with its header hidden, so each item shows only its text.
            this.Columns.Add(new ColumnHeader());

            m_setColumWidthDelegate = new MethodInvoker(SetColumnWidth);
            helper.Add(redactor, "SecurityLevelChanged", redactor_SecurityLevelChanged, true);
            // Called after the security-level subscription is added, because later subscriptions
            // are added to the same helper.
            helper.Initialize();
        }

        /// <summary>
        /// The results collection to listen to the ResultsChanged event on.
        /// </summary>
        public IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                synchronizer.ResultsToSynchronize = value;
                // Passes the collection to the synchronizer and subscribes OnResultsChanged to its
                // ResultsChanged event.
                helper.Add(value, "ResultsChanged", this.OnResultsChanged, false);
            }
        }

        /// <summary>
        /// Add a result to the list and track it for changes on Value.
        /// </summary>
        /// <param name="result">Assumed to be non-null.</param>
        /// <param name="elucidation">Extra text that don't want to add to names.</param>
        public void AddResult(IScalarResult result, string elucidation)
        {
            // Subscribes OnResultChanged to the result itself (no event name given) and
            // OnUnitsChanged to BaseUnitsChanged, so the item's text follows both.
            helper.Add(result, this.OnResultChanged, false);
            helper.Add(result, "BaseUnitsChanged", this.OnUnitsChanged, false);
            ListViewItem item = new ListViewItem();
            item.Tag = new ScalarResultItem(result, redactor, elucidation);
            // The text is computed immediately, so the item shows its current value before any
            // change event arrives.
            item.Text = item.Tag.ToString();
            Items.Add(item);
        }

        /// <summary>
        /// Add a result to the list and track it for changes on Value.
        /// </summary>
        /// <param name="result">Assumed to be non-null.</param>
        public void AddResult(IScalarResult result)
        {
            AddResult(result, null);
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);

            // BeginInvoke requires a window handle, so the resize is skipped until the handle
            // exists. It is queued rather than done inline, which runs it after the current size
            // change is handled.
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(m_setColumWidthDelegate);
            }
        }

        void SetColumnWidth()
        {
            if (this.Columns.Count > 0)
            {
                ColumnHeader c = this.Columns[0];

                // The width is written only when it differs, avoiding a redundant column resize.
                if (c.Width != this.ClientSize.Width)
                {
                    c.Width = this.ClientSize.Width;
                }
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The helper, synchronizer and redactor are disposed only on an explicit dispose, not
            // from the finalizer path.
            if (disposing)
            {
                synchronizer.Dispose();
                helper.Dispose();
                redactor.Dispose();
            }
        }

        void OnResultsChanged (object sender, EventArgs e)
        {
            m_resultsChanged = true;
            RefreshItems();
        }

        void OnResultChanged(object sender, EventArgs e)
        {
            IResult result = sender as IResult;

            // Failed and NotSuitable updates never trigger a refresh. A good update refreshes only
            // once after each collection change, then the flag stops further refreshes.
            if (result != null && result.Status != ResultStatus.Failed && result.Status != ResultStatus.NotSuitable)
            {
                if (m_resultsChanged)
                {
                    m_resultsChanged = false;
                    RefreshItems();
                }
            }
        }

        void OnUnitsChanged(object sender, EventArgs e)
        {
            RefreshItems();
        }

        void RefreshItems()
        {
            for (int i = 0; i < Items.Count; ++i)
            {
                // Each item's Tag rebuilds its text from the result's current strings and the
                // redactor's current state.
                Items[i].Text = Items[i].Tag.ToString();
            }
        }

        void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            RefreshItems();
        }
    }
}
