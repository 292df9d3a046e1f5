/*
 * Provides the shared machinery for limit-check search operations, which subclasses fill in by
 * supplying their typed comparison. A cell holds a result source and a comparison kept valid for
 * that source. It also holds a lazily created limit object that performs the check, plus a cache
 * that saves recomputing the check when the result has no new values. When the source changes,
 * Result picks a comparison the new source allows and rewires the limit object. Comparison changes
 * clear the cache and raise OutputChanged. Save and Restore write and read the comparison name
 * followed by the limit object, in that order.
 */
using System;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server {
    public abstract class SearchOperationBase : Cell {
        public enum changeReason {
            ComparisonChanged = 32,
        };
    
        private static string s_operationElementName = "Operation";
    
        protected LimitObjectCell m_limitObject = null;
        /// <summary>
        /// Read by Quantize to filter comparisons, so it must be set before a comparison is applied
        /// for the new source.
        /// </summary>
        protected IResult m_source = null;
    
        protected ISearchSystemInternal m_search = null;

        /// <summary>
        /// Last results from the limit object, returned by Operation while the source reports no
        /// new values; cleared by comparison and source changes.
        /// </summary>
        private ISearchResult[] m_cachedResults = null;
    
        /// <summary>
        /// NewValueCount seen by the last recompute; null forces the next good result to be treated
        /// as new.
        /// </summary>
        private ulong? m_previousResultCount = null;
    
        public event EventHandler OutputChanged {
            add {
                // ComparisonHasChanged raises Change1, so subscribers hear about every accepted
                // comparison change.
                addEvent(value, ChangeReason.Change1);
            }
            remove {
                removeEvent(value, ChangeReason.Change1);
            }
        }
    
        public SearchOperationBase(InstrumentStateDatabase db, String name) : base(db, name) {
    
        }

        public override void Dispose() {
            base.Dispose();
            
            if(m_limitObject != null) {
                m_limitObject.Dispose();
            }
        }

        public override void Save(CellArchive archive, SaveSubset saveWhat) {
            base.Save(archive, saveWhat);
            
            // The comparison element is written before the limit object, matching the order
            // Restore reads them in.
            archive.Writer.WriteElementString(s_operationElementName, GetComparison().ToString());
            
            m_limitObject.Save(archive, saveWhat);
            m_limitObject.EndSave(archive);
        }
        
        public override void Restore(CellArchive archive, SaveSubset restoreWhat) {
            String outputValue = archive.Reader.ReadElementString(s_operationElementName);
            
            // SetComparison goes through Quantize, so a stored comparison that the current source
            // does not allow is not applied; a non-null one also creates the limit object that the
            // following steps use.
            SetComparison(outputValue);
            
            String cell, name;
            
            // The limit object is always created with the name "limit", which is why only a cell
            // of that name is restored into it.
            if(archive.ReadStartCell(out cell, out name) && (name == "limit")) {
                if(m_limitObject.CellTypeName != cell) {
                    archive.ThrowRestoreError("Cell being restored does not match found in archive\nArchive: " + cell + " Cell: " + m_limitObject.CellTypeName);
                }
                
                if(archive.SkipToElementContent()) {
                    m_limitObject.Restore(archive, restoreWhat);
                    archive.SkipToEndElement(cell);
                    archive.Reader.ReadEndElement();;
                }
            }
        }

        public override String ToString() {
            // Uses AttributedEnum rather than the plain name, so this can differ from Output.
            return AttributedEnum.ToString(GetComparison());
        }

        protected abstract void SetComparison(String comparison);
        protected abstract void SetComparison(Object comparsion);
        protected abstract Object GetComparison();
        public abstract ISearchOperationInternal Clone();

        public abstract bool ChangeOutput(string newOutput);

        public ISearchSystemInternal SearchSystem {
            set {
                m_search = value;
            }
        }

        protected abstract Object PickAllowableComparison(IResult result);
        
        protected abstract bool ApplicableToSource(ResultLimitInformation source, Object comparison);

        public bool ApplicableToSource(ResultLimitInformation source) {
            using(ISDB.BeginImplicitTransaction()) {
                // Checks the current comparison against the given source; subclasses decide what
                // fits.
                return ApplicableToSource(source, GetComparison());
            }
        }

        public ISearchResult[] Operation(IResult source) {
            using(ITransaction trans = ISDB.BeginImplicitTransaction()) {
                ISearchResult[] retVal = null;
    
                // When the result is not new, the cached array is returned as is, which is null
                // after a cache clear until the value count changes again.
                if(NewResult(source)) {
                    if((m_limitObject != null) && (GetComparison() != null)) {
                        retVal = m_limitObject.Operation(source);
                        // Clearing the cache does not reset the stored count, so after a
                        // comparison change the same count returns null rather than recomputing.
                        m_cachedResults = retVal;
                    }
                }
                else {
                    retVal = m_cachedResults;
                }
        
                return retVal;
            }
        }

        public void Save(XmlWriter writer) {
            CellArchive archive = new CellArchive(writer);
            
            // Only setup state is saved, for both the comparison and the limit object.
            Save(archive, SaveSubset.SetupOnly);
            EndSave(archive);
        }
        
        public void Restore(XmlReader reader) {
            CellArchive archive = new CellArchive(reader);
            
            // An explicit transaction wraps the whole restore so its comparison and limit changes
            // happen together.
            using(ISDB.BeginTransaction()) {
                Restore(archive, SaveSubset.SetupOnly);
            }
        }

        public String Output {
            get {
                using(ITransaction trans = ISDB.BeginImplicitTransaction()) {
                    Object comparison = GetComparison();
    
                    if(comparison != null) {
                        return comparison.ToString();
                    }
        
                    // A missing comparison yields an empty string, not null.
                    return String.Empty;
                }
            }
        }

        public String DisplayName {
            get {
                using(ISDB.BeginImplicitTransaction()) {
                    return ToString();
                }
            }
        }

        public ILimitObject LimitObject {
            get {
                using(ISDB.BeginImplicitTransaction()) {
                    return m_limitObject;
                }
            }
        }
        
        public IResult Result {
            get {
                using(ISDB.BeginImplicitTransaction()) {
                    return m_source;
                }
            }
            set {
                using(ITransaction trans = ISDB.BeginImplicitTransaction()) {
                    if(m_source != value) {
                        // Both are reset so the first Operation on the new source recomputes
                        // instead of returning results for the old one.
                        m_previousResultCount = null;
                        m_cachedResults = null;
                        
                        // Worked out before m_source changes, but checked against the new source
                        // explicitly.
                        Object comparison = GetValidComparison(value);
                        
                        // Must be stored before SetComparison, since Quantize filters against
                        // m_source.
                        m_source = value;
                        
                        if(m_limitObject != null) {
                            // The limit object is detached while its operation changes and
                            // reattached below, so the change is applied with no result in place.
                            m_limitObject.Result = null;
                        }
                 
                        SetComparison(comparison);
                    
                        if(m_limitObject != null) {
                            m_limitObject.Result = value;
                        }
                    }
                }
            }
        }

        private Object GetValidComparison(IResult newSource) {
            Object comparison = GetComparison();
            
            if((newSource != null) && (!ApplicableToSource(newSource.ResultInformation))) {
                // For example, a source listing no allowed comparisons makes the array and scalar
                // cells pick null, which then clears the comparison.
                comparison = PickAllowableComparison(newSource);
            }
            
            return comparison;
        }
        
        protected void ComparisonHasChanged() {
            m_cachedResults = null;
            // Clearing the cache here ensures the next recompute uses the new comparison.
            Changed(ChangeReason.Change1);
        }

        protected void CreateLimitObject() {
            if(m_limitObject == null) {
                // m_search is read only at creation, so setting SearchSystem afterwards does not
                // reach an existing limit object.
                m_limitObject = new LimitObjectCell(ISDB, "limit", m_search);
                m_limitObject.Result = Result;
            }
        }

        protected Object Quantize(Object comparison) {
            if(comparison == null) {
                return comparison;
            }
            
            // The current comparison is returned instead of the rejected value, so callers see no
            // change; with no source every value is accepted.
            if((m_source != null) && (!ApplicableToSource(m_source.ResultInformation, comparison))) {
                return GetComparison();
            }
            
            return comparison;
        }

        private bool NewResult(IResult result) {
            // A result whose status is not Good never triggers a recompute; Operation then returns
            // the cached results.
            if(result.Status != ResultStatus.Good) {
                return false;
            }
            
            AcquisitionTimeSpan ats = result.TimeSpan;
            
            if(ats.Valid == false) {
                // Without a valid acquisition time span there is no way to tell new data, so every
                // call recomputes.
                return true;
            }
            
            // For example, counts of 5, 5, 6 recompute on the first call, reuse the cache on the
            // second, and recompute on the third.
            if(result.NewValueCount != m_previousResultCount) {
                m_previousResultCount = result.NewValueCount;
                return true;
            }
            
            return false;
        }
    }
}
