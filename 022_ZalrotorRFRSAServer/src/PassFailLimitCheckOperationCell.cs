/*
 * Keeps a pass/fail limit comparison for a search operation, following the same path as the other
 * limit-check cells: every setter route ends in the Comparison setter, which filters through the
 * base Quantize and, on a real change, updates the shared limit object and raises the change
 * event. Here a comparison fits a result only by the result's type, not by a list of allowed
 * values, and the default offered to a new result is always Pass.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server {
    public class PassFailLimitCheckOperationCell : SearchOperationBase, IPassFailSearchOperation {
        private PassFailLimitComparison? m_comparison = null;
        
        public PassFailLimitCheckOperationCell(InstrumentStateDatabase db, String name) : base(db, name) {
            m_cellType = "PassFailLimitCheck";
        }

        public PassFailLimitComparison? Comparison {
            get {
                using(ISDB.BeginImplicitTransaction()) {
                    return m_comparison;
                }
            }
            set {
                using(ITransaction trans = ISDB.BeginImplicitTransaction()) {
                    if((m_comparison != value) || (m_comparison == null)) {
                        PassFailLimitComparison? qComp = null;
                        // With a result attached whose type is not pass/fail, ApplicableToSource
                        // is false for every value, so Quantize returns the current comparison and
                        // the assignment has no effect.
                        Object operation = Quantize(value);
                         
                        if(operation != null) {
                            qComp = (PassFailLimitComparison)operation;
                        }

                        if(qComp != m_comparison) {
                            m_comparison = qComp;
                            // Created once, on the first accepted change, and reused for every
                            // later one.
                            CreateLimitObject();
                            m_limitObject.PassFailOperation = m_comparison;
                            ComparisonHasChanged();
                        }
                    }
                }
            }
        }

        protected override void SetComparison(String comparison) {
            try {
                Comparison = (PassFailLimitComparison)Enum.Parse(typeof(PassFailLimitComparison), comparison);
            }
            catch {
                // Null or unknown names make Enum.Parse throw, and that case clears the
                // comparison.
                Comparison = null;
            }
        }

        protected override void SetComparison(Object comparison) {
            try {
                if(comparison != null) {
                    Comparison = (PassFailLimitComparison)comparison;
                }
                else {
                    Comparison = null;
                }
            }
            catch {
                Comparison = null;
            }
        }

        protected override Object GetComparison() {
            return Comparison;
        }

        protected override Object PickAllowableComparison(IResult result) {
            // The base asks for this only when the new result rejects the current comparison. For
            // a pass/fail result that happens when the comparison is null, so a cell with none
            // gets Pass; for other result types Quantize rejects Pass too and the old comparison
            // stays.
            return PassFailLimitComparison.Pass;
        }

        protected override bool ApplicableToSource(ResultLimitInformation source, Object comparison) {
            bool retVal = false;
            
            // A null comparison counts as not applicable even for a pass/fail result, which is
            // what lets a new pass/fail result give an empty cell its default.
            if((source != null) && (comparison != null) && (source.TypeOfResult == ResultType.PassFail)) {
                retVal = true;
            }
            
            return retVal;
        }

        public override ISearchOperationInternal Clone() {
            using(ISDB.BeginImplicitTransaction()) {
                PassFailLimitCheckOperationCell newCell = new PassFailLimitCheckOperationCell(ISDB, Name);
            
                newCell.SearchSystem = m_search;
                // The copy has no result attached, so Quantize accepts whatever comparison this
                // cell holds.
                newCell.Comparison = Comparison;
        
                return newCell;
            }
        }

        public override bool ChangeOutput(string newOutput) {
            using(ITransaction trans = ISDB.BeginImplicitTransaction()) {
                bool success = false;
                PassFailLimitComparison? operation = null;

                try { 
                    // A failed parse is swallowed, so the method returns false and leaves the
                    // comparison as it was; true does not prove the comparison changed.
                    object op = Enum.Parse(typeof(PassFailLimitComparison), newOutput); 
                    operation = (PassFailLimitComparison)op; 
                }

                catch{ }

                if(operation != null) {
                    Comparison = operation;
                    success = true;
                }

                return success;
            }
        }

        public PassFailLimitComparison? LimitComparison {
            get {
                return Comparison;
            }
        }
    }
}
