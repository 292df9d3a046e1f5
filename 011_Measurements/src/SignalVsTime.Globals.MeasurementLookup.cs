using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.Lancer.Measurements;

/// <summary> Globals for signal versus time: finding the measurement of the selected analysis. </summary>
public partial class SignalVsTimeGlobals
{
    /// <summary> Gets the measurement of the selected analysis named by meas. </summary>
    /// <param name="meas">   The meas. </param>
    /// <param name="status"> Set to an execution error when there is no such measurement. </param>
    /// <returns> The measurement, or null. </returns>
    private static unsafe IMeasurement GetMeasurement(SignalVsTimeMeas meas, ParseStatusSrun* status)
    {
        IMeasurement measurement = null;

        SetMeasId(meas);
        IAnalysis analysis = CABase.Instance.GetSelectedAnalysis(status);
        if (null != analysis)
        {
            measurement = CABase.Instance.GetSystem(status).Analyses.GetMeasurement(analysis.ID, MeasurementId);
            if (null == measurement)
            {
                CABase.Instance.SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "Measurement not running");
            }
        }
        return measurement;
    }

    /// <summary> Gets the parameters of the phase or frequency versus time measurement. </summary>
    /// <param name="meas">   The meas. </param>
    /// <param name="status"> The status. </param>
    /// <returns> The parameters, or null. </returns>
    public static unsafe ISignalVsTimeParameters GetMeasurementParameters(SignalVsTimeMeas meas, ParseStatusSrun* status)
    {
        ISignalVsTimeParameters retVal = null;
        IMeasurement measurement = GetMeasurement(meas, status);

        if (meas == SignalVsTimeMeas.phaseMeas)
        {
            IPhaseVsTimeMeasurement phase = measurement as IPhaseVsTimeMeasurement;
            if (null != phase)
            {
                retVal = phase.Parameters;
            }
        }
        else if (meas == SignalVsTimeMeas.freqMeas)
        {
            ISignalVsTimeMeasurement frequency = measurement as ISignalVsTimeMeasurement;
            if (null != frequency)
            {
                retVal = frequency.Parameters;
            }
        }
        return retVal;
    }

    /// <summary> Gets the IQ versus time measurement. </summary>
    /// <param name="status"> The status. </param>
    /// <param name="meas">   The meas. </param>
    /// <returns> The measurement, or null. </returns>
    public static unsafe IIQVsTimeMeasurement GetIQmeas(ParseStatusSrun* status, SignalVsTimeMeas meas)
    {
        return GetMeasurement(meas, status) as IIQVsTimeMeasurement;
    }
}
