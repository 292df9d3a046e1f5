/*
 * Builds and maintains the list of ACPR measurement channels from three user cells: number of
 * offset pairs, channel bandwidth and channel spacing. Each cell's `UpdateFunction` calls one
 * Update method. A change to the pair count rebuilds the whole list as lower offsets, the main
 * channel, then upper offsets. Spacing and bandwidth changes rewrite the existing channels in
 * place. Every update ends with `channelParameters.Touch()` after the whole batch of edits.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    // Used to store the state of the ACPR configuration.
    public class BasicACPRParameterCells : ACPRParameterCells, IBasicACPRParameters
    {
        private NumericCell nPairs;
        private NumericCell bandwidth;
        private NumericCell spacing;
        private LinkCell bwLink;

        public BasicACPRParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis) : base(db, name, analysis)
        {
        }

        #region IBasicACPRParameters Members

        public INumericParameter NumberOfPairs
        {
            get { return nPairs; }
        }

        public INumericParameter ChannelSpacing
        {
            get { return spacing; }
        }

        public INumericParameter ChannelBandwidth
        {
            get { return bandwidth; }
        }

        #endregion

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Integer count from 0 to 50, default 1. With 0, only the main channel "M" is created.
            nPairs = new NumericCell(ISDB, "nPairs", 1, 1);
            nPairs.SetRange(0, 50);
            nPairs.IntegerMode = true;
            nPairs.MakeDependentOn(nPairs);
            nPairs.UpdateFunction = delegate(Cell _this) { UpdateNPairs(); };
            nPairs.Sensitive = false;
            AddChild(nPairs);

            // Default 3.84 MHz with a minimum of 1 Hz. Steps scale with the value, at 0.1 for the
            // active delta and 0.01 for resolution.
            bandwidth = new NumericCell(ISDB, "bandwidth", 3.84e6m, 3.84e6m);
            bandwidth.InitRange(1, decimal.MaxValue);
            bandwidth.SetDisplayAttributes(new DisplayAttributes("BW",
                "Channel Bandwidth",
                UnitsType.Hz, MetricPrefix.k, RoundMode.Decimal, 3));
            bandwidth.SetIncrementPolicy(IncrementPolicySet.ActiveDelta, IncrPolicy.Multiply);
            bandwidth.SetIncrementProportion(IncrementPolicySet.ActiveDelta, .1);
            bandwidth.SetIncrementPolicy(IncrementPolicySet.Resolution, IncrPolicy.Multiply);
            bandwidth.SetIncrementProportion(IncrementPolicySet.Resolution, .01);
            bandwidth.MakeDependentOn(bandwidth);
            bandwidth.UpdateFunction = delegate(Cell _this) { UpdateChannelBandwidth(); };
            AddChild(bandwidth);

            // The bandwidth cell's maximum follows availableBW's through this link.
            bwLink = new LinkCell(ISDB, "bwLink", bandwidth, availableBW, LinkCell.TrackWhat.Maximum);
            AddChild(bwLink);

            // Default 5 MHz, allowed from 1 Hz to 1 GHz.
            spacing = new NumericCell(ISDB, "spacing", 5.0e6m, 5.0e6m);
            spacing.InitRange(1, 1e9m);
            spacing.SetDisplayAttributes(new DisplayAttributes("Spacing",
                "Channel Spacing",
                UnitsType.Hz, MetricPrefix.k, RoundMode.Decimal, 3));
            // `ProportionIncrementCell` is set to the bandwidth cell.
            spacing.ProportionIncrementCell = bandwidth;
            spacing.SetIncrementPolicy(IncrementPolicySet.ActiveDelta, IncrPolicy.Multiply);
            spacing.SetIncrementProportion(IncrementPolicySet.ActiveDelta, .1);
            spacing.SetIncrementPolicy(IncrementPolicySet.Resolution, IncrPolicy.Multiply);
            spacing.SetIncrementProportion(IncrementPolicySet.Resolution, .01);
            spacing.MakeDependentOn(spacing);
            spacing.UpdateFunction = delegate(Cell _this) { UpdateChannelSpacing(); };
            AddChild(spacing);
        }

        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();
            // Touching `nPairs` after the base defaults are restored regenerates the channel list
            // from the default count, spacing and bandwidth.
            nPairs.Touch();
        }

        /// <summary>
        /// Rebuilds 2n+1 channels from scratch. Example: n=2 and spacing 5 MHz give LA2 at -10 MHz,
        /// LA1 at -5 MHz, M at 0, UA1 at +5 MHz and UA2 at +10 MHz, all with the current bandwidth.
        /// </summary>
        private void UpdateNPairs()
        {
            channelParameters.RemoveAllChannels();

            int n = (int)Math.Round(nPairs.Value);
            double spacing = this.spacing.Value;
            double bw = bandwidth.Value;

            /* Create the lower offset channels */
            for (int i = n; i > 0; i--)
                AddMeasurementChannel("LA" + i, -i * spacing, bw, false);

            /* Create the main channel */
            AddMeasurementChannel("M", 0, bw, true);

            /* Create the upper offset channels */
            for (int i = 1; i <= n; i++)
                AddMeasurementChannel("UA" + i, i * spacing, bw, false);

            channelParameters.Touch();
        }

        /// <summary>
        /// Relies on the LA…M…UA order built by `UpdateNPairs`. Example: n=1 sets index 0 to
        /// -spacing, skips index 1 (main) and sets index 2 to +spacing.
        /// </summary>
        private void UpdateChannelSpacing()
        {
            int n = (int)Math.Round(nPairs.Value);
            ACPRChannelParameterCells[] chans = channelParameters.ChannelsCells;
            // If the list does not hold exactly 1+2n channels, offsets are left untouched and no
            // `Touch` happens.
            if (chans.Length != (1 + 2 * n)) return;
            ACPRChannelParameterCells currentChannel = null;

            int i = 0;

            // The lower offset channels 
            for (int j = n; j > 0; j--)
            {
                currentChannel = chans[i++];
                currentChannel.FrequencyOffset.Value = -j * spacing.Value;
            }

            // The main channel
           i++;
          
            // The upper offset channels
            for (int j = 1; j <= n; j++)
            {
                currentChannel = chans[i++];
                currentChannel.FrequencyOffset.Value = j * spacing.Value;
            }

            channelParameters.Touch();
        }

        /// <summary>
        /// Copies the single bandwidth value onto every channel, the main channel included.
        /// </summary>
        private void UpdateChannelBandwidth()
        {
            ACPRChannelParameterCells[] chans = channelParameters.ChannelsCells;
            foreach (ACPRChannelParameterCells chan in chans)
            {
                chan.Bandwidth.Value = bandwidth.Value;
            }
            channelParameters.Touch();
        }

        /// <summary>
        /// Each channel gets a GUID-based cell name, so rebuilt channels never clash on cell names
        /// while display names like "LA1" repeat. Only the main channel is active.
        /// </summary>
        private void AddMeasurementChannel(string name, double offset, double bandwidth, bool main)
        {
            ACPRChannelParameterCells measChan = new ACPRChannelParameterCells(ISDB, "channel-" + Guid.NewGuid().ToString(), false);
            measChan.Name = name;
            measChan.FrequencyOffset.Value = offset;
            measChan.Bandwidth.Value = bandwidth;
            measChan.Inactive.Value = !main;
            measChan.MainChannel.Value = main;
            channelParameters.AddChannel(measChan, false);
        }
    }
}
