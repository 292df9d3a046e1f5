/*
 * Gives each error-vs-time measurement kind its result object ID string, such as EVM giving
 * evmVsTime; the empty static constructor leaves both static fields unassigned.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class ErrorVsTimeGlobals
{
    public static EnumMappings MapConstellationDrawing;

    // This is the string used for the Result object ID
    public static string MeasurementId;


    static ErrorVsTimeGlobals()
    {
    }

    public static string SetMeasId(EvsTimeEnum meas)
    {
        switch (meas)
        {
            case EvsTimeEnum.EVM:
                return "evmVsTime";

            case EvsTimeEnum.Phase:
                return "phaseErrorVsTime";

            case EvsTimeEnum.Magnitude:
                return "magnitudeErrorVsTime";

            // Any other enum value yields null instead of an ID.
            default:
                return null;

        }
    }
}
