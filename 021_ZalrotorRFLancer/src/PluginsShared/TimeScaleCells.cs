/*
 * Keeps a time axis's offset and scale cells in step with the analysis range and with each other's
 * auto state. Construction stores the supplied parameters and builds the child cells at once. When
 * units, symbol rate and symbol offset are all given, unit adaptors are attached so the axis can
 * show symbol units. Otherwise it shows seconds. The offset and scale cells share one auto flag:
 * turning auto on or off in either copies the change to the other. Calls to SetAnalysisTime push
 * new start/length pairs into the scale cells, which keep the last pair to skip repeat calls.
 */
using System;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
        public class TimeScaleCells : CompositeCell
        {
                /// <summary>
                /// Child cells holding the axis offset, scale, auto-scale and reset-scale cells
                /// that the properties below expose.
                /// </summary>
                private HorizontalScaleCells m_scaleCells;
                private EnumCell<AnalysisTimeUnits> m_unitsCell;
                private NumericCell m_analysisLengthRequested;
                private NumericCell m_analysisOffset;
                private NumericCell m_symbolRateCell;
                private ScalarResultCell m_timeOffsetCell;
                private AxisWindow m_timeAxisWindow;
                /// <summary>
                /// Length of one symbol in seconds, taken as the inverse of the symbol rate. It is
                /// 0 when the rate is not positive or has not yet been read.
                /// </summary>
                private decimal m_oneSymbol;
                private int m_numDecimalDigits;
                /// <summary>
                /// These start at -1 so that the first SetAnalysisTime call with a non-negative
                /// length always counts as a change.
                /// </summary>
                private decimal m_symbolRate = -1;
                private decimal m_analysisStart = -1;
                private decimal m_analysisLength = -1;
                /// <summary>
                /// Full form: the units, symbol rate and symbol offset parameters make symbol units
                /// possible on the axis.
                /// </summary>
                public TimeScaleCells( Zalrotor.RF.RSA.Server.InstrumentStateDatabase db, string name,
                        Zalrotor.RF.RSA.Shared.IEnumParameter<AnalysisTimeUnits> unitsCell,
                        Zalrotor.RF.RSA.Shared.INumericParameter analysisLengthRequested,
                        Zalrotor.RF.RSA.Shared.INumericParameter analysisOffset,
                        Zalrotor.RF.RSA.Shared.INumericParameter symbolRateCell,
                        Zalrotor.RF.RSA.Shared.IScalarResult symbolOffset, int numDecimalDigits)
                        : base(db, name)
                {
                        this.Initialize( db, unitsCell, analysisLengthRequested, analysisOffset, symbolRateCell, symbolOffset,
                                numDecimalDigits );
                }
                /// <summary>
                /// Seconds-only form: units, symbol rate and symbol offset are passed as null, so
                /// CreateChildren takes the fixed-seconds branch.
                /// </summary>
                public TimeScaleCells( Zalrotor.RF.RSA.Server.InstrumentStateDatabase db, string name,
                        Zalrotor.RF.RSA.Shared.INumericParameter analysisLengthRequested,
                        Zalrotor.RF.RSA.Shared.INumericParameter analysisOffset, int numDecimalDigits )
                        : base( db, name )
                {
                        this.Initialize( db, null, analysisLengthRequested, analysisOffset, null, null, numDecimalDigits );
                }
                /// <summary>
                /// The offset cell is exposed as the start because the axis window below places the
                /// offset at the beginning of the window.
                /// </summary>
                public NumericCell StartCell { get { return this.m_scaleCells.OffsetCell; } }
                public NumericCell ScaleCell { get { return this.m_scaleCells.ScaleCell; } }
                public BooleanCell ResetScaleCell { get { return this.m_scaleCells.ResetScaleCell; } }
                public Zalrotor.RF.RSA.Shared.IAxisWindow TimeAxisWindow { get { return this.m_timeAxisWindow; } }
                public bool Enable { set { this.m_scaleCells.Enable = value; } }
                /// <summary>
                /// The doubles are converted to decimal with a cast, which throws OverflowException
                /// for NaN, infinities or values outside the decimal range. Calls from here never
                /// force an update.
                /// </summary>
                public void SetAnalysisTime( double start, double length )
                {
                        this.SetAnalysisTime( (decimal)start, (decimal)length, false );
                }
                public override void CreateChildren()
                {
                        base.CreateChildren();
                        this.m_scaleCells = new HorizontalScaleCells( this.ISDB, this.Name + "HScale", this.m_numDecimalDigits,
                                                                                                                Zalrotor.RF.RSA.Shared.UnitsType.s );
                        // The offset and requested-length parameters are handed in as the starting
                        // inputs of the scale cells.
                        this.m_scaleCells.InitializeStart( this.m_analysisOffset, this.m_analysisLengthRequested, 0, 0, false );
                        // These update functions are where auto changes made on one cell are
                        // copied to the other. See UpdateOffset and UpdateScale.
                        this.m_scaleCells.OffsetCell.UpdateFunction = new CellUpdateFunction( this.UpdateOffset );
                        this.m_scaleCells.ScaleCell.UpdateFunction = new CellUpdateFunction( this.UpdateScale );
                        this.m_scaleCells.OffsetCell.Savable = true;
                        this.m_scaleCells.OffsetCell.InitializeAuto( true, true );
                        this.m_scaleCells.ScaleCell.Savable = true;
                        this.m_scaleCells.ScaleCell.InitializeAuto( true, true );
                        this.AddChild( this.m_scaleCells );
                        // Symbol units are only offered when units, symbol rate and offset result
                        // were all supplied. Otherwise the axis stays in seconds with three
                        // digits, its prefix following the value as the symbol adaptor's does.
                        if ( this.m_unitsCell != null && this.m_symbolRateCell != null && this.m_timeOffsetCell != null )
                        {
                                // The offset adaptor also receives the time offset result, unlike
                                // the scale adaptor. A scale is a span and is not shifted by an
                                // offset.
                                TimeDynamicUnitsCellAdaptor offsetAdaptor = new TimeDynamicUnitsCellAdaptor( this.ISDB, this.m_unitsCell,
                                        this.m_symbolRateCell, this.m_timeOffsetCell, true );
                                this.AddChild( offsetAdaptor );
                                offsetAdaptor.Add( this.m_scaleCells.OffsetCell );
                                TimeDynamicUnitsCellAdaptor scaleAdaptor = new TimeDynamicUnitsCellAdaptor( this.ISDB, this.m_unitsCell,
                                        this.m_symbolRateCell, true );
                                this.AddChild( scaleAdaptor );
                                scaleAdaptor.Add( this.m_scaleCells.ScaleCell );
                        }
                        else
                        {
                                this.m_scaleCells.OffsetCell.SetDisplayAttributes( new RSA.Shared.DisplayAttributes( string.Empty,
                                        "Offset", RSA.Shared.UnitsType.s, RSA.Shared.MetricPrefix.Auto, RSA.Shared.RoundMode.Significant, 3 ) );
                                this.m_scaleCells.ScaleCell.SetDisplayAttributes( new RSA.Shared.DisplayAttributes( string.Empty,
                                        "Scale", RSA.Shared.UnitsType.s, RSA.Shared.MetricPrefix.Auto, RSA.Shared.RoundMode.Significant, 3 ) );
                        }
                        // The window reads the start and scale cells. It must be built after the
                        // cells exist and after any unit adaptors are attached.
                        this.m_timeAxisWindow = new AxisWindow( this.StartCell, this.ScaleCell, Zalrotor.RF.RSA.Shared.OffsetMode.Beginning,
                                this.ResetScaleCell );
                }
                /// <summary>
                /// The offset and scale cells depend on each other so that a change in either
                /// reaches the update function of the other. The composite depends on the
                /// auto-scale cell and the symbol rate so that Update sees their value changes.
                /// </summary>
                public override void CreateDependencies()
                {
                        base.CreateDependencies();
                        this.m_scaleCells.OffsetCell.MakeDependentOn( this.m_scaleCells.ScaleCell );
                        this.m_scaleCells.OffsetCell.MakeDependentOn( this.m_scaleCells.ScaleCell );
                        this.m_scaleCells.ScaleCell.MakeDependentOn( this.m_scaleCells.OffsetCell );
                        this.MakeDependentOn( this.m_scaleCells.AutoScaleCell );
                        this.MakeDependentOn( this.m_symbolRateCell );
                }
                /// <summary>
                /// The axis window is disposed after the base, and the null test skips it if it was
                /// never created.
                /// </summary>
                public override void Dispose()
                {
                        base.Dispose();
                        if ( this.m_timeAxisWindow != null )
                                this.m_timeAxisWindow.Dispose();
                }
                /// <summary>
                /// When the symbol rate value changes, the one-symbol length is recomputed. For
                /// example, a rate of 1,000,000 gives 0.000001 s. A zero or negative rate gives 0.
                /// When the auto-scale value changes, auto is switched on for both cells.
                /// </summary>
                public override void Update()
                {
                        base.Update();
                        if ( this.ISDB.CellChangeReasonIncludes( this.m_symbolRateCell, Zalrotor.RF.RSA.Server.ChangeReason.Value ) )
                        {
                                this.m_symbolRate = this.m_symbolRateCell.ValueDecimal;
                                if ( this.m_symbolRate > 0 )
                                        this.m_oneSymbol = 1.0M / this.m_symbolRate;
                                else
                                        this.m_oneSymbol = 0;
                        }
                        if ( this.ISDB.CellChangeReasonIncludes( this.m_scaleCells.AutoScaleCell, ChangeReason.Value ) )
                                this.ChangeAuto( true );
                }
                /// <summary>
                /// Runs when the offset cell updates. If the scale cell's auto flag just changed,
                /// that flag is copied to both cells.
                /// </summary>
                private void UpdateOffset( Cell _cell )
                {
                        if ( this.ISDB.CellChangeReasonIncludes( this.m_scaleCells.ScaleCell, ChangeReason.AutoScale ) )
                                this.ChangeAuto( this.m_scaleCells.ScaleCell.Auto );
                }
                /// <summary>
                /// Mirror of UpdateOffset. If the offset cell's auto flag just changed, that flag
                /// is copied to both cells.
                /// </summary>
                private void UpdateScale( Cell _cell )
                {
                        if ( this.ISDB.CellChangeReasonIncludes( this.m_scaleCells.OffsetCell, ChangeReason.AutoScale ) )
                                this.ChangeAuto( this.m_scaleCells.OffsetCell.Auto );
                }
                /// <summary>
                /// Sets one auto flag on both cells and ties resetting on input changes to the same
                /// flag. Turning auto on also sets the reset-scale cell, which asks for a reset
                /// right away. Turning it off leaves the current scale alone.
                /// </summary>
                private void ChangeAuto( bool auto )
                {
                        this.m_scaleCells.ScaleCell.Auto = auto;
                        this.m_scaleCells.OffsetCell.Auto = auto;
                        this.m_scaleCells.ResetScaleOnInputsChanged = auto;
                        if ( auto )
                                this.m_scaleCells.ResetScaleCell.Value = true;
                }
                private void Initialize( InstrumentStateDatabase db,
                        Zalrotor.RF.RSA.Shared.IEnumParameter<AnalysisTimeUnits> unitsCell,
                        Zalrotor.RF.RSA.Shared.INumericParameter analysisLengthRequested,
                        Zalrotor.RF.RSA.Shared.INumericParameter analysisOffset,
                        Zalrotor.RF.RSA.Shared.INumericParameter symbolRateCell,
                        Zalrotor.RF.RSA.Shared.IScalarResult symbolOffset, int numDecimalDigits )
                {
                        // The 'as' casts give null for any parameter that is not the expected cell
                        // type, which turns off symbol units in CreateChildren.
                        this.m_unitsCell = unitsCell as EnumCell<AnalysisTimeUnits>;
                        this.m_analysisLengthRequested = analysisLengthRequested as NumericCell;
                        this.m_analysisOffset = analysisOffset as NumericCell;
                        this.m_symbolRateCell = symbolRateCell as NumericCell;
                        this.m_timeOffsetCell = symbolOffset as ScalarResultCell;
                        this.m_numDecimalDigits = numDecimalDigits;
                        // Children are built here, inside the constructor, so every field above
                        // must be set before this call.
                        this.CreateChildren();
                }
                private void SetAnalysisTime( decimal start, decimal length, bool force )
                {
                        // A negative length is ignored, and the stored range stays as it was.
                        if ( length < 0 )
                                return;
                        // Unchanged start and length are skipped unless the call forces an update.
                        if ( this.m_analysisStart != start || force || this.m_analysisLength != length )
                        {
                                bool lengthDifference;
                                using ( this.ISDB.BeginImplicitTransaction() )
                                {
                                        // The flag is true when the length changed or the start
                                        // moved by more than one symbol. With a symbol of 0.000001
                                        // s and the same length, moving the start by 0.0000005
                                        // gives false and moving it by 0.000002 gives true. With
                                        // the symbol length at 0, any move of the start gives
                                        // true.
                                        lengthDifference = this.m_analysisLength != length || Math.Abs( this.m_analysisStart - start ) > this.m_oneSymbol;
                                        // The end is start plus length. The range and the stored
                                        // values are set inside one implicit transaction.
                                        this.m_scaleCells.SetRange( start, start + length, lengthDifference );
                                        this.m_analysisStart = start;
                                        this.m_analysisLength = length;
                                }
                        }
                }
        }
}
