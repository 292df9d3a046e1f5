/*
 * Keeps a scalar limit comparison for a search operation, restricted to the scalar comparisons the
 * attached result lists as allowed. All setters funnel into the Comparison setter, which filters
 * through the base Quantize and, on a real change, creates the shared limit object if needed,
 * hands it the comparison and raises the change event. The base class uses PickAllowableComparison
 * and ApplicableToSource when the result changes. LimitValue exposes the limit object's numeric
 * value, which Clone copies along with the comparison.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server {
    public class ScalarLimitCheckOperationCell : SearchOperationBase, IScalarSearchOperation {
        private ScalarLimitComparison? m_comparison = null;
        
        public ScalarLimitCheckOperationCell(InstrumentStateDatabase db, String name) : base(db, name) {
            m_cellType = "ScalarLimitCheck";
        }

        public ScalarLimitComparison? Comparison {
            get {
                using(ISDB.BeginImplicitTransaction()) {
                    return m_comparison;
                }
            }
            set {
                using(ITransaction trans = ISDB.BeginImplicitTransaction()) {
                    // The body also runs when the stored comparison is null; then a null value
                    // yields a null qComp equal to the field, so nothing happens.
                    if((m_comparison != value) || (m_comparison == null)) {
                        ScalarLimitComparison? qComp = null;
                        // For example, with a result allowing only one comparison, setting another
                        // makes Quantize return the current value, so qComp equals the field and
                        // no change is raised.
                        Object operation = Quantize(value);
                         
                        if(operation != null) {
                            qComp = (ScalarLimitComparison)operation;
                        }

                        if(qComp != m_comparison) {
                            m_comparison = qComp;
                            // The limit object must exist before its ScalarOperation is set; it is
                            // built once and kept even if the comparison later returns to null.
                            CreateLimitObject();
                            m_limitObject.ScalarOperation = m_comparison;
                            ComparisonHasChanged();
                        }
                    }
                }
            }
        }
        
        protected override void SetComparison(String comparison) {
            try {
                Comparison = (ScalarLimitComparison)Enum.Parse(typeof(ScalarLimitComparison), comparison);
            }
            catch {
                // Enum.Parse throws on null, empty or unknown names, which clears the comparison.
                Comparison = null;
            }
        }

        protected override void SetComparison(Object comparison) {
            try {
                if(comparison != null) {
                    Comparison = (ScalarLimitComparison)comparison;
                }
                else {
                    Comparison = null;
                }
            }
            catch {
                // A value that does not unbox to ScalarLimitComparison also clears the comparison.
                Comparison = null;
            }
        }
        
        protected override Object GetComparison() {
            return Comparison;
        }

        protected override Object PickAllowableComparison(IResult result) {
            ScalarLimitComparison? slc = null;
            
            if((result.ResultInformation.AllowedScalarComparisons != null) && (result.ResultInformation.AllowedScalarComparisons.Length > 0)) {
                // The first allowed entry becomes the default when a new result rejects the
                // current comparison; a missing or empty list gives null, which clears it.
                slc = result.ResultInformation.AllowedScalarComparisons[0];
            }
            
            return slc;
        }
        
        protected override bool ApplicableToSource(ResultLimitInformation source, Object comparison) {
            bool retVal = false;
            
            if((source != null) && (comparison != null) && (source.AllowedScalarComparisons != null)) {
                // Array.IndexOf compares the boxed comparison with each allowed entry by value.
                retVal = Array.IndexOf(source.AllowedScalarComparisons, comparison) >= 0;
            }
            
            return retVal;
        }

        public override ISearchOperationInternal Clone() {
            using(ITransaction trans = ISDB.BeginImplicitTransaction()) {
                ScalarLimitCheckOperationCell newCell = new ScalarLimitCheckOperationCell(ISDB, Name);
            
                newCell.SearchSystem = m_search;
                // SearchSystem must be set before Comparison, because assigning the comparison
                // creates the new cell's limit object using it; with no result on the copy,
                // Quantize accepts the value.
                newCell.Comparison = Comparison;
                // Copies the limit value as well as the comparison, when both this cell and the
                // new one have a limit object, which exists only once a comparison is set.
                if((LimitValue != null) && (newCell.LimitValue != null)) {
                    newCell.LimitValue.Value = LimitValue.Value;
                }
        
                return newCell;
            }
        }

        public override bool ChangeOutput(string newOutput) {
            using(ITransaction trans = ISDB.BeginImplicitTransaction()) {
                bool success = false;
                ScalarLimitComparison? operation = null;

                try { 
                    // Parse failures are swallowed, so the method returns false and the comparison
                    // stays as it was.
                    object op = Enum.Parse(typeof(ScalarLimitComparison), newOutput); 
                    operation = (ScalarLimitComparison)op; 
                }

                catch { }

                if(operation != null) {
                    // Success reports only that the name parsed; Quantize may still keep the old
                    // comparison if the attached result does not allow it.
                    Comparison = operation;
                    success = true;
                }

                return success;
            }
        }
        
        public ScalarLimitComparison? LimitComparison {
            get {
                return Comparison;
            }
        }

        public INumericParameter LimitValue {
            get {
                using(ISDB.BeginImplicitTransaction()) {
                    if(m_limitObject != null) {
                        // Null until a comparison has created the limit object, or when its value
                        // is not a numeric parameter.
                        return (m_limitObject.LimitValue as INumericParameter);
                    }
                    
                    return null;
                }
            }
        }
    }
}
