/// <summary> The I or the Q trace of the IQ versus time measurement. </summary>
public enum TraceType
{
    ITrace,
    QTrace
}
