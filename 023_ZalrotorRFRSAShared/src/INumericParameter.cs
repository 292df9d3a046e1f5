using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This interface is associated with a <see cref="INumericSetting"/> object.  The numeric setting object describes a <em>numeric value</em>
    /// that can be used to control certain attributes of an object.  For instance, a span object controls the amount of the spectrum
    /// to display.  A numeric parameter object might be associated with the domain that has a value of 1000 Hz, a minimum value of 100 Hz,
    /// a maximum value of 10 MHz, and a set of increment behavior polices for the value (fixed, 1,2,5,10-stepped, and dynamic proportional).
    /// 
    /// This interface allows one to specify the <em>value</em>, the available <em>range</em>, and the <em>increment size policies</em>.
    /// The increment size policies are <em>used only when the step value</em> is called, which can occur due to mouse spin wheel actions,
    /// left-right arrow keys of accepted either when a spin control is focused or within the text of a text box, or due
    /// to up-down arrow keys pressed anywhere within an application.
    /// 
    /// When the <c>Auto</c> property is enabled, the setup engine will control the setup constraints on an on-demand, possibly dynamically
    /// changing basis.  In such a case, (by default) <c>Increment</c> and <c>Decrement</c> calls to the setup will have no impact.  Also, in
    /// such a case the setup will be setup controlled (auto controlled), and the <c>Range</c> and <c>SizePolicies</c> reported
    /// will be the latest available, dynamic information.  This mechanism gives the setup engine for such a numeric parameter the ability to
    /// provide specific instructions in regards to when to change the <c>Auto</c> property.
    /// </summary>
    public interface INumericParameter : INumericSetting, IReadOnlyNumericSetting
    {
        /// <summary>
        /// Gets or sets the value in the underlying base units domain.  The base units are described by <c>Reference</c>.
        /// 
        /// If the control is in auto setup mode, the value will reflect the current dynamic value, but "setting" the value
        /// will not modify that value.
        /// 
        /// This value is kept in continual agreement with all the other units domains.  For instance, if base units are Hz and
        /// an amplitude units are available, the amplitude units value will reflect the value also.
        /// </summary>
        double Value { get;  set; }

        /// <summary>
        /// Gets or sets the value in decimal form.
        /// </summary>
        decimal ValueDecimal { get; set; }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        double DefaultValue { get; }

        /// <summary>
        /// Gets the default value in decimal form.
        /// </summary>
        decimal DefaultValueDecimal { get; }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        double Minimum { get; set; }

        /// <summary>
        /// Gets or sets the minimum value in decimal form.
        /// </summary>
        decimal MinimumDecimal { get; set; }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        double Maximum { get; set; }

        /// <summary>
        /// Gets or sets the maximum value in decimal form.
        /// </summary>
        decimal MaximumDecimal { get; set; }

        /// <summary>
        /// Gets the base units as a string.
        /// </summary>
        string BaseUnitsString { get; }

        /// <summary>
        /// Gets or sets whether the parameter is in automatic mode.
        /// </summary>
        bool Auto { get; set; }

        /// <summary>
        /// Indicates whether the parameter is sensitive.
        /// </summary>
        bool Sensitive { get; }

        /// <summary>
        /// Occurs when the minimum has changed.
        /// </summary>
        event EventHandler MinimumChanged;

        /// <summary>
        /// Occurs when the maximum has changed.
        /// </summary>
        event EventHandler MaximumChanged;

        /// <summary>
        /// Occurs when an increment size has changed.
        /// </summary>
        event EventHandler IncrementSizeChanged;

        /// <summary>
        /// Occurs when the base units have changed.
        /// </summary>
        event EventHandler BaseUnitsChanged;

        /// <summary>
        /// Occurs when the automatic mode has changed.
        /// </summary>
        event EventHandler AutoChanged;

        /// <summary>
        /// Provides value only: this does not change any range information, or switch to auto controlled mode.
        /// This invokes automatic clipping to the range.
        /// </summary>
        SetVal SetValueDecimal( decimal val);

        /// <summary>
        /// Provides value only, in terms of the units specified: this does not change any range
        /// information, or switch to auto controlled mode.  This invokes automatic clipping to the 
        /// range.
        /// </summary>
        SetVal SetValue(double val, UnitsType units);

        /// <summary>
        /// Provides value only, in terms of the units specified: this does not change any range
        /// information, or switch to auto controlled mode.  This invokes automatic clipping to the 
        /// range.
        /// As with the unitless <c>SetValueDecimal( decimal val)</c>, if auto control
        /// is enabled, the attempt to set the value will be ignored.
        /// </summary>
        SetVal SetValueDecimal(decimal val, UnitsType units);

        /// <summary>
        /// Gets the value in the units specified.
        /// </summary>
        double GetValue(UnitsType units);

        /// <summary>
        /// Returns the value in decimal form.
        /// </summary>
        decimal GetValueDecimal(UnitsType units);

        /// <summary>
        /// Sets the minimum value.  If control-constraints, then an <c>invalid SetVal</c> will 
        /// be returned.  
        /// </summary>
        SetVal SetMinimum(double minimum);

        /// <summary>
        /// Decimal form of SetMinimum. Like SetMinimum, it returns an invalid SetVal when the range
        /// is under control constraints.
        /// </summary>
        SetVal SetMinimumDecimal(decimal minimum);

        /// <summary>
        /// Sets the maximum in base units. As with SetMinimum, expect an invalid SetVal when the
        /// range is constrained.
        /// </summary>
        SetVal SetMaximum(double maximum);

        /// <summary>
        /// Decimal form of SetMaximum.
        /// </summary>
        SetVal SetMaximumDecimal(decimal maximum);

        /// <summary>
        /// Sets the minimum given in the stated units rather than the base units.
        /// </summary>
        SetVal SetMinimum(double minimum, UnitsType units);

        /// <summary>
        /// Decimal form of the units-aware SetMinimum.
        /// </summary>
        SetVal SetMinimumDecimal(decimal minimum, UnitsType units);

        /// <summary>
        /// Sets the maximum given in the stated units rather than the base units.
        /// </summary>
        SetVal SetMaximum(double maximum, UnitsType units);

        /// <summary>
        /// Decimal form of the units-aware SetMaximum.
        /// </summary>
        SetVal SetMaximumDecimal(decimal maximum, UnitsType units);

        /// <summary>
        /// Setup constrained to only be 1,2,5,10 stepped.  This is only valid when the dynamic policy is not in effect.
        /// The increment value used for all policy sets where the corresponding policy is <c>FixedIncrement</c> or <c>1,2,5,10</c>-stepped.
        /// If the policy is <c>DynamicProportional</c>, then this value is ignored.
        /// </summary>
        SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize);

        /// <summary>
        /// Decimal form of SetIncrementSize. The size is ignored while the policy set is
        /// DynamicProportional.
        /// </summary>
        SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize);

        /// <summary>
        /// Sets the fixed increment size expressed in the stated units. It is ignored while the
        /// policy set is DynamicProportional.
        /// </summary>
        SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units);

        /// <summary>
        /// Decimal, units-aware form of SetIncrementSize.
        /// </summary>
        SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units);

        /// <summary>
        /// Gets the fixed increment value being using for corresponding policy.
        /// If the policy is <c>DynamicProportional</c>, then the value obtained is the the one being used for the last step.
        /// </summary>
        double GetIncrementSize(IncrementPolicySet policySet);

        /// <summary>
        /// Decimal form of GetIncrementSize. Under DynamicProportional it reports the size used by
        /// the last step.
        /// </summary>
        decimal GetIncrementSizeDecimal(IncrementPolicySet policySet);

        /// <summary>
        /// This will 
        /// <list type="bullet">
        /// <item>
        /// <description>
        /// decrease the value by <c>D</c>, where
        /// <c>D=IncrementPolicy* DecrementAmount</c> for <c>FixedIncr</c>, or
        /// <c>D=Next1-2-5-10-Step* DecrementAmount</c> for <c>OneTwoFiveStepped</c>, or
        /// <c>D=NextDynProp* DecrementAmount</c> for <c>ProportionalIncr</c>
        /// </description>
        /// </item>
        /// <item>
        /// <description>
        /// force the value to stay within the range, but if the auto-control policy is selected, and the
        /// value constraints are controlled in nature, then <c>Increment</c> and <c>Decrement</c> calls will
        /// have no effect.
        /// </description>
        /// </item>
        /// </list>
        /// Note that the "next" operation doesn't modify anything but the policy used for step is concerned.
        /// </summary>
        SetVal Decrement(IncrementPolicySet policySet,  long decrementAmount);

        /// <summary>
        /// This will 
        /// <list type="bullet">
        /// <item>
        /// <description>
        /// increase the value by <c>I</c>, where
        /// <c>I=IncrementPolicy* IncrementAmount</c> for <c>FixedIncr</c>, or
        /// <c>I=Next1-2-5-10-Step* IncrementAmount</c> for <c>OneTwoFiveStepped</c>, or
        /// <c>I=NextDynProp* IncrementAmount</c> for <c>ProportionalIncr</c>
        /// </description>
        /// </item>
        /// <item>
        /// <description>
        /// will force the value to stay within the range, but if the auto-control policy is selected, and the
        /// value constraints are controlled in nature, then <c>Increment</c> and <c>Decrement</c> calls will
        /// have no effect.
        /// </description>
        /// </item>
        /// </list>
        /// </summary>
        SetVal Increment(IncrementPolicySet policySet, long incrementAmount);

        /// <summary>
        /// This methods prevents two notifications from occuring, and assures that the range, including value,
        /// are within range.  
        /// </summary>
        SetVal SetRange(double minimum, double maximum);

        /// <summary>
        /// Decimal form of SetRange. Minimum and maximum change together with one notification, and
        /// the value is kept inside the new range.
        /// </summary>
        SetVal SetRangeDecimal(decimal minimum, decimal maximum);

        /// <summary>
        /// SetRange with both bounds expressed in the stated units.
        /// </summary>
        SetVal SetRange(double minimum, double maximum, UnitsType units);

        /// <summary>
        /// Decimal, units-aware form of SetRange.
        /// </summary>
        SetVal SetRangeDecimal(decimal minimum, decimal maximum, UnitsType units);

        /// <summary>
        /// Decimal counterpart of GetRange from IReadOnlyNumericSetting.
        /// </summary>
        void GetRangeDecimal(out decimal minimum, out decimal maximum);

        /// <summary>
        /// This methods prevents multiple notifications from occuring, and assures that the range, including value,
        /// are within range.  Note that the size-policy (1,2,5,10-stepped preferred, for example) is not affected
        /// by this method.
        /// </summary>
        SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet, double fixedIncrementSize);

        /// <summary>
        /// Decimal form of SetRangeAndSize. Range and increment size change with fewer
        /// notifications than separate calls would raise.
        /// </summary>
        SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize);

        /// <summary>
        /// Units-aware SetRangeAndSize. The bounds and the increment size are all read in the given
        /// units.
        /// </summary>
        SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units);
        /// <summary>
        /// This methods prevents multiple notifications from occuring, and assures that the range, including value,
        /// are within range.  Note that the size-policy (1,2,5,10-stepped preferred, for example) is not affected
        /// by this method.
        /// </summary>
        SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet,  decimal fixedIncrementSize, UnitsType units);

        /// <summary>
        /// Sets the parameter to "automatic mode."  When the parameter object is in this
        /// mode, the setup receives the following benefits:
        /// 
        /// 1) The range (minimum/maximum) can be sent or, preferably, default ranges which PI will fill in.
        /// 2) The dynamic policy will be made to be in effect, meaning that <c>Increment</c> and <c>Decrement</c>
        ///    calls are ignored entirely, and that the value will automatically be placed into control mode.
        /// 3) The <c>Value</c> can be sent in, but will be ignored after the other items have been enabled.
        /// 4) Calls to <c>Increment</c> and <c>Decrement</c> will value things, because the step size and step direction
        ///    are determined exactly in the context of the last <c>SetValue()</c> command.  This is only
        ///    true if the parameter is in <c>Auto</c> mode.  If <c>Auto</c> is off, calls to <c>Increment</c>
        ///    and <c>Decrement</c> will work and use the <c>incrementPolicy</c> to determine the step amount.
        /// 
        /// Entering auto mode will, of course, invoke a change in the parameter state.
        /// </summary>
        SetVal SetAuto(bool auto);

        /// <summary>
        /// Converts the internal value of the method to the attribute specified.  It will
        /// provide a rounded value;  number of digits and other information
        /// are entirely up to the derived object itself, and communication mechanism between
        /// controller and custom derived parameter object must be defined to facilitate
        /// any possible relevant context.
        /// </summary>
        string[] ToStrings( NumericAttribute whichAttribute);

        /// <summary>
        /// Converts the internal value of the method to the attribute, metric prefix, and rounded number of digits specified.
        /// The rounding mode is typically used in determining what the last digit may be rounded to as far as human interpretable results.
        ///
        /// WARNING: the C++ function that this replaces returned a single string, with the units appended to the end,
        /// NOT returning (as one would suspect or implicitly assume) the raw number first followed by the units.  Therefore,
        /// in C# calls have been added to make it obvious which method is being called without confusion, eliminating reliance
        /// on the function argument numbers.  Units are not appended to the end of the returned string.
        /// </summary>
        string[] ToStrings( NumericAttribute whichAttribute, MetricPrefix prefix, RoundMode mode, int numDigits);

        /// <summary>
        /// Formats the value with the given prefix, rounding and digit count. As with the attribute
        /// overload, units are not appended.
        /// </summary>
        string[] ToStrings( MetricPrefix prefix, RoundMode mode, int numDigits);

        /// <summary>
        /// Formats the value with the given rounding and digit count, leaving the metric prefix to
        /// the implementation.
        /// </summary>
        string[] ToStrings( RoundMode mode, int numDigits);

        /// <summary>
        /// Converts the given value to its string representations.
        /// </summary>
        string[] ToStrings( double val);

    }
}
