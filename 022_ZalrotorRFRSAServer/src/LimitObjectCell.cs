/*
 * Evaluates one limit condition against a measurement result and reports the stretches that
 * satisfy it as search results. A limit uses at most one of three comparison kinds: scalar, array
 * (mask) or pass/fail. Each of the three operation setters, when given a non-null value, clears
 * the other two. The Result setter then picks the source and sets up the matching child
 * NumericCell or LimitMaskCell. Update copies changed child values into fields that Operation
 * reads, and PrecomputeMask caches per-point mask bounds until the mask or the waveform's shape
 * changes. Units-changed subscriptions on the source keep the child cell's units and display in
 * step with the result.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Server
{
	//-----------------------------------------------------------//
	//  LimitObjectCell //
	//-----------------------------------------------------------//
    public class LimitObjectCell : CompositeCell, ILimitObjectInternal
    {
        /// <summary>
        /// Helper class -- wraps a conversion delegate as an IUnitsConverter
        /// </summary>
        private class UnitsConverter : IUnitsConverter
        {
            /// <summary>
            /// Bound in SetupScalarLimit and SetupMaskLimit to ConvertScalar, ConvertWaveformX or
            /// ConvertWaveformY, so conversions always use whichever result this limit is attached
            /// to at call time.
            /// </summary>
            private ConvertDelegate convert;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="converter">Delegate that converts from one unit to another (based on current state)</param>
            public UnitsConverter(ConvertDelegate converter)
            {
                convert = converter;
            }
            /// <summary>
            /// Forwards unchanged to the wrapped delegate; the delegate decides how to convert, or
            /// returns x as is when no result is attached.
            /// </summary>
            public decimal Convert(decimal x, UnitsType originalUnits,
                                   UnitsType targetUnits)
            {
                return convert(x, originalUnits, targetUnits);
            }
        } //class UnitsConverter
        /// <summary>
        /// Signature shared by ConvertScalar, ConvertWaveformX and ConvertWaveformY so any of them
        /// can back a UnitsConverter.
        /// </summary>
        private delegate decimal ConvertDelegate(decimal x, UnitsType originalUnits,
                                     UnitsType targetUnits);

        #region ComparisonOperators

        /// <summary>
        /// The three setters below clear the other two whenever one is set non-null, so at most one
        /// of these holds a value; Operation and the Result setter branch on which one it is.
        /// </summary>
        private ScalarLimitComparison? m_scalarComparison = null;   //integrated scalar answer
        private ArrayLimitComparison? m_arrayComparison = null;     //for waveforms
        private PassFailLimitComparison? m_passFailComparison = null; //for pass/fail operation
        #endregion

        #region members

        /// <summary>
        /// Configured from the source's display attributes in SetupScalarLimit; both the scalar
        /// limit and each scalar result pass through it before comparing, so comparisons use
        /// rounded values on both sides.
        /// </summary>
        private FormattedDoubleNumber m_rounder = new FormattedDoubleNumber();
        /// <summary>
        /// Shape of the waveform the mask was last precomputed for (point count, X span, X units,
        /// new-value count); MaskObsolete compares the next waveform against these to decide
        /// whether the cached mask can be reused.
        /// </summary>
        private int m_wfmResultCount;
        private double m_wfmResultXMax;
        private double m_wfmResultXMin;
        private UnitsType m_wfmResultXUnits;
        private ulong m_wfmResultNewValueCount;

        /// <summary>
        /// Used to create the mask cell and to subscribe to units-changed events on the source;
        /// Subscribe does nothing while this is null.
        /// </summary>
        private ISearchSystemInternal m_search;
        private NumericCell m_numericCell;   //scalar limit value
        private LimitMaskCell m_maskCell;    //array limit value
        private IResult m_source;            //source of limit object

        /// <summary>
        /// Refilled together by SetupResultReferences; whichever interfaces the source does not
        /// implement stay null, and the converters and units handlers test them in order.
        /// </summary>
        private IScalarResult m_scalarResult;   //cast of m_source as scalar
        private IWaveformResult m_wfmResult;    //cast of m_source as waveform
		private IPassFailResult m_passFailResult; //cast of m_source as pass/fail

		/// <summary>
		/// Limit value as last read by Update, rounded when a source exists; the scalar and
		/// waveform-against-scalar comparisons read this field, not the cell.
		/// </summary>
		private double m_scalarLimit;
		private LimitMaskSegment[] m_limitMaskUppers;
		private LimitMaskSegment[] m_limitMaskLowers;
        /// <summary>
        /// Starts true so the first mask comparison always builds the precomputed bounds; Update
        /// sets it when the mask cell's segments change and PrecomputeMask clears it after
        /// rebuilding.
        /// </summary>
        private bool m_maskHasChanged = true;
        
        // Values that may not exist are precomputed at once to make the 
        // masking algorithm faster. A Nan value means there is no mask value.
        private FloatArray m_precomputedUpperMask = new FloatArray();
        private FloatArray m_precomputedLowerMask = new FloatArray();
        
		/// <summary>
		/// Holds the waveform value fetched at the start of each waveform comparison, so the loop
		/// reads one consistent set of points.
		/// </summary>
		private IWaveform m_wfmCopy;
        /// <summary>
        /// Keyed by "xUnits,yUnits" strings from CompatabileMaskKey, so a mask the user drew for
        /// one unit pair comes back when the source switches back to those units.
        /// </summary>
        private Dictionary<string,CachedMask> m_cachedMasks = new Dictionary<string,CachedMask>();

        /// <summary>
        /// Snapshot of a mask cell's segments, absolute-X/Y flags and units, kept as plain data
        /// instead of a second cell.
        /// </summary>
        private class CachedMask
        {
            private LimitMaskSegment[] segments;
            private bool absX;
            private bool absY;
            private UnitsType xUnits;
            private UnitsType yUnits;
            public CachedMask()
            {
            }
            // cache information from a mask cell
            public void CopyFromMaskCell(LimitMaskCell maskCell)
            {
                // Can't copy LimitMaskCell because it is an ST cell.
                // merge the upper and lower limits
                LimitMaskSegment[] upper = maskCell.GetUpperSegments(false);
                // Each segment is built with its own WhichLimit value (as CreateDefaultMask
                // shows), so uppers and lowers can share one array and SetSegments can sort them
                // out again.
                LimitMaskSegment[] lower = maskCell.GetLowerSegments(false);
                // Example: 2 upper and 1 lower segment give a 3-slot array, with uppers at indexes
                // 0–1 followed by the lower at index 2.
                segments = new LimitMaskSegment[upper.Length + lower.Length];
                int i = 0;
                for (; i < upper.Length; ++i)
                    segments[i] = upper[i];
                for (int j = 0; j < lower.Length; ++j, ++i)
                    segments[i] = lower[j];

                // The flags and units are cached with the segments because the segment points only
                // mean something together with them.
                absX = maskCell.AbsoluteX;
                absY = maskCell.AbsoluteY;
                xUnits = maskCell.XUnits;
                yUnits = maskCell.YUnits;
            }
            // copy this cache to a mask cell
            public void CopyToMaskCell(LimitMaskCell maskCell)
            {
                // Restores all five cached values in one call, so a restored mask never mixes
                // cached segments with the cell's current flags or units.
                maskCell.SetSegments(absX, absY, xUnits, yUnits, segments);
            }
        }

		/// <summary>
		/// Created once in the constructor so the same delegate instance is passed on every
		/// Subscribe call.
		/// </summary>
		private EventHandler m_scalarUnitsChanged;
		private EventHandler m_wfmUnitsChanged;

		/// <summary>
		/// Tokens returned by m_search.Subscribe; the second is used only for a waveform source,
		/// which needs separate X- and Y-units subscriptions.
		/// </summary>
		private object m_subscription;
        private object m_subscription2;

		private static string s_cellType = "LimitObject";
        /// <summary>
        /// Incremented once per construction to give each instance its own m_instance number.
        /// </summary>
        private static int s_count = 0;

		//constructor
		public LimitObjectCell(InstrumentStateDatabase db, string name,
					ISearchSystemInternal search)
			: base(db, name)
		{
			// The base constructor runs first, so ISDB is ready before any setter or transaction
			// on this cell is used.
			m_cellType = s_cellType;
			m_scalarUnitsChanged = new EventHandler(OnScalarResultUnitsChanged);
			m_wfmUnitsChanged = new EventHandler(OnWfmResultUnitsChanged);
			// Bound once here and handed to OperationHelperWfm for every waveform, so no delegate
			// is allocated per comparison.
			m_scalarMatchDelegate = new MatchDelegate(CompareWaveformAgainstScalar);
			m_maskMatchDelegate = new MatchDelegate(CompareWaveformAgainstMask);
            m_search = search;
            m_instance = s_count ++;
		}

		/// <summary>
		/// Called per waveform point: b selects the sense of the test (less-than or inside-mask
		/// when true), index addresses the precomputed mask, and y is the point's maximum.
		/// </summary>
		private delegate bool MatchDelegate(bool b, int index, float y);
		private MatchDelegate m_scalarMatchDelegate;
		private MatchDelegate m_maskMatchDelegate;
        private int m_instance;

        #endregion

        #region ILimitObject Members

        /// <summary>
        /// Setting a non-null comparison checks it against the source, creates the numeric limit
        /// cell, re-subscribes and clears the array and pass/fail comparisons; setting null clears
        /// only this comparison.
        /// </summary>
        public ScalarLimitComparison? ScalarOperation
        {
            get
            {
                ScalarLimitComparison? retVal;
                // Both get and set run inside an implicit transaction on the state database, so
                // readers never see a half-finished switch of comparison kind.
                using (ISDB.BeginImplicitTransaction())
                {
                    retVal = m_scalarComparison;
                }
                return retVal;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // Validation runs before any state changes, so a comparison the source does
                    // not allow throws InvalidOperationException and leaves the limit as it was.
                    if (m_source != null)
                    {
                        VerifyAgainstSource(value, m_source.ResultInformation);
                    }
                    // The numeric cell is created only if missing, so switching back to a scalar
                    // comparison reuses the limit value set earlier.
                    if (value != null)
                    {
                        CreateNumericCell(m_source);
                        SetupResultReferences(m_source);
                        Subscribe();
                        m_arrayComparison = null;
                        m_passFailComparison = null;
                    }
                    // Assigned last, after the cell and subscriptions exist, so the new comparison
                    // never runs without its limit cell.
                    m_scalarComparison = value;
                }
            }
        }

        /// <summary>
        /// Same steps as ScalarOperation, but for mask comparisons, using a LimitMaskCell as the
        /// limit value.
        /// </summary>
        public ArrayLimitComparison? ArrayOperation
        {
            get
            {
                ArrayLimitComparison? retVal;
                using (ISDB.BeginImplicitTransaction())
                {
                    retVal = m_arrayComparison;
                }
                return retVal;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if (m_source != null)
                    {
                        VerifyAgainstSource(value, m_source.ResultInformation);
                    }
                    if (value != null)
                    {
                        // Builds the mask cell on first use and, when a source exists, sets its
                        // axes, converters and default or cached segments.
                        CreateMaskCell(m_source);
                        SetupResultReferences(m_source);
                        Subscribe();
                        m_scalarComparison = null;
                        m_passFailComparison = null;
                    }
                    m_arrayComparison = value;
                }
            }
        }

        /// <summary>
        /// A pass/fail comparison needs no limit cell; it only stops this cell depending on any
        /// numeric or mask cell created before.
        /// </summary>
        public PassFailLimitComparison? PassFailOperation
        {
            get
            {
                PassFailLimitComparison? retVal;
                using (ISDB.BeginImplicitTransaction())
                {
                    retVal = m_passFailComparison;
                }
                return retVal;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if (m_source != null)
                    {
                        VerifyAgainstSource(value, m_source.ResultInformation);
                    }
                    if (value != null)
                    {
                        // The earlier cells stay as children and in their fields; only the
                        // dependency goes, so their changes no longer trigger updates of this
                        // cell.
                        RemoveDependencies();
                        SetupResultReferences(m_source);
                        Subscribe();
                        m_arrayComparison = null;
                        m_scalarComparison = null;
                    }
                    m_passFailComparison = value;
                }
            }
        }

        /// <summary>
        /// Drops the update dependency on whichever limit cells exist; each Create method calls
        /// this before depending on the cell it makes.
        /// </summary>
        private void RemoveDependencies()
        {
            if (m_maskCell != null)
            {
                this.RemoveDependencyOn(m_maskCell);
            }
            if (m_numericCell != null)
            {
                this.RemoveDependencyOn(m_numericCell);
            }
        }

        /// <summary>
        /// Switches the result being limited; the comparison kind already set decides which limit
        /// cell is prepared and which check is run against the new source.
        /// </summary>
        public IResult Result
        {
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // Assigning the same result again does nothing, so the subscriptions and limit
                    // setup are not rebuilt.
                    if (m_source != value)
                    {
                        // The old result's subscriptions are dropped before m_source changes,
                        // because Unsubscribe must run against the previous source.
                        this.Unsubscribe();
                        m_source = value;
                        // With a null value the typed references are still reset to null, but no
                        // cell setup or subscription happens, leaving the limit detached.
                        if (m_scalarComparison != null)
                        {
                            this.SetupResultReferences(value);
                            if (value != null)
                            {
                                if (m_numericCell == null)
                                {
                                    this.CreateNumericCell(value);
                                }
                                // Validation throws InvalidOperationException when the new source
                                // does not allow the current comparison; by then m_source and the
                                // typed references already point at the new result.
                                this.VerifyAgainstSource( this.m_scalarComparison, value.ResultInformation);
                                this.SetupScalarLimit(value.ResultInformation);
                                this.Subscribe();

                            }
                        }
                        else if (m_arrayComparison != null)
                        {
                            // Mask branch: the same sequence as the scalar branch, with the mask
                            // cell and a check of the array comparison.
                            this.SetupResultReferences(value);
                            if (value != null)
                            {
                                if (m_maskCell == null)
                                {
                                    this.CreateMaskCell(value);
                                }
                                this.VerifyAgainstSource(this.m_arrayComparison, value.ResultInformation);
                                this.SetupMaskLimit(value.ResultInformation);
                                this.Subscribe();
                            }
                        }
                        else if (m_passFailComparison != null)
                        {
                            // Pass/fail branch: the typed references and validation are refreshed
                            // but no limit cell is prepared.
                            SetupResultReferences(value);
                            if (value != null)
                            {
                                RemoveDependencies();
                                VerifyAgainstSource(this.m_passFailComparison, value.ResultInformation);
                                Subscribe();
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Drops the units-changed subscriptions after base disposal, so the source no longer calls
        /// back into this cell.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            Unsubscribe();
        }

        /// <summary>
        /// Reads the child cells only when the database reports a value change for them, then
        /// copies the values into the fields used by the comparison methods.
        /// </summary>
        public override void Update()
        {
            base.Update();

			if (m_numericCell != null)
			{
				if (ISDB.CellChangeReasonIncludes(m_numericCell, ChangeReason.ValueChanged))
				{
                    // The limit is rounded with the source's rounder only when a source exists;
                    // without one there is no rounding setup, so the raw value is kept.
                    if (m_source != null)
                    {
                        m_scalarLimit = m_rounder.RoundNumber(m_numericCell.Value);
                    }
                    else
                    {
                        m_scalarLimit = m_numericCell.Value;
                    }
				}
			}
			// New mask segments are copied out and m_maskHasChanged is set, so the next
			// PrecomputeMask rebuilds the per-point bounds.
			if (m_maskCell != null)
			{
				if (ISDB.CellChangeReasonIncludes(m_maskCell, ChangeReason.ValueChanged))
				{
					m_limitMaskLowers = m_maskCell.LowerSegments;
					m_limitMaskUppers = m_maskCell.UpperSegments;
                    m_maskHasChanged = true;
				}
			}
        }

        #region ILimitObjectInternal Members
        /// <summary>
        /// Perform the limit operation on the given result
        /// </summary>
        /// <param name="result">The result on which to perform the limit operation</param>
        /// <returns>Null if the operation fails</returns>
        public ISearchResult[] Operation(IResult result)
        {
            // Dispatches on the type of the configured source, not of the argument; if the
            // argument does not implement the matching interface the cast yields null and the
            // typed overload returns null.
            using (ISDB.BeginImplicitTransaction())
            {
                ISearchResult[] searchResult = null;
                if (m_source != null)
                {
                    // Any other result type leaves searchResult null.
                    switch (m_source.ResultInformation.TypeOfResult)
                    {
                        case ResultType.Scalar:
                            searchResult = this.Operation(result as IScalarResult);
                            break;
                        case ResultType.Waveform:
                            searchResult = this.Operation(result as IWaveformResult);
                            break;
                        case ResultType.PassFail:
                            searchResult = this.Operation(result as IPassFailResult);
                            break;
                    }
                }
                return searchResult;
            }
        }
        /// <summary>
        /// Get the value that this limit's thresholds are defined in relation to
        /// </summary>
        public object LimitValue
        {
            // Returns the numeric cell in preference to the mask cell, and null when neither has
            // been created.
            get
            {
                // either a NumericCell or a LimitMaskCell
                object retVal = null;
                if (m_numericCell != null)
                {
                    retVal = m_numericCell;
                }
                else if (m_maskCell != null)
                {
                    retVal = m_maskCell;
                }
                return retVal;
            }
        }

        #endregion
        #region Converters
        /// <summary>
        /// Convert the given y value to meet a new unit type
        /// </summary>
        /// <param name="x">Y value to convert</param>
        /// <param name="originalUnits">Units of the y value</param>
        /// <param name="targetUnits">Units to convert the y value in to</param>
        /// <returns>Decimal value representing the new value</returns>
        private decimal ConvertScalar(decimal x, UnitsType originalUnits,
                                   UnitsType targetUnits)
        {
            // A scalar result is tried first; for a waveform source the Y conversion is used,
            // since a scalar limit on a waveform compares against Y values.
            if (m_scalarResult != null)
            {
                return RSAMath.SafeConvert(
                    m_scalarResult.Convert((double)x, originalUnits, targetUnits));
            }
            // The decimal is narrowed to float for the waveform conversion, so values with more
            // significant digits than float holds come back rounded.
            if (m_wfmResult != null)
            {
                return RSAMath.SafeConvert(
                    m_wfmResult.ConvertY((float)x, originalUnits, targetUnits));
            }
            return x;
        }
        /// <summary>
        /// Convert the given y value to meet a new unit type
        /// </summary>
        /// <param name="x">Y value to convert</param>
        /// <param name="originalUnits">Units of the y value</param>
        /// <param name="targetUnits">Units to convert the y value in to</param>
        /// <returns>Decimal value representing the new value</returns>
        private decimal ConvertWaveformY(decimal x, UnitsType originalUnits,
                                         UnitsType targetUnits)
        {
            // Returns x unchanged when no waveform is attached, so the mask keeps its numbers when
            // no conversion is possible.
            if (m_wfmResult != null)
            {
                return RSAMath.SafeConvert(
                    m_wfmResult.ConvertY((float)x, originalUnits, targetUnits));
            }
            return x;
        }
        /// <summary>
        /// Convert the given x value to meet a new unit type
        /// </summary>
        /// <param name="x">X value to convert</param>
        /// <param name="originalUnits">Units of the x value</param>
        /// <param name="targetUnits">Units to convert the x value in to</param>
        /// <returns>Decimal value representing the new value</returns>
        private decimal ConvertWaveformX(decimal x, UnitsType originalUnits,
                                         UnitsType targetUnits)
        {
            // X conversion goes through double, so it keeps more precision than the float-based Y
            // conversion.
            if (m_wfmResult != null)
            {
                return RSAMath.SafeConvert(
                    m_wfmResult.ConvertX((double)x, originalUnits, targetUnits));
            }
            return x;
        }
        #endregion

        #region CreatingCells
        /// <summary>
        /// Create an instance of the NumericCell associated with this LimitObjectCell
        /// </summary>
        /// <param name="result">Result that this LimitObjectCell will do comparison on</param>
        private void CreateNumericCell(IResult result)
        {
            // Runs once per limit: later calls keep the existing cell and its value.
            if (m_numericCell == null)
            {
                // This cell should not update when some its dependent cells update, because
                // it is already updated when the result changes. Removing some potentially
                // redundant updates.
                RemoveDependencies();
                
                // The cell is named "limit" and later receives units, range and display from
                // SetupScalarLimit and the units handlers.
                m_numericCell = new NumericCell(ISDB, "limit", decimal.MaxValue, 0m);
                // The dependency makes a change to the limit value trigger Update on this cell,
                // which copies it into m_scalarLimit.
                MakeDependentOn(m_numericCell);
                AddChild(m_numericCell);

                // set up the scalar limit
                if (result != null)
                {
                    SetupScalarLimit(result.ResultInformation);
                }
            }
        }
        /// <summary>
        /// Create an instance of the LimitMaskCell associated with this LimitObjectCell
        /// </summary>
        /// <param name="result">Result that this LimitObjectCell will do comparison on</param>
        private void CreateMaskCell(IResult result)
        {
            // Runs once per limit, like CreateNumericCell, so an edited mask survives changes of
            // comparison kind.
            if (m_maskCell == null)
            {
                // This cell should not update when some its dependent cells update, because
                // it is already updated when the result changes. Removing some potentially
                // redundant updates.
                RemoveDependencies();

                // Gets the search system, which the mask cell needs, then is made a dependency and
                // child like the numeric cell.
                m_maskCell = new LimitMaskCell(ISDB, "limit", m_search);
                MakeDependentOn(m_maskCell);
                AddChild(m_maskCell);

                // set up the mask limit
                if (result != null)
                {
                    SetupMaskLimit(result.ResultInformation);
                }
            }
        }
        #endregion

        #region SetupFunctions

        /// <summary>
        /// Set up the scalar limit (e.g. set the defaults, min/max, units, display)
        /// </summary>
        /// <param name="source">General information about the result that this LimitObjectCell may be performing comparison on</param>
		private void SetupScalarLimit(ResultLimitInformation source)
		{
            if (source != null && source.ResultAttributes != null)
			{
				// The converter lets the numeric cell re-express its value when the units change,
				// using the source's own conversion.
				m_numericCell.InitializeDynamicUnits(new UnitsConverter(
					new ConvertDelegate(ConvertScalar)), source.ResultAttributes.BaseUnits);
				// A current value above this threshold is replaced by the source's default limit,
				// which is then recorded as the cell's default.
				if (m_numericCell.ValueDecimal > 792281625142643375935439503.4m)
				{
					m_numericCell.Value = source.DefaultLimit;
					m_numericCell.MakeCurrentDefault();
				}
				// The range comes from the source's limit information, so the limit cannot be set
				// outside what the result supports.
				m_numericCell.Maximum = source.MaximumLimit;
				m_numericCell.Minimum = source.MinimumLimit;
                m_numericCell.SetDisplayAttributes(source.ResultAttributes);

                // The rounder takes the same mode, digits and prefix as the result's display, so
                // limit and result are rounded the same way before comparing.
                m_rounder.RoundingMode = source.ResultAttributes.RoundingMode;
                m_rounder.NumberDigits = source.ResultAttributes.NumberRoundingDigits;
                m_rounder.UnitsPrefix = source.ResultAttributes.UnitsPrefix;
			}
		}

        private void SetupScalarLimitUnits(UnitsType units)
        {
            // Logarithmic units step by fixed amounts (10 coarse, 1 fine); linear units step in
            // proportion to the value (0.1 coarse, 0.01 fine).
            if (UnitsTypeHelper.IsLogaramithic(units))
            {
                DisplayAttributes attrib = DisplayAttributes.LogUnitsAttributes;
                attrib.BaseUnits = units;
                m_numericCell.SetDisplayAttributes(attrib);
                // IncrPolicy.None with a fixed size gives steps of exactly 10 or 1 in the log unit
                // whatever the current value.
                m_numericCell.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.None);
                m_numericCell.SetIncrementSize(IncrementPolicySet.Coarse, 10);
                m_numericCell.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.None);
                m_numericCell.SetIncrementSize(IncrementPolicySet.Fine, 1);
            }
            else
            {
                DisplayAttributes attrib = DisplayAttributes.NonLogUnitsAttributes;
                attrib.BaseUnits = units;
                m_numericCell.SetDisplayAttributes(attrib);
                // Proportional steps scale with the value instead of using a fixed amount.
                m_numericCell.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Proportional);
                m_numericCell.SetIncrementProportion(IncrementPolicySet.Coarse, 0.1);
                m_numericCell.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Proportional);
                m_numericCell.SetIncrementProportion(IncrementPolicySet.Fine, 0.01);
            }
        }

        /// <summary>
        /// Set up the mask limit (e.g. add a "limit" to the limit mask, copy the old settings)
        /// </summary>
        /// <param name="source">General information about the result that this LimitObjectCell may be performing comparison on</param>
        private void SetupMaskLimit(ResultLimitInformation source)
        {
            // Does nothing unless the source describes its array domains.
            if (source != null && source.ArrayResultDomains != null)
            {
                ArrayResultDomain xDomain = null;
                ArrayResultDomain yDomain = null;

                // If several domains report the same axis, the last one wins for xDomain or
                // yDomain; the converter is re-initialized each time.
                foreach (ArrayResultDomain r in source.ArrayResultDomains)
                {
                    if (r.Axis == DomainAxis.X)
                    {
                        m_maskCell.InitializeDynamicXUnits(new UnitsConverter(
                                       new ConvertDelegate(ConvertWaveformX)));
                        xDomain = r;
                    }
                    else if (r.Axis == DomainAxis.Y)
                    {
                        m_maskCell.InitializeDynamicYUnits(new UnitsConverter(
                                       new ConvertDelegate(ConvertWaveformY)));
                        yDomain = r;
                    }
                }
                // Axis information is set only when missing, so a mask cell that already has axes
                // keeps them until the compatibility check below.
                if (m_maskCell.XDomainInformation == null || m_maskCell.YDomainInformation == null)
                {
                    m_maskCell.SetAxisInformation(xDomain, yDomain);
                }
                // An incompatible mask is stored in the cache and swapped for one matching the new
                // domains; a compatible but empty mask gets the default shape.
                if (!m_maskCell.IsMaskCompatible(xDomain, yDomain))
                {
                    SwitchToCompatabileMask(xDomain, yDomain);                                       
                }
                else if (m_maskCell.UpperSegmentsCount == 0 && m_maskCell.LowerSegmentsCount == 0)
                {
                    // Here the mask is compatible but has no segments in either direction.
                    CreateDefaultMask(m_maskCell);
                }
            }
        }
        /// <summary>
        /// Setup the casts of the results for all measurements
        /// </summary>
        private void SetupResultReferences(IResult result)
        {
            // Each cast is null when the result does not implement that interface, and all three
            // are null for a null result.
            m_scalarResult = result as IScalarResult;
            m_wfmResult = result as IWaveformResult;
            m_passFailResult = result as IPassFailResult;
        }
        #endregion

        #region Operations


        /// <summary>
        /// Perform this limit operation on the given scalar result
        /// </summary>
        /// <param name="result">Result on which to perform the operation</param>
        /// <returns>Null if this fails</returns>
        private ISearchResult[] Operation(IScalarResult result)
		{
            // Needs the numeric cell, the result and a source; without all three the method
            // returns null, meaning no match.
            ISearchResult[] searchResult = null;
            if (m_numericCell != null && result != null && m_source != null)
            {
                SearchResult currentMatch;
                bool compareSuccess = false;
                // Rounded with the same settings used for m_scalarLimit in Update, so Equal
                // compares the rounded forms of both values.
                double roundedResult = m_rounder.RoundNumber(result.Value);
                // A null comparison or one not listed here leaves compareSuccess false, so no
                // match is produced.
                switch (m_scalarComparison)
                {
                    case ScalarLimitComparison.Equal:
                        compareSuccess = roundedResult == m_scalarLimit;
                        break;
                    case ScalarLimitComparison.GreaterThan:
                        compareSuccess = roundedResult > m_scalarLimit;
                        break;
                    case ScalarLimitComparison.GreaterThanOrEqual:
                        compareSuccess = roundedResult >= m_scalarLimit;
                        break;
                    case ScalarLimitComparison.LessThan:
                        compareSuccess = roundedResult < m_scalarLimit;
                        break;
                    case ScalarLimitComparison.LessThanOrEqual:
                        compareSuccess = roundedResult <= m_scalarLimit;
                        break;
                }
                // A match covers the result's whole time span, turned into time stamps against the
                // result's own time reference.
                if (compareSuccess)
                {
                    currentMatch = new SearchResult(m_source.ResultInformation);
                    // The context text is the first two strings from ToStrings, joined.
                    string[] valueString = result.ToStrings();
                    currentMatch.AddContext(new SearchContext(
                        AttributedEnum.ToString(m_scalarComparison),
                        result.TimeSpan.Start,
                        result.TimeSpan.End,
                        new TimeStamp(result.TimeSpan.TimeReference,
                        RSAMath.SafeConvert(result.TimeSpan.Start)),
                        new TimeStamp(result.TimeSpan.TimeReference,
                        RSAMath.SafeConvert(result.TimeSpan.End)),
                        valueString[0] + valueString[1]));
                    searchResult = new ISearchResult[] { currentMatch };
                }
            }
            return searchResult;
		}
        /// <summary>
        /// Perform this limit operation on the given waveform result
        /// </summary>
        /// <param name="result">Result on which to perform the operation</param>
        /// <returns>Null if this fails</returns>
        private ISearchResult[] Operation(IWaveformResult result)
        {
            // A waveform can be limited by a single scalar (each point against one value) or by a
            // mask; when both fields are set, the scalar comparison wins.
            ISearchResult[] searchResult = null;
            if (result != null)
            {
                // With neither comparison set, the result stays null.
                if (m_scalarComparison != null)
                {
                    searchResult = OperationS(result, m_scalarComparison);
                }
                else if (m_arrayComparison != null)
                {
                    searchResult = OperationA(result, m_arrayComparison);
                }
            }
            return searchResult;
        }
        /// <summary>
        /// Perform this limit operation on the given pass/fail result
        /// </summary>
        /// <param name="result">Result on which to perform the operation</param>
        /// <returns>Null if this fails</returns>
        private ISearchResult[] Operation(IPassFailResult result)
        {
            ISearchResult[] searchResult = null;
            if (result != null && m_source != null)
            {
                // A match is produced only when the result's pass/fail value equals the side
                // selected by the comparison.
                bool shouldProduceMatch = false;
                PassFail masterResult = result.Value;
                // A null comparison leaves shouldProduceMatch false.
                switch (m_passFailComparison)
                {
                    case PassFailLimitComparison.Fail:
                        shouldProduceMatch = masterResult == PassFail.Fail;
                        break;
                    case PassFailLimitComparison.Pass:
                        shouldProduceMatch = masterResult == PassFail.Pass;
                        break;
                }
                if (shouldProduceMatch)
                {
                    SearchResult currentMatch;
                    currentMatch = new SearchResult(m_source.ResultInformation);
                    string[] valueString = result.ToStrings();
                    currentMatch.AddContext(new SearchContext(
                        AttributedEnum.ToString(m_passFailComparison),
                        result.TimeSpan.Start,
                        result.TimeSpan.End,
                        new TimeStamp(result.TimeSpan.TimeReference,
                        RSAMath.SafeConvert(result.TimeSpan.Start)),
                        new TimeStamp(result.TimeSpan.TimeReference,
                        RSAMath.SafeConvert(result.TimeSpan.End)),
                        valueString[0] + valueString[1]));
                    searchResult = new ISearchResult[] { currentMatch };
                }
            }
            return searchResult;
        }
        /// <summary>
        /// Perform this limit operation on the given waveform result (compare limit against array of results)
        /// </summary>
        /// <param name="result">Result on which to perform the operation</param>
        /// <param name="compare">Array operation used to perform the comparison (inside or outside the mask)</param>
        /// <returns>Null if this fails</returns>
        private ISearchResult[] OperationA(IWaveformResult result, ArrayLimitComparison? compare)
        {
            // Returns null when the mask cell, comparison or source information is missing, so no
            // stale mask is applied.
            ISearchResult[] searchResult = null;
            if (m_maskCell == null || compare == null
                || m_source == null || m_source.ResultInformation == null)
            {
                return searchResult;
            }
            // b is true for InsideMask and false for OutsideMask; any other value returns null.
            bool b = false;
            switch (compare.Value)
            {
                case ArrayLimitComparison.InsideMask:
                    b = true;
                    break;
                case ArrayLimitComparison.OutsideMask:
                    b = false;
                    break;
                default:
                    return searchResult;
            }
            // The bounds are rebuilt only if MaskObsolete says so, and before the loop, since
            // CompareWaveformAgainstMask only indexes the precomputed arrays.
            PrecomputeMask( result );
            return OperationHelperWfm(b, result, m_maskMatchDelegate, compare);
        }
        /// <summary>
        /// Perform this limit operation on the given waveform result (compare each point against the scalar limit)
        /// </summary>
        /// <param name="result">Result on which to perform the operation</param>
        /// <param name="compare">Scalar operation used to perform the comparison (less than or greater than)</param>
        /// <returns>Null if this fails</returns>
        private ISearchResult[] OperationS(IWaveformResult result, ScalarLimitComparison? compare)
		{
            // Same guard as OperationA, for the numeric cell.
            ISearchResult[] searchResult = null;
            if (m_numericCell == null || compare == null
                || m_source == null || m_source.ResultInformation == null)
            {
                return searchResult;
            }
            // Only LessThan and GreaterThan apply to waveforms; the other scalar comparisons
            // return null here.
            bool lt = false;
            switch( compare.Value )
            {
                case ScalarLimitComparison.LessThan:
                    lt = true;
                    break;
                case ScalarLimitComparison.GreaterThan:
                    lt = false;
                    break;
                default:					
                    return searchResult;
            }
            return OperationHelperWfm(lt, result, m_scalarMatchDelegate, compare);                
        }

        private ISearchResult[] OperationHelperWfm(bool b, IWaveformResult result, 
            MatchDelegate getMatch,
            object compare)
		{
            // Turns runs of consecutive matching points into search contexts, collected in one
            // SearchResult; null means no point matched.
            ISearchResult[] searchResult = null;
            // Takes the waveform value once; every point index below refers to this copy.
            m_wfmCopy = result.GetValue();
           
            List<ISearchContext> matches = null;

            WaveformPoint head = WaveformPoint.Invalid;

            WaveformPoint startMatch = WaveformPoint.Invalid,
                        tail = WaveformPoint.Invalid;

            bool inMatch = false;
            // Example: match flags F,T,T,F,T over points 0–4 give two contexts, points 1–2 and
            // 4–4.
            for (int i = 0; i < m_wfmCopy.Count; i++)
            {
                head = m_wfmCopy[i];
                bool matched = false;
                // An invalid point never matches, so it ends any run in progress.
                if (head.IsValid)
                {
                    // get a "match" if either:
                    // abItem is inside... and the point is inside
                    // or
                    // abItem is outside ... and the point is outside
                    matched = getMatch(b,
                                    i,
                                    head.yMaximum);
                }
                // startMatch is set only on the first point of a run, so a run's context spans
                // from its first to its last matching point.
                if (matched)
                {
                    if (!inMatch)
                    {
                        startMatch = head;						                        
                        inMatch = true;
                    }
                }
                else if (inMatch)
                {                        
                    // tail is still the previous point here, the last one that matched, so the run
                    // ends there and not at the current, non-matching point.
                    inMatch = false;
                    AddMatch(ref matches, compare, result, startMatch, tail);
                }
                // Updated after the match test so that on the next pass it names this point as
                // "the previous one".
                tail = head;
            }
            // A run still open after the loop ends at the last point; head holds that point
            // because the loop assigned it last.
            if (inMatch)
            {
                AddMatch(ref matches, compare, result, startMatch, head);
            }
            // All runs go into a single SearchResult, so the caller gets a one-element array
            // however many regions matched.
            if (matches != null)
            {
                SearchResult searchRes = new SearchResult(m_source.ResultInformation);
                foreach (ISearchContext match in matches)
                {
                    searchRes.AddContext(match);
                }
                searchResult = new ISearchResult[] { searchRes };
            }

            return searchResult;
		}

        private void AddMatch(ref List<ISearchContext> list, 
            object compare,
            IWaveformResult result, 
            WaveformPoint ptStart,
            WaveformPoint ptEnd)
        {
            // The list is created on the first match only, which keeps the caller's null meaning
            // "no matches".
            if (list == null)
            {
                list = new List<ISearchContext>();
            }             

            TimeStamp timeStart, timeEnd;
            // Maps the run's X range to time stamps in the input data, which the context carries
            // next to the X positions.
            result.GetInputDataRange(ptStart.x, ptEnd.x,
                out timeStart, out timeEnd);

            SearchContext scx = new SearchContext(
                AttributedEnum.ToString(compare),
                ptStart.x,
                ptEnd.x,
                timeStart,
                timeEnd);
            list.Add(scx);
        }
        
        /// <summary>
        /// Update the scalar limit.
        /// </summary>
        /// <param name="_cell">Parent cell that as updated so this limit can respond</param>
        private void UpdateScalarLimit(Cell _cell)
        {
            // Same logic as the numeric branch of Update: the rounded limit when a source exists,
            // the raw value otherwise.
            if (ISDB.CellChangeReasonIncludes(m_numericCell, ChangeReason.ValueChanged))
            {
                if (m_source != null)
                {
                    m_scalarLimit = m_rounder.RoundNumber(m_numericCell.Value);
                }
                else
                {
                    m_scalarLimit = m_numericCell.Value;
                }
            }
        }
        /// <summary>
        /// Update the mask limit.
        /// </summary>
        /// <param name="_cell">Parent cell that as updated so this limit can respond</param>
        private void UpdateMaskLimit(Cell _cell)
        {
            // Same logic as the mask branch of Update: copy the new segments and mark the
            // precomputed mask for rebuilding.
            if (ISDB.CellChangeReasonIncludes(m_maskCell, ChangeReason.ValueChanged))
            {
                m_limitMaskLowers = m_maskCell.LowerSegments;
                m_limitMaskUppers = m_maskCell.UpperSegments;
                m_maskHasChanged = true;
            }
        }
        /// <summary>
        /// Exposes the numeric cell through its INumericParameter interface.
        /// </summary>
        private INumericParameter ScalarLimitValue
        {
            get
            {
                return m_numericCell;
            }
        }
        #endregion

        private void VerifyAgainstSource(ScalarLimitComparison? compare, 
            ResultLimitInformation source)
        {
            // A null comparison or null source always passes; a non-null comparison must appear in
            // the source's allowed list.
            if (source != null && compare != null)
            {
                // A source with no allowed list rejects every non-null comparison.
                if (source.AllowedScalarComparisons == null || 
                    Array.IndexOf( source.AllowedScalarComparisons, compare ) < 0)
                {
                    throw new InvalidOperationException( 
                        "\"" + AttributedEnum.ToString(
                        compare) + "\" is an invalid limit comparison for " + source.Name );
                }
            }
        }

        private void VerifyAgainstSource(ArrayLimitComparison? compare,
            ResultLimitInformation source)
        {
            // Same rule as the scalar overload, checked against the source's allowed array
            // comparisons.
            if (source != null && compare != null)
            {
                if (source.AllowedArrayComparisons == null ||
                    Array.IndexOf(source.AllowedArrayComparisons, compare) < 0)
                {
                    throw new InvalidOperationException("\"" + AttributedEnum.ToString(
                        compare) + "\" is an invalid limit comparison for " + source.Name);
                }
            }
        }

        private void VerifyAgainstSource(PassFailLimitComparison? compare,
            ResultLimitInformation source)
        {
            // Pass/fail comparisons are not listed per source; only the result type is checked.
            if (source != null && compare != null &&
                source.TypeOfResult != ResultType.PassFail)
            {
                throw new InvalidOperationException("\"" + AttributedEnum.ToString(
                    compare) + "\" is an invalid limit comparison for " + source.Name);
            }
        }

		private float GetUpperLimit(double x, UnitsType xUnits, UnitsType yUnits)
		{
			// The first segment whose X range covers x gives the bound, so overlapping segments
			// resolve by order; NaN means no upper bound at this x.
			float retVal = float.NaN;
			// Reads the segments Update copied from the mask cell, in the waveform's X and Y
			// units.
			foreach (LimitMaskSegment l in m_limitMaskUppers)
			{
				if (l.ValidX(x, xUnits))
				{
					retVal = (float)l.GetValue(x, xUnits, yUnits);
					break;
				}
			}
			return retVal;
		}

		private float GetLowerLimit(double x, UnitsType xUnits, UnitsType yUnits)
		{
			// Mirrors GetUpperLimit for the lower segments.
			float retVal = float.NaN;
			foreach (LimitMaskSegment l in m_limitMaskLowers)
			{
				if (l.ValidX(x, xUnits))
				{
					retVal = (float)l.GetValue(x, xUnits, yUnits);
					break;
				}
			}
			return retVal;
		}

        /// <summary>
        /// Helper method to compare the given waveform against the mask limit (use precomputed mask)
        /// </summary>
        /// <param name="insideMask">Whether this LimitObjectCell should compare inside/outside the mask</param>
        /// <param name="index">Index of the value</param>
        /// <param name="y">Magnitude of this point</param>
        /// <returns>Returns true if this limit holds</returns>
		private bool CompareWaveformAgainstMask(bool insideMask, int index, float y)
		{
            // Mask values that don't exist are undefined NaN values. If no value exists,
            // then mask will be set to +/- something big.
            float upper;
            // A zero-length array means PrecomputeMask found no segments on that side, so the
            // bound counts as missing (NaN).
            if (  this.m_precomputedUpperMask.Count > 0 )
            {
                upper = m_precomputedUpperMask[ index ];
            }
            else
            {
                upper = float.NaN;
            }
            float lower;
            if (this.m_precomputedLowerMask.Count > 0)
            {
                lower = this.m_precomputedLowerMask[index];
            }
            else
            {
                lower = float.NaN;
            }
            
			// With no bound on either side the point counts as neither inside nor outside, so it
			// never matches.
			if ( float.IsNaN( upper ) && float.IsNaN( lower ) )
			{
				return false;
			}
            
			// A missing side becomes unbounded, so the point is tested against the other side
			// alone.
			if ( float.IsNaN( upper ) ) 
			{
				upper = float.MaxValue;
			}
			if ( float.IsNaN( lower ) )
			{
				lower = float.MinValue;
			}

			bool b = false;
			// Example: upper −10, no lower. With y = −15 inside gives true; with y = −5 outside
			// gives true. A point exactly on a bound matches neither, since both tests are strict.
			if (insideMask)
			{
				b = y < upper && y > lower;
			}
			else
			{
				// Only the precomputed bounds are read, never the segments, so this stays cheap
				// per point.
				b = y > upper || y < lower;
			}
			return b;
		}

        /// <summary>
        /// The index is not used; it is in the signature only to match MatchDelegate. Both tests
        /// are strict, so points equal to the limit never match.
        /// </summary>
        private bool CompareWaveformAgainstScalar(bool lessThan, int index, float y)
        {
            if (lessThan)
            {
                return y < this.m_scalarLimit;
            }
            return y > this.m_scalarLimit;
        }

        /// <summary>
        /// Determine whether the mask cache is obsolete
        /// </summary>
        private bool MaskObsolete(IWaveformResult result)
        {
            // A change to the mask always forces a rebuild; otherwise the cache is reused when
            // count, X units and X span are unchanged.
            bool maskObsolete = false;
            double xMin, xMax;
            result.GetXRange( out xMin, out xMax );

            // Checked first, so a mask edit overrides every geometry test below.
            if (m_maskHasChanged)
            {
                maskObsolete = true;
            }
            else if ( m_wfmResultNewValueCount == result.NewValueCount &&
                m_wfmResultCount == result.Count &&
                m_wfmResultXUnits == result.XUnits &&
                m_wfmResultXMin == xMin &&
                m_wfmResultXMax == xMax)
            {
                // Same new-value count and same shape: nothing has changed since the last rebuild.
                maskObsolete = false;
            }
            else if (!result.EquallySpacedX ||
                m_wfmResultCount != result.Count ||
                m_wfmResultXUnits != result.XUnits ||
                m_wfmResultXMin != xMin ||
                m_wfmResultXMax != xMax)
            {
                // Here the shape differs, or the X spacing is uneven, so per-point positions may
                // have moved. Example: a new sweep with the same point count and span but a higher
                // new-value count matches neither test and keeps the cached mask.
                maskObsolete = true;
            }
            // The new-value count is recorded on every call, so the next call compares against
            // this waveform even when the mask is kept.
            m_wfmResultNewValueCount = result.NewValueCount;
            
            // The shape fields are refreshed only on a rebuild, so they always describe the
            // waveform the cached bounds were computed for.
            if ( maskObsolete )
            {
                m_wfmResultNewValueCount = result.NewValueCount;
                m_wfmResultCount = result.Count;
                m_wfmResultXUnits = result.XUnits;
                m_wfmResultXMin = xMin;
                m_wfmResultXMax = xMax;
            }
            
            return maskObsolete;
        }
        /// <summary>
        /// If the mask is obsolete, recompute it anew.
        /// </summary>
        private void PrecomputeMask( IWaveformResult result )
        {
            // Each point's upper and lower bound is computed once per shape, so the per-point
            // comparisons are plain array reads.
            if ( MaskObsolete( result ))
            {
                int count = result.Count;
                // Get local references so there are no issues with
                // units changing while computing from them.
                UnitsType xUnits = result.XUnits;
                // Units are read once, so every point in this pass uses the same pair.
                UnitsType yUnits = result.YUnits;
                // if has upper segments, then has count, otherwise
                // then count = 0
                bool hasUpper = m_maskCell.UpperSegmentsCount > 0;
                bool hasLower = m_maskCell.LowerSegmentsCount > 0;
                // Arrays without segments get length zero, and CompareWaveformAgainstMask reads
                // that as "no bound on this side".
                m_precomputedUpperMask.Count = hasUpper ? count : 0;
                m_precomputedLowerMask.Count = hasLower ? count : 0;
                // Bounds come from the waveform's X positions; GetUpper/GetLowerLimit can still
                // return NaN where no segment covers a point.
                for ( int i = 0; i < count; i++ )
                {
                    WaveformPoint head = result[i];
                    if ( hasUpper ) 
                    {
                        this.m_precomputedUpperMask[i] = GetUpperLimit(head.x, xUnits, yUnits);
                    }
                    if (hasLower)
                    {
                        this.m_precomputedLowerMask[i] = GetLowerLimit(head.x, xUnits, yUnits);
                    }
                }
                this.m_maskHasChanged = false;
            }
        }

		private void CreateDefaultMask(LimitMaskCell maskCell)
		{
			// Only the Hz/dBm pair gets a shaped default; other unit pairs get one empty upper
			// segment.
			if( 
				maskCell.XDomainInformation.Units == UnitsType.Hz 
				&& maskCell.YDomainInformation.Units == UnitsType.dBm )
			{
                // A single upper limit with six points placed evenly around zero: −20 dBm out at
                // ±5 MHz and ±10 MHz, rising to −10 dBm between −2 MHz and +2 MHz.
                LimitMaskSegment[] segments = new LimitMaskSegment[1] 
                { 
                    new LimitMaskSegment( 
                    UnitsType.Hz,
                    UnitsType.dBm, 
                    WhichLimit.Upper, 
                    new Triplet[]
                {
                    new Triplet( -10e6, -20, 0 ),
                    new Triplet( -5e6 , -20, 0 ),
                    new Triplet( -2e6 , -10, 0 ),
                    new Triplet(  2e6 , -10, 0 ),
                    new Triplet(  5e6 , -20, 0 ),
                    new Triplet(  10e6, -20, 0 )
                })
                };
                // X is set relative (false) and Y absolute (true), so the ±MHz points are offsets
                // in X while the dBm values are absolute.
                maskCell.SetSegments(false, true, UnitsType.Hz, 
                                     UnitsType.dBm, segments);
			}
			else
			{
                
                // An upper segment with no points, so the mask has a segment but no bounds.
                LimitMaskSegment[] segments = new LimitMaskSegment[1] 
                { 
                    new LimitMaskSegment (maskCell.XUnits, maskCell.YUnits, 
                                WhichLimit.Upper, new Triplet[] {} )
                };
                // Keeps the cell's current flags and units, so only the segments change.
                maskCell.SetSegments( maskCell.AbsoluteX, maskCell.AbsoluteY,
                    maskCell.XUnits, maskCell.YUnits, segments);
			}
		}
        
        private void SwitchToCompatabileMask(ArrayResultDomain xDomain,
            ArrayResultDomain yDomain)
        {
            // The current mask is stored under its present unit pair before the axes change, so
            // switching back restores it.
            string key = CompatabileMaskKey(m_maskCell.XDomainInformation, 
                                            m_maskCell.YDomainInformation);

            // With no key (an axis is missing) nothing is cached.
            if (key != null)
            {
                CachedMask cache;
                if ( m_cachedMasks.ContainsKey(key))
                {
                    cache = m_cachedMasks[key];
                }
                else
                {
                    cache = new CachedMask();
                    m_cachedMasks.Add(key, cache);
                }
                // Overwrites any earlier snapshot for this key, so the cache holds the latest edit
                // for each unit pair.
                m_cachedMasks[key].CopyFromMaskCell(m_maskCell);
            }

            // New axes are applied before the lookup, so a restored or default mask is built
            // against the new domains.
            m_maskCell.SetAxisInformation(xDomain, yDomain);
            key = CompatabileMaskKey(xDomain, yDomain);
            // A cached mask for the new unit pair replaces the current segments and returns;
            // otherwise a default mask is built.
            if (m_cachedMasks.ContainsKey(key) )
            {
                m_cachedMasks[key].CopyToMaskCell(m_maskCell);
                return;
            }
            
            CreateDefaultMask(m_maskCell);
        }
        private string CompatabileMaskKey(ArrayResultDomain xDomain,
                                  ArrayResultDomain yDomain)
        {
            if (xDomain != null && yDomain != null)
            {
                // The key is the two unit names joined by a comma, e.g. "Hz,dBm".
                return xDomain.Units.ToString() + "," + yDomain.Units.ToString();
            }
            return null;
        }

        #region Subscribe/Unsubscribe
        private void Subscribe()
        {
            // Always unsubscribes first, so repeated calls from the setters never leave a second
            // subscription in place.
            Unsubscribe();
            if (m_source != null && m_search != null)
            {
                // Applies the current units before subscribing, so the limit cell matches the
                // result even if no units event ever fires.
                InitializeUnits();
                if (m_scalarResult != null)
                {
                    // A scalar result reports one units change; a waveform needs both X and Y
                    // events, and both go to the same handler.
                    m_subscription = m_search.Subscribe(m_scalarResult,
                        "BaseUnitsChanged",
                        m_scalarUnitsChanged, false);
                }
                else if (m_wfmResult != null)
                {
                    m_subscription = m_search.Subscribe(m_wfmResult,
                        "YUnitsChanged",
                        m_wfmUnitsChanged, false);
                    m_subscription2 = m_search.Subscribe(m_wfmResult,
                        "XUnitsChanged",
                        m_wfmUnitsChanged, false);
                }
            }
        }
        private void Unsubscribe()
        {
            // Each token is cleared after unsubscribing, so a second call, e.g. from Dispose after
            // Result changes, does nothing.
            if (m_subscription != null)
            {
                m_search.Unsubscribe(m_subscription);
                m_subscription = null;
            }
            if (m_subscription2 != null)
            {
                m_search.Unsubscribe(m_subscription2);
                m_subscription2 = null;
            }
        }
        private void InitializeUnits()
		{
			// Calls the same handler the subscription uses, with this cell as sender and empty
			// arguments.
			if (m_scalarResult != null)
			{
				OnScalarResultUnitsChanged(this, EventArgs.Empty);
			}
			else if (m_wfmResult != null)
			{
				OnWfmResultUnitsChanged(this, EventArgs.Empty);
			}
		}
		
		private void OnScalarResultUnitsChanged(object sender, EventArgs e)
		{
			// Runs only once both a scalar result and a numeric cell exist; the change is made
			// inside a transaction.
			if ( m_scalarResult != null && m_numericCell != null )
			{
				using ( ISDB.BeginImplicitTransaction() )
                {
                    // Increment policy and display are set from the result's base units only while
                    // a source is attached.
                    if (m_source != null)
                    {
                        SetupScalarLimitUnits(m_scalarResult.BaseUnits);
                    }
                    // When the result is a ScalarResultCell, its own display attributes are
                    // applied after SetupScalarLimitUnits and override those just set.
                    ScalarResultCell cell = m_scalarResult as ScalarResultCell;
                    if (cell != null)
                    {
                        m_numericCell.SetDisplayAttributes(cell.GetDisplayAttributes());
                    }
                }
			}
		}

		private void OnWfmResultUnitsChanged(object sender, EventArgs e)
		{
			// A waveform can back either a scalar limit or a mask, and the numeric cell is handled
			// first when both exist.
			if ( m_wfmResult != null )
			{
                // A scalar limit on a waveform follows the waveform's Y units, since it is
                // compared against Y values.
                if ( m_numericCell != null )
				{
					using ( ISDB.BeginImplicitTransaction() )
					{
						// The units are set before the increment policy, so SetupScalarLimitUnits
						// sees the new units.
						m_numericCell.SetUnits(m_wfmResult.YUnits);
                        WaveformCell cell = m_wfmResult as WaveformCell;
                        // The increment and display setup runs only for a WaveformCell source with
                        // m_source set.
                        if (cell != null && m_source != null)
                        {
                            SetupScalarLimitUnits(m_wfmResult.YUnits);
                        }
					}    
				}
				else if (m_maskCell != null)
				{
					// The mask follows both axes, so its segments are read in the waveform's
					// current X and Y units.
					using (ISDB.BeginImplicitTransaction())
					{
						m_maskCell.SetXUnits(m_wfmResult.XUnits);
						m_maskCell.SetYUnits(m_wfmResult.YUnits);
					}
				}
			}
		}
        #endregion
    }
}
