/*
 * Drives a spurious measurement over a list of frequency ranges: each tuning set is one range and
 * each tuning inside it is one piece of that range. The range plan and the range count come from
 * two delegates given to the constructor, and they are called again on every property read, so the
 * values always follow whatever plan the delegates return at that moment. NextData advances the
 * base sequencer and also counts steps for PercentComplete, whose total is set through
 * SetProgressInfo. When a carrier range index is set, CurrentRangePlanIndex maps tuning sets to
 * range plan entries so that the carrier range is handled first.
 */
using System;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Analysis Sequencer.
    /// </summary>
    public class SpuriousCISPRSequencer : CISPRSequencer
    {
        public SpuriousCISPRSequencer(GetCurrentRangePlan getRangeDelegate, GetNumberRanges getNumRangesDelegate)
        {
            this.getRangeDelegate = getRangeDelegate;
            this.getNumRangesDelegate = getNumRangesDelegate;
        }

        /// <summary>
        /// Reset the sequencer.
        /// </summary>
        override public void Reset()
        {
            // Only the progress counter is cleared here; carrierRangePlanIndex is private and
            // keeps its value across a reset.
            base.Reset();

            this.currentForPercentComplete = 0;
        }

        public override void NextData(
            IRecord record,
            out bool beginNewTuningSet,
            out bool beginFirstTuningSet,
            out bool newTuning,
            out bool done)
        {
            base.NextData(record, true, out beginNewTuningSet, out beginFirstTuningSet, out newTuning, out done);

            // A first tuning sets the counter to -1, which PercentComplete reports as 100; the
            // following call raises it to 0.
            if (IsFirstTuning)
                this.currentForPercentComplete = -1;
            else
                this.currentForPercentComplete++;
        }

        public override int PercentComplete
        {
            get
            {
                // Reports 100 when the count is at or past the total, before the first step, or
                // when the total is 0 or 1 (which also avoids dividing by zero). Otherwise, with
                // current 3 and total 8, it returns 37.5 rounded by RSAMath.RoundInt.
                return ((this.currentForPercentComplete >= this.totalForPercentComplete) ||
                        (this.currentForPercentComplete < 0) ||
                        (this.totalForPercentComplete <= 1))
                    ? 100
                    : RSAMath.RoundInt(100.0 * this.currentForPercentComplete / this.totalForPercentComplete);
            }
        }

        // HACK!!!!!
        // for the GR hack, need knowing when this new tuning starts
        // a new range
        public bool IsNewRange
        {
            // Tuning sets are ranges here, so a new tuning set means a new range.
            get { return this.IsNewTuningSet; }
        }

        public void SetProgressInfo(int totalCisprPieces)
        {
            // Must be called before progress is read; while the total stays at 0, PercentComplete
            // reports 100.
            this.totalForPercentComplete = totalCisprPieces;
        }


        int carrierRangePlanIndex = -1; // hack

        public int CurrentRangePlanIndex // for RangeData
        {
            get
            {
                int rangePlanIndex = this.TuningSetIndex;
                int tuningSetIndex = this.TuningSetIndex;
                // With carrier index 2, tuning sets 0, 1, 2 and 3 map to plan entries 2, 0, 1 and
                // 3: set 0 goes to the carrier, the sets up to the carrier shift down by one, and
                // later sets keep their own index. A negative carrier index leaves every set
                // unchanged.
                if (this.carrierRangePlanIndex >= 0)
                {
                    if (tuningSetIndex == 0)
                        rangePlanIndex = this.carrierRangePlanIndex;
                    else if (tuningSetIndex <= this.carrierRangePlanIndex)
                        rangePlanIndex = tuningSetIndex - 1;
                }
                
                return rangePlanIndex;
            }
        }

        // This is used to initialize the Spurious Measurement by RangeFinder.
        // Set the range ONLY.  Do not call this method to set tuning set index,
        // tuning index, or reference power.
        public int CarrierRangePlanIndex
        {
            set
            {
                // Write-only; -1 turns the carrier remapping off.
                carrierRangePlanIndex = value;
            }
        }

        public override int NumberCISPRDatasets
        {
            get
            {
                // Falls back to 1 when there is no delegate or the plan is null.
                int numPieces = 1;

                if (getRangeDelegate != null)
                {
                    RangePlan rangePlan = getRangeDelegate();
                    if (rangePlan != null)
                    {
                        numPieces = rangePlan.NumberOfPieces;
                    }
                }
                return numPieces;
            }
        }

        public override int NumberTuningSets // TuningSets are ranges
        {
            get
            {
                int numRanges = 1;

                if (getNumRangesDelegate != null)
                {
                    numRanges = getNumRangesDelegate();
                }
                return numRanges;
            }
        }

        public override int NumberTuningsInTuningSet // tunings are range pieces
        {
            get
            {
				int numTunings = 1;

                if (getRangeDelegate != null)
                {
                    RangePlan rangePlan = getRangeDelegate();
                    if (rangePlan != null)
                    {
                        // The count of tuning frequencies in the current plan is the count of
                        // tunings in this tuning set.
                        numTunings = rangePlan.TuningFrequency.Count;
                    }
                }
                return numTunings;
            }
        }

        public override double T1
        {
            get
            {
                double t1 = 0.0;
                if (getRangeDelegate != null)
                {
                    RangePlan rangePlan = getRangeDelegate();
                    if (rangePlan != null)
                    {
                        // An out-of-range TuningIndex gives 0.0 instead of throwing. Example: a
                        // sample count of 1000 at a SamplingRate of 1e6 gives 0.001.
                        if (this.TuningIndex < rangePlan.Samples.Count)
                        {
                            t1 = rangePlan.Samples[this.TuningIndex] / rangePlan.SamplingRate;
                        }
                    }
                }
				return t1;
            }
        }

        public override double T2
        {
            get
            {
                double t2 = 0.0;
                if (getRangeDelegate != null)
                {
                    RangePlan rangePlan = getRangeDelegate();
                    if (rangePlan != null)
                    {
                        // Unlike T1, this value does not depend on the tuning index.
                        t2 = rangePlan.T2;
                    }
                }
                return t2;
            }
        }

        /// <summary>
        /// Called on every read of the plan-based properties, so it must return the current range's
        /// plan.
        /// </summary>
        public delegate RangePlan GetCurrentRangePlan();

        public delegate int GetNumberRanges();

        private GetCurrentRangePlan getRangeDelegate;

        private GetNumberRanges getNumRangesDelegate;

        private int totalForPercentComplete = 0;
        private int currentForPercentComplete = 0;
    }
}
