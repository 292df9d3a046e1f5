using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class SignalQualityGlobals{   
    // This is the string used for the Result object ID
    public static string MeasurementId = "signalquality";
}
