using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PulseAnalysis;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    // IPulseTrainResultsInternal what internal modules need access to
    // -------------------------------------------------------------------------
    public interface IPulseTrainResultsInternal : IPulseTrainResults
    {
        // methods
        // --------------

        // gets the array result for PulseResultType
        FloatArray GetArrayResult(PulseResultType resultType);

        // gets the array result for Ripple measurements return Volts or dBm
        FloatArray GetArrayResultRipple(UnitsType powerUnits);

        // sets the array results x scaling for PulseResultType
        void SetArrayResultXScaling(PulseResultType resultType, float xScale);
        
        // sets the x scale for Ripple result
        void SetArrayResultXScalingRipple(UnitsType units, float xScale);

        // set the y scale for all results
        void SetArrayResultFullScale(float fullScale);

        // get ripple result
        IScalarResult GetResultRipple(StatisticsType statisticsType, UnitsType powerUnits);

        // invalidate all results
        void InvalidateAll();
    }
}
