/*
 * Field attribute holding a label, metric prefix, rounding mode, digit count and units, which it
 * uses to turn a float into display text.
 */
using System;
using Zalrotor.RF.RSA.Shared;

[AttributeUsage(AttributeTargets.Field,
    AllowMultiple = true,
    Inherited = true)]
public class CCDFdBSpecifyTracePointAttribute : Attribute
{
    private string description;
    private MetricPrefix prefix;
    private RoundMode roundmode;
    private int digitnum;
    private UnitsType unittype;

    public CCDFdBSpecifyTracePointAttribute(string description, MetricPrefix prefix, RoundMode roundmode, int digitnum, UnitsType unittype)
    {
        this.description = description;
        this.prefix = prefix;
        this.roundmode = roundmode;
        this.digitnum = digitnum;
        this.unittype = unittype;
    }

    public string Description()
    {
        return this.description;
    }

    public int Digitnum()
    {
        return this.digitnum;
    }

    /// <summary>
    /// Builds a new FormattedDoubleNumber on every call, so calls share no formatter state. The
    /// result is the first two returned strings joined by one space.
    /// </summary>
    public string Readout(float val)
    {
        FormattedDoubleNumber fdn = new FormattedDoubleNumber();
        fdn.UnitsPrefix = prefix;
        fdn.RoundingMode = roundmode;
        fdn.NumberDigits = digitnum;
        string[] fdnString = fdn.GetNumberString(val, this.unittype);
        string resultString = fdnString[0] + " " + fdnString[1];

        return resultString;
    }

}
