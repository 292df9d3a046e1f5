/*
 * Holds one mask point as a composite cell with three children: an x value shown in MHz, a power y
 * value, and a selection flag that is not saved. Each constructor converts its coordinates with
 * RSAMath.SafeConvert, stores them, and then calls CreateChildren and CreateDependencies inside
 * one implicit transaction. The composite depends on x and y, so Update sees their value changes
 * and reports its own ValueChanged. SetUnits changes y's step rules and display format when the
 * power units change, and CompareTo orders points by x.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
  public class MaskPointCell : CompositeCell, IMaskPoint, IReadOnlyMaskPoint
  {
    NumericCell x;
    PowerCell y;
    BooleanCell selected;

    /// <summary>
    /// These are kept in fields because CreateChildren reads them, so they must be set before
    /// Initialize calls it.
    /// </summary>
    private decimal xInitialValue;
    private decimal yInitialValue;

    // constructor
    internal MaskPointCell(InstrumentStateDatabase db, String name):base(db, name)
      {
      // Without coordinates, the point starts at x = 0 and y = 0.
      Initialize(0, 0);
      }

    internal MaskPointCell(InstrumentStateDatabase db, String name, double x, double y)
      : base(db, name)
      {
      Initialize(x, y);
      }

    private void Initialize(double x, double y)
      {
      xInitialValue = RSAMath.SafeConvert(x);
      yInitialValue = RSAMath.SafeConvert(y);

      // Children and dependencies are created inside a single implicit transaction, so they are
      // made as one group of changes.
      using (ISDB.BeginImplicitTransaction())
        {
        CreateChildren();
        CreateDependencies();
        } // implicitly commit
      }

    public override void CreateChildren()
      {
      base.CreateChildren();
      
      // The converted start value is passed as both the initial value and the default value.
      x = new NumericCell(ISDB, "x", xInitialValue, xInitialValue);
      // The limits are -100,000,000 to 100,000,000, which the display attributes below show as
      // -100 to 100 MHz with 3 decimals.
      x.InitRange((-100.0m * 1e6m), (100.0m * 1e6m));
      x.SetIncrementPolicy(IncrementPolicySet.Large, IncrPolicy.Add);
      x.SetIncrementPolicy(IncrementPolicySet.Small, IncrPolicy.Add);
      // Both step sizes are added to x, so a large step moves x by 1 MHz and a small step moves it
      // by 0.1 MHz.
      x.SetIncrementSize(IncrementPolicySet.Large, 1e6);
      x.SetIncrementSize(IncrementPolicySet.Small, 1e5);
      x.SetDisplayAttributes(new DisplayAttributes("x", UnitsType.Hz, MetricPrefix.M, RoundMode.Decimal, 3));

      // The dependency is what lets Update see x's ValueChanged reason.
      MakeDependentOn(x);
      AddChild(x);

      // y is a PowerCell, so its values are rounded to 6 significant digits instead of using
      // NumericCell's own rounding.
      y = new PowerCell(ISDB, "y", yInitialValue, yInitialValue);
      y.InitRange(-200.0m, 100.0m);
      y.SetIncrementPolicy(IncrementPolicySet.Large, IncrPolicy.Add);
      y.SetIncrementPolicy(IncrementPolicySet.Small, IncrPolicy.Add);
      // These additive steps of 10 and 1 are the same ones SetLogIncrementPolicies sets.
      y.SetIncrementSize(IncrementPolicySet.Large, 10);
      y.SetIncrementSize(IncrementPolicySet.Small, 1);
      y.SetDisplayAttributes(new DisplayAttributes("y", UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal, 1));
      y.InitializeDynamicUnits(new AmplitudeConverter(), UnitsType.dBm);

      MakeDependentOn(y);
      AddChild(y);

      // selected is not made a dependency, so changing the selection never makes Update raise
      // ValueChanged on the point.
      selected = new BooleanCell(ISDB, "selected", false, false);
      selected.Savable = false; // we do not save this.
      AddChild(selected);
      }

    public override void Update()
      {
      base.Update();

      // Only value changes in x or y are passed up; other change reasons on those cells are not.
      if (ISDB.CellChangeReasonIncludes(x, ChangeReason.ValueChanged) || ISDB.CellChangeReasonIncludes(y, ChangeReason.ValueChanged))
      {
        Changed(null,ChangeReason.ValueChanged);
      }
      }

    #region IMaskPoint and IROMaskPoint interface implementation

    #region IMaskPoint Implementation

    INumericParameter IMaskPoint.X
      {
      get
        {
        return this.x;
        }
      }

    INumericParameter IMaskPoint.Y
      {
      get
        {
        return this.y;
        }
      }

    public bool Selected
      {
      get
        {
        return this.selected.Value;
        }
      }

    #endregion

    #region IROMaskPoint Implementation

    IReadOnlyNumericSetting IReadOnlyMaskPoint.X
      {
      get
        {
        return this.x;
        }
      }

    IReadOnlyNumericSetting IReadOnlyMaskPoint.Y
    {
      get
      {
        return this.y;
      }
    }
    #endregion

    public void Select(bool selected)
      {
      this.selected.Value = selected;
      }

    /// <summary>
    /// Log-scale units get additive steps of 10 and 1; other units get multiplicative steps of 1
    /// and 0.1.
    /// </summary>
    public void SetUnits(global::Zalrotor.RF.Lancer.AnalysisPowerUnits units)
      {
      if (PowerUnitsFormatHelper.LogScale(units))
        {
        SetLogIncrementPolicies();
        }
      else
        {
        SetNonLogIncrementPolicies();
        }

      UnitsType unitsType = UnitsType.None;
      MetricPrefix unitsPrefix = MetricPrefix.None;
      RoundMode rmode = RoundMode.Significant;
      int prec = 0;

      // GetFormatParameters overwrites the defaults set above with the format for the chosen
      // units, and only y's display is changed.
      PowerUnitsFormatHelper.GetFormatParameters(units, out unitsType, out unitsPrefix, out rmode, out prec);

      this.y.SetNumericDisplayAttributes(unitsType, unitsPrefix, rmode, prec);
      }

    /// <summary>
    /// Compares this object to another object, based on the X units
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public int CompareTo(Object obj)
      {
      // Only the x values are compared. For example, if this x is 2e6 and the other is 1e6, the
      // result is 1; if they are equal, the result is 0.
      IMaskPoint crit = obj as IMaskPoint;

      if(this.x.Value > crit.X.Value)
        {
          return 1;
        }
      else if (this.x.Value < crit.X.Value)
        {
        return -1;
        }

      return 0;
      }
    #endregion

    #region Private Methods

    private void SetNonLogIncrementPolicies()
      {
      y.SetIncrementPolicy(IncrementPolicySet.Large, IncrPolicy.Multiply);
      y.SetIncrementPolicy(IncrementPolicySet.Small, IncrPolicy.Multiply);
      y.SetIncrementSize(IncrementPolicySet.Large, 1);
      y.SetIncrementSize(IncrementPolicySet.Small, 0.1);
      }

    private void SetLogIncrementPolicies()
      {
      y.SetIncrementPolicy(IncrementPolicySet.Large, IncrPolicy.Add);
      y.SetIncrementPolicy(IncrementPolicySet.Small, IncrPolicy.Add);
      y.SetIncrementSize(IncrementPolicySet.Large, 10);
      y.SetIncrementSize(IncrementPolicySet.Small, 1);
      }

    #endregion

    #region PowerCell Class

    /// <summary>
    /// Both rounding overrides use 6 significant digits, so a value such as -12.3456789 comes out
    /// as about -12.3457.
    /// </summary>
    private class PowerCell : NumericCell
      {
      private FormattedDoubleNumber m_doubleFormatter = new FormattedDoubleNumber();
      private FormattedDecimalNumber m_decimalFormatter = new FormattedDecimalNumber();

      public PowerCell(InstrumentStateDatabase db, String name, decimal initVal, decimal defVal) : base(db, name, initVal, defVal)
        {
        m_doubleFormatter.RoundingMode = RoundMode.Significant;
        m_doubleFormatter.NumberDigits = 6;

        m_decimalFormatter.RoundingMode = RoundMode.Significant;
        m_decimalFormatter.NumberDigits = 6;
        }

      protected override decimal RoundOutDecimal(decimal val)
        {
        return m_decimalFormatter.RoundNumber(val);
        }

      protected override double RoundOutDouble(double val)
        {
        return m_doubleFormatter.RoundNumber(val);
        }
      }
    #endregion
  }
}
