/// <summary> The signal versus time measurement a SignalVsTimeGlobals call is about. </summary>
public enum SignalVsTimeMeas
{
    phaseMeas,
    freqMeas,
    iqMeas
}
