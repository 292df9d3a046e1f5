namespace Zalrotor.RF.Lancer.PluginsShared
{
    using System.Diagnostics;

    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// for mapping the Y-axis, this module groups values that are used to control and
    /// set reference level and scale along with the ability constrain their values
    /// in various ways.  Normal Top-Bottom relationship applies in this pattern.
    /// </summary>
    public class OffsetScaleCells : CompositeCell
    {
        /// <summary>
        /// Fallbacks kept only so CreateChildren can build the children; Initialize stores them
        /// before CreateChildren runs.
        /// </summary>
        private decimal m_defaultScale;
        private decimal m_defaultOffset;
        private OffsetMode m_defaultMode;

        private NumericCell m_offset;
        private MyScaleCell m_scale;
        private EOGCell m_eog;
        private BOGCell m_bog;
        private NumericCell m_quantizedScale;

        /// <summary>
        /// Passed straight to every child NumericCell. The shorter constructor passes int.MaxValue
        /// here.
        /// </summary>
        private int m_numDigits;

        /// <summary>
        /// Selects which of offset, beginning or end of graph stays fixed while the others follow.
        /// </summary>
        private EnumCell<OffsetMode> m_mode;

        /// <summary>
        /// Constructor that passes number of decimal digits shown in the view
        /// to the underlying cells.
        /// </summary>
        /// <param name="db">Database that this cell is associated with</param>
        /// <param name="name">Subsystem name that this cell module belongs to.</param>
        /// <param name="defaultScale">Default value for scale</param>
        /// <param name="defaultOffset">Default value for offset</param>
        /// <param name="defaultMode">Default value for mode</param>
        /// <param name="numDecimalDigits">Number of decimal digit shown in the view for this value</param>
        public OffsetScaleCells(InstrumentStateDatabase db, string name,
            decimal defaultScale,
            decimal defaultOffset,
            OffsetMode defaultMode,
            int numDecimalDigits)
            : base(db, name)
        {
            // Send it all to initialize, which is shared with the other constructors
            this.Initialize(db, defaultScale, defaultOffset, defaultMode, numDecimalDigits);
        }

        /// <summary>
        /// Constructor that does not pass a number of decimal digits to the underlying cells.
        /// Hence the cells will use Constants.MaxNumDigits.
        /// </summary>
        /// <param name="db">Database that this cell is associated with</param>
        /// <param name="name">Subsystem name that this cell module belongs to.</param>
        /// <param name="defaultScale">Default value for scale</param>
        /// <param name="defaultOffset">Default value for offset</param>
        /// <param name="defaultMode">Default value for mode</param>
        public OffsetScaleCells(InstrumentStateDatabase db, string name,
            decimal defaultScale,
            decimal defaultOffset,
            OffsetMode defaultMode)
            : base(db, name)
        {
            // Send it all to initialize, which is shared with the other constructors
            // Use really really big value for numDecimalDigits to be equivalent to Constants.MaxNumDigits
            this.Initialize(db, defaultScale, defaultOffset, defaultMode, int.MaxValue);
        }

        /// <summary>
        /// Gets or sets the mode for the OffsetScaleCells instance.
        /// </summary>
        public OffsetMode Mode
        {
            get
            {
                // Reads through to the child cell, so the mode is saved and restored with the rest
                // of the instrument state.
                return this.m_mode.Value;
            }

            set
            {
                // Setting this goes through the cell, so UpdateMode runs and the peers are
                // reconfigured by SetMode.
                this.m_mode.Value = value;
            }
        }

        /// <summary>
        /// Gets the Offset cell instance.
        /// </summary>
        public NumericCell OffsetCell
        {
            get
            {
                return this.m_offset;
            }
        }

        /// <summary>
        /// Gets the end of graph cell.
        /// </summary>
        public NumericCell EndOfGraphCell
        {
            get
            {
                return this.m_eog;
            }
        }

        /// <summary>
        /// Gets the beginning of graph cell.
        /// </summary>
        public NumericCell BeginningOfGraphCell
        {
            get
            {
                return this.m_bog;
            }
        }

        /// <summary>
        /// Gets the scale cell.
        /// </summary>
        public NumericCell ScaleCell
        {
            get
            {
                return this.m_scale;
            }
        }

        /// <summary>
        /// Exposes the SetNumericDisplayAttributes method of several
        /// underlying cells.
        /// 
        /// </summary>
        /// <param name="unitsAbsolute">Determines absolute units</param>
        /// <param name="unitsRelative">Determines relative units</param>
        /// <param name="prefix">The metric prefix</param>
        /// <param name="mode">Mode to round the value to</param>
        /// <param name="digits">Determines the number of digits after the decimal point</param>
        public void SetNumericDisplayAttributes(UnitsType unitsAbsolute, UnitsType unitsRelative, MetricPrefix prefix, RoundMode mode, int digits)
        {
            // Offset, beginning and end are absolute levels; scale is a span between two of them,
            // so it takes the relative units.
            this.m_offset.SetNumericDisplayAttributes(unitsAbsolute, prefix, mode, digits);
            this.m_scale.SetNumericDisplayAttributes(unitsRelative, prefix, mode, digits);
            this.m_eog.SetNumericDisplayAttributes(unitsAbsolute, prefix, mode, digits);
            this.m_bog.SetNumericDisplayAttributes(unitsAbsolute, prefix, mode, digits);
        }

        /// <summary>
        /// Debug output hook for this class; does nothing.
        /// </summary>
        [Conditional("DEBUG")]
        public static new void DebugWrite(string msg)
        {
        }

        /// <summary>
        /// Handles all the constraints between children of this factored cell.
        /// </summary>
        public override void CreateChildren()
        {
            // Create the children here..

            // Create the mode cell here, since it determines
            // the relationship between the other cells
            this.m_mode = new EnumCell<OffsetMode>(this.ISDB, "offsetMode", this.m_defaultMode, this.m_defaultMode);
            // A mode cell that depends on itself gets its own value changes fed back to
            // UpdateMode, which pushes the new mode into the peers.
            this.m_mode.UpdateFunction = UpdateMode;
            this.m_mode.MakeDependentOn(this.m_mode);
            // Given Connector priority so the new mode reaches the peer cells' Update methods
            // before they resolve against the old mode.
            this.m_mode.ConstraintPriority = NotifyPriority.Connector;
            this.AddChild(this.m_mode);

            // Create Scale before resolution
            this.m_scale = new MyScaleCell(this.ISDB, "vscale", this.m_defaultScale, this.m_defaultScale, this.m_numDigits);
            this.m_scale.InitIncrementPolicy(IncrementPolicySet.Increment, IncrPolicy.Static);
            // Cursor steps are proportional to the current value: with 0.1 below, a scale of 20
            // steps by 2.
            this.m_scale.InitIncrementPolicy(IncrementPolicySet.CursorIncrement, IncrPolicy.Proportional); // proportional in Step mode
            this.m_scale.InitIncrementSize(IncrementPolicySet.CursorIncrement, 0.1m); // for proportional cursor increment
            this.AddChild(this.m_scale);

            // Hidden helper mirroring scale. It is not saved, touched or defaulted, and serves
            // only as the proportion base for the offset and both graph edges.
            this.m_quantizedScale = new NumericCell(this.ISDB, "qvScale", 0, 0, this.m_numDigits);
            this.m_quantizedScale.Savable = false;
            this.m_quantizedScale.Touchable = false;
            this.m_quantizedScale.Defaultable = false;
            this.m_quantizedScale.UpdateFunction = UpdateQuantizedScale;
            this.m_quantizedScale.InitIncrementPolicy(IncrementPolicySet.Increment, IncrPolicy.Static);
            // Snaps the mirrored value to its static increment step, so proportional steps of the
            // other cells move in whole steps rather than by odd fractions of the scale.
            this.m_quantizedScale.QuantizeValueToIncrementStep = NumericCell.QuantizeIncrementType.Increment;
            this.m_quantizedScale.MakeDependentOn(this.m_scale);
            this.AddChild(this.m_quantizedScale);

            // Create the other cells
            this.m_offset = new NumericCell(this.ISDB, "voffset", this.m_defaultOffset, this.m_defaultOffset, this.m_numDigits);
            this.SetupProportionalIncrementPolicies(this.m_offset);
            this.AddChild(this.m_offset);

            this.m_eog = new EOGCell(this.ISDB, "vgraphEnd", this.m_defaultOffset, this.m_defaultOffset, this.m_numDigits);
            this.SetupProportionalIncrementPolicies(this.m_eog);
            this.AddChild(this.m_eog);

            this.m_bog = new BOGCell(this.ISDB, "vgraphBeginning", this.m_defaultOffset, this.m_defaultOffset, this.m_numDigits);
            this.SetupProportionalIncrementPolicies(this.m_bog);
            this.AddChild(this.m_bog);

            // Internal reference passing
            this.m_scale.Setup(this.m_bog, this.m_eog, this.m_offset);
            // EOG and BOG each need the other edge, the scale and the offset, to recompute values
            // and limits in every mode.
            this.m_eog.Setup(this.m_bog, this.m_scale, this.m_offset);
            this.m_bog.Setup(this.m_eog, this.m_scale, this.m_offset);

            // Applies the initial mode directly, because UpdateMode only reacts to a later value
            // change of the mode cell.
            this.SetMode(this.m_mode.Value);
        }

        /// <summary>
        /// Relate the cells to each other based on the constraints and dependencies
        /// needed by the module
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // The links for all three modes are connected at once; each cell's Update checks its
            // current mode and ignores links that do not apply.
            this.ConnectDependencies();
        }

        /// <summary>
        /// Connect this composite object's dependencies
        /// </summary>
        public void ConnectDependencies()
        {
            // Order of the three groups has no visible effect; RemoveAllConstraints undoes all of
            // them together.
            this.BeginningConstraints();
            this.MidConstraints();
            this.EndConstraints();
        }

        /// <summary>
        /// Remove this composite object's dependencies
        /// </summary>
        public void RemoveDependencies()
        {
            // Also drops the dependencies on offset and scale held by this composite, which
            // MidConstraints added.
            this.RemoveAllConstraints();
        }

        /// <summary>
        /// Resolving the output constraints must be done AFTER notifying dependencies,
        /// since the update() function also works in conjunction with other cells.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Middle mode is resolved here rather than in BOG and EOG, because it needs offset and
            // scale together. BOG and EOG only widen their limits in that mode.
            if (this.Mode == OffsetMode.Mid)
            {
                if (this.ISDB.CellChangeReasonIncludes(this.m_offset, ChangeReason.ValueChanged) ||
                    this.ISDB.CellChangeReasonIncludes(this.m_scale, ChangeReason.ValueChanged))
                {
                    // Suspends resolution so the two writes below do not trigger a new round of
                    // constraints halfway through. The previous state is restored rather than
                    // forced back to false, so an outer suspension survives.
                    bool suspendConstraintsState = this.ISDB.SuspendConstraintResolution;
                    this.ISDB.SuspendConstraintResolution = true;

                    // UpdateMidModeRange updates range on the two Cells below but
                    // we do not know the order they are called and when they are called which
                    // causes the offsets to be adjusted automatically depending on the range
                    // validation percentage for the two cells below. So we have chosen to 
                    // call these two methods prior to setting the actual values. This
                    // way, we make sure that when the actual values are set for these Cells,
                    // their range are going to be updated accordingly.
                    this.m_bog.UpdateMidModeRange();
                    this.m_eog.UpdateMidModeRange();

                    // Graph is centred on the offset: offset 0 and scale 100 give a beginning of
                    // -50 and an end of 50.
                    this.m_bog.ValueDecimal = this.m_offset.ValueDecimal - (this.m_scale.ValueDecimal / 2m);
                    // End is derived from the new beginning, so end minus beginning always equals
                    // the scale exactly.
                    this.m_eog.ValueDecimal = this.m_bog.ValueDecimal + this.m_scale.ValueDecimal;

                    this.ISDB.SuspendConstraintResolution = suspendConstraintsState;
                }
            }
        }


        /// <summary>
        /// This function updates the quantized scale cell according to the scale value.
        /// The quantized scale value will be used by BOG, EOG, and OFFSET cells to decide a new value
        /// when the propotional step size for those cells get changed.
        /// </summary>
        /// <param name="_cell">Cell</param>
        private void UpdateQuantizedScale(Cell _cell)
        {
            // Copies the scale only on a real value change. The cell's quantize setting then
            // rounds it to its step.
            if (this.ISDB.CellChangeReasonIncludes(this.m_scale, ChangeReason.ValueChanged))
            {
                this.m_quantizedScale.ValueDecimal = this.m_scale.ValueDecimal;
            }
        }

        /// <summary>
        /// This cell controls how the BOG, EOG, and offset cells update their values
        /// as well as their bounds whenever the scale value gets changed
        /// </summary>
        /// <param name="_cell">Cell</param>
        private void UpdateMode(Cell _cell)
        {
            // Ignores other change reasons, such as validation changes, so the mode peers are only
            // reconfigured when the mode itself changes.
            if (this.ISDB.CellChangeReasonIncludes(this.m_mode, ChangeReason.ValueChanged))
            {
                this.SetMode(m_mode.Value);
            }
        }

        /// <summary>
        /// Shared constructor code, mainly to prevent typos in primary constructors
        /// </summary>
        /// <param name="db">Instrument state database</param>
        /// <param name="defaultScale">Value to use for default scale</param>
        /// <param name="defaultOffset">Value to use for default offset</param>
        /// <param name="defaultMode">Value to use for default mode</param>
        /// <param name="numDecimalDigits">Value to use for number decimal digits to show in the view</param>
        private void Initialize(InstrumentStateDatabase db, decimal defaultScale, decimal defaultOffset, OffsetMode defaultMode, int numDecimalDigits)
        {
            // Save local vars
            this.m_defaultScale = defaultScale;
            this.m_defaultOffset = defaultOffset;
            this.m_defaultMode = defaultMode;
            this.m_numDigits = numDecimalDigits;

            // Must be set before CreateChildren adds the children, so each child joins the same
            // save subsets as this composite.
            this.ChildrenInheritSaveSubsetMembership = true;

            this.CreateChildren();
        }

        /// <summary>
        /// Convenience method to set up the proportional IncrementPolicy through the quantized scale.
        /// </summary>
        /// <param name="cell">Cell to which we need to attach proportional behavior</param>
        private void SetupProportionalIncrementPolicies(NumericCell cell)
        {
            cell.InitIncrementPolicy(IncrementPolicySet.Increment, IncrPolicy.Proportional);
            // Step is one whole quantized-scale unit: with a scale of 10, one increment moves the
            // value by 10.
            cell.InitIncrementSize(IncrementPolicySet.Increment, 1.0m);

            // for proportional cursor increments (when mode is changed to step)
            cell.InitIncrementPolicy(IncrementPolicySet.CursorIncrement, IncrPolicy.Proportional);
            cell.InitIncrementSize(IncrementPolicySet.CursorIncrement, .1m);

            // set so that all of these will be proportional to amplitude scale
            cell.ProportionIncrementCell = this.m_quantizedScale;
        }

        /// <summary>
        /// Sets the start and end cells as defaultable based on the constraint mode.
        /// </summary>
        /// <param name="mode">The mode to be set</param>
        private void SetMode(OffsetMode mode)
        {
            // Only the anchored cell is defaultable, so a preset restores the anchor and lets the
            // other cells be derived from it. Unknown modes leave the flags as they were.
            switch (mode)
            {
                case OffsetMode.Beginning:
                    this.m_offset.Defaultable = false;
                    this.m_bog.Defaultable = true;
                    this.m_eog.Defaultable = false;
                    break;
                case OffsetMode.End:
                    this.m_offset.Defaultable = false;
                    this.m_bog.Defaultable = false;
                    this.m_eog.Defaultable = true;
                    break;
                case OffsetMode.Mid:
                    this.m_offset.Defaultable = true;
                    this.m_bog.Defaultable = false;
                    this.m_eog.Defaultable = false;
                    break;
                default:
                    break;
            }

            // Peers are updated even for an unknown mode, so they fall through to their base
            // update and change nothing.
            this.m_eog.Mode = mode;
            this.m_bog.Mode = mode;
            this.m_scale.Mode = mode;
        }

        /// <summary>
        /// Connect the constraints used by the END constraint mode.
        /// </summary>
        private void EndConstraints()
        {
            // In end mode the end of graph is fixed: the beginning follows end minus scale, and
            // the scale follows end minus beginning when the beginning is edited.
            this.m_bog.MakeDependentOn(this.m_eog);
            this.m_bog.MakeDependentOn(this.m_scale);
            this.m_scale.MakeDependentOn(this.m_bog);
        }

        /// <summary>
        /// Connect the middle constraints under the MID constraint mode.
        /// </summary>
        private void MidConstraints()
        {
            // This composite depends on offset and scale so that its Update can place both edges
            // around the offset.
            this.MakeDependentOn(this.m_offset);
            this.MakeDependentOn(this.m_scale);

            // Scale is recomputed from whichever edge the user moves, as twice that edge's
            // distance from the offset.
            this.m_scale.MakeDependentOn(this.m_bog);
            this.m_scale.MakeDependentOn(this.m_eog);

            // Edges depend on the offset only to refresh their limits; their values are written in
            // Update of this composite.
            this.m_eog.MakeDependentOn(this.m_offset);
            this.m_bog.MakeDependentOn(this.m_offset);
        }

        /// <summary>
        /// Connect the constraints used by the BEGINNING constraint mode.
        /// </summary>
        private void BeginningConstraints()
        {
            // In beginning mode the beginning of graph is fixed: the end follows beginning plus
            // scale, and the scale follows end minus beginning when the end is edited.
            this.m_eog.MakeDependentOn(this.m_bog);
            this.m_eog.MakeDependentOn(this.m_scale);
            this.m_scale.MakeDependentOn(this.m_eog);
        }

        /// <summary>
        /// Remove all the constraints that were set in different OffsetModes.
        /// </summary>
        private void RemoveAllConstraints()
        {
            // Removes the dependencies added by all three constraint groups, whatever the current
            // mode.
            this.m_eog.RemoveDependencyOn(this.m_bog);
            this.m_eog.RemoveDependencyOn(this.m_scale);
            this.m_scale.RemoveDependencyOn(this.m_eog);
            this.m_scale.RemoveDependencyOn(this.m_bog);
            this.m_bog.RemoveDependencyOn(this.m_eog);
            this.m_bog.RemoveDependencyOn(this.m_scale);
            this.RemoveDependencyOn(this.m_offset);
            this.RemoveDependencyOn(this.m_scale);
        }

        /// <summary>
        /// This is a clone of the normal ScaleCell, but adding the ability to have it
        /// keep track of the Min and max of the graph bottom and top.
        /// </summary>
        private class MyScaleCell : NumericCell
        {
            /// <summary>
            /// Filled by SetMode, and the peers by Setup, both during CreateChildren. Update
            /// assumes both have run.
            /// </summary>
            private OffsetMode m_mode;
            private NumericCell m_bog;
            private NumericCell m_eog;
            private NumericCell m_offset;

            /// <summary>
            /// Initializes a new instance of the MyScaleCell class.
            /// </summary>
            /// <param name="db">Database that this cell is associated with</param>
            /// <param name="name">Name of this cell</param>
            /// <param name="initialValue">Initial value of this cell</param>
            /// <param name="defaultValue">Default value of this cell</param>
            /// <param name="numDigits">Number of decimal digits shown in the view</param>
            public MyScaleCell(InstrumentStateDatabase db, string name, decimal initialValue, decimal defaultValue, int numDigits)
                : base(db, name, initialValue, defaultValue, numDigits)
            {
            }

            /// <summary>
            /// Internal function to pass important peers out through the class
            /// </summary>
            /// <param name="bog">Beginning of graph cell</param>
            /// <param name="eog">End of graph</param>
            /// <param name="offset">Cell for the offset value</param>
            public void Setup(NumericCell bog, NumericCell eog, NumericCell offset)
            {
                this.m_bog = bog;
                this.m_eog = eog;
                this.m_offset = offset;
            }

            /// <summary>
            /// Mode Property
            /// 
            /// This property is not a CellType Property like we have many, so it is
            /// a normal C# Property.
            /// </summary>
            public OffsetMode Mode
            {
                set
                {
                    this.m_mode = value;
                }
            }

            /// <summary>
            /// This method is called to notify the cell that it is time to apply constraints
            /// and run its update function.
            /// </summary>
            public override void Update()
            {
                // Scale is derived only when the free edge moves. A change of the scale itself is
                // passed on by the edge cells.
                switch (this.m_mode)
                {
                    case OffsetMode.End:
                        if (this.ISDB.CellChangeReasonIncludes(this.m_bog, ChangeReason.ValueChanged))
                        {
                            // Example: end 0 and a beginning moved to -80 give a scale of 80.
                            this.ValueDecimal = this.m_eog.ValueDecimal - this.m_bog.ValueDecimal;
                        }

                        break;
                    case OffsetMode.Beginning:
                        if (this.ISDB.CellChangeReasonIncludes(this.m_eog, ChangeReason.ValueChanged))
                        {
                            this.ValueDecimal = this.m_eog.ValueDecimal - this.m_bog.ValueDecimal;
                        }

                        break;
                    case OffsetMode.Mid:
                        // With the offset held as the centre, moving one edge changes the scale by
                        // twice that move: end 30 and offset 0 give a scale of 60.
                        if (this.ISDB.CellChangeReasonIncludes(this.m_eog, ChangeReason.ValueChanged))
                        {
                            this.ValueDecimal = 2 * (this.m_eog.ValueDecimal - this.m_offset.ValueDecimal);
                        }

                        // If both edges changed in the same pass, the beginning is checked second,
                        // so its value wins.
                        if (this.ISDB.CellChangeReasonIncludes(this.m_bog, ChangeReason.ValueChanged))
                        {
                            this.ValueDecimal = 2 * (this.m_offset.ValueDecimal - this.m_bog.ValueDecimal);
                        }

                        break;
                }

                // Run the normal update function
                base.Update();
            }
        }

        /// <summary>
        /// This is a clone of the normal Beginning of Graph (BOG) cell, but altering the
        /// fact that it follows the end of graph (EOG) cell, so we just have to clone the
        /// cell and change the equations in the Update function.
        /// </summary>
        private class BOGCell : NumericCell
        {
            /// <summary>
            /// Referenced peers are assigned through Setup; Update would fail on a null peer if it
            /// ran first.
            /// </summary>
            private OffsetMode m_mode;
            private NumericCell m_eog;
            private NumericCell m_scale;
            private NumericCell m_offset;

            /// <summary>
            /// Initializes a new instance of the BOGCell class.
            /// </summary>
            /// <param name="db">Database that this cell is associated with</param>
            /// <param name="name">Name of this cell</param>
            /// <param name="initialValue">Initial value of this cell</param>
            /// <param name="defaultValue">Default value of this cell</param>
            /// <param name="numDigits">Number of decimal digits shown in the view</param>
            public BOGCell(InstrumentStateDatabase db, string name, decimal initialValue, decimal defaultValue, int numDigits)
                : base(db, name, initialValue, defaultValue, numDigits)
            {
            }

            /// <summary>
            /// Internal function to pass important peers out through the class
            /// </summary>
            /// <param name="eog">End of graph</param>
            /// <param name="scale">Cell for the scale value</param>
            /// <param name="offset">Cell for the offset value</param>
            public void Setup(NumericCell eog, NumericCell scale, NumericCell offset)
            {
                this.m_eog = eog;
                this.m_scale = scale;
                this.m_offset = offset;
            }

            /// <summary>
            /// Mode Property.
            /// 
            /// This property is not a CellType Property like most cells, so it is
            /// a normal C# Property.
            /// </summary>
            public OffsetMode Mode
            {
                set
                {
                    this.m_mode = value;
                }
            }

            /// <summary>
            /// This method is called to notify the cell that it is time to apply constraints
            /// and run its update function.
            /// </summary>
            public override void Update()
            {
                // In beginning mode nothing is done here: this cell is the anchor and keeps the
                // value the user set.
                if (this.m_mode == OffsetMode.Mid)
                {
                    if (this.ISDB.CellChangeReasonIncludes(this.m_offset, ChangeReason.ValueChanged) ||
                        this.ISDB.CellChangeReasonIncludes(this.m_scale, ChangeReason.ValidationChanged))
                    {
                        this.UpdateMidModeRange();
                    }
                }
                else if (this.m_mode == OffsetMode.End)
                {
                    // Limits are refreshed when the end moves or the scale's own range changes, so
                    // every allowed beginning leaves a scale inside the scale's range.
                    if (this.ISDB.CellChangeReasonIncludes(this.m_eog, ChangeReason.ValueChanged) ||
                    this.ISDB.CellChangeReasonIncludes(this.m_scale, ChangeReason.ValidationChanged))
                    {
                        // Largest beginning pairs with the smallest scale: end 0 and a scale range
                        // of 1 to 200 allow a beginning from -200 to -1.
                        this.MaximumDecimal = this.m_eog.ValueDecimal - this.m_scale.MinimumDecimal;
                        this.MinimumDecimal = this.m_eog.ValueDecimal - this.m_scale.MaximumDecimal;
                    }

                    if (this.ISDB.CellChangeReasonIncludes(this.m_eog, ChangeReason.ValueChanged) ||
                       this.ISDB.CellChangeReasonIncludes(this.m_scale, ChangeReason.ValueChanged))
                    {
                        // Value is computed after the limits are updated, so it is checked against
                        // the new range.
                        this.ValueDecimal = this.m_eog.ValueDecimal - this.m_scale.ValueDecimal;
                    }
                }

                // Run the normal update function
                base.Update();
            }
            /// <summary>
            /// Updates the mid constraint mode range.
            /// </summary>
            public void UpdateMidModeRange()
            {
                // In middle mode the beginning sits half a scale below the offset: offset 0 and a
                // scale range of 2 to 200 give limits of -100 to -1.
                this.MaximumDecimal = this.m_offset.ValueDecimal - (this.m_scale.MinimumDecimal / 2);
                this.MinimumDecimal = this.m_offset.ValueDecimal - (this.m_scale.MaximumDecimal / 2);
            }
        }

        /// <summary>
        /// This is a clone of the normal End of Graph (EOG) cell, but altering the
        /// fact that it follows the beginning of graph (BOG) cell, so we just have to clone the
        /// cell and change the equations in the Update function.
        /// </summary>
        private class EOGCell : NumericCell
        {
            /// <summary>
            /// Same setup order rules as BOGCell; end mode is not handled here, since in that mode
            /// this cell is the anchor.
            /// </summary>
            private OffsetMode m_mode;
            private NumericCell m_bog;
            private NumericCell m_scale;
            private NumericCell m_offset;

            /// <summary>
            /// Initializes a new instance of the EOGCell class.
            /// </summary>
            /// <param name="db">Database that this cell is associated with</param>
            /// <param name="name">Name of this cell</param>
            /// <param name="initialValue">Initial value of this cell</param>
            /// <param name="defaultValue">Default value of this cell</param>
            /// <param name="numDigits">Number of decimal digits shown in the view</param>
            public EOGCell(InstrumentStateDatabase db, string name, decimal initialValue, decimal defaultValue, int numDigits)
                : base(db, name, initialValue, defaultValue, numDigits)
            {
            }

            /// <summary>
            /// Internal function to pass important peers out through the class
            /// </summary>
            /// <param name="bog">Beginning of graph cell</param>
            /// <param name="scale">Cell for the scale value</param>
            /// <param name="offset">Cell for the offset value</param>
            public void Setup(NumericCell bog, NumericCell scale, NumericCell offset)
            {
                this.m_bog = bog;
                this.m_scale = scale;
                this.m_offset = offset;
            }

            /// <summary>
            /// Mode Property.
            /// 
            /// This property is not a CellType Property like most cells, so it is
            /// a normal C# Property.
            /// </summary>
            public OffsetMode Mode
            {
                set
                {
                    this.m_mode = value;
                }
            }

            /// <summary>
            /// This method is called to notify the cell that it is time to apply constraints
            /// and run its update function.
            /// </summary>
            public override void Update()
            {
                // Mirror of the end-mode branch in BOGCell, with the beginning as the anchor.
                if (this.m_mode == OffsetMode.Beginning)
                {
                    if (this.ISDB.CellChangeReasonIncludes(this.m_bog, ChangeReason.ValueChanged) ||
                        this.ISDB.CellChangeReasonIncludes(this.m_scale, ChangeReason.ValidationChanged))
                    {
                        // Smallest and largest ends come from the scale's range: beginning -100
                        // and a scale range of 1 to 200 give an end from -99 to 100.
                        this.MaximumDecimal = this.m_bog.ValueDecimal + this.m_scale.MaximumDecimal;
                        this.MinimumDecimal = this.m_bog.ValueDecimal + this.m_scale.MinimumDecimal;
                    }

                    if (this.ISDB.CellChangeReasonIncludes(this.m_bog, ChangeReason.ValueChanged) ||
                       this.ISDB.CellChangeReasonIncludes(this.m_scale, ChangeReason.ValueChanged))
                    {
                        // Limits are set first so this value is checked against the range that
                        // belongs to the current beginning.
                        this.ValueDecimal = this.m_bog.ValueDecimal + this.m_scale.ValueDecimal;
                    }
                }
                else if (this.m_mode == OffsetMode.Mid)
                {
                    // Only the limits are kept here; the value in middle mode is written by the
                    // composite's Update.
                    if (this.ISDB.CellChangeReasonIncludes(this.m_offset, ChangeReason.ValueChanged) ||
                        this.ISDB.CellChangeReasonIncludes(this.m_scale, ChangeReason.ValidationChanged))
                    {
                        this.UpdateMidModeRange();
                    }
                }

                // Run the normal update function
                base.Update();
            }

            /// <summary>
            /// Updates the mid constraint mode range.
            /// </summary>
            public void UpdateMidModeRange()
            {
                // Mirror of the BOG limits: offset 0 and a scale range of 2 to 200 give an end
                // from 1 to 100.
                this.MaximumDecimal = this.m_offset.ValueDecimal + this.m_scale.MaximumDecimal / 2;
                this.MinimumDecimal = this.m_offset.ValueDecimal + this.m_scale.MinimumDecimal / 2;
            }
        }
    }
}
