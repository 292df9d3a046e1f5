/*
 * Keeps a pair of display start/stop frequency cells in step with the inherited horizontal offset
 * and scale cells, so the x axis can be set either by its center and width or by its edges. Each
 * pair's update function recomputes the other pair when its own values change. Edits made through
 * the start/stop cells or the log-frequency axis window count as zooming. When a linked
 * log-frequency display setting changes, the start floor and the offset/scale limits switch
 * between log and linear rules.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class FrequencyScaleCells : HorizontalScaleCells
    {
		#region Definition
        // All users of this class access dispStart and dispStop
        private NumericCell dispStart;
        private NumericCell dispStop;
        // Log Frequency requires different logic to calculate frequency offset and scales
        private LogFrequencyAxisWindow logFreqAxisWindow;
        private IBooleanParameter logFrequencyDisplay;
        /// <summary>
        /// Mirrors the log display parameter's value; it is refreshed in Update whenever that
        /// parameter changes.
        /// </summary>
        private bool logMode=false;

        #endregion

        #region Construction
        public FrequencyScaleCells(InstrumentStateDatabase db, string name, NumericCell centerCell, NumericCell spanCell)
            : base(db, name, 0, UnitsType.Hz)
        {
            ChildrenInheritSaveSubsetMembership = true;
            // InitializeCenter calls CreateChildren, which resolves to the override below, so
            // dispStart, dispStop and the log axis window exist before this constructor returns.
            // The center and span cells' defaults become the offset and scale defaults.
            InitializeCenter(centerCell, spanCell, centerCell.DefaultValueDecimal, spanCell.DefaultValueDecimal, true);
            OffsetCell.SetDisplayAttributes(new DisplayAttributes(string.Empty, "Offset", UnitsType.Hz, MetricPrefix.M, RoundMode.None, 0));
            ScaleCell.SetDisplayAttributes(new DisplayAttributes(string.Empty, "Scale", UnitsType.Hz, MetricPrefix.M, RoundMode.None, 0));
        }

        public FrequencyScaleCells(InstrumentStateDatabase db, string name, NumericCell centerCell, NumericCell spancell, 
            IBooleanParameter logFrequencyDisplay) : this(db, name, centerCell , spancell)
        {
            // Stored only after the chained constructor has built the children; CreateDependencies
            // adds the log-mode dependency only when this is non-null.
            this.logFrequencyDisplay = logFrequencyDisplay;
        }

        #endregion
        #region Properties
        /// <summary>
        /// The frequency of the beginning of the display.
        /// </summary>
        public INumericParameter FrequencyDisplayStart
        {
            get { return dispStart; }
        }
        /// <summary>
        /// The frequency of the end of the display.
        /// </summary>
        public INumericParameter FrequencyDisplayStop
        {
            get { return dispStop; }
        }
    /// <summary>
    /// If log mode set, this is log frequency display axis window.  If not this returns the x axis window.
    /// </summary>
        public IAxisWindow LogFrequencyAxisWindow
        {
            get { return logFreqAxisWindow.AxisWindow; }
        }
        #endregion

      
        public override void CreateChildren()
        {
            base.CreateChildren();
            // Offset and scale share one handler, which works out what changed from change
            // reasons, so its cell argument is not used.
            OffsetCell.UpdateFunction = UpdateDisplayOffsetScale;
            ScaleCell.UpdateFunction = UpdateDisplayOffsetScale;

            dispStart = new NumericCell(ISDB, "dispStart", 1, 1);
            dispStart.SetDisplayAttributes(new DisplayAttributes("Display Start", UnitsType.Hz, MetricPrefix.M, RoundMode.Significant, 4));
            dispStart.SetIncrementPolicy(IncrementPolicySet.DataEntry, IncrPolicy.OneFixed);
            dispStart.SetIncrementPolicy(IncrementPolicySet.RotaryKnob, IncrPolicy.Proportion);
            dispStart.SetIncrementProportion(IncrementPolicySet.RotaryKnob, .01);
            dispStart.UpdateFunction = UpdateDisplayStartStop;
            // Not saved; its value is derived again from offset and scale by
            // UpdateDisplayStartStop.
            dispStart.Savable = false;
            
            AddChild(dispStart);

            dispStop = new NumericCell(ISDB, "dispStop", 10, 10);
            dispStop.SetDisplayAttributes(new DisplayAttributes("Display Stop", UnitsType.Hz, MetricPrefix.M, RoundMode.Significant, 4));
            dispStop.SetIncrementPolicy(IncrementPolicySet.DataEntry, IncrPolicy.OneFixed);
            dispStop.SetIncrementPolicy(IncrementPolicySet.RotaryKnob, IncrPolicy.Proportion);
            dispStop.SetIncrementProportion(IncrementPolicySet.RotaryKnob, .01);
            dispStop.UpdateFunction = UpdateDisplayStartStop;
            dispStop.Savable = false;
            
            AddChild(dispStop);
            // The log axis window works on the same start/stop cells and is given Zoomed and the
            // reset-scale cell, so it has to be built after both children exist.
            logFreqAxisWindow = new LogFrequencyAxisWindow(ISDB, dispStart, dispStop, Zoomed, ResetScaleCell);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Dependencies run both ways, with offset on start/stop and start on offset/scale, so
            // each update function checks the change reason of the opposite pair before it writes.
            OffsetCell.MakeDependentOn(dispStart);
            OffsetCell.MakeDependentOn(dispStop);
            
            dispStart.MakeDependentOn(OffsetCell);
            dispStart.MakeDependentOn(ScaleCell);

            if (logFrequencyDisplay != null)
                MakeDependentOn(logFrequencyDisplay);
        }

        protected override bool IsZoomInitiator(Cell cell)
       {
            // Edits to start, stop or the log axis window count as user zooms, so the base zoom
            // logic and UpdateDisplayOffsetScale treat them like direct offset/scale edits.
            return base.IsZoomInitiator(cell) || cell == dispStart || cell == dispStop || logFreqAxisWindow.IsZoomInitiator(cell);
        }

        protected override void SetOffsetLimits()
        {
            if (logMode)
            {
                // In log mode offset and scale get the full double range, so any start/stop pair
                // can be expressed. While a setup is being restored or the database is defaulting,
                // the ranges are left as they are.
                if (!RestoringSetup && !ISDB.Defaulting)
                {
                    OffsetCell.SetRange(double.MinValue, double.MaxValue);
                    ScaleCell.SetRange(double.MinValue, double.MaxValue);
                }
            }
            else
                base.SetOffsetLimits();
        }

        public override void Update()
        {
            base.Update();
            if (ISDB.ParameterChangeReasonIncludes(logFrequencyDisplay, ChangeReason.ValueChanged))
            {
                logMode = logFrequencyDisplay.Value;
                double oldStart = dispStart.Value;
                // A log axis needs a positive start, so the floor becomes 1 Hz in log mode. If
                // raising the floor moved the current start, the window no longer follows
                // offset/scale and is marked zoomed.
                dispStart.Minimum = logMode ? 1.0 : double.MinValue;
                if (oldStart != dispStart.Value)
                    Zoomed.Value = true;
                SetOffsetLimits();
            }
        }
        #region Private Methods
        /// <summary>
        /// Allows for updating of Scale/Offset based on the other.
        /// </summary>
        /// <param name="cell"></param>
        private void UpdateDisplayOffsetScale(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(dispStart, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(dispStop, ChangeReason.ValueChanged))
            {
                // Start/stop changes set off by any other initiator, such as a center or span
                // change, are not fed back into offset and scale unless log mode is on.
                if (IsZoomInitiator(ISDB.TransactionInitiator) || logMode)
                {
                    double start = FrequencyDisplayStart.Value;
                    double stop = FrequencyDisplayStop.Value;

                    // Example: start 90 MHz and stop 110 MHz give offset 100 MHz and scale 20 MHz.
                    OffsetCell.Value = (start + stop) / 2;
                    ScaleCell.Value = stop - start;
                }
            }
        }

        /// <summary>
        /// Allows for updating of start/stop based on the scale/offset.  
        /// </summary>
        /// <param name="cell"></param>
        private void UpdateDisplayStartStop(Cell cell)
        {
            if (ISDB.CellChangeReasonIncludes(OffsetCell, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(ScaleCell, ChangeReason.ValueChanged))
            {
                // Update dispStart.  Check if dispstart was limited.  If so, then we need to mark as zoomed.
                double offset = OffsetCell.Value;
                double scale = ScaleCell.Value;
                // This is the inverse of UpdateDisplayOffsetScale: offset 100 MHz and scale 20 MHz
                // give start 90 MHz and stop 110 MHz.
                double start = offset - scale / 2;
                double stop = offset + scale / 2;

                double rounded = System.Math.Round(start, 3);
                // SetValue reports whether dispStart took the value unchanged. Limited or Clipped
                // means its range, for example its minimum, altered it, so the shown window
                // differs from offset/scale.
                SetVal s = dispStart.SetValue(rounded);

                if (s == SetVal.Limited || s == SetVal.Clipped)
                    Zoomed.Value = true;

                // Stop is rounded to a whole hertz and assigned directly, so any limiting on it is
                // not checked; start keeps three decimal places.
                dispStop.Value = System.Math.Round(stop);
            }

        }
		#endregion    
    }
}
