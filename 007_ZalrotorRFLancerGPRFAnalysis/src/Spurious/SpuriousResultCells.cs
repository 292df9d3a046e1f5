/*
 * Holds the result cells of a spurious-emissions analysis: the spectrum trace, the collection of
 * found spurs, a reference power value and an overall pass/fail result. SpurSearch finds peaks in
 * one frequency range of the trace and stores them as spurs for that range. Dependencies tie the
 * spur collection and the reference power to parameter cells. Their update functions act only on
 * user-made changes: they re-check limits and set pass/fail, or they clear the spurs on reset. The
 * parameter cells must be passed in, because creating children and dependencies reads them.
 */
using System;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Class creates and maintains the spurious result cells (DGInterface)
    /// </summary>
    public class SpuriousResultCells : ResultCellsBase, ISpuriousResults
    {
        private PowerWaveformCell m_wfmCell;

        private SpuriousParameterCells m_paramCells;
        private SpuriousMeasurementRangesCell m_rangesCell;

        private SpuriiCell m_spurs;
        private PassFailResultCell m_passFail;
        private ScalarResultCell m_refPower;

        /// <summary>
        /// Has no markers and serves only SpurSearch; the trace cell gets its own searcher.
        /// </summary>
        private BasicFeatureSearch m_spurSearcher = new BasicFeatureSearch ((IMarkers) null);

        public SpuriousResultCells (InstrumentStateDatabase db, string name, IAnalysis analysis, SpuriousParameterCells parameters)
                            :
            base (db, name, analysis)
        {
            m_paramCells = parameters;
            // Both fields are set before Initialize, because CreateChildren and CreateDependencies
            // read them. m_rangesCell is null if Ranges is not a SpuriousMeasurementRangesCell.
            m_rangesCell = parameters.Ranges as SpuriousMeasurementRangesCell;
            Initialize ();
        }

        #region IResultCollection (TRFA) Members

        public IWaveformResult Waveform
        {
            get
            {
                return m_wfmCell;
            }
        }

        #endregion

        #region ISpuriousResults Members

        public ISpurii SpurCollection
        {
            get
            {
                return m_spurs;
            }
        }

        public IPassFailResult LimitTestResult
        {
            get
            {
                return m_passFail;
            }
        }

        public IScalarResult ReferencePower
        {
            get
            {
                return m_refPower;
            }
        }

        #endregion

        public void SpurSearch (int wfmIndexStart,
                                int wfmPoints,
                                int rangeIndex,
                                double referencePowerDbm,
                                ReferencePowerStatus referencePowerStatus,
                                AcquisitionTimeSpan timeSpan)
        {
            // The range limits and the waveform are read within one implicit transaction.
            using (ITransaction transaction = ISDB.BeginImplicitTransaction ())
            {
                if (m_paramCells != null)
                {
                    // rangeIndex selects the range whose thresholds apply and whose name labels
                    // the resulting spurs; if the limits or the waveform are missing, nothing
                    // changes.
                    ISpuriousMeasurementRange limits = m_paramCells.Ranges[rangeIndex];
                    IWaveform waveform = m_wfmCell.Waveform;

                    if (limits != null && waveform != null)
                    {
                        BasicFeatureSearch.Peak[] peaks;

                        // Uses waveform indices wfmIndexStart and wfmIndexStart + wfmPoints as
                        // bounds (start 200 with 50 points gives 200 and 250), with the range's
                        // absolute threshold in dBm and excursion in dB as search settings.
                        peaks = m_spurSearcher.FindAllPeaks (waveform,
                                                     wfmIndexStart,
                                                     wfmIndexStart + wfmPoints,
                                                     UnitsType.Hz,
                                                     UnitsType.dBm,
                                                     limits.SpurAbsoluteThreshold.GetValue (UnitsType.dBm),
                                                     limits.SpurExcursion.GetValue (UnitsType.dB));

                        // Each peak becomes one spur carrying its frequency (X) and its absolute
                        // power in dBm (Y).
                        Spur[] spurs = new Spur[peaks.Length];
                        for (int i = 0; i < peaks.Length; i++)
                        {
                            Spur s = spurs[i] = new Spur ();
                            BasicFeatureSearch.Peak p = peaks[i];
                            s.Frequency = p.X;
                            s.AbsoluteAmplitudeDbm = p.Y;
                        }

                        // Hands the range name, the spurs, the reference power, its status and the
                        // time span to the spur collection.
                        m_spurs.SetSpurs (limits.RangeName, spurs, referencePowerDbm, referencePowerStatus, timeSpan);
                    }
                }
            }
        }

        #region Overrides of ResultCellsBase

        protected override void Initialize ()
        {
            // Any call made before the constructor assigns m_paramCells is a no-op; the
            // constructor assigns it first and then calls Initialize.
            if (m_paramCells != null)
            {
                base.Initialize ();
            }
        }

        public override void CreateChildren ()
        {
            base.CreateChildren ();

            // Create the pass fail cell
            ResultLimitInformation limitInformation =
            new ResultLimitInformation (SpuriousMeasurement.Info.MeasurementIdentifier,
                                        SpuriousMeasurement.Info.DisplayName, 0,
                                        new DisplayAttributes ("Limit Test"),
                                        ResultType.PowerLevel);

            limitInformation.SearchSource = true;

            m_passFail = new PassFailResultCell (ISDB, "pass", limitInformation);
            AddChild (m_passFail);

            // Create the calculated value cell
            m_refPower = new PowerScalarResultCell (AnalysisParameters.PowerUnits,
                ISDB, "refPower", UnitsType.dBm);
            // Its update function copies a manually entered reference level; see
            // UpdateReferencePower.
            m_refPower.UpdateFunction = UpdateReferencePower;
            m_refPower.SetDisplayAttributes ("Reference Power");
            AddChild (m_refPower);

            m_spurs = new SpuriiCell (ISDB, "spurs", AnalysisParameters, m_paramCells);
            m_spurs.InitMaximum (999);
            m_spurs.UpdateFunction = UpdateSpurCollection;
            AddChild (m_spurs);

            m_wfmCell = CreateTraceCell ("trace", m_paramCells.TraceParameters);
            AddChild (m_wfmCell);
        }

        public override void CreateDependencies ()
        {
            base.CreateDependencies ();

            // Reference power depends only on the level and on the reference selection.
            m_refPower.MakeDependentOn (m_paramCells.ReferencePowerLevel);
            m_refPower.MakeDependentOn (m_paramCells.PowerReference);

            // Any of these five inputs marks the spur collection for update; UpdateSpurCollection
            // then decides between re-checking limits and clearing.
            m_spurs.MakeDependentOn (m_rangesCell.LimitsHaveChangedCell);
            m_spurs.MakeDependentOn (m_paramCells.ReferencePowerLevel);
            m_spurs.MakeDependentOn (m_paramCells.PowerReference);
            m_spurs.MakeDependentOn (m_paramCells.Reset);
            m_spurs.MakeDependentOn (m_paramCells.WhichRanges);
        }
        #endregion Overrides of ResultCellsBase

        #region Implementation

        private void UpdateReferencePower (Cell _cell)
        {
            // Acts only on user-made changes, and only in Manual mode does it copy the entered
            // level, in its base units, with an invalid time span since the value is not measured.
            // In other modes the value is left as it is.
            if (ISDB.ParameterChangeReasonIncludes (m_paramCells.ReferencePowerLevel, ChangeReason.UserChanged) ||
                ISDB.ParameterChangeReasonIncludes (m_paramCells.PowerReference, ChangeReason.UserChanged))
            {
                if (m_paramCells.PowerReference.Value == PowerReferenceSelection.Manual)
                {
                    m_refPower.SetValue (m_paramCells.ReferencePowerLevel.Value,
                        AcquisitionTimeSpan.InvalidTimeSpan, m_paramCells.ReferencePowerLevel.BaseUnits);
                }
            }
        }

        private void UpdateSpurCollection (Cell _cell)
        {
            // User changes to the limits, the reference level, the reference selection or the
            // chosen ranges re-check the existing spurs. Reset then clears them, so if both
            // changed in one update, the limit check runs first and the collection ends empty.
            if (ISDB.ParameterChangeReasonIncludes (m_rangesCell.LimitsHaveChangedCell, ChangeReason.UserChanged) ||
                ISDB.ParameterChangeReasonIncludes (m_paramCells.ReferencePowerLevel, ChangeReason.UserChanged) ||
                ISDB.ParameterChangeReasonIncludes (m_paramCells.PowerReference, ChangeReason.UserChanged) ||
                ISDB.ParameterChangeReasonIncludes (m_paramCells.WhichRanges, ChangeReason.UserChanged))
            {
                RedoLimits ();
            }

            if (ISDB.ParameterChangeReasonIncludes (m_paramCells.Reset, ChangeReason.UserChanged))
            {
                m_spurs.Clear ();
            }
        }

        private void RedoLimits ()
        {
            // Do limit testing
            m_spurs.CheckAgainstLimits (m_wfmCell.TimeSpan, m_refPower, m_paramCells.PowerReference.Value);
            // The result is Pass only when AllPass holds for the collection; the verdict is
            // stamped with the trace's time span.
            PassFail pf = m_spurs.AllPass ? PassFail.Pass : PassFail.Fail;
            m_passFail.SetValue (pf, m_wfmCell.TimeSpan);
        }

        private PowerWaveformCell CreateTraceCell (string name, ITraceParameters trace)
        {
            // Spectrum Graph object setup items
            DisplayAttributes dispYAttr =
                DisplayAttributes.GetDefault (trace.ShortDescription, UnitsType.dBm);

            // The X axis covers 0 to 1e11 Hz shown with a G prefix; the Y axis covers -170 to 100
            // dBm with the reference at the top.
            ArrayResultDomain xRange = new ArrayResultDomain (DomainAxis.X, "Frequency",
                                                              UnitsType.Hz, 0.0, 1e11, MetricPrefix.G,
                                                              RoundMode.None, 0);

            ArrayResultDomain yRange = new ArrayResultDomain (DomainAxis.Y, "Power", UnitsType.dBm, -170, 100, 0, 0,
                                                              2,
                                                              ReferencePosition.HighRef);

            // The waveform has explicit X values in Hz, and its Y values in dBm can be shown in
            // other amplitude units through the converter.
            ExplicitXWaveform wfm = new ExplicitXWaveform (0, false);
            wfm.InitializeDynamicYUnits (new AmplitudeConverter (), UnitsType.dBm);
            wfm.XUnitsInternal = UnitsType.Hz;
            PowerWaveformCell cell = new PowerWaveformCell (AnalysisParameters.PowerUnits, ISDB,
                                                              name, wfm, MarkerX.Frequency, trace, null);

            cell.SetXDisplayAttributes (DisplayAttributes.GetDefault (String.Empty, UnitsType.Hz));

            // This trace's feature search is bound to the analysis markers, unlike m_spurSearcher.
            cell.SearchHelper = new BasicFeatureSearch (AnalysisParameters.Markers);
            return cell;
        }

        #endregion
    }
}
