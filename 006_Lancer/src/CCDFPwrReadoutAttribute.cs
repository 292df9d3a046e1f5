/*
 * Attaches display settings to a field and turns a float reading into text. The constructor stores
 * a label, metric prefix, rounding mode, digit count and units. Each Readout call builds a new
 * FormattedDoubleNumber from those settings and joins the first two strings it returns with a
 * space.
 */
using System;
using Zalrotor.RF.RSA.Shared;

[AttributeUsage(AttributeTargets.Field,
    AllowMultiple = true,
    Inherited = true)]
public class CCDFPwrReadoutAttribute : Attribute
{
    private string description;
    private string statisticsType;
    private MetricPrefix prefix;
    private RoundMode roundmode;
    private int digitnum;
    private UnitsType unittype;

    public CCDFPwrReadoutAttribute(string description, MetricPrefix prefix, RoundMode roundmode, int digitnum, UnitsType unittype)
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
    /// Formats using the units given to the constructor.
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

    /// <summary>
    /// Formats the same way, but the revise units replace the stored units for this call only, and
    /// the stored units stay as they were.
    /// </summary>
    public string Readout(float val, UnitsType revise)
    {
        FormattedDoubleNumber fdn = new FormattedDoubleNumber();
        fdn.UnitsPrefix = prefix;
        fdn.RoundingMode = roundmode;
        fdn.NumberDigits = digitnum;
        string[] fdnString = fdn.GetNumberString(val, revise);
        string resultString = fdnString[0] + " " + fdnString[1];

        return resultString;
    }
}
