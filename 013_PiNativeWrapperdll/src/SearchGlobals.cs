/*
 * Builds a static table pairing four search scalar-operation keywords with their operation names,
 * filled in the static constructor before SearchGlobals is first used.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class SearchGlobals
{
    public static Zalrotor.RF.RSA.PiNativeWrapperdll.EnumMappings MapSearchScalarOperation;

    static SearchGlobals()
    {
        MapSearchScalarOperation = new Zalrotor.RF.RSA.PiNativeWrapperdll.EnumMappings();

        MapSearchScalarOperation.Add("LT", "LessThan");
        MapSearchScalarOperation.Add("GT", "GreaterThan");
        MapSearchScalarOperation.Add("IMASk", "InsideMask");
        MapSearchScalarOperation.Add("OMASk", "OutsideMask");

        MapSearchScalarOperation.FinishedAdds();
    }

}
