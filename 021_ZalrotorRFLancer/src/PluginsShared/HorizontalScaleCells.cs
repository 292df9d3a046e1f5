using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// This class implements a set of cells that is used to setup the horizontal scale for both spectrum and 
    /// vector.
    /// </summary>
    public class HorizontalScaleCells : CompositeCell
    {
        #region Definition
        private int m_numDecimalDigits;
        private UnitsType m_baseUnits;

        private decimal m_offsetDefault;
        private decimal m_scaleDefault;

        private MyCenterRangeCell m_offset = null;
        private MyCenterRangeCell m_scale = null;
        private BooleanCell m_autoScale = null;
        private NumericCell m_quantizedScale = null;
        private MyZoomedCell m_zoomed = null;
        private NumericCell m_center = null;
        private NumericCell m_start = null;
        private NumericCell m_range = null;
        private AxisWindow m_xAxisWindow = null;
        private bool m_autoRounding;

        /// <summary>
        /// The default multiplier used by class to determine how close the span can go before the
        /// beginning and end of the measurement frequency range.
        /// </summary>
        protected const decimal s_factor = .1m;

        /// <summary>
        /// Minimum scale frequency value set by ResetScale, the min value cof negative one also
        /// denotes that it is not set.
        /// </summary>
        protected decimal m_wfmMin = -1;
        /// <summary>
        /// Maximum scale frequency value set by ResetScale, the max value cof negative one also
        /// denotes that it is not set.
        /// </summary>
        protected decimal m_wfmMax = -1;

        private decimal m_scaleMinimum = -1;
        private decimal m_scaleMaximum = -1;

        private bool m_resetOnInputsChanged = true;
        private bool m_enabled = true;
        private bool m_resetScaleAndOffsetOnInputsChanged = true;
        #endregion

        #region Construction
        public HorizontalScaleCells(InstrumentStateDatabase db, string name, int numDecimalDigits, UnitsType baseUnits)
            : base(db, name)
        {
            ChildrenInheritSaveSubsetMembership = true;
            m_numDecimalDigits = numDecimalDigits;
            m_baseUnits = baseUnits;
        }

        /// <summary>
        /// Starts initialization of the cells. 
        /// </summary>
        /// <param name="centerCell">Cell for the center of the x-axis window.</param>
        /// <param name="rangeCell">Cell for the range of the x-axis window.</param>
        /// <param name="offsetDefault">Value the offset cell is set to when this composite is defaulted.</param>
        /// <param name="scaleDefault">Value the scale cell is set to when this composite is defaulted.</param>
        /// <param name="autoRounding">True if this will be automatically rounded,</param>
        public void InitializeCenter(NumericCell centerCell, NumericCell rangeCell,
                                 decimal offsetDefault, decimal scaleDefault, bool autoRounding)
        {
            m_center = centerCell;
            m_range = rangeCell;

            m_offsetDefault = offsetDefault;
            m_scaleDefault = scaleDefault;

            m_autoRounding = autoRounding;

            this.CreateChildren();
        }

        /// <summary>
        /// Starts initialization of the cells. 
        /// </summary>
        /// <param name="startCell">Cell for the range of the x-axis window.</param>
        /// <param name="rangeCell">Cell for the range of the x-axis window.</param>
        /// <param name="offsetDefault">Value the offset cell is set to when this composite is defaulted.</param>
        /// <param name="scaleDefault">Value the scale cell is set to when this composite is defaulted.</param>
        /// <param name="autoRounding">True if this will be automatically rounded,</param>
        public void InitializeStart(NumericCell startCell, NumericCell rangeCell,
                                 decimal offsetDefault, decimal scaleDefault, bool autoRounding)
        {
            m_start = startCell;
            m_range = rangeCell;

            m_offsetDefault = offsetDefault;
            m_scaleDefault = scaleDefault;

            m_autoRounding = autoRounding;

            this.CreateChildren();
        }
        #endregion

        /// <summary>
        /// Set the acceptable range for the scale, usually based on hardware capabilities.
        /// </summary>
        /// <param name="minimum">Minimum scale value.</param>
        /// <param name="maximum">Maximum scale value.</param>
        /// <param name="resetScale"> True if the window scale should be resized to it's max value.</param>
        public void SetRange(decimal minimum, decimal maximum, bool resetScale)
        {
            m_wfmMin = minimum;
            m_wfmMax = maximum;

            if (resetScale)
            {
                this.ResetScale(true);
                this.ResetLimits();
            }
        }

        /// <summary>
        /// Resets the scale to accommodate the full range provided by SetFrequencyRangeForScale
        /// </summary>
        /// <param name="resetScale">Whether the scale itself should be reset.
        /// When offset is set from ACP and we want to keep scale.
        /// </param>
        public void ResetScale(bool resetScale)
        {
            // The current range and center or start are read before anything is reset, so the
            // scale and offset can be put back to those measured values once their ranges are
            // cleared.
            decimal initialScale = this.GetScale();
            decimal offset = this.GetOffset();
            if (resetScale)
            {
                this.ResetScaleRange();
                // The scale range is reset first so the measured span is not clipped by limits
                // left over from a previous zoom.
                m_scale.InternalSetValueDecimal(initialScale, m_baseUnits, false);
            }
            m_offset.InternalResetRange();
            // The offset range is always widened before the offset is set; ResetLimits narrows it
            // again afterwards.
            m_offset.InternalSetValueDecimal(offset, m_baseUnits, false);
            // A reset puts the display back on the measured window, so it no longer counts as
            // zoomed.
            if (m_zoomed != null)
                m_zoomed.Value = false;
        }

        #region Properties
        /// <summary>
        /// The offset of the x-azis of the display.
        /// </summary>
        public NumericCell OffsetCell
        {
            get { return m_offset; }
        }
        
        /// <summary>
        /// The scale of the x-axis of the display.
        /// </summary>
        public NumericCell ScaleCell
        {
            get { return m_scale; }
        }

        /// <summary>
        /// Whether the scale should automatically be resized in response to signal changes.
        /// </summary>
        public BooleanCell AutoScaleCell
        {
            get { return m_autoScale; }
        }

        /// <summary>
        /// Whether the scale should automatically be resized.
        /// </summary>
        public BooleanCell ResetScaleCell
        {
            get { return m_autoScale; }
        }

        public BooleanCell Zoomed
        {
            get { return m_zoomed; }
        }

        /// <summary>
        /// Should window reset when measuring parameters or settings change.
        /// </summary>
        public bool ResetScaleOnInputsChanged
        {
            get { return m_resetOnInputsChanged; }
            set { m_resetOnInputsChanged = value; }
        }

        /// <summary>
        /// Whether the center rule for the center mode is enabled.
        /// </summary>
        public bool Enable
        {
            set { m_enabled = value; }
        }

        /// <summary>
        /// Controls behavior when changing inputs that affect the window.
        /// True  = Scale and offset are reset.
        /// False = Only scale is reset, offset remains where it is.
        /// </summary>
        public bool ResetScaleAndOffsetOnInputsChanged
        {
            get { return m_resetScaleAndOffsetOnInputsChanged; }
            set { m_resetScaleAndOffsetOnInputsChanged = value; }
        }

        public IAxisWindow HorizontalAxisWindow
        {
            get { return m_xAxisWindow; }
        }
        #endregion


        /// <summary>
        /// Creates this cell's children.
        /// </summary>
        public override void CreateChildren()
        {
            // The offset carries one more decimal digit than the scale, so a centered offset such
            // as half an odd span keeps its fraction.
            m_offset = new MyCenterRangeCell(ISDB, true, "hoffset", m_offsetDefault, m_offsetDefault, m_numDecimalDigits + 1);
            m_offset.SetUnits(m_baseUnits);
            m_offset.Defaultable = false;
            AddChild(m_offset);

            m_scale = new MyCenterRangeCell(ISDB, false, "hscale", m_scaleDefault, m_scaleDefault, m_numDecimalDigits);
            m_scale.SetUnits(m_baseUnits);
            m_scale.InitIncrementPolicy(IncrementPolicySet.DataEntry, IncrPolicy.OneFixed);
            m_scale.InitIncrementPolicy(IncrementPolicySet.RotaryKnob, IncrPolicy.TenthIntr);
            m_scale.Defaultable = false;
            AddChild(m_scale);

            //Quantized scale is used for when we update the scale to be used.
            //This is because when scale is changed, quantized scale gets
            //updated as well. Since the offset is dependent on it, the new 
            //calculation will not round the scale.
            m_quantizedScale = new NumericCell(ISDB, this.Name + "quantScale", m_scaleDefault, m_scaleDefault, m_numDecimalDigits);
            m_quantizedScale.SetUnits(m_baseUnits);
            m_quantizedScale.UpdateFunction = UpdateScaleForStepSize;
            m_quantizedScale.InitIncrementPolicy(IncrementPolicySet.DataEntry, IncrPolicy.OneFixed);
            m_quantizedScale.QuantizeValueToIncrementStep = NumericCell.QuantizeIncrementType.Auto;
            m_quantizedScale.Savable = false;
            m_quantizedScale.Defaultable = false;
            m_quantizedScale.Touchable = false;
            AddChild(m_quantizedScale);

            m_autoScale = new BooleanCell(ISDB, "hautoScale", false, false);
            m_autoScale.Savable = false;
            // AlwaysChanged and the dependency on itself make every write fire UpdateAutoScale, so
            // pressing Auto Scale again works even when the value does not change.
            m_autoScale.AlwaysChanged = true;
            m_autoScale.Defaultable = false;
            m_autoScale.Touchable = false;
            m_autoScale.UpdateFunction = UpdateAutoScale;
            m_autoScale.MakeDependentOn(m_autoScale);
            AddChild(m_autoScale);

            // The zoomed cell exists only when a center or start cell was supplied with a range;
            // code that reads m_zoomed or Zoomed must allow for null in other cases.
            if (CenterMode || StartMode)
            {
                m_zoomed = new MyZoomedCell(ISDB, "hzoomed", false, false);
                m_zoomed.UpdateFunction = UpdateZoomed;
                AddChild(m_zoomed);
            }

            // The axis window is built after the offset and scale cells because it takes those
            // cells as arguments.
            m_xAxisWindow = new AxisWindow(OffsetCell, ScaleCell, CenterMode ? OffsetMode.Mid : OffsetMode.Beginning, ResetScaleCell); 

            m_quantizedScale.MakeDependentOn(m_scale);

            this.MakeDependentOn(m_center);
            this.MakeDependentOn(m_start);
            this.MakeDependentOn(m_range);
            this.MakeDependentOn(m_scale);
            
            // The scale limits come from the range cell's own limits. When either limit is not
            // positive, ResetScaleRange falls back to the cell's internal default range.
            m_range.GetRangeDecimal(out m_scaleMinimum, out m_scaleMaximum, m_baseUnits);
            ResetScaleRange();
            if (m_zoomed != null)
            {
                m_zoomed.MakeDependentOn(m_scale);
                m_zoomed.MakeDependentOn(m_offset);
                if (m_range != null)
                    m_zoomed.MakeDependentOn(m_range);
                if (CenterMode)
                    m_zoomed.MakeDependentOn(m_center);
                else if (StartMode)
                    m_zoomed.MakeDependentOn(m_start);
            }
        }

        /// <summary>
        /// Create Dependencies for this cell
        /// </summary>
        public override void CreateDependencies()
        {
            // Offset and scale are both tied to the quantized scale, so changing either one is
            // calculated against the rounded step.
            m_offset.SetDependees(null, null, null, null, m_quantizedScale, null, m_autoRounding);
            m_scale.SetDependees(null, null, null, null, m_quantizedScale, null, m_autoRounding);
            base.CreateDependencies();
        }

        /// <summary>
        /// Called when the cell is defaulted.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();
            // After defaulting, the offset follows the measured center or start again and is no
            // longer held at a user value.
            m_offset.Auto = true;
        }

        /// <summary>
        /// Restores for both legacy and non-legacy cases
        /// for the Misc Setup Tab.
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="restoreWhat"></param>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            if (RestoringSetup)
            {
                // Ranges are widened before the base restore so saved offset and scale values are
                // not clipped by the current limits.
                m_offset.InternalResetRange();
                m_scale.InternalResetRange();
                m_zoomed.RestoredValue = false;

                // The flags are cleared here and set again in each cell's Restore override, so
                // Update can tell which cells were actually present in the archive.
                m_offset.Restored = false;
                m_scale.Restored = false;
            }

            base.Restore(archive, restoreWhat);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (m_xAxisWindow != null)
                m_xAxisWindow.Dispose();
        }

        /// <summary>
        /// The Update() function is called when any dependency has changed.
        /// You can examine the dependees to determine why the update function gets called.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // On a restore, the range cell's limits may have changed, so the scale bounds are read
            // again.
            if (ISDB.CellChangeReasonIncludes(m_range, ChangeReason.Restored))
            {
                m_range.GetRangeDecimal(out m_scaleMinimum, out m_scaleMaximum, m_baseUnits);
                ResetScaleRange();
            }

            bool resetLimitsNeeded = false;
            if (ISDB.CellChangeReasonIncludes(m_center, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_start, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_range, ChangeReason.ValueChanged))
            {
                bool inputsChanged = (!RestoringSetup && m_resetOnInputsChanged);
                // While restoring, the window is reset only when offset, scale or the zoomed state
                // was missing from the archive or saved as not zoomed. A saved zoom is kept.
                bool restoring =  (RestoringSetup && (!m_offset.Restored || !m_scale.Restored || !m_zoomed.RestoredValue));
                if (m_enabled)
                {
                    if (inputsChanged || restoring)
                    {
                        ResetScale(m_resetScaleAndOffsetOnInputsChanged);
                    }
                }
                // Limits are refreshed even when the window is not reset, because the measured
                // span has moved.
                ResetLimits();
                resetLimitsNeeded = true;
            }

            // A scale change on its own still moves the offset limits, since the margin is
            // proportional to the scale.
            if (!resetLimitsNeeded && ISDB.CellChangeReasonIncludes(m_scale, ChangeReason.ValueChanged) && !RestoringSetup)
                SetOffsetLimits();
        }
        #region Private Methods
        /// <summary>
        /// Update the scale to account for the quantized resolution, in order to maintain the user specified offset.
        /// </summary>
        /// <param name="thisCell"></param>
        private void UpdateScaleForStepSize(Cell thisCell)
        {
            if (ISDB.CellChangeReasonIncludes(m_scale,ChangeReason.ValueChanged))
            {
                m_quantizedScale.SetValueDecimal(m_scale.GetValueDecimal(m_baseUnits), m_baseUnits);
            }
        }

        /// <summary>
        /// Reset the scale parameters to accommodate the displayed range.  This is called when user presses the "Auto Scale X" key.
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateAutoScale(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_autoScale,ChangeReason.ValueChanged))
            {	
                DoAutoScale();
            }
        }

        /// <summary>
        /// Sets whether the cells are zoomed or not.
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateZoomed(Cell _cell)
        {
            if(ISDB.CellChangeReasonIncludes(m_offset,ChangeReason.ValueChanged) 
                || ISDB.CellChangeReasonIncludes(m_scale,ChangeReason.ValueChanged)
                || ISDB.CellChangeReasonIncludes(m_start,ChangeReason.ValueChanged)
                || ISDB.CellChangeReasonIncludes(m_center, ChangeReason.ValueChanged)
                || ISDB.CellChangeReasonIncludes(m_range, ChangeReason.ValueChanged))
            {
                if (RestoringSetup)
                {
                    // This is to be set on or off once restoring has complete. If center or setp differs from the value
                    // store in m_zoomed, conclude user has changed the scale and thus zoomed is true.  If both are the
                    // same, this means that offset and scale were derived from the center and span cells and the last time
                    // the instrument was running, the zoomed cell was false. In this case zoomed should be false.

                    // Rounding here is consistent with sweep hardware which quantizes the scale.  This is also done in the
                    // original model which used a string comparison.
                    decimal offset = RSAMath.Round(GetOffset(),m_numDecimalDigits);
                    // Both sides are rounded to the display precision, so values that match after
                    // quantization do not count as a zoom.
                    decimal scale = RSAMath.Round(GetScale(),m_numDecimalDigits);

                    if (m_offset.ValueDecimal != offset || m_scale.ValueDecimal != scale)
                        m_zoomed.Value = true;
                    else
                        m_zoomed.Value = false;
                }
                else
                {
                    // Outside a restore, only a change started from the offset or scale cells (or
                    // the inputs a subclass adds) marks the display as zoomed; changes driven by
                    // the measurement leave the flag alone.
                    if (IsZoomInitiator(ISDB.TransactionInitiator))
                    {
                        m_zoomed.Value = true;
                    }
                }
            }
        }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Re-sizes this scale entirely, followed by resetting the limits.
        /// </summary>
        private void DoAutoScale()
        {
            ResetScale(true);
            ResetLimits();
        }
       
 		/// <summary>
        /// Restores limits for the offset or scale cells. This is called after the offset or scale has been reset.
        /// </summary>
        protected virtual void ResetLimits()
        {
            if (m_enabled == false)			//Disables this method.  Used by WLAN MultiTests.
                return;
			
            if (CenterMode) 
            {
                decimal range = m_range.GetValueDecimal(m_baseUnits) / 2;
                decimal center = m_center.GetValueDecimal(m_baseUnits);

                m_wfmMin = center - range;
                m_wfmMax = center + range;
            }
            else if (StartMode)
            {
                decimal range = m_range.GetValueDecimal(m_baseUnits);
                decimal start = m_start.GetValueDecimal(m_baseUnits);

                m_wfmMin = start;
                m_wfmMax = start + range;        
            }
        
            SetOffsetLimits();
        }	
		
		protected virtual bool IsZoomInitiator(Cell cell)
        {
            return (cell == m_offset || cell == m_scale);
        }

        protected virtual void SetOffsetLimits()
        {
            // A negative maximum means no range has been set yet, so the offset is left unbounded.
            if (m_wfmMax < 0)
                return;
			
            if (CenterMode) 
            {
                // For example, with scale 100 MHz the margin is 4 × 0.1 × 100 = 40 MHz beyond each
                // end of the measured span.
                decimal extraMargin = 4 * s_factor * m_scale.GetValueDecimal(m_baseUnits);
                decimal offsetMin = m_wfmMin - extraMargin;
                decimal offsetMax = m_wfmMax + extraMargin;

                m_offset.SetRangeDecimal(offsetMin, offsetMax, m_baseUnits);
            }
            else if (StartMode)
            {
                decimal scale = m_scale.GetValueDecimal(m_baseUnits);
                // In start mode the offset may begin up to 0.9 of a scale below the measured
                // start, and no later than 0.1 of a scale before the measured stop. For scale 100
                // the bounds are min − 90 and max − 10.
                decimal offsetMin = m_wfmMin - (8+1)*.1m*scale;
                decimal offsetMax = m_wfmMax - 1*.1m*scale;
                m_offset.SetRangeDecimal(offsetMin, offsetMax, m_baseUnits);
            }
        }
        #endregion
        #region Private Methods
        private void ResetScaleRange()
        {
            // Zero or a negative value marks a limit as not set.
            if (m_scaleMinimum > 0 && m_scaleMaximum > 0)
            {
                m_scale.SetRangeDecimal(m_scaleMinimum, m_scaleMaximum, m_baseUnits);
                return;
            }

            m_scale.InternalResetRange();
        }

        private bool CenterMode
        {
            get { return m_center != null && m_range != null; }
        }

        private bool StartMode
        {
            get { return m_start != null && m_range != null; }
        }

        private decimal GetScale()
        {
            // When there is no range cell and no waveform range, the scale is 0.
            decimal scale = 0;
            if (m_range != null)
                scale = m_range.GetValueDecimal(m_baseUnits);
            else if (m_wfmMax > 0)
                scale = m_wfmMax - m_wfmMin;
            return scale;
        }

        private decimal GetOffset()
        {
            decimal offset = 0;
            if (CenterMode)
                offset = m_center.GetValueDecimal(m_baseUnits);
            else if (StartMode)
                offset = m_start.GetValueDecimal(m_baseUnits);
            return offset;
        }
        #endregion
        #region Private classes
        private class MyCenterRangeCell : CenterRangeCell
        {
            public bool Restored;
            public MyCenterRangeCell(InstrumentStateDatabase db, bool center,
                string name, decimal initialValue, decimal defaultValue, int decimalDigits)
                : base(db, center, name, initialValue, defaultValue, decimalDigits)
            {
            }

            public override void Restore(CellArchive archive, SaveSubset restoreWhat)
            {
                base.Restore(archive, restoreWhat);
                Restored = true;
            }
        }

        private class MyZoomedCell : BooleanCell
        {
            public bool RestoredValue;
            public MyZoomedCell(InstrumentStateDatabase db, string name, bool initValue, bool defaultValue)
                : base(db, name, initValue, defaultValue)
            {
            }

            public override void Restore(CellArchive archive, SaveSubset restoreWhat)
            {
                base.Restore(archive, restoreWhat);
                RestoredValue = Value;
            }
        }
        #endregion
    }
}
