/*
 * Builds, owns and exposes the parameter cells for a general-purpose digital demodulation analysis
 * in the instrument state database. CreateChildren creates each cell with its defaults, ranges,
 * increments and update callback. CreateDependencies wires the dependency edges and registers the
 * cells whose changes count as settings changes. Update callbacks act only when a named dependee
 * changed value, which keeps derived cells such as auto states, frequency error and units in step.
 * Update caches bits and digits per symbol. Wireless standard presets come from an XML file in the
 * plugins directory: the names are read while the cells are built, and the values are pushed into
 * the cells by PresetWirelessStandard inside one implicit transaction.
 */
using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   public class GPDigitalDemodParameterCells : ParameterCellsBase, IGPDigitalDemodParameters
   {
      #region Declarations

      public EnumCell<GPPointsPerSymbol> PointsPerSymbol;
      public EnumCell<GPModulationType> ModType;
      public EnumCell<GPSymbolCoding> SymbolCoding;
      public ShortArrayCell SyncWord;
      public BooleanCell SyncWordEntry;
      public NumericCell ChannelizationFilterBW;
      public BooleanCell EnableChannelFilterBandwidth;
      
      public EnumCell<GPFilterType> MeasurementFilter;
      public EnumCell<GPFilterType> ReferenceFilter;
      public NumericCell FilterParameter;

      public NumericCell BurstThreshold;
      public EnumCell<GPBurstMode> BurstMode;

      public EnumCell<GPFrequencyErrorType> FreqErrorType;
      public NumericCell ManualFreqError;
      public NumericCell FreqError;

      public EnumCell<GPEVMNormalization> EVMNormalization;
      public BooleanCell EnableTraceAveraging;

      public StringArrayCell WirelessStandards;

      public EnumCell<GPSymbolReadout> SymReadout;

      public BooleanCell SwapIQ;

      /// <summary>
      /// Holds the PointsPerSymbol cell's range as created. UpdatePointsPerSymbol restores it
      /// whenever the modulation type changes value.
      /// </summary>
      private GPPointsPerSymbol[] m_fullRange;
      /// <summary>
      /// Holds the same entries as m_fullRange minus the first one, in the same order.
      /// </summary>
      private GPPointsPerSymbol[] m_restrictedRange;

      private TimeScaleCells m_timeCells;
      private NumericCell m_symbolRate;
      private EnumCell<AnalysisTimeUnits> m_timeUnits;
      private CellUnitsAdaptor m_analysisLengthRequested;
      private CellUnitsAdaptor m_analysisLengthActual;

      private NamedSetXMLFile m_file;
      private FieldInitializer m_wirelessFields;

      private GPDemodResultCells m_results;
      private ProcessedTraceCells m_processedTraceCells;

      /// <summary>
      /// Cached by Update only when ModType changes value. It stays at the int default of zero
      /// until that happens.
      /// </summary>
      private int bitsPerSymbol;
      /// <summary>
      /// Equals bitsPerSymbol for binary readout. For any other readout it is one digit per four
      /// bits, rounded up.
      /// </summary>
      private int digitsPerSymbol;

      /// <summary>
      /// Appended directly onto RSASystem.RSAPluginsDirectory in OpenWirelessStandardFile, with no
      /// separator inserted.
      /// </summary>
      private const string s_filename = "WirelessStandards.xml"; 

      #endregion

      #region Constructor
      /// <summary>
      /// The result cells are stored before base.Initialize because the Initialize override checks
      /// m_results, and CreateChildren reads m_results.SymbolOffset. If Initialize runs while
      /// m_results is still null, it skips base initialization, and the explicit call here performs
      /// it.
      /// </summary>
      public GPDigitalDemodParameterCells(Zalrotor.RF.RSA.Server.InstrumentStateDatabase ISDB, string name, Zalrotor.RF.RSA.Shared.IAnalysis analysis, GPDemodResultCells resultCells)
            : base (ISDB, name, analysis)
      {
          m_results = resultCells;

          base.Initialize();	
      }
      #endregion

      #region public overrides void CreateChildren()
      public override void CreateChildren()
      {
         base.CreateChildren();
         // Cast with as, yet AnalysisTiming is dereferenced below with no check. SystemParameters
         // must implement ILancerAnalysisParameters, or a NullReferenceException is thrown.
         ILancerAnalysisParameters standard = this.Analysis.SystemParameters as ILancerAnalysisParameters;

         m_symbolRate = new NumericCell(this.ISDB, "symRate", (decimal) 3840000, (decimal)3840000, 0);
         m_symbolRate.Minimum = 100;

         // Set cell increment policy
         m_symbolRate.InitIncrementPolicy(IncrementPolicySet.Keypad, IncrPolicy.Uniform);
         // Keypad and knob steps are set as proportions, 0.01 and 0.1, rather than as fixed sizes.
         m_symbolRate.InitIncrementProportion(IncrementPolicySet.Keypad, 0.01m);
         m_symbolRate.InitIncrementPolicy(IncrementPolicySet.Knob, IncrPolicy.Uniform);
         m_symbolRate.InitIncrementProportion(IncrementPolicySet.Knob, 0.1m);

         // setup display attributes
         m_symbolRate.SetDisplayAttributes(new DisplayAttributes("Symbol Rate", UnitsType.None, MetricPrefix.Auto));

         m_symbolRate.SaveSubsetMembership |= SaveSubset.UserSettings;

         AddChild(m_symbolRate);

         // Convert flags for the auto time unit adapters
         TimeUnitsConverter symbolsConverter = new TimeUnitsConverter(m_symbolRate, true);

         m_timeUnits = new EnumCell<AnalysisTimeUnits>(ISDB, "timeUnits", AnalysisTimeUnits.Symbols, AnalysisTimeUnits.Symbols);
         m_timeUnits.SetDisplayAttributes("Time Units");
         m_timeUnits.SaveSubsetMembership |= SaveSubset.UserSettings;
         AddChild(m_timeUnits);

         // The adaptor wraps the system's requested-length cell. It shares UpdateAnalysisLength
         // with the actual-length adaptor, which switches its base units when the time units
         // change.
         m_analysisLengthRequested = CreateUnitsAdaptor(standard.AnalysisTiming.LengthRequested, symbolsConverter);
         m_analysisLengthRequested.UpdateFunction = UpdateAnalysisLength;
         AddChild(m_analysisLengthRequested);

         m_analysisLengthActual = CreateUnitsAdaptor(standard.AnalysisTiming.LengthActual, symbolsConverter);
         m_analysisLengthActual.UpdateFunction = UpdateAnalysisLength;
         AddChild(m_analysisLengthActual);

         ModType = new EnumCell<GPModulationType>(ISDB, "modType", GPModulationType.BPSK, GPModulationType.BPSK);
         ModType.SetDisplayAttributes("Modulation Type");
         ModType.SaveSubsetMembership |= SaveSubset.UserSettings;
         AddChild(ModType);

         PointsPerSymbol = new EnumCell<GPPointsPerSymbol>(ISDB, "ptsPerSym", GPPointsPerSymbol.Four, GPPointsPerSymbol.Four);
         PointsPerSymbol.SetDisplayAttributes("Points Per Symbol");
         PointsPerSymbol.SaveSubsetMembership |= SaveSubset.UserSettings;
         PointsPerSymbol.UpdateFunction = this.UpdatePointsPerSymbol;
         // The dependency makes UpdatePointsPerSymbol run after modulation changes.
         PointsPerSymbol.MakeDependentOn(ModType);
         
         m_fullRange = PointsPerSymbol.Range;
         // One entry shorter than the full range. For example, a four-entry range gives three
         // entries, copied from indexes 1 to 3.
         m_restrictedRange = new GPPointsPerSymbol[m_fullRange.Length - 1];

         for (int i = 1; i < m_fullRange.Length; ++i)
         {
            m_restrictedRange[i - 1] = m_fullRange[i];
         }
         AddChild(PointsPerSymbol);

         SymbolCoding = new EnumCell<GPSymbolCoding>(ISDB, "symCod", GPSymbolCoding.None, GPSymbolCoding.None);
         SymbolCoding.SetDisplayAttributes("Symbol Coding");
         SymbolCoding.SaveSubsetMembership |= SaveSubset.UserSettings;
         AddChild(SymbolCoding);

         SyncWordEntry = new BooleanCell(ISDB, "syncEntry", false, false);
         SyncWordEntry.SetDisplayAttributes("Use Sync Word");
         AddChild(SyncWordEntry);

         // The same empty array instance is passed as both the initial value and the default.
         ShortArray sync = new ShortArray();
         SyncWord = new ShortArrayCell(ISDB, "sync", sync, sync);
         SyncWord.SetDisplayAttributes("Sync Word");
         SyncWord.SaveSubsetMembership |= SaveSubset.UserSettings;
         AddChild(SyncWord);

         EnableChannelFilterBandwidth = new BooleanCell(ISDB, "EnableChannelFilter", false, false);
         EnableChannelFilterBandwidth.SetDisplayAttributes("Use Channelization Filter");
         AddChild (EnableChannelFilterBandwidth);

         // The default, 1.05e8, is also the top of the range set below.
         // UpdateChannelizationFilterBW keeps Auto equal to the inverse of the enable flag, and
         // the cell depends on that flag.
         ChannelizationFilterBW = new NumericCell(ISDB, "chanFilt", (decimal)1.05e8, (decimal)1.05e8);
         ChannelizationFilterBW.InitializeAuto (false, false);
         ChannelizationFilterBW.SetDisplayAttributes(
            new DisplayAttributes(
            "Chan Filter BW", UnitsType.None,
            MetricPrefix.Auto, RoundMode.None, 0));
         ChannelizationFilterBW.InitRange(100, 1.05e8m);
         ChannelizationFilterBW.InitIncrementSize(IncrementPolicySet.Keypad, 100);
         ChannelizationFilterBW.InitIncrementSize(IncrementPolicySet.Knob, 100e3m);
         ChannelizationFilterBW.UpdateFunction = this.UpdateChannelizationFilterBW;
         ChannelizationFilterBW.MakeDependentOn(EnableChannelFilterBandwidth);
         AddChild (ChannelizationFilterBW);

         MeasurementFilter = new EnumCell<GPFilterType>(ISDB, "measFil", GPFilterType.Optimum, GPFilterType.Optimum);
         MeasurementFilter.SetDisplayAttributes("Meas Filter");
         MeasurementFilter.SaveSubsetMembership |= SaveSubset.UserSettings;
         AddChild(MeasurementFilter);

         ReferenceFilter = new EnumCell<GPFilterType>(ISDB, "refFil", GPFilterType.RaisedCosine, GPFilterType.RaisedCosine);
         ReferenceFilter.SetDisplayAttributes("Ref Filter");
         ReferenceFilter.SaveSubsetMembership |= SaveSubset.UserSettings;
         // The reference filter offers every GPFilterType except Optimum, while the measurement
         // filter keeps the full enum.
         ReferenceFilter.Range = CreateReferenceFilterRange();
         AddChild(ReferenceFilter);

         // Starts with Auto off. UpdateFilterParameter turns Auto on only when neither filter is a
         // raised-cosine or Optimum type.
         FilterParameter = new NumericCell(ISDB, "filtParam", (decimal)0.22, (decimal)0.22, 3);
         FilterParameter.InitializeAuto(false, false);
         DisplayAttributes displayAttrib = new DisplayAttributes("filtParam", "Filter Param", UnitsType.None, MetricPrefix.None, RoundMode.Fixed, -3);
         FilterParameter.SetDisplayAttributes(displayAttrib);
         FilterParameter.SaveSubsetMembership |= SaveSubset.UserSettings;
         FilterParameter.InitRange(0.001m, 1);
         FilterParameter.InitIncrementSize(IncrementPolicySet.Keypad, 0.01m);
         FilterParameter.InitIncrementSize(IncrementPolicySet.Knob, 0.1m);
         FilterParameter.UpdateFunction = this.UpdateFilterParameter;
         FilterParameter.MakeDependentOn(MeasurementFilter);
         FilterParameter.MakeDependentOn(ReferenceFilter);
         AddChild(FilterParameter);

         BurstMode = new EnumCell<GPBurstMode>(ISDB, "burstMode", GPBurstMode.On, GPBurstMode.On);
         BurstMode.SetDisplayAttributes("Burst Mode");
         BurstMode.SaveSubsetMembership |= SaveSubset.UserSettings;
         AddChild(BurstMode);

         // The range is -100 to -10, so the default of -20 sits near the top end.
         BurstThreshold = new NumericCell(ISDB, "burstTh", (decimal) -20, (decimal) -20);
         BurstThreshold.SetDisplayAttributes("burstTh", "Burst Threshold", UnitsType.dBm);
         BurstThreshold.SaveSubsetMembership |= SaveSubset.UserSettings;
         BurstThreshold.InitRange(-100, -10);
         BurstThreshold.InitIncrementSize(IncrementPolicySet.Keypad, 1);
         BurstThreshold.InitIncrementSize(IncrementPolicySet.Knob, 10);
         AddChild(BurstThreshold);

         FreqErrorType = new EnumCell<GPFrequencyErrorType>(ISDB, "fErrTyp", GPFrequencyErrorType.Auto, GPFrequencyErrorType.Auto);
         FreqErrorType.SetDisplayAttributes("Freq Offset Mode");
         FreqErrorType.SaveSubsetMembership |= SaveSubset.UserSettings;
         AddChild(FreqErrorType);

         // Starts in Auto, matching the Auto frequency error type default. It accepts values from
         // -50e3 to 50e3.
         ManualFreqError = new NumericCell(ISDB, "manFErr", (decimal) 0, (decimal) 0, 6);
         ManualFreqError.InitializeAuto(true, true);
         ManualFreqError.SetDisplayAttributes(new DisplayAttributes("manFErr", "Freq Offset", UnitsType.None, MetricPrefix.Auto, RoundMode.Significant, 4));
         ManualFreqError.SaveSubsetMembership |= SaveSubset.UserSettings;
         ManualFreqError.InitRange(-50e3m, 50e3m);
         ManualFreqError.InitIncrementSize(IncrementPolicySet.Keypad, 1);
         ManualFreqError.InitIncrementSize(IncrementPolicySet.Knob, 1e3m);
         ManualFreqError.UpdateFunction = UpdateManualFreqError;
         ManualFreqError.MakeDependentOn(FreqErrorType);
         AddChild(ManualFreqError);

         // Not saved, because its value is copied from ManualFreqError while in Manual mode rather
         // than set by the user.
         FreqError = new NumericCell(ISDB, "freqErr", (decimal) 0, (decimal) 0, 6);
         FreqError.Savable = false;
         FreqError.SetDisplayAttributes(new DisplayAttributes("freqErr", "Freq Error", UnitsType.None, MetricPrefix.Auto, RoundMode.Significant, 4));
         FreqError.UpdateFunction = UpdateFreqError;
         FreqError.MakeDependentOn(ManualFreqError);
         AddChild(FreqError);
         
         EVMNormalization = new EnumCell<GPEVMNormalization>(ISDB, "evmNorm", GPEVMNormalization.RMSSymbolMagnitude, GPEVMNormalization.RMSSymbolMagnitude);
         EVMNormalization.SetDisplayAttributes("EVM Normalize");
         EVMNormalization.SaveSubsetMembership |= SaveSubset.UserSettings;
         AddChild(EVMNormalization);

         EnableTraceAveraging = new BooleanCell(ISDB, "traceAvg", false, false);
         EnableTraceAveraging.SetDisplayAttributes("Trace Averaging");
         EnableTraceAveraging.SaveSubsetMembership |= SaveSubset.UserSettings;
         AddChild(EnableTraceAveraging);

         m_processedTraceCells = new ProcessedTraceCells(this.ISDB, "gpDemodTraceParams", "gpDemodUnused", TraceSelection.Trace1, null, null, true, true);
         // Clears the UserSettings flag so this group is left out of that save subset, unlike most
         // cells here.
         m_processedTraceCells.SaveSubsetMembership &= ~SaveSubset.UserSettings;
         AddChild(m_processedTraceCells);

         // Read once while the cells are created. If the file cannot be read, the list is empty
         // and an error is fired.
         RSAArray<string> standards = GetWirelessStandards();
         WirelessStandards = new StringArrayCell(ISDB, "stds", standards, standards);
         WirelessStandards.ReadOnly = true;
         WirelessStandards.Savable = false;
         WirelessStandards.Touchable = false;
         WirelessStandards.Defaultable = false;
         AddChild(WirelessStandards);

         SymReadout = new EnumCell<GPSymbolReadout>(this.ISDB, "symReadout", GPSymbolReadout.Binary, GPSymbolReadout.Binary);
         SymReadout.SetDisplayAttributes("Radix");
         SymReadout.SaveSubsetMembership |= SaveSubset.UserSettings;
         AddChild(SymReadout);
         
         // Time scaling cells
         m_timeCells = new TimeScaleCells(this.ISDB, "gpddTime", this.m_timeUnits,
            standard.AnalysisTiming.LengthRequested, standard.AnalysisTiming.Offset,
            this.m_symbolRate, m_results.SymbolOffset, 9);
         m_timeCells.UpdateFunction = UpdateTimeScale;
         AddChild(m_timeCells);

         SwapIQ = new BooleanCell(ISDB, "swapIQ", false, false);
         SwapIQ.SetDisplayAttributes("Swap IQ");
         SwapIQ.SaveSubsetMembership |= SaveSubset.UserSettings;
         this.AddChild(SwapIQ);
      }
      #endregion

      #region public override void CreateDependencies(
      public override void CreateDependencies()
      {
         base.CreateDependencies();

         // Time Analysis length cells
         m_analysisLengthRequested.MakeDependentOn(m_timeUnits);
         m_analysisLengthRequested.AddConverterDependee(m_symbolRate);

         m_analysisLengthActual.MakeDependentOn(m_timeUnits);
         m_analysisLengthActual.AddConverterDependee(m_symbolRate);

         // Time trace depends on actual length and time units and rate, etc.
         m_timeCells.MakeDependentOn(AnalysisParameters.AnalysisTiming.LengthActual);
         m_timeCells.MakeDependentOn(AnalysisParameters.AnalysisTiming.Offset);

         // Registers each parameter whose change is reported as an analysis settings change.
         base.AddParameterForSettingsChange(AnalysisParameters.MeasurementFrequency);
         base.AddParameterForSettingsChange(this.SymbolRate);
         base.AddParameterForSettingsChange(AnalysisParameters.DumpParametersAndData);
         
         base.AddParameterForSettingsChange(this.EnableTraceAveraging);
         
         base.AddParameterForSettingsChange(this.FilterParameter);
         base.AddParameterForSettingsChange(this.ModType);
         base.AddParameterForSettingsChange(this.MeasurementFilter);
         base.AddParameterForSettingsChange(this.ReferenceFilter);

         base.AddParameterForSettingsChange(this.SwapIQ);
         
         base.AddParameterForSettingsChange(this.EnableChannelFilterBandwidth);
         base.AddParameterForSettingsChange(this.ChannelizationFilterBW);

         // Makes this object depend on the readout and modulation cells, so Update can see their
         // value changes and refresh the cached bit and digit counts.
         MakeDependentOn(SymReadout);
         MakeDependentOn(ModType);
      }
      #endregion

      /// <summary>
      /// m_file must exist before GetWirelessStandards runs during cell creation. The guard skips
      /// base initialization while m_results is still unset.
      /// </summary>
      protected override void Initialize()
      {
         m_file = new NamedSetXMLFile();
         m_file.DocumentName = "WirelessStandards";
         m_file.DocumentVersion = "1.0";
         if( m_results != null)
             base.Initialize();
      }

      #region IGPDigitalDemodParameters Members

      /// <summary>
      /// Explicit interface members return the public cell fields as interface types. Some members
      /// are public properties instead because their names differ from the fields.
      /// </summary>
      IEnumParameter<GPPointsPerSymbol> IGPDigitalDemodParameters.PointsPerSymbol
      {
         get { return PointsPerSymbol; }
      }

      public IEnumParameter<GPModulationType> ModulationType
      {
          get { return ModType; }
      }

      IEnumParameter<GPSymbolCoding> IGPDigitalDemodParameters.SymbolCoding
      {
         get { return SymbolCoding; }
      }

      IArrayParameter<short> IGPDigitalDemodParameters.SyncWord
      {
         get { return SyncWord; }
      }

      IBooleanParameter IGPDigitalDemodParameters.SyncWordEntry
      {
         get { return SyncWordEntry; }
      }

      public INumericParameter ChannelizationFilterBandwidth
      {
         get { return this.ChannelizationFilterBW; }
      }

      IBooleanParameter IGPDigitalDemodParameters.EnableChannelFilterBandwidth
      {
         get { return this.EnableChannelFilterBandwidth; }
      }

      IEnumParameter<GPFilterType> IGPDigitalDemodParameters.MeasurementFilter
      {
         get { return MeasurementFilter; }
      }

      IEnumParameter<GPFilterType> IGPDigitalDemodParameters.ReferenceFilter
      {
         get { return ReferenceFilter; }
      }

      INumericParameter IGPDigitalDemodParameters.FilterParameter
      {
         get { return FilterParameter; }
      }

      INumericParameter IGPDigitalDemodParameters.BurstThreshold
      {
         get { return BurstThreshold; }
      }

      IEnumParameter<GPBurstMode> IGPDigitalDemodParameters.BurstMode
      {
         get { return BurstMode; }
      }

      public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType
      {
         get { return FreqErrorType; }
      }

      public INumericParameter ManualFrequencyError
      {
         get { return ManualFreqError; }
      }

      public INumericParameter FrequencyError
      {
         get { return FreqError; }
      }

      IEnumParameter<GPEVMNormalization> IGPDigitalDemodParameters.EVMNormalization
      {
         get { return EVMNormalization; }
      }

      IBooleanParameter IGPDigitalDemodParameters.EnableTraceAveraging
      {
         get { return EnableTraceAveraging; }
      }

      IArrayParameter<string> IGPDigitalDemodParameters.WirelessStandards
      {
         get { return WirelessStandards; }
      }

      public IEnumParameter<GPSymbolReadout> SymbolReadout
      {
         get { return SymReadout; }
      }

      INumericParameter IGPDigitalDemodParameters.TimeScale
      {
         get { return TimeScale; }
      }

      /// <summary>
      /// The interface's time offset is the time-scale cells' start cell.
      /// </summary>
      public INumericParameter TimeOffset
      {
          get { return this.TimeStart; }
      }

      IBooleanParameter IGPDigitalDemodParameters.ResetTimeScale
      {
         get { return ResetTimeScale; }
      }

      IBooleanParameter IGPDigitalDemodParameters.SwapIQ
      {
         get { return SwapIQ; }
      }
      #endregion
   
      /// <summary>
      /// The bit count is recomputed before the digit count, so the digits use the new bits. For
      /// example, 6 bits per symbol give 6 digits in binary readout and ceil(6/4) = 2 digits
      /// otherwise.
      /// </summary>
      public override void Update()
      {
         base.Update();

         // Update bits per symbol if anything that changes BitsPerSymbol
         if (this.ISDB.CellChangeReasonIncludes(this.ModType, ChangeReason.Value))
         {
            bitsPerSymbol = ModulationInfo.BitsPerSymbol(ModType.Value);
         }

         // Update digits per symbol if anything that changes bitsPerSymbol or the symbol readout
         if (this.ISDB.CellChangeReasonIncludes(this.ModType, ChangeReason.Value) ||
             this.ISDB.CellChangeReasonIncludes(this.SymReadout, ChangeReason.Value))
         {
            if (SymReadout.Value == GPSymbolReadout.Binary)
            {
               digitsPerSymbol = bitsPerSymbol;
            }
            else
            {
               digitsPerSymbol = (int) Math.Ceiling((double) bitsPerSymbol/4);
            }
         }
      }

      #region update functions
      /// <summary>
      /// Only restores the full range when the modulation changes value. It never applies
      /// m_restrictedRange.
      /// </summary>
      private void UpdatePointsPerSymbol(Cell thisCell)
      {
         if (this.ISDB.CellChangeReasonIncludes(this.ModType, ChangeReason.Value))
         {
            this.PointsPerSymbol.Range = m_fullRange;
         }

      }

      /// <summary>
      /// Acts only when either filter selection changed value.
      /// </summary>
      private void UpdateFilterParameter(Cell _cell)
      {
         if (this.ISDB.CellChangeReasonIncludes(this.MeasurementFilter, ChangeReason.Value) ||
             this.ISDB.CellChangeReasonIncludes(this.ReferenceFilter, ChangeReason.Value))
         {
            bool enable = false;

            // One raised-cosine or Optimum choice on either side is enough. For example,
            // MeasurementFilter = Optimum turns Auto off whatever the reference filter is.
            if ((this.MeasurementFilter.Value == GPFilterType.RootRaisedCosine) ||
                (this.MeasurementFilter.Value == GPFilterType.RaisedCosine) ||
                (this.MeasurementFilter.Value == GPFilterType.Optimum) ||
                (this.ReferenceFilter.Value == GPFilterType.RootRaisedCosine) ||
                (this.ReferenceFilter.Value == GPFilterType.RaisedCosine) ||
                (this.ReferenceFilter.Value == GPFilterType.Optimum))
            {
               enable = true;
            }

            if (enable == true)
            {
               this.FilterParameter.Auto = false;
            }
            else
            {
               this.FilterParameter.Auto = true;
            }
         }
      }

      /// <summary>
      /// Switching to Manual seeds the manual offset with the current FreqError value before
      /// turning Auto off. Any other mode puts the manual cell back in Auto.
      /// </summary>
      private void UpdateManualFreqError(Cell _cell)
      {
         if (this.ISDB.CellChangeReasonIncludes(this.FreqErrorType, ChangeReason.Value))
         {
            if (this.FreqErrorType.Value == GPFrequencyErrorType.Manual)
            {
               this.ManualFreqError.ValueDecimal = this.FreqError.ValueDecimal;
               this.ManualFreqError.Auto = false;
            }
            else
            {
               this.ManualFreqError.Auto = true;
            }
         }
      }

      /// <summary>
      /// FreqError follows the manual value only in Manual mode. In other modes this callback
      /// leaves it unchanged.
      /// </summary>
      private void UpdateFreqError(Cell _cell)
      {
         if (this.ISDB.CellChangeReasonIncludes(this.ManualFreqError, ChangeReason.Value))
         {
            if (this.FreqErrorType.Value == GPFrequencyErrorType.Manual)
            {
               this.FreqError.ValueDecimal = this.ManualFreqError.ValueDecimal;
            }
         }
      }

      private void UpdateChannelizationFilterBW(Cell _cell)
      {
         if (this.ISDB.CellChangeReasonIncludes(this.EnableChannelFilterBandwidth, ChangeReason.Value))
         {
            this.ChannelizationFilterBW.Auto = !this.EnableChannelFilterBandwidth.Value;
         }
      }

      /// <summary>
      /// Serves both analysis-length adaptors, so the cell is cast back to CellUnitsAdaptor. The
      /// base units change only on a time-units value change.
      /// </summary>
      private void UpdateAnalysisLength(Cell _cell)
      {
         CellUnitsAdaptor cell = _cell as CellUnitsAdaptor;
         if (this.ISDB.CellChangeReasonIncludes(m_timeUnits, ChangeReason.Value))
         {
            switch (m_timeUnits.Value)
            {
               case AnalysisTimeUnits.Seconds:
                  // Other unit values leave the base units unchanged.
                  cell.BaseUnits = UnitsType.s;
                  break;

               case AnalysisTimeUnits.Symbols:
                  cell.BaseUnits = UnitsType.Sym;
                  break;

               default:
                  break;
            }
         }
      }

      /// <summary>
      /// A manually set scale is left alone. In Auto, the window is reset from the system offset
      /// and actual length whenever either of them changes value.
      /// </summary>
      private void UpdateTimeScale(Cell _cell)
      {
          if (m_timeCells.ScaleCell.Auto)
          {
              if (this.ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.LengthActual, ChangeReason.Value) ||
                  this.ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.Offset, ChangeReason.Value))
              {
                  m_timeCells.SetAnalysisTime(this.AnalysisParameters.AnalysisTiming.Offset.Value,
                                              this.AnalysisParameters.AnalysisTiming.LengthActual.Value);
              }
          }
      }
      #endregion

      #region public code

      #region time cells
      /// <summary>
      /// Gets the Symbol rate cell.
      /// </summary>
      public INumericParameter SymbolRate
      {
         get { return this.m_symbolRate; }
      }

      public IEnumParameter<AnalysisTimeUnits> TimeUnits
      {
         get { return this.m_timeUnits; }
      }

      public INumericParameter AnalysisLengthRequested
      {
         get { return this.m_analysisLengthRequested; }
      }

      public INumericParameter AnalysisLengthActual
      {
         get { return this.m_analysisLengthActual; }
      }
      #endregion

      public IProcessedTraceParameters TraceParameters
      {
         get
         {
            return this.m_processedTraceCells;
         }
      }

      #region Timing parameters
      public Zalrotor.RF.RSA.Server.NumericCell TimeScale
      {
          get { return this.m_timeCells.ScaleCell; }
      }

      public Zalrotor.RF.RSA.Server.NumericCell TimeStart
      {
          get { return this.m_timeCells.StartCell; }
      }

      public BooleanCell ResetTimeScale
      {
          get { return this.m_timeCells.ResetScaleCell; }
      }

      public IAxisWindow TimeAxisWindow
      {
          get { return this.m_timeCells.TimeAxisWindow; }
      }
      #endregion

      /// <summary>
      /// The number of bits per symbol - read only.
      /// </summary>
      public int BitsPerSymbol
      {
         get { return this.bitsPerSymbol; }
      }

      /// <summary>
      /// The number of digits per symbol - read only.  This is different from BitsPerSymbol when you use hex symbol readout.
      /// </summary>
      public int DigitsPerSymbol
      {
         get { return this.digitsPerSymbol; }
      }

      /// <summary>
      /// Setting this true enables the time axis window.  Setting it false disables the time axis window.
      /// </summary>
      public bool Enable
      {
          // Write-only; it forwards straight to the time-scale cells.
          set { this.m_timeCells.Enable = value; }
      }

      #region Analysis presets
      /// <summary>
      /// Applies the settings of the named wireless standard preset.
      /// </summary>
      public void PresetWirelessStandard(string wirelessStandard)
      {
         // The implicit transaction groups all of the preset's cell writes. Failures are reported
         // as severe errors rather than rethrown, and the finally block closes the file that
         // GetWirelessStandardSettings opened.
         using (this.ISDB.BeginImplicitTransaction())
         {
            try
            {
               GPDemodPresetSettings settings = new GPDemodPresetSettings();
               GetWirelessStandardSettings(wirelessStandard, settings);
               SetWirelessSettingCells(settings);
            }
            catch (Exception e)
            {
               this.FireWirelessStandardError(wirelessStandard, e);
            }
            finally
            {
               this.m_file.Close();
            }
         }
      }

      /// <summary>
      /// Called to test the wireless standard preset file.  Test that all wireless standards are
      /// valid and that they contain all the necessary parameters.
      /// </summary>
      public void TestWirelessStandardFile()
      {
         // Opens and closes the file once to list the set names, then once per set. A missing
         // field or a failed open stops the loop, and the error names the standard that failed.
         using (this.ISDB.BeginImplicitTransaction())
         {
            string currentWirelessStandard = null;
            try
            {
               this.OpenWirelessStandardFile();
               string[] sets = this.m_file.Sets;
               this.m_file.Close();

               // One settings object is reused for every standard, since each pass only needs
               // SetFields to succeed.
               GPDemodPresetSettings settings = new GPDemodPresetSettings();
               foreach (string wirelessStandard in sets)
               {
                  currentWirelessStandard = wirelessStandard;
                  this.OpenWirelessStandardFile();
                  this.GetWirelessStandardSettings(currentWirelessStandard, settings);
                  this.m_file.Close();
               }
            }
            catch (Exception e)
            {
               this.FireWirelessStandardError(currentWirelessStandard, e);
            }
            finally
            {
               this.m_file.Close();
            }
         }
      }
      #endregion
      #endregion

      #region private code

      /// <summary>
      /// The parameter is cast with as before wrapping. The adaptor displays whole symbols: Sym
      /// units, no metric prefix, fixed rounding with 0.
      /// </summary>
      private CellUnitsAdaptor CreateUnitsAdaptor(INumericParameter parameter, IUnitsConverter unitsConverter)
      {
         CellUnitsAdaptor adaptor = new CellUnitsAdaptor(parameter as NumericCell, unitsConverter, "gpdd");
         adaptor.SetNumericDisplayAttributes(UnitsType.Sym, MetricPrefix.None, RoundMode.Fixed, 0);
         return adaptor;
      }

      private GPFilterType[] CreateReferenceFilterRange()
      {
         // A restricted filter type list for the reference filter
         Array filterTypeArray = Enum.GetValues(typeof(GPFilterType));
         // Sized one shorter than the enum, because Optimum is the one value skipped.
         GPFilterType[] referenceRange = new GPFilterType[filterTypeArray.Length - 1];
         int i = 0;
         foreach (GPFilterType filterType in Enum.GetValues(typeof(GPFilterType)))
         {
            if (filterType != GPFilterType.Optimum)
            {
               referenceRange[i++] = filterType;
            }
         }

         return referenceRange;
      }

      /// <summary>
      /// Always returns an array: the set names, or an empty array when the file cannot be opened.
      /// In that case the error is fired with no standard name.
      /// </summary>
      private RSAArray<string> GetWirelessStandards()
      {
         string[] sets = null;

         try
         {
            this.OpenWirelessStandardFile();
            sets = this.m_file.Sets;
         }
         catch (Exception e)
         {
            this.FireWirelessStandardError(null, e);
         }
         finally
         {
            this.m_file.Close();
         }

         if (sets != null)
         {
            return new RSAArray<string>(sets);
         }
         return new RSAArray<string>();
      }

      /// <summary>
      /// Opens the file and leaves it open; callers close it. The FieldInitializer is built on
      /// first use and reused afterwards.
      /// </summary>
      private void GetWirelessStandardSettings(string standard, GPDemodPresetSettings settings)
      {
         this.OpenWirelessStandardFile(); // Throws if the file cannot be opened
         StringTuple[] tuples = this.m_file.GetSet(standard);
         if (m_wirelessFields == null)
         {
            m_wirelessFields = new FieldInitializer(typeof(GPDemodPresetSettings));
         }

         // SetFields returns the names it could not fill. Any of them aborts the preset with an
         // ArgumentException listing each name on its own line; for example, two missing names
         // give the header line plus two lines.
         string[] notFound = m_wirelessFields.SetFields(settings, tuples);
         if ((notFound != null) && (notFound.Length > 0))
         {
            string list = "Fields were not found in standards file\n";
            foreach (string field in notFound)
            {
               list = list + " " + field + "\n";
            }

            throw new ArgumentException(list);
         }
      }

      /// <summary>
      /// On a failed open the file is closed before the throw, so callers' later Close calls act on
      /// a closed file.
      /// </summary>
      private void OpenWirelessStandardFile()
      {
         String wirelessFile = RSASystem.RSAPluginsDirectory + s_filename;

         if (this.m_file.Open(wirelessFile) != true)
         {
            this.m_file.Close();
            throw new InvalidOperationException("Cant open wireless standard file WirelessStandards.xml");
         }
      }

      /// <summary>
      /// When a standard name is known, it is quoted at the start of the message. The error is
      /// fired with Severe severity against this analysis's ID.
      /// </summary>
      private void FireWirelessStandardError(string standard, Exception e)
      {
         string msg = null;
         if (standard != null)
         {
            msg = "Error for \"" + standard + "\"\n" + e.Message;
         }
         else
         {
            msg = e.Message;
         }

         Error error = new Error(msg, Severity.Severe);
         error.Fire(this.Analysis.ID);
      }

      /// <summary>
      /// PointsPerSymbol is written after ModType. The length is set in symbols whatever time units
      /// are selected. DataDifferential maps to Differential coding and otherwise to None.
      /// </summary>
      private void SetWirelessSettingCells(GPDemodPresetSettings settings)
      {
         this.m_symbolRate.Value = settings.SymbolRate;
         this.ModType.Value = settings.ModType;
         this.MeasurementFilter.Value = settings.MeasurementFilter;
         this.ReferenceFilter.Value = settings.ReferenceFilter;
         this.FilterParameter.Value = (double)settings.FilterParameter;
         if (settings.DataDifferential)
         {
            this.SymbolCoding.Value = GPSymbolCoding.Differential;
         }
         else
         {
            this.SymbolCoding.Value = GPSymbolCoding.None;
         }
         this.BurstMode.Value = settings.BurstMode;
         this.BurstThreshold.Value = (double)settings.BurstDetectThreshold;
         this.PointsPerSymbol.Value = settings.PointsPerSymbol;
         this.AnalysisLengthRequested.SetValue((double)settings.AnalysisLengthSymbols, UnitsType.Sym);
      }
      #endregion

   }
}
