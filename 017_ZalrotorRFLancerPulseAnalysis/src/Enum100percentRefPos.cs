namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The edge of a pulse whose 100 percent reference level is asked for.
    /// </summary>
    public enum Enum100percentRefPos
    {
        Rise,
        Fall,
    }
}
