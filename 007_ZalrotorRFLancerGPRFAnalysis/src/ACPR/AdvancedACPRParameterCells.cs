/*
 * Keeps the parameter cells for an advanced ACPR setup: a row of evenly spaced main channels plus
 * pairs of adjacent channels, all held in an instrument state database. CreateChildren builds the
 * cells and sets their update functions. A change to the main count or to the adjacent collection
 * makes UpdateChannels rebuild channelParameters in the order lower adjacents, mains, upper
 * adjacents, and keep the new mains in the mains array. Edits to main bandwidth, spacing or
 * inactive flags then write into those stored mains without a rebuild. Each adjacent pair gets its
 * own bandwidth link, kept in a dictionary so it can be removed when the pair is deleted. The
 * mains array stays null until the first rebuild, and the methods that read it return early until
 * then.
 */
using System;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
  public class AdvancedACPRParameterCells : ACPRParameterCells, IAdvancedACPRParameters
  {
    #region Private Member Variables

    /// <summary>
    /// Number of main channels, whole numbers from 1 to 99; a change to it runs UpdateChannels.
    /// </summary>
    NumericCell mainCount;
    NumericCell mainBandwidth;
    NumericCell mainSpacing;
    /// <summary>
    /// One short per main channel; a nonzero entry marks that main inactive.
    /// </summary>
    ShortArrayCell inactiveMains;
    /// <summary>
    /// Mains made by the last rebuild of UpdateChannels; null until that first runs past its early
    /// return.
    /// </summary>
    ACPRChannelParameterCells[] mains;

    /// <summary>
    /// Ties mainBandwidth to availableBW with TrackWhat.Maximum, like the per-pair links made for
    /// adjacents.
    /// </summary>
    LinkCell bwLinkMain;

    ACPRChannelParametersCollectionCell adjacents;
    /// <summary>
    /// Maps each adjacent channel cell to the LinkCell made for it in AddAdjacentPair, so
    /// DeleteAdjacentPair can find and remove that child.
    /// </summary>
    ListDictionary bwLinksAdjacents = new ListDictionary();
    /// <summary>
    /// Depends on adjacents and on each configured adjacent's frequency offset; its update only
    /// renames the adjacent channels.
    /// </summary>
    BooleanCell anyAdjacentChanged;
    
    #endregion
    
    public AdvancedACPRParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
      : base(db,name,analysis)
    {}

    #region Explicit IAdvancedACPRParameters Interface Implementation
    
    INumericParameter IAdvancedACPRParameters.MainCount
    {
      get
      {
        return mainCount;
      }
    }

    INumericParameter IAdvancedACPRParameters.MainBandwidth
    {
      get
      {
        return mainBandwidth;
      }
    }

    INumericParameter IAdvancedACPRParameters.MainSpacing
    {
      get
      {
        return mainSpacing;
      }
    }

    IArrayParameter<short> IAdvancedACPRParameters.InactiveMains
    {
      get
      {
        return inactiveMains;
      }
    }

    /// <summary>
    /// Returns two empty strings while no mains exist; otherwise reads the name and offset of the
    /// main at index inside a transaction.
    /// </summary>
    void IAdvancedACPRParameters.GetMainChannelDescription(int index, out string name, out string offset)
    {
      name = "";
      offset = "";

      if (mains == null)
      {
        return;
      }

      IACPRChannelParameters channel;

      using (ITransaction trans = ISDB.BeginTransaction())
      {
        channel = mains[index];

        name = channel.Name;
        offset = channel.FrequencyOffset.ToString();
      }
    }

    IACPRChannelParametersCollection IAdvancedACPRParameters.AdjacentPairs
    {
      get
      {
        return adjacents;
      }
    }

    /// <summary>
    /// The offset is one-sided: UpdateChannels later turns each stored channel into a lower channel
    /// at minus the offset and an upper channel at plus the offset.
    /// </summary>
    string IAdvancedACPRParameters.AddAdjacentPair(double offset, double bw)
    {
      string name = null;
      using (ITransaction trans = ISDB.BeginTransaction())
      {
        // The cell name gets a new Guid so repeated pairs never clash; the shown name is the one
        // AddChannel returns.
        ACPRChannelParameterCells adjChannel = new ACPRChannelParameterCells(ISDB, "A-" + Guid.NewGuid(), true);
        adjChannel.FrequencyOffset.Value = offset;
        adjChannel.Bandwidth.Value = bw;
        adjChannel.Inactive.Value = true;
        adjChannel.MainChannel.Value = false;
        
        // Makes anyAdjacentChanged depend on the new channel's offset, so later offset edits
        // rename the adjacents.
        ConfigureNewChannel(adjChannel);

        name = adjacents.AddChannel(adjChannel, false);

        // setup a link to always track the single bw 
        LinkCell bwLink = new LinkCell(ISDB, "bwLink-" + Guid.NewGuid(), adjChannel.Bandwidth,
          availableBW, LinkCell.TrackWhat.Maximum);

        // Keyed by the channel cell so DeleteAdjacentPair can find this link again.
        bwLinksAdjacents.Add(adjChannel, bwLink);
        AddChild(bwLink);
      }
      return name;
    }

    /// <summary>
    /// A name that is not found does nothing; otherwise the channel, its link child and its
    /// dictionary entry are all removed.
    /// </summary>
    void IAdvancedACPRParameters.DeleteAdjacentPair(string name)
    {
      ACPRChannelParameterCells adjChannel = adjacents.FindByName(name);
      if(adjChannel != null)
      {
        adjacents.RemoveChannel(adjChannel);
        Cell bwLink = bwLinksAdjacents[adjChannel] as Cell;
        if(bwLink != null)
          RemoveChild(bwLink);
        bwLinksAdjacents.Remove(adjChannel);
      }
    }

    IACPRChannelParameters IAdvancedACPRParameters.FindAdjacentPair(string name)
    {
      Cell cell = adjacents.FindByName(name);
      return cell as IACPRChannelParameters;
    }
    

    #endregion

    #region Public Methods


    /// <summary>
    /// Needs anyAdjacentChanged, so it only works after CreateChildren has run; a null channel is
    /// ignored.
    /// </summary>
    public void ConfigureNewChannel(ACPRChannelParameterCells channel)
    {
      if (channel == null)
      {
        return;
      }
      anyAdjacentChanged.MakeDependentOn(channel.FrequencyOffset);
    }


    /// <summary>
    /// Order matters here: mainBandwidth is made before mainSpacing, which uses it as its
    /// proportion cell, and adjacents before anyAdjacentChanged, which depends on it.
    /// </summary>
    public override void CreateChildren()
    {
      base.CreateChildren();
      


      mainCount = new NumericCell(ISDB,"mainCount", 1m, 1m);
      mainCount.IntegerMode = true;
      mainCount.SetRange(1.0, 99.0);
      mainCount.MakeDependentOn(mainCount);
      // Shares UpdateChannels with adjacents, so both a count change and an adjacent add or remove
      // lead to a rebuild.
      mainCount.UpdateFunction = UpdateChannels;
      mainCount.Sensitive = false;
      AddChild(mainCount);

      // Main Bandwidth
      mainBandwidth = new NumericCell(ISDB, "mainBandwidth",
                           3840000m,
                           3840000m, 0);
      mainBandwidth.InitRange(1m, 
        decimal.MaxValue);
      mainBandwidth.SetDisplayAttributes(new DisplayAttributes("BW", "Channel Bandwidth", 
       UnitsType.Hz, MetricPrefix.M, RoundMode.Significant, 3));
      mainBandwidth.SetIncrementPolicy(IncrementPolicySet.BackEnd, IncrPolicy.AsRange);
      // Back-end steps use proportion 0.1 and front-end steps 0.01 under the AsRange policy;
      // mainSpacing repeats the same settings.
      mainBandwidth.SetIncrementProportion(IncrementPolicySet.BackEnd, 0.1);
      mainBandwidth.SetIncrementPolicy(IncrementPolicySet.FrontEnd, IncrPolicy.AsRange);
      mainBandwidth.SetIncrementProportion(IncrementPolicySet.FrontEnd, 0.01);
      mainBandwidth.MakeDependentOn(mainBandwidth);
      mainBandwidth.UpdateFunction = UpdateMainBandwidth;
      AddChild(mainBandwidth);
      bwLinkMain = new LinkCell(ISDB, "bwLink", mainBandwidth,
        availableBW, LinkCell.TrackWhat.Maximum);
      AddChild(bwLinkMain);

      mainSpacing = new NumericCell(ISDB, "mainSpacing", 
        5000000m, 
        5000000m, 0);
      mainSpacing.SetDisplayAttributes(new DisplayAttributes("Spacing", "Channel Spacing", 
        UnitsType.Hz, MetricPrefix.M, RoundMode.Significant, 3));
      // Spacing increments are scaled from the mainBandwidth cell, not from its own value.
      mainSpacing.ProportionIncrementCell = mainBandwidth;
      mainSpacing.InitRange(1m, 1000000000m);
      mainSpacing.SetIncrementPolicy(IncrementPolicySet.BackEnd, IncrPolicy.AsRange);
      mainSpacing.SetIncrementProportion(IncrementPolicySet.BackEnd, 0.1);
      mainSpacing.SetIncrementPolicy(IncrementPolicySet.FrontEnd, IncrPolicy.AsRange);
      mainSpacing.SetIncrementProportion(IncrementPolicySet.FrontEnd, 0.01);
      mainSpacing.MakeDependentOn(mainSpacing);
      mainSpacing.UpdateFunction = UpdateMainSpacing;
      AddChild(mainSpacing);

      ShortArray iar = new ShortArray();
      inactiveMains = new ShortArrayCell(ISDB, "inactiveMains", iar, iar);
      inactiveMains.MakeDependentOn(inactiveMains);
      inactiveMains.UpdateFunction = UpdateInactiveMains;
      AddChild(inactiveMains);

      adjacents = new ACPRChannelParametersCollectionCell(ISDB, "adjChannels", "A", this);
      adjacents.MakeDependentOn(adjacents);
      adjacents.Touchable = false;
      // Same update as mainCount; adding, removing or changing an adjacent element triggers the
      // rebuild.
      adjacents.UpdateFunction = UpdateChannels;
      AddChild(adjacents);

      anyAdjacentChanged = new BooleanCell(ISDB, "anyAdj", false,false);
      anyAdjacentChanged.UpdateFunction = UpdateAdjacents;
      anyAdjacentChanged.MakeDependentOn(adjacents);
      AddChild(anyAdjacentChanged);

      // make sure this one is in the saveInCompareMask
      referenceChannel.SaveSubsetMembership |= SaveSubset.SaveInCompare;
    }

    #region IDefaultable implementation

    public override void MakeDefaultCurrent()
    {

      // The earlier flag is saved and restored in finally, so a caller that had already suspended
      // resolution keeps that state even if a step throws.
      bool wasSuspended = ISDB.SuspendConstraintResolution;
      try
      {
        ISDB.SuspendConstraintResolution = true;
        base.MakeDefaultCurrent();
        mainCount.Value = 4;
        mainBandwidth.Value = 3.84E6;
        mainSpacing.Value = 5E6;

        // Cleared first so the two pairs added below are the only adjacents after a reset to
        // defaults.
        adjacents.RemoveAllChannels();

        IAdvancedACPRParameters ap = this;
        // Offsets come to 12.5 MHz here and 17.5 MHz below, each 3.84 MHz wide; each one becomes a
        // lower and an upper channel.
        ap.AddAdjacentPair(2.5E7/2.0, 3.84E6);
        ap.AddAdjacentPair(3.5E7/2.0,3.84E6);
      }
      finally
      {
        ISDB.SuspendConstraintResolution = wasSuspended;
      }
    }
    #endregion
    #endregion

    #region Private Methods

    /// <summary>
    /// Writes the current bandwidth into the first mainCount mains, then touches channelParameters
    /// so dependents update.
    /// </summary>
    private void UpdateMainBandwidth(Cell _this)
    {
      if (mains == null) return;
      int cnt = (int)Math.Round(mainCount.Value);
      double bw = mainBandwidth.Value;
      for (int i = 0; i < cnt; i++)
      {
        ACPRChannelParameterCells channel = mains[i];
        channel.Bandwidth.Value = bw;
      }
      channelParameters.Touch();
    }

    private void UpdateMainSpacing(Cell _this)
    {
      if (mains == null)
      {
        return;
      }

      int count = (int)Math.Round(mainCount.Value);
      double spacing = mainSpacing.Value;
      // Centers the mains on zero: count 4 and spacing 5 MHz give firstoffset 7.5 MHz and offsets
      // -7.5, -2.5, 2.5 and 7.5 MHz.
      double firstoffset = ((double)(count - 1) / 2.0) * spacing;

      for (int i = 0; i < count; i++)
      {
        ACPRChannelParameterCells mainChannel = mains[i];
        mainChannel.FrequencyOffset.Value = ((double)i * spacing) - firstoffset;
      }
      channelParameters.Touch();
    }

    private void UpdateInactiveMains(Cell _this)
    {
      // Returns while the flag array and mains differ in length, as when a count change has not
      // yet been rebuilt.
      if (mains == null || mains.Length != inactiveMains.Count)
      {
        return;
      }

      int cnt = (int)Math.Round(mainCount.Value);
      for (int i = 0; i < cnt; i++)
      {
        ACPRChannelParameterCells channel = mains[i];
        channel.Inactive.Value = (inactiveMains[i] != 0);
      }

      channelParameters.Touch();
    }


    /// <summary>
    /// Only renames the adjacent channels; it does not rebuild channelParameters.
    /// </summary>
    public void UpdateAdjacents(Cell _cell)
    {
      adjacents.AssignChannelNames();
    }

    private void UpdateChannels(Cell _this)
    {
      // On a count change, a reference channel value above the new count is set back to 0.
      if (ISDB.CellChangeReasonIncludes(mainCount, ChangeReason.EnumerationChange))
      {
        if (referenceChannel.Value > mainCount.Value)
        {
          referenceChannel.Value = 0;
        }
      }
      // Any other trigger, such as a plain touch, leaves the channel list as it is.
      if (!ISDB.CellChangeReasonIncludes(mainCount, ChangeReason.EnumerationChange) &&
         !ISDB.CellChangeReasonIncludes(adjacents, ChangeReason.ElementChange | ChangeReason.ElementAdd | ChangeReason.ElementRemove))
      {
        return;
      }
      channelParameters.RemoveAllChannels();
      IACPRChannelParameters[] instances = channelParameters.ChannelParameters;
      int count = (int)Math.Round(mainCount.Value);

      IACPRChannelParameters[] source = adjacents.ChannelParameters;
      int sourceCount = source.Length;

      //First, create the lower adjacent channels.
      for (int i = sourceCount - 1;	i >= 0; i--)
      {
        string name = "LA" + (i + 1).ToString();
        IACPRChannelParameters sourcechannel = source[i];
        double offset = sourcechannel.FrequencyOffset.Value;
        double bw = sourcechannel.Bandwidth.Value;
        channelParameters.AddChannel(CreateChannel(name, 0 - offset, bw, true), true);
      }

      // reset inactive parameters to known values if channelCount has changed
      if (inactiveMains.Count != mainCount.Value)
      {
        short[] memberInact = new short[count];

        // first fill in with known values
        for (int i = 0; i < count; i++)
        {
          memberInact[i] = 0;
        }
        inactiveMains.SetValue(memberInact);
      }

      // now, create the main channels.
      double bw2 = mainBandwidth.Value;
      double space = mainSpacing.Value;
      // Same centering as UpdateMainSpacing, so rebuilt mains sit where spacing updates would
      // place them.
      double offset2 = ((double)(count - 1) / 2.0) * space;

      mains = new ACPRChannelParameterCells[count];
      for (int i = 0; i < count; i++)
      {
        string name = "M" + (i + 1).ToString();
        // Reads inactiveMains after the resize above, so it has at least count entries.
        bool inactive = (inactiveMains[i] != 0);
        double offset = ((double)i * space) - offset2;
        mains[i] = CreateChannel(name,offset,bw2,inactive);
        // Marks the channel as a main, unlike the adjacents built around it.
        mains[i].MainChannel.Value = true;
        channelParameters.AddChannel(mains[i], true);
      }

      // now, create the upper adjacent channels.
      for (int i = 0; i < sourceCount; i++)
      {
        string name = "UA" + (i + 1).ToString();
        IACPRChannelParameters sourcechannel = source[i];
        double offset = sourcechannel.FrequencyOffset.Value;
        double bw = sourcechannel.Bandwidth.Value;
        // Upper adjacents use the stored offset as is, named UA1, UA2 and so on, all inactive.
        channelParameters.AddChannel(CreateChannel(name, offset, bw,true), true);
      }
      // Sorted after all three groups have been added.
      channelParameters.Sort();

      // add refChannel cell/propagate update
      channelParameters.Touch();
      
    }

    /// <summary>
    /// Each call makes a new cell with a Guid-based cell name; the name argument sets only the
    /// shown Name.
    /// </summary>
    private ACPRChannelParameterCells CreateChannel(string name, double offset, double bandwidth, 
      bool inactive)
    {
      ACPRChannelParameterCells adjChannel = new ACPRChannelParameterCells(ISDB, "channel-" + Guid.NewGuid(),
        false);
      adjChannel.Name = name;
      adjChannel.FrequencyOffset.Value = offset;
      adjChannel.Bandwidth.Value = bandwidth;
      adjChannel.Inactive.Value = inactive;

      return adjChannel;
    }
    #endregion

  }
}
