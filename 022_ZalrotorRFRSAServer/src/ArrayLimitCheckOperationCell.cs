/*
 * Keeps an array limit comparison for a search operation and holds it to the comparisons the
 * attached result allows. Every way of setting it goes through the Comparison setter:
 * SetComparison, ChangeOutput and Clone all do. The setter filters the value through the base
 * Quantize. On a real change it pushes the value to the shared limit object and raises the change
 * event. The base class calls PickAllowableComparison and ApplicableToSource when the result
 * source changes, and LimitValue exposes the limit object's value as a mask.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server {
    public class ArrayLimitCheckOperationCell : SearchOperationBase, IMaskSearchOperation {
        private ArrayLimitComparison? m_comparison = null;
        
        public ArrayLimitCheckOperationCell(InstrumentStateDatabase db, String name) : base(db, name) {
            m_cellType = "ArrayLimitCheck";
        }
            
        public ArrayLimitComparison? Comparison {
            get {
                using(ISDB.BeginImplicitTransaction()) {
                    return m_comparison;
                }
            }
            set {
                using(ITransaction trans = ISDB.BeginImplicitTransaction()) {
                    if((m_comparison != value) || (m_comparison == null)) {
                        ArrayLimitComparison? qComp = null;
                        // Quantize passes null through, but when an attached result does not allow
                        // the value it returns the current comparison, so a rejected value leaves
                        // the cell as it was.
                        Object operation = Quantize(value);
                         
                        if(operation != null) {
                            qComp = (ArrayLimitComparison)operation;
                        }

                        if(qComp != m_comparison) {
                            m_comparison = qComp;
                            // The limit object is built on the first accepted change and reused
                            // after that; a change back to null still reaches it.
                            CreateLimitObject();
                            m_limitObject.ArrayOperation = m_comparison;
                            ComparisonHasChanged();
                        }
                    }
                }
            }
        }
        
        protected override void SetComparison(String comparison) {
            try {
                Comparison = (ArrayLimitComparison)Enum.Parse(typeof(ArrayLimitComparison), comparison);
            }
            catch {
                // Enum.Parse throws on a null or unknown name, so such input clears the comparison
                // instead of keeping the old one.
                Comparison = null;
            }
        }

        protected override void SetComparison(Object comparison) {
            try {
                if(comparison != null) {
                    Comparison = (ArrayLimitComparison)comparison;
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
            ArrayLimitComparison? alc = null;
            
            if((result.ResultInformation.AllowedArrayComparisons != null) && (result.ResultInformation.AllowedArrayComparisons.Length > 0)) {
                // The first allowed entry is the default used when a new result rejects the
                // current comparison; with no list or an empty one this is null, which clears the
                // comparison.
                alc = result.ResultInformation.AllowedArrayComparisons[0];
            }
            
            return alc;
        }

        protected override bool ApplicableToSource(ResultLimitInformation source, Object comparison) {
            bool retVal = false;
            
            if((source != null) && (comparison != null) && (source.AllowedArrayComparisons != null)) {
                retVal = Array.IndexOf(source.AllowedArrayComparisons, comparison) >= 0;
            }
            
            return retVal;
        }

        public override ISearchOperationInternal Clone() {
            using(ISDB.BeginImplicitTransaction()) {
                ArrayLimitCheckOperationCell newCell = new ArrayLimitCheckOperationCell(ISDB, Name);
            
                newCell.SearchSystem = m_search;
                // SearchSystem is set first so the limit object created by this assignment
                // receives it; the copy has no result attached, so Quantize accepts any
                // comparison.
                newCell.Comparison = Comparison;
        
                return newCell;
            }
        }

        public override bool ChangeOutput(string newOutput) {
            using(ISDB.BeginImplicitTransaction()) {
                bool success = false;
                ArrayLimitComparison? operation = null;

                try {
                    // Unlike SetComparison(String), an unparseable name here leaves the comparison
                    // unchanged and returns false; true only means the name parsed, since Quantize
                    // may still keep the old value.
                    object op = Enum.Parse(typeof(ArrayLimitComparison), newOutput);
                    operation = (ArrayLimitComparison)op;
                }

                catch { }

                if(operation != null) {
                    Comparison = operation;
                    success = true;
                }

                return success;
            }
        }

        public ArrayLimitComparison? LimitComparison {
            get {
                return Comparison;
            }
        }

        public ILimitMask LimitValue {
            get {
                using(ISDB.BeginImplicitTransaction()) {
                    if(m_limitObject != null) {
                        // Null until a comparison has created the limit object, and also null when
                        // that object's value is not a mask.
                        return (m_limitObject.LimitValue as ILimitMask);
                    }
                    
                    return null;
                }
            }
        }
    }
}
