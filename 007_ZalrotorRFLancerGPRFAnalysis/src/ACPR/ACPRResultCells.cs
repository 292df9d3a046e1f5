/*
 * Holds the results of an ACPR analysis: a reference power, a spectrum waveform, an actual RBW
 * value, and a composite cell with one power child per configured channel. A static constructor
 * builds a single limit-information entry, which both the spectrum cell and the ResultsInfo
 * property use. The instance constructor stores the parameter cells before calling Initialize,
 * which skips base initialization when they are null. CreateDependencies ties the channel
 * composite to the channel collection and the reference channel, whose changes drive
 * UpdateChannels to rebuild the per-channel cells.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Results for ACPR
    /// </summary>
    public class ACPRResultCells : ResultCellsBase, IACPRResults
    {
        /// <summary>
        /// Index of the only entry in s_resultInfos; it is used both to fill that array and to pick
        /// the entry passed to the spectrum cell.
        /// </summary>
        private static int Trace1Index = 0;
        private static ResultLimitInformation[] s_resultInfos;
		
        private ACPRParameterCells paramCells;
        private ScalarResultCell referencePower;
        private PowerWaveformCell spectrum;
        
        private CompositeCell channelPowers;
		private ScalarResultCell actualRbw;

        static ACPRResultCells()
        {
            string spectrumId = ACPRMeasurement.MeasId;

            // Exactly one entry, keyed by the measurement id and display name, with power shown in
            // dBm and no rounding.
            s_resultInfos = new ResultLimitInformation[1];
            DisplayAttributes resultDisplayInfo = new DisplayAttributes("Power", UnitsType.dBm, MetricPrefix.None, RoundMode.None, 0);
            s_resultInfos[Trace1Index] = new ResultLimitInformation(spectrumId, ACPRMeasurement.Information.DisplayName, Trace1Index, resultDisplayInfo);
        }

		internal ACPRResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, ACPRParameterCells paramCells)
            :base(db, name, analysis)
        {
            this.paramCells = paramCells;
            Initialize();
        }

        internal static ResultLimitInformation[] ResultsInfo
        {
            get
            {
                return s_resultInfos;
            }
        }

        /// <summary>
        /// Returns a channel power result for the specified channel
        /// </summary>
        /// <param name="name">The name of the channel</param>
        /// <returns>The power result for the specified channel</returns>
        public IScalarResult GetChannelPower(string name)
        {
            // Gives null when no child has that name or the child is not an IScalarResult;
            // UpdateChannels names each child after its channel.
            return channelPowers.FindChild(name) as IScalarResult;
        }


        /// <summary>
        /// The power of the reference channel
        /// </summary>
        public IScalarResult ReferencePower
        {
            get { return referencePower; }
        }

        /// <summary>
        /// The ACPR spectrum
        /// </summary>
		public IWaveformResult SpectrumTrace
        {
            get { return spectrum; }
        }

		public IScalarResult ActualResolutionBandwidth
		{
			get
			{
				return actualRbw;
			}
		}

        protected override void Initialize()
        {
            // CreateChildren and CreateDependencies dereference paramCells, so base initialization
            // is skipped when no parameter cells were supplied.
            if (paramCells != null) base.Initialize();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Created empty here; its children come only from UpdateChannels, which runs as this
            // cell's update function.
            channelPowers = new CompositeCell(ISDB, "channelPowers");
            channelPowers.UpdateFunction = new Cell.CellUpdateFunction(UpdateChannels);
            AddChild(channelPowers);

            referencePower = new PowerScalarResultCell(AnalysisParameters.PowerUnits, ISDB, "refPower", UnitsType.W);
            referencePower.SetDisplayAttributes("Reference Power");
            AddChild(referencePower);

            // X values are implicit and internally in Hz, shown with the mega prefix; Y values
            // convert through an amplitude converter with dBm as the base unit.
            ImplicitXWaveform implicitXWaveform = new ImplicitXWaveform(0, false);
            implicitXWaveform.InitializeDynamicYUnits(new AmplitudeConverter(), UnitsType.dBm);
            implicitXWaveform.XUnitsInternal = UnitsType.Hz;
            spectrum = new PowerWaveformCell(AnalysisParameters.PowerUnits, ISDB, "acpr", implicitXWaveform, MarkerX.Frequency, paramCells.SpectrumTrace, s_resultInfos[Trace1Index]);
            spectrum.SetXDisplayAttributes(new DisplayAttributes(string.Empty,
                UnitsType.Hz, MetricPrefix.M, RoundMode.None, 0));
            spectrum.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(spectrum);

            actualRbw = new ScalarResultCell(ISDB, "actualRBW");
            actualRbw.SetDisplayAttributes("Actual RBW");
            AddChild(actualRbw);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            channelPowers.MakeDependentOn(paramCells.ChannelParametersCollection);
            channelPowers.MakeDependentOn(paramCells.ReferenceChannel);
        }

        private void UpdateChannels(Cell cell)
        {
            // Rebuilds only when the collection's structure, a collection property or its data
            // changed, or the reference channel's data changed; any other update leaves the
            // existing children in place.
            if (ISDB.ParameterChangeReasonIncludes(paramCells.ChannelParametersCollection, ChangeReason.CollectionStructure | ChangeReason.CollectionPropertyChanged) ||
                ISDB.ParameterChangeReasonIncludes(paramCells.ChannelParametersCollection, ChangeReason.DataChanged) ||
                ISDB.ParameterChangeReasonIncludes(paramCells.ReferenceChannel, ChangeReason.DataChanged))
            {
                IACPRChannelParameters[] channels = paramCells.ChannelParametersCollection.ChannelParameters;
                // Every child is dropped and recreated, so cells returned earlier by
                // GetChannelPower are no longer children of the composite.
                channelPowers.RemoveAllChildren();

                IUnitsConverter converter = new PowerRatioConverter();
                ScalarResultCell channelResult = null;
                foreach (IACPRChannelParameters channel in channels)
                {
                    channelResult = null;
                    string fullPath = channel.Name + ": Power";
                    // The reference channel gets an absolute power cell in the analysis power
                    // units; every other channel gets a ratio in dB with two decimals. For a
                    // channel named "Adj1", the label is "Adj1: Power" in either case.
                    if (paramCells.IsReferenceChannel(channel))
                    {
                        channelResult = new PowerScalarResultCell(AnalysisParameters.PowerUnits, ISDB, channel.Name, UnitsType.W);
                        channelResult.SetDisplayAttributes(fullPath);
                    }
                    else
                    {
                        channelResult = new ScalarResultCell(ISDB, channel.Name);
                        channelResult.InitializeDynamicUnits(converter);
                        channelResult.SetDisplayAttributes(new DisplayAttributes(fullPath, UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 2));					
                    }
                    // Each newly built cell is marked invalid before it is added to the composite.
                    channelResult.Invalidate();
                    channelPowers.AddChild(channelResult);
                }
            }
        }
    }
}
