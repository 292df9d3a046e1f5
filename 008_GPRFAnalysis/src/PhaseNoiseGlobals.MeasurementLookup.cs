using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise;

/// <summary> Globals for phase noise: finding the measurement of the selected analysis. </summary>
public partial class PhaseNoiseGlobals
{
    /// <summary> Gets the parameters of the phase noise measurement of the selected analysis. </summary>
    /// <param name="status"> Set to an execution error when there is no such measurement. </param>
    /// <returns> The parameters, or null. </returns>
    public static unsafe IPhaseNoiseParameters GetParameters(ParseStatusSrun* status)
    {
        IPhaseNoiseParameters retVal = null;
        IAnalysis analysis = CABase.Instance.GetSelectedAnalysis(status);
        if (null != analysis)
        {
            IPhaseNoiseMeasurement measurement = CABase.Instance.GetSystem(status).Analyses.GetMeasurement(analysis.ID, "phaseNoise") as IPhaseNoiseMeasurement;
            if (null == measurement)
            {
                CABase.Instance.SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "Measurement not running");
            }
            else
            {
                retVal = measurement.Parameters;
            }
        }
        return retVal;
    }
}
