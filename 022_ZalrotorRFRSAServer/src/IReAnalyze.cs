/*
 * Parameters for re-analysis: a start flag, a measurement name and what to re-analyse.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public interface IReAnalyze
    {
        IBooleanParameter Start {get;}
        IStringParameter OnlyThisMeasurement {get;}
        IEnumParameter<ReanalysisSelection> ReanalyseWhat {get;}
    }
}
