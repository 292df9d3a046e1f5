/*
 * Builds the cells that hold the signal-quality results of a general-purpose digital demodulation
 * measurement. SignalQualityResultCells creates one cell per result in CreateChildren and adds
 * each as a child. The results are EVM, magnitude error and phase error with their dB and
 * peak-location variants, plus frequency error, gain imbalance, quadrature error, rho and origin
 * offset. Its read-only properties hand these cells out as interfaces, and the fields behind them
 * are assigned only in CreateChildren. A static table of limit descriptors, read through the index
 * constants, gives the percent and limit-checked cells their labels, units and rounding.
 * SignalQualityCells pairs these result cells with the matching parameter cells and disposes both.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using dt302 = Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Result-cell group that implements ISignalQualityResults by exposing its child cells, built
    /// on GPDemodResultCellsBase.
    /// </summary>
    public class  SignalQualityResultCells : GPDemodResultCellsBase, ISignalQualityResults
    {
        /// <summary>
        /// Passes database, name, analysis and measurement to the base, then runs Initialize on the
        /// fully constructed object.
        /// </summary>
        internal SignalQualityResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, GPDigitalDemodMeasurement measurement)
            : base (db, name, analysis, measurement)
        {
            Initialize();
        }

        private ScalarResultCell m_rmsevm;  // RMS EVM value
        private ScalarResultCell m_rmsevmdb;   // RMS EVM value in DB
        private ScalarResultCell m_peakevm;  // RMS EVM peak
        private ScalarResultCell m_peakevmdb;  // RMS EVM peak in DB
        private ScalarResultCell m_peakevmloc; // RMS EVM peak Location 
        private ScalarResultCell m_rmsmerdb; // RMS MER in DB

        private ScalarResultCell m_rmsmag;  // RMS Magnitude Error
        private ScalarResultCell m_rmsmagdb;   // RMS Magnitude Error in DB
        private ScalarResultCell m_peakmag;  // RMS Magnitude Error peak
        private ScalarResultCell m_peakmagdb;  // RMS Magnitude Error peak in dBc
        private ScalarResultCell m_peakmagloc; // RMS Magnitude Error peak Location 

        private ScalarResultCell m_rmsphase;  // RMS Phase Error
        private ScalarResultCell m_peakphase;  // RMS Phase Error peak
        private ScalarResultCell m_peakphaseloc; // RMS Phase Error peak Location 

        private ScalarResultCell m_freqerror;    // Frequency error
        private EnumCell<dt302.GPFrequencyErrorType> m_freqerrortype;   // freq error type

        private ScalarResultCell m_gainimbalance;   // Gain imbalance
        private ScalarResultCell m_quadratureerror;  // Quadrature error
        private ScalarResultCell m_currentavg;   // Current average
        private ScalarResultCell m_rho;   // Rho value
        private ScalarResultCell m_carrierfeedthrough;   // Origin offset

        /// <summary>
        /// Each index is both the position of its entry in s_resultInfos and the index stored
        /// inside that entry, so adding or reordering a result means changing the constant and the
        /// table together. For example, s_resultInfos[RhoIndex] is element 9, the "Rho" entry.
        /// </summary>
        private static readonly int RMSEvmIndex = 0;
        private static readonly int PeakEvmIndex = 1;
        private static readonly int RMSMagIndex = 2;
        private static readonly int PeakMagIndex = 3;
        private static readonly int RMSPhaseIndex = 4;
        private static readonly int PeakPhaseIndex = 5;
        private static readonly int FreqErrorIndex = 6;
        private static readonly int GainImbalanceIndex = 7;
        private static readonly int QuadErrorIndex = 8;
        private static readonly int RhoIndex = 9;
        private static readonly int CarrierFeedthroughIndex = 10;
        private static readonly int RMSMerIndex = 11;

        /// <summary>
        /// All twelve entries share the signal-quality measurement id and display name and differ
        /// only in index and display attributes: label, units, metric prefix, rounding mode and
        /// digit count.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[]
        {
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, RMSEvmIndex, new DisplayAttributes("RMS EVM", UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 3)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, PeakEvmIndex, new DisplayAttributes("Peak EVM", UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 3)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, RMSMagIndex, new DisplayAttributes("RMS MagError", UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 3)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, PeakMagIndex, new DisplayAttributes("Peak MagError", UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 3)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, RMSPhaseIndex, new DisplayAttributes("RMS PhaseError", UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 3)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, PeakPhaseIndex, new DisplayAttributes("Peak PhaseError", UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 3)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, FreqErrorIndex, new DisplayAttributes("Frequency Error", UnitsType.Hz, MetricPrefix.m, RoundMode.None, 4)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, GainImbalanceIndex, new DisplayAttributes("Gain Imbalance", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 3)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, QuadErrorIndex, new DisplayAttributes("Quadrature Error", UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 3)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, RhoIndex, new DisplayAttributes("Rho", UnitsType.Samples, MetricPrefix.None, RoundMode.Significant, 6)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, CarrierFeedthroughIndex, new DisplayAttributes("Origin Offset", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 3)),
            new ResultLimitInformation(SignalQualityMeasurement.MeasId, SignalQualityMeasurement.Information.DisplayName, RMSMerIndex, new DisplayAttributes("RMS MER", UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 3))
        };

        /// <summary>
        /// Returns the static array itself, not a copy, so a write to an element is seen by every
        /// instance and by every later caller.
        /// </summary>
        internal static ResultLimitInformation[] ResultsInfo
        {
            get { return s_resultInfos; }
        }

        /// <summary>
        /// Each property returns its backing cell typed as IScalarResult, and returns null until
        /// CreateChildren has assigned it.
        /// </summary>
        public IScalarResult RMSEVM
        {
            get { return m_rmsevm; }
        }

        public IScalarResult RMSEVMDB
        {
            get { return m_rmsevmdb; }
        }

        public IScalarResult PeakEVM
        {
            get { return m_peakevm; }
        }

        public IScalarResult PeakEVMDB
        {
            get { return m_peakevmdb; }
        }

        public IScalarResult PeakEVMLocation
        {
            get { return m_peakevmloc; }
        }

        public IScalarResult RMSMERDB
        {
            get { return m_rmsmerdb; }
        }

        public IScalarResult RMSMagnitudeError
        {
            get { return m_rmsmag; }
        }

        public IScalarResult RMSMagnitudeErrorDB
        {
            get { return m_rmsmagdb; }
        }

        public IScalarResult PeakMagnitudeError
        {
            get { return m_peakmag; }
        }

        public IScalarResult PeakMagnitudeErrorDB
        {
            get { return m_peakmagdb; }
        }

        public IScalarResult PeakMagnitudeErrorLocation
        {
            get { return m_peakmagloc; }
        }

        public IScalarResult RMSPhaseError
        {
            get { return m_rmsphase; }
        }

        public IScalarResult PeakPhaseError
        {
            get { return m_peakphase; }
        }

        public IScalarResult PeakPhaseErrorLocation
        {
            get { return m_peakphaseloc; }
        }

        public IScalarResult FrequencyError
        {
            get { return m_freqerror; }
        }

        /// <summary>
        /// The only property typed as an enum parameter rather than a scalar result; its cell is
        /// created non-savable in CreateChildren.
        /// </summary>
        public IEnumParameter<dt302.GPFrequencyErrorType> FrequencyErrorType
        {
            get { return m_freqerrortype; }
        }

        public IScalarResult GainImbalance
        {
            get { return m_gainimbalance; }
        }

        public IScalarResult QuadratureError
        {
            get { return m_quadratureerror; }
        }

        public IScalarResult CurrentAverage
        {
            get { return m_currentavg; }
        }

        public IScalarResult RHO
        {
            get { return m_rho; }
        }

        public IScalarResult CarrierFeedthrough
        {
            get { return m_carrierfeedthrough; }
        }

        /// <summary>
        /// Lets the base create its children first, then builds the time-units adaptor, then each
        /// result cell in a fixed order. The three peak-location cells are handed to the adaptor
        /// last, once they exist.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            #region create search objects

            // create search objects, they search the current traceset
            var featureSearch = new BasicFeatureSearch(this.AnalysisParameters.Markers);
            #endregion

            // The as casts give null if the measurement's time-units or symbol-rate parameter is
            // some other cell type, and that null is then passed into the adaptor.
            EnumCell<AnalysisTimeUnits> analysisTimeUnitsCell = Measurement.Parameters.TimeUnits as EnumCell<AnalysisTimeUnits>;
            NumericCell symbolRateCell = Measurement.Parameters.SymbolRate as NumericCell;

            // The adaptor combines the chosen analysis time units, the symbol rate and the
            // measurement's symbol offset to rescale the cells registered with it.
            TimeDynamicUnitsCellAdaptor timeDynamicUnits = new TimeDynamicUnitsCellAdaptor(ISDB, analysisTimeUnitsCell, symbolRateCell, Measurement.ResultCells.SymbolOffset, false);
            // The adaptor is added as a child of this group before any result cell.
            AddChild(timeDynamicUnits);
            
            // Limit-checked cells take their entry by index. Here s_resultInfos[RMSEvmIndex] is
            // entry 0, labelled "RMS EVM" in percent with 3 significant digits.
            m_rmsevm = new ScalarResultCell(ISDB, "rmsevm", s_resultInfos[RMSEvmIndex]);
            AddChild(m_rmsevm);
            // The dB variants have no limit entry. They take display attributes directly, with the
            // same label as their percent cell and UnitsType.dB, so limit checks apply only
            // to the percent cells.
            m_rmsevmdb = new ScalarResultCell(ISDB, "rmsevmdb");
            m_rmsevmdb.SetDisplayAttributes(new DisplayAttributes("RMS EVM", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 3));
            AddChild(m_rmsevmdb);
            // Peak EVM follows the same pattern with entry 1, in percent.
            m_peakevm = new ScalarResultCell(ISDB, "peakevm", s_resultInfos[PeakEvmIndex]);
            AddChild(m_peakevm);
            m_peakevmdb = new ScalarResultCell(ISDB, "peakevmdb");
            m_peakevmdb.SetDisplayAttributes(new DisplayAttributes("Peak EVM", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 3));
            AddChild(m_peakevmdb);
            // The peak location cells start in UnitsType.Sym and carry a label only. Their
            // units come from the time-units adaptor they are registered with at the end of this
            // method.
            m_peakevmloc = new ScalarResultCell(ISDB, "peakevmloc", UnitsType.Sym);
            m_peakevmloc.SetDisplayAttributes(new DisplayAttributes("Peak EVM location"));
            AddChild(m_peakevmloc);
            // RMS MER is created only as a dB cell, with display attributes set directly and no
            // limit entry.
            m_rmsmerdb = new ScalarResultCell(ISDB, "rmsmerdb");
            m_rmsmerdb.SetDisplayAttributes(new DisplayAttributes("RMS MER", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 3));
            AddChild(m_rmsmerdb);

            // Magnitude-error cells repeat the EVM layout: a percent cell with a limit entry, a dB
            // twin without one, and a location cell in symbols.
            m_rmsmag = new ScalarResultCell(ISDB, "rmsmag", s_resultInfos[RMSMagIndex]);
            AddChild(m_rmsmag);
            m_rmsmagdb = new ScalarResultCell(ISDB, "rmsmagdb");
            m_rmsmagdb.SetDisplayAttributes(new DisplayAttributes("RMS MagError", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 3));
            AddChild(m_rmsmagdb);
            m_peakmag = new ScalarResultCell(ISDB, "peakmag", s_resultInfos[PeakMagIndex]);
            AddChild(m_peakmag);
            m_peakmagdb = new ScalarResultCell(ISDB, "peakmagdb");
            m_peakmagdb.SetDisplayAttributes(new DisplayAttributes("Peak MagError", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 3));
            AddChild(m_peakmagdb);
            m_peakmagloc = new ScalarResultCell(ISDB, "peakmagloc", UnitsType.Sym);
            m_peakmagloc.SetDisplayAttributes(new DisplayAttributes("Peak MagError location"));
            AddChild(m_peakmagloc);

            // Phase error has no dB twins; its RMS and peak cells use limit entries 4 and 5, in
            // degrees.
            m_rmsphase = new ScalarResultCell(ISDB, "rmsphase", s_resultInfos[RMSPhaseIndex]);
            AddChild(m_rmsphase);
            m_peakphase = new ScalarResultCell(ISDB, "peakphase", s_resultInfos[PeakPhaseIndex]);
            AddChild(m_peakphase);
            m_peakphaseloc = new ScalarResultCell(ISDB, "peakphaseloc", UnitsType.Sym);
            m_peakphaseloc.SetDisplayAttributes(new DisplayAttributes("Peak PhaseErr location"));
            AddChild(m_peakphaseloc);

            // Entry 6 shows frequency error in hertz with a milli prefix, no rounding and 4
            // digits.
            m_freqerror = new ScalarResultCell(ISDB, "freqerror", s_resultInfos[FreqErrorIndex]);
            AddChild(m_freqerror);
            // Both enum values passed to the constructor are GPFrequencyErrorType.Auto.
            m_freqerrortype = new EnumCell<dt302.GPFrequencyErrorType>(ISDB, "freqerrortype", dt302.GPFrequencyErrorType.Auto, dt302.GPFrequencyErrorType.Auto);
            // Not savable, so this enum cell is left out of saved state.
            m_freqerrortype.Savable = false;
            AddChild(m_freqerrortype);

            m_gainimbalance = new ScalarResultCell(ISDB, "originoffsetDB", s_resultInfos[GainImbalanceIndex]);
            AddChild(m_gainimbalance);
            // Quadrature error uses entry 8, in degrees with 3 significant digits.
            m_quadratureerror = new ScalarResultCell(ISDB, "quaderr", s_resultInfos[QuadErrorIndex]);
            AddChild(m_quadratureerror);
            // Current average has neither a limit entry nor display attributes. It is put in the
            // CurrentAverage save subset directly instead of taking membership from its parent.
            m_currentavg = new ScalarResultCell(ISDB, "currentavg");
            m_currentavg.SaveSubsetMembershipDontInherit = SaveSubset.CurrentAverage;
            AddChild(m_currentavg);
            // Rho uses entry 9, with Samples units and 6 significant digits rather than the 3 used
            // elsewhere.
            m_rho = new ScalarResultCell(ISDB, "rho", s_resultInfos[RhoIndex]);
            AddChild(m_rho);
            // Shown as "Origin Offset" in dB through entry 10.
            m_carrierfeedthrough = new ScalarResultCell(ISDB, "carrierfeedthrough", s_resultInfos[CarrierFeedthroughIndex]);
            AddChild(m_carrierfeedthrough);

            // Add any cells that need scaling when time units of dynamic unit change
            timeDynamicUnits.Add(m_peakevmloc, m_peakmagloc, m_peakphaseloc);

        }
    }

    /// <summary>
    /// Bundles the parameter cells and result cells for one signal-quality measurement under a
    /// shared name and owns both for disposal.
    /// </summary>
    public class SignalQualityCells : IDisposable
    {
        private CellArchive m_cellArchive = new CellArchive();
        private SignalQualityParameterCells m_paramCells;
        private SignalQualityResultCells m_resultCells;
        IRSASystem m_system;

        /// <summary>
        /// Both groups are built against sys.ISDB cast to InstrumentStateDatabase, using the same
        /// name and analysis; the parameter cells are created before the result cells. The result
        /// cells also receive the measurement, whose parameters and result cells their
        /// CreateChildren relies on.
        /// </summary>
        public SignalQualityCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name, GPDigitalDemodMeasurement measurement)
        {
            m_system = sys;
            m_paramCells = new SignalQualityParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis);
            m_resultCells = new SignalQualityResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement);
        }

        public SignalQualityParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public SignalQualityResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        /// <summary>
        /// Disposes the parameter cells and then the result cells, skipping any that are null. The
        /// fields are not cleared afterwards, so a second call disposes the same objects again.
        /// </summary>
        public void Dispose()
        {
            if (m_paramCells != null)
            {
                m_paramCells.Dispose();
            }
            if (m_resultCells != null)
            {
                m_resultCells.Dispose();
            }
        }
    }
}
