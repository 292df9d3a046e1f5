/*
 * Holds the set of spurious measurement ranges as a cell in the instrument state database, and
 * adds a power reference (carrier, manual or none) on top of the base range handling. The
 * constructor stores the ranges and parameter objects and builds a child boolean cell that is
 * triggered whenever any range's enable or limit cells change. CreateDependencies registers the
 * cells handed over by SetCarrierCells, so SetCarrierCells is called before it for those links to
 * exist. Update caches the power-reference selection, and that cached value decides whether
 * AdditionalRanges reports a carrier span and which extra lines WriteAdditionalInfo emits.
 * ReadAdditionalInfo parses those same lines into a holder object that CommitAdditionalInfo later
 * applies to the cells.
 */
#region Imports
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using System.IO;
using System;
#endregion

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public class SpuriousMeasurementRangesCell : MeasRangesParametersCell<SpuriousMeasurementRange, ISpuriousMeasurementRange>, ISpuriousMeasurementRangeCollection, IMeasurementRangesParameters<ISpuriousMeasurementRange>
    {
        public SpuriousMeasurementRangesCell(InstrumentStateDatabase db, string name, string measDisplayName, ILancerAnalysisParameters analysisParameters, ISpuriousParameters spuriousParameters, SpuriousMeasurementRange[] initialValue)
            : base(db, name, measDisplayName, initialValue)
        {
            // Kept so FastFrameSupported and CreateLimitsDependencies can walk the ranges given at
            // construction.
            m_initialRanges = initialValue;
            m_analysisParameters = analysisParameters;
            m_spuriousParameters = spuriousParameters;
            // Called only after the fields above are set, because it creates the limits cell that
            // LimitsChanged and CreateLimitsDependencies rely on.
            CreateChildren();
        }

        /// <summary>
        /// Passes on the result of DetermineFrequencyConflicts unchanged and reports a carrier
        /// conflict if any entry is negative. For example, {2, -1} returns that array with
        /// carrierConflict true, and the scan stops at the first negative entry.
        /// </summary>
        public Int32[] CheckForFrequencyConflicts(out bool carrierConflict)
        {
            carrierConflict = false;
            Int32[] candidate = DetermineFrequencyConflicts();
            for (int i = 0; i < candidate.Length; i++)
            {
                if (candidate[i] < 0)
                {
                    carrierConflict = true;
                    break;
                }
            }
            return candidate;
        }

        /// <summary>
        /// Forwards subscriptions to the limits cell's ValueChanged, so handlers are attached to
        /// that cell rather than to this collection.
        /// </summary>
        public event EventHandler LimitsChanged
        {
            add
            {
                m_limitsChangedCell.ValueChanged += value;
            }
            remove
            {
                m_limitsChangedCell.ValueChanged -= value;
            }
        }

        /// <summary>
        /// Only stores references. Power reference, centre frequency and width become dependencies
        /// in CreateDependencies. The remaining cells are used only to write, read and commit the
        /// saved carrier or manual settings.
        /// </summary>
        public void SetCarrierCells(NumericCell cf, NumericCell width, EnumCell<PowerReferenceSelection> powerRef, NumericCell threshold, NumericCell integrationBW, NumericCell rbw, EnumCell<DetectorType> detection, NumericCell manualReference)
        {
            m_cfCell = cf;
            m_widthCell = width;
            m_powerRef = powerRef;
            m_thresholdCell = threshold;
            m_intBWCell = integrationBW;
            m_rbwCell = rbw;
            m_detectorCell = detection;
            m_manualReference = manualReference;
        }

        public Cell LimitsHaveChangedCell
        {
            get { return m_limitsChangedCell; }
        }

        /// <summary>
        /// Write-only. It pushes the flag to each range in the construction-time array.
        /// </summary>
        public bool FastFrameSupported
        {
            set
            {
                foreach (SpuriousMeasurementRange range in m_initialRanges)
                {
                    range.FastFrameSupported = value;
                }
            }
        }

        private BooleanCell m_limitsChangedCell;
        private NumericCell m_cfCell;
        private NumericCell m_widthCell;
        private EnumCell<PowerReferenceSelection> m_powerRef;
        private NumericCell m_thresholdCell;
        private NumericCell m_intBWCell;
        private NumericCell m_rbwCell;
        private EnumCell<DetectorType> m_detectorCell;
        private NumericCell m_manualReference;
        /// <summary>
        /// Cached copy of the power-reference cell, refreshed in Update only when that cell
        /// propagates. AdditionalRanges and WriteAdditionalInfo read this cache, not the cell, and
        /// it holds the enum's default value until the first such update.
        /// </summary>
        private PowerReferenceSelection m_powerRefVal;
        private SpuriousMeasurementRange[] m_initialRanges;
        private ILancerAnalysisParameters m_analysisParameters;
        private ISpuriousParameters m_spuriousParameters;

        public override void CreateChildren()
        {
            base.CreateChildren();
            // The flags below keep this cell out of saving, touching and defaulting, and stop it
            // notifying this collection. It acts purely as a trigger for LimitsChanged.
            m_limitsChangedCell = new BooleanCell(base.ISDB, "limitsChanged", false, false);
            m_limitsChangedCell.UpdateFunction = UpdateLimitsChanged;
            m_limitsChangedCell.Savable = false;
            m_limitsChangedCell.Touchable = false;
            m_limitsChangedCell.Defaultable = false;
            m_limitsChangedCell.NotifyParent = false;
            base.AddChild(m_limitsChangedCell);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Power reference, centre frequency and width shape the carrier range. Range scope and
            // the selected single range decide which ranges count toward the overall start and
            // stop.
            MakeDependentOn(m_powerRef);
            MakeDependentOn(m_cfCell);
            MakeDependentOn(m_widthCell);
            MakeDependentOn(m_spuriousParameters.WhichRanges);
            MakeDependentOn(m_spuriousParameters.SelectedSingleRange);
            CreateLimitsDependencies();
        }

        /// <summary>
        /// A single-element array reused on every read of AdditionalRanges. Callers get the same
        /// array object, with its bounds overwritten each time.
        /// </summary>
        private FreqRange[] m_carrierRange = { new FreqRange() };
        protected override FreqRange[] AdditionalRanges
        {
            get
            {
                FreqRange[] retVal = null;

                // A span is returned only when the carrier cells are set and the cached selection
                // is Carrier; otherwise the result is null. For example, cf 1000 MHz and width 10
                // MHz give 995 MHz to 1005 MHz.
                if (m_cfCell != null && m_widthCell != null && m_powerRefVal == PowerReferenceSelection.Carrier)
                {
                    decimal cf = m_cfCell.ValueDecimal;
                    decimal width = m_widthCell.ValueDecimal;
                    m_carrierRange[0].StartF = cf - (width / 2);
                    m_carrierRange[0].StopF = cf + (width / 2);
                    retVal = m_carrierRange;
                }

                return retVal;
            }
        }

        protected override void WriteAdditionalInfo(TextWriter writer)
        {
            // Write the carrier power selection
            writer.WriteLine(m_powerRef.LongName + Comma + m_powerRef.Value);

            // Write cells depending on the carrier power selection
            switch (m_powerRefVal)
            {
                // Each line is the long name, the value and, for numerics, the units, separated by
                // commas. The line order must match the order ReadAdditionalInfo reads them back.
                case PowerReferenceSelection.Carrier:
                    writer.WriteLine(m_cfCell.LongName + Comma + m_cfCell.Value + Comma + m_cfCell.BaseUnits);
                    writer.WriteLine(m_widthCell.LongName + Comma + m_widthCell.ValueDecimal + Comma + m_widthCell.BaseUnits);
                    writer.WriteLine(m_thresholdCell.LongName + Comma + m_thresholdCell.ValueDecimal + Comma + m_thresholdCell.BaseUnits);
                    writer.WriteLine(m_intBWCell.LongName + Comma + m_intBWCell.ValueDecimal + Comma + m_intBWCell.BaseUnits);
                    writer.WriteLine(m_rbwCell.LongName + Comma + m_rbwCell.ValueDecimal + Comma + m_rbwCell.BaseUnits);
                    writer.WriteLine(m_detectorCell.LongName + Comma + m_detectorCell.Value);
                    break;
                // Manual reference needs only the reference power line.
                case PowerReferenceSelection.Manual:
                    writer.WriteLine(m_manualReference.LongName + Comma + m_manualReference.Value + Comma + m_manualReference.BaseUnits);
                    break;
                case PowerReferenceSelection.None:
                default:
                    // No other info is required here
                    break;
            }
        }

        /// <summary>
        /// Holds carrier settings parsed from a file until CommitAdditionalInfo writes them into
        /// the cells, so reading does not change cell state.
        /// </summary>
        private class CarrierReferenceAdditionalInformation
        {
            public CarrierReferenceAdditionalInformation(decimal cf, decimal width, decimal threshold, decimal intBW, decimal rbw, string detectorString)
            {
                CF = cf;
                Width = width;
                Threshold = threshold;
                IntegrationBW = intBW;
                RBW = rbw;
                DetectorString = detectorString;
            }

            public decimal CF;
            public decimal Width;
            public decimal Threshold;
            public decimal IntegrationBW;
            public decimal RBW;
            public string DetectorString;
        }

        private class ManualReferenceAdditionalInformation
        {
            public ManualReferenceAdditionalInformation(decimal referencePower)
            {
                ReferencePower = referencePower;
            }

            public decimal ReferencePower;
        }

        /// <summary>
        /// Reads the power-reference line first, then the lines that selection requires, in the
        /// order WriteAdditionalInfo wrote them. Only the Carrier case returns a range, built as cf
        /// ± width/2; Manual and None return null.
        /// </summary>
        protected override FreqRange[] ReadAdditionalInfo(TextReader reader, out object additionalInfo)
        {
            additionalInfo = null;
            FreqRange[] carrierRange = null;
            string powerRefString = ReadCarrierEnum(reader, m_powerRef);
            // Enum.Parse throws ArgumentException if the saved text is not a
            // PowerReferenceSelection name.
            PowerReferenceSelection powerRefSelection = (PowerReferenceSelection)Enum.Parse(typeof(PowerReferenceSelection), powerRefString);
            switch (powerRefSelection)
            {
                case PowerReferenceSelection.Carrier:
                    decimal cf = ReadCarrierNumeric(reader, m_cfCell);
                    decimal width = ReadCarrierNumeric(reader, m_widthCell);
                    decimal threshold = ReadCarrierNumeric(reader, m_thresholdCell);
                    decimal intBW = ReadCarrierNumeric(reader, m_intBWCell);
                    decimal rbw = ReadCarrierNumeric(reader, m_rbwCell);
                    string detectorString = ReadCarrierEnum(reader, m_detectorCell);
                    additionalInfo = new CarrierReferenceAdditionalInformation(cf, width, threshold, intBW, rbw, detectorString);

                    carrierRange = new FreqRange[1];
                    // With cf 2000 and width 100 in the file, the carrier range spans 1950 to
                    // 2050.
                    carrierRange[0] = new FreqRange(-1, cf - (width / 2), cf + (width / 2));

                    break;
                case PowerReferenceSelection.Manual:
                    decimal refPower = ReadCarrierNumeric(reader, m_manualReference);
                    additionalInfo = new ManualReferenceAdditionalInformation(refPower);
                    break;
                case PowerReferenceSelection.None:
                default:
                    // No other info is required here
                    break;
            }
            return carrierRange;
        }

        /// <summary>
        /// The holder's type picks the selection; null or any other object sets None. Only
        /// m_powerRef is set here, and the cached m_powerRefVal follows on a later Update when that
        /// cell propagates.
        /// </summary>
        protected override void CommitAdditionalInfo(object additionalInfo)
        {
            if (additionalInfo is CarrierReferenceAdditionalInformation)
            {
                CarrierReferenceAdditionalInformation tempInfo = additionalInfo as CarrierReferenceAdditionalInformation;
                m_powerRef.Value = PowerReferenceSelection.Carrier;
                m_cfCell.ValueDecimal = tempInfo.CF;
                m_widthCell.ValueDecimal = tempInfo.Width;
                m_thresholdCell.ValueDecimal = tempInfo.Threshold;
                m_intBWCell.ValueDecimal = tempInfo.IntegrationBW;
                m_rbwCell.ValueDecimal = tempInfo.RBW;
                // The detector is restored from its saved text by the cell itself rather than
                // parsed here.
                m_detectorCell.RestoreValue(tempInfo.DetectorString);
            }
            else if (additionalInfo is ManualReferenceAdditionalInformation)
            {
                ManualReferenceAdditionalInformation tempInfo = additionalInfo as ManualReferenceAdditionalInformation;
                m_powerRef.Value = PowerReferenceSelection.Manual;
                m_manualReference.ValueDecimal = tempInfo.ReferencePower;
            }
            else
            {
                m_powerRef.Value = PowerReferenceSelection.None;
            }
        }

        /// <summary>
        /// Uses the analysis parameters' minimum measurement bandwidth, or 1 when no analysis
        /// parameters were given.
        /// </summary>
        protected override decimal MinimumRangeSpan
        {
            get
            {
                decimal minRange = 1;
                if (m_analysisParameters != null)
                {
                    minRange = m_analysisParameters.MeasurementBandwidth.MinimumDecimal;
                }
                return minRange;
            }
        }

        // For Spurious, only the selected range is used when the range scope is set to single
        protected override bool IncludeInOverallStartStopFrequencies(SpuriousMeasurementRange range)
        {
            // Defaults to true, so every range counts when there are no spurious parameters or the
            // scope is not Single.
            bool retVal = true;

            if (m_spuriousParameters != null)
            {
                switch (m_spuriousParameters.WhichRanges.Value)
                {
                    case FrequencyRangeSelection.Single:
                        retVal = (range.RangeName == m_spuriousParameters.SelectedSingleRange.Value);
                        break;
                    default:
                        // If multi is selected, all ranges are used, so don't set retVal
                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// This overload covers extra ranges such as the carrier span. They count only when the
        /// scope is Multi, and never when there are no spurious parameters.
        /// </summary>
        protected override bool IncludeInOverallStartStopFrequencies(FreqRange range)
        {
            bool retVal = false;

            if (m_spuriousParameters != null)
            {
                retVal = (m_spuriousParameters.WhichRanges.Value == FrequencyRangeSelection.Multi);
            }

            return retVal;
        }

        public override void Update()
        {
            // The cache is refreshed first, so it is current by the time base.Update runs.
            if (ISDB.CellChangeReasonIncludes(m_powerRef, ChangeReason.Propagate))
            {
                m_powerRefVal = m_powerRef.Value;
            }

            // The overall start and stop frequencies are recomputed when the range scope or the
            // selected single range propagated, since either changes which ranges are included.
            if (ISDB.ParameterChangeReasonIncludes(m_spuriousParameters.WhichRanges, ChangeReason.Propagate) || ISDB.ParameterChangeReasonIncludes(m_spuriousParameters.SelectedSingleRange, ChangeReason.Propagate))
            {
                SetOverallStartStopFrequencies();
            }
            base.Update();
        }

        /// <summary>
        /// Marks the cell changed with Propagate whenever it is updated, so a change in any limit
        /// cell it depends on is passed on. The boolean value itself is never altered.
        /// </summary>
        private void UpdateLimitsChanged(Cell _cell)
        {
            _cell.Changed(ChangeReason.Propagate);
        }

        /// <summary>
        /// Links six cells from each construction-time range to the limits cell.
        /// </summary>
        private void CreateLimitsDependencies()
        {
            foreach (SpuriousMeasurementRange range in m_initialRanges)
            {
                m_limitsChangedCell.MakeDependentOn(range.Enabled as Cell);
                m_limitsChangedCell.MakeDependentOn(range.AbsoluteLimitStart as Cell);
                m_limitsChangedCell.MakeDependentOn(range.AbsoluteLimitStop as Cell);
                m_limitsChangedCell.MakeDependentOn(range.RelativeLimitStart as Cell);
                m_limitsChangedCell.MakeDependentOn(range.RelativeLimitStop as Cell);
                m_limitsChangedCell.MakeDependentOn(range.LimitTypeSelection as Cell);
            }
        }

        private decimal ReadCarrierNumeric(TextReader reader, Cell cell)
        {
            string[] items = GetLine(reader);
            if (items.Length < 3)
            {
                throw LoadException("Invalid carrier information");
            }

            if (items[0] != cell.LongName)
            {
                throw LoadException("Invalid " + cell.LongName + " header");
            }

            return RSAMath.SafeConvert(Convert.ToDouble(items[1]));
        }

        /// <summary>
        /// Expects at least two fields with a matching header, and returns the raw value text
        /// without checking it against the enum.
        /// </summary>
        private string ReadCarrierEnum(TextReader reader, Cell cell)
        {
            string[] items = GetLine(reader);
            if (items.Length < 2)
            {
                throw LoadException("Invalid carrier information");
            }

            if (items[0] != cell.LongName)
            {
                throw LoadException("Invalid " + cell.LongName + " header");
            }

            return items[1];
        }
    }
}
