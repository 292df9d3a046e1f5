namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// What CCDFAnalyzerDSP.Init reports about the requested setup: usable, or a measurement
    /// bandwidth the acquired span and sampling rate cannot give.
    /// </summary>
    public enum DSPLCcdfSetupReturn
    {
        Unknown,
        Success,
        OutOfRange
    }
}
