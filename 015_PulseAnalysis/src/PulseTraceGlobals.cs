/*
 * Holds the pulse trace measurement ID, matching the TRACe value in PulseGlobals.MapMeasurements,
 * and a full-scale keyword map filled once.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class PulseTraceGlobals
{
    public static string MeasurementId = "pulsetrace";
    public static EnumMappings MapPLSPulseTraceFullScaleType = new EnumMappings();

    static PulseTraceGlobals()
    {
        MapPLSPulseTraceFullScaleType.Add("SELected", "SelectedPulse");
        MapPLSPulseTraceFullScaleType.Add("MAXimum", "MaxPulse");
        MapPLSPulseTraceFullScaleType.FinishedAdds();
    }
}
