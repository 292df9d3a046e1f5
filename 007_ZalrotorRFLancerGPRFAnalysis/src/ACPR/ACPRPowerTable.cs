/*
 * Shows a table with one row per adjacent-channel pair: the pair name, its frequency offset, and
 * the measured power of the lower and upper channel of that pair. Setting Parameters subscribes to
 * changes of the channel collection, and each change rebuilds the rows. Setting
 * ResultsToSynchronize subscribes to result updates, which only rewrite the power cells, and to
 * security-level changes, which rebuild everything. Rows come from the upper channels only, so
 * each power is placed by a pair index parsed from its channel name. Results must be set before
 * any power appears.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public class ACPRPowerTable : DoubleBufferedListView
    {
        #region Fields

        private ResultsConsumerSynchronization synchronizer = new ResultsConsumerSynchronization();
        private IACPRParameters parameters;
        private IACPRResults results;
        /// <summary>
        /// Holds the ISDB event subscriptions made in the Parameters and ResultsToSynchronize
        /// setters; Initialize is called after each batch of additions.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper ();
        /// <summary>
        /// Masks the displayed offsets and powers according to the current security level; a change
        /// of level triggers a full rebuild.
        /// </summary>
        private Redactor redactor = new Redactor();

        #endregion


        /// <summary>
        /// The synchronizer, subscription helper and redactor are released only on explicit
        /// disposal, before the list view itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                synchronizer.Dispose();
                helper.Dispose();
                redactor.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Parameters
        public IACPRParameters Parameters
        {
            set
            {
                parameters = value;
                // All three collection events (child added, removed or changed) lead to the same
                // full rebuild of the rows.
                helper.Add (parameters.ChannelParametersCollection, "ChildAdded", ChannelsChanged, true);
                helper.Add (parameters.ChannelParametersCollection, "ChildRemoved", ChannelsChanged, true);
                helper.Add (parameters.ChannelParametersCollection, "ChildChanged", ChannelsChanged, true);
                helper.Initialize ();
            }

        }

        private void ChannelsChanged(object sender, EventArgs e)
        {
            UpdateChannels();
        }

        private void UpdateChannels ()
        {
            // Without parameters this returns before Items.Clear, so the current rows stay as they
            // are.
            if (parameters == null)
            {
                return;
            }

            // Clear the items
            Items.Clear ();
            // The channel collection is read, and the power update below runs, inside one ISDB
            // transaction.
            using (ITransaction trans = RSASystem.System.ISDB.BeginTransaction())
            {
                // Get the channel parameters
                IACPRChannelParameters[] channels = parameters.ChannelParametersCollection.ChannelParameters;

                foreach (IACPRChannelParameters channel in channels)
                {
                    // Only upper channels create rows, one per pair; lower channels are written
                    // into these rows later. The power columns start as "0" until UpdateResults
                    // overwrites them.
                    if (IsUpperAdjacent(channel))
                    {
                        string adjacentChannelPairIndex = GetPairName(channel);
                        string adjacentChannelOffset = GetPairOffset(channel);
                        string[] adjacentChannelEntry = new string[] { adjacentChannelPairIndex, redactor.RedactString(adjacentChannelOffset), "0", "0" };
                        ListViewItem item = new ListViewItem(adjacentChannelEntry);
                        Items.Add(item);
                    }
                }
                UpdateResults ();
            }
        }
        #endregion

        #region Results
        public IACPRResults Results
        {
            set
            {
                results = value;
            }
        }

        public IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                synchronizer.ResultsToSynchronize = value;
                helper.Add(value, "ResultsChanged", OnResultsChanged, true);
                helper.Add (redactor, "SecurityLevelChanged", redactor_SecurityLevelChanged, true);
                helper.Initialize();
            }
        }

        private void OnResultsChanged(object sender, EventArgs e)
        {

            UpdateResults();
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            UpdateChannels();
        }

        private void UpdateResults()
        {
            if (parameters == null || results == null)
            {
                return;
            }

            using (ITransaction trans = RSASystem.System.ISDB.BeginTransaction())
            {
                // Get the channel parameters
                IACPRChannelParameters[] channels = parameters.ChannelParametersCollection.ChannelParameters;

                foreach (IACPRChannelParameters channel in channels)
                {
                    IScalarResult pwr = results.GetChannelPower(channel.Name);

                    // Get the pair index
                    int ipairIndex = GetPairIndex(channel);

                    // A channel whose name starts with neither 'L' nor 'U' gets index -1 and is
                    // skipped. Any exception while reaching the row or its sub item is swallowed,
                    // so the remaining channels are still filled.
                    if (ipairIndex >= 0 && ipairIndex <= Items.Count)
                    {
                        // Add the Channel Power value as a sub item to the list control
                        try
                        {
                            ListViewItem.ListViewSubItem elowPwr = null;

                            if (IsLowerAdjacent(channel))
                            {
                                // Lower-channel power goes to column 2 and upper-channel power to
                                // column 3 of the same pair row; a null result shows "N/A".
                                elowPwr = Items[ipairIndex++].SubItems[2];
                            }
                            else if (IsUpperAdjacent(channel))
                            {
                                elowPwr = Items[ipairIndex++].SubItems[3];
                            }

                            if (elowPwr != null)
                            {
                                if (pwr == null)
                                    elowPwr.Text = "N/A";
                                else
                                    elowPwr.Text = redactor.RedactString(pwr.ToString());
                            }
                        }
                        catch (Exception)
                        {
                            //Do not do anything, something is wrong with list otherwise
                        }
                    }
                }
            }
        }

        #endregion

        #region Names
        private bool IsLowerAdjacent(IACPRChannelParameters channel)
        {
            if (channel.Name[0] == 'L')
                return true;

            return false;
        }

        private bool IsUpperAdjacent(IACPRChannelParameters channel)
        {
            if (channel.Name[0] == 'U')
                return true;

            return false;
        }

        private string GetPairName(IACPRChannelParameters channel)
        {
            // Drops only the leading 'L' or 'U', so a name such as "UA2" gives the pair name "A2".
            return channel.Name.Substring(1, channel.Name.Length - 1);
        }

        private string GetPairOffset (IACPRChannelParameters channel)
        {
            return channel.FrequencyOffset.ToString();
        }

        private int GetPairIndex(IACPRChannelParameters channel)
        {
            string channelName = channel.Name;

            if (!IsUpperAdjacent(channel) && !IsLowerAdjacent(channel))
            {
                return -1;
            }

            // Parses everything after the first two characters as a one-based pair number, so
            // "UA2" and "LA2" both map to row 1. A name shorter than three characters, or one with
            // a non-numeric tail, makes int.Parse throw.
            string index = channelName.Substring(2, channelName.Length - 2);
            return int.Parse(index) - 1;
        }
        #endregion
    }
}
