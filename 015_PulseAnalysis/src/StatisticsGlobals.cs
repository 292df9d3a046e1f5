/*
 * Holds the statistics measurement ID, matching the STATistics value in
 * PulseGlobals.MapMeasurements, and a plot-type keyword map.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class StatisticsGlobals
{
    public static string MeasurementId = "pulsestatistics";
    public static EnumMappings MapPulseStatisticsPlot = new EnumMappings();

    static StatisticsGlobals()
    {
        MapPulseStatisticsPlot.Add("TRENd", "Trend");
        MapPulseStatisticsPlot.Add("FFT", "FFT");
        MapPulseStatisticsPlot.FinishedAdds();
    }
}
