/*
 * Field attribute that holds a label and number-format settings and turns a float into display
 * text, with one reserved value shown as a placeholder.
 */
using System;
using Zalrotor.RF.RSA.Shared;

[AttributeUsage(AttributeTargets.Field,
    AllowMultiple = true,
    Inherited = true)]
public class CCDFSixFactoryPointAttribute : Attribute
{
    private string description;
    private MetricPrefix prefix;
    private RoundMode roundmode;
    private int digitnum;
    private UnitsType unittype;

    public CCDFSixFactoryPointAttribute(string description, MetricPrefix prefix, RoundMode roundmode, int digitnum, UnitsType unittype)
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

    public string Readout(float val)
    {
        string resultString;
        FormattedDoubleNumber fdn = new FormattedDoubleNumber();
        string[] fdnString = null;

        fdn.UnitsPrefix = prefix;
        fdn.RoundingMode = roundmode;
        fdn.NumberDigits = digitnum;

        // Only an exact -999 is shown as "--" instead of being formatted, so a nearby value such
        // as -998.5 still goes through the formatter.
        if (val == -999)
        {
            resultString = "--";
        }
        else
        {
            // Any other value goes through a new FormattedDoubleNumber set up with the stored
            // settings, and its first two strings are joined with a space.
            fdnString = fdn.GetNumberString(val, this.unittype);
            resultString = fdnString[0] + " " + fdnString[1];
        }

        return resultString;
    }

}
