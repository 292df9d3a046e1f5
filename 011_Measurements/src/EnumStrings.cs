/// <summary>
/// The enum value names the PI keyword maps hand to the parameters.
/// </summary>
public static class EnumStrings
{
    /// <summary> Names of Zalrotor.RF.Lancer.Measurements.SpectrumTracePoints values. </summary>
    public static class SpectrumTracePoints
    {
        /// <summary> No SpectrumTracePoints value has 401 points, so the parameter refuses it. </summary>
        public const string P401 = "Points401";
        public const string P801 = nameof(Zalrotor.RF.Lancer.Measurements.SpectrumTracePoints.Points801);
        public const string P2401 = nameof(Zalrotor.RF.Lancer.Measurements.SpectrumTracePoints.Points2401);
        public const string P4001 = nameof(Zalrotor.RF.Lancer.Measurements.SpectrumTracePoints.Points4001);
    }

    /// <summary> Names of Zalrotor.RF.RSA.Shared.TraceSelection values. </summary>
    public static class TraceSelection
    {
        public const string Trace1 = nameof(Zalrotor.RF.RSA.Shared.TraceSelection.Trace1);
        public const string Trace2 = nameof(Zalrotor.RF.RSA.Shared.TraceSelection.Trace2);
    }
}
