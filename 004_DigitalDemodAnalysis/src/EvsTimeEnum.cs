/// <summary>
/// The error shown by an error vs time view; ErrorVsTimeGlobals.SetMeasId gives its result ID.
/// </summary>
public enum EvsTimeEnum
{
    EVM,
    Phase,
    Magnitude
}
