using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.Lancer.GPRFAnalysis.Spurious;

/// <summary> Globals for spurious: finding the measurement of the selected analysis. </summary>
public partial class SpuriousGlobals
{
    /// <summary> Gets the results of the spurious measurement of the selected analysis. </summary>
    /// <param name="status"> Set to an execution error when there is no such measurement. </param>
    /// <returns> The results, or null. </returns>
    public static unsafe ISpuriousResults GetResults(ParseStatusSrun* status)
    {
        ISpuriousResults retVal = null;
        IAnalysis analysis = CABase.Instance.GetSelectedAnalysis(status);
        if (null != analysis)
        {
            ISpuriousMeasurement measurement = CABase.Instance.GetSystem(status).Analyses.GetMeasurement(analysis.ID, "spurious") as ISpuriousMeasurement;
            if (null == measurement)
            {
                CABase.Instance.SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "Measurement not running");
            }
            else
            {
                retVal = measurement.Results;
            }
        }
        return retVal;
    }
}
