using System;

namespace Zalrotor.RF.RSA.Shared
{
    using AnalysisType = String;

    /// <summary>
    /// hold temporary state on the server side to give to the client side during update
    /// </summary>
    public class DefaultAnalysisChainState
    {        
        // default analysis type
        public AnalysisType AnalysisType;
        // source associated with analysis
        public AcquisitionSourceInformation[] Sources;
        // measurement view information to be initailized
        public MeasurementViewInformation[] Measurements;
        // initial param to initialize
        public string InitParam;

        public DefaultAnalysisChainState(AnalysisType analysisType, string initParam, 
            MeasurementViewInformation[] measurements,AcquisitionSourceInformation[] sources)
        {
            AnalysisType = analysisType;
            Sources = sources;
            Measurements = measurements;
            InitParam = initParam;
        }
    }
}
