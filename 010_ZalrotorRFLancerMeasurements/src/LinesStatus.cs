namespace Zalrotor.RF.Lancer.Measurements
{
    public enum LinesStatus
    {
        /// <summary>
        /// Order matters if values are compared or stored; Success is last and so has value 4.
        /// </summary>
        CantGetIQData,//not enough IQ data to do analysis with
        AnalysisFailure,//failed to do analysis (it was supposed to be enough data to do analysis)
        Aborted,//analysis was aborted
        Failure,//general failure of unknown nature
        Success//success!
    }
}
