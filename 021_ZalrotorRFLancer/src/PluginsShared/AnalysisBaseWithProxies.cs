/*
 * Abstract analysis base whose only added behavior is overriding CreateStateMachine so that each
 * instance builds an AnalysisControlStateMachineWithProxies for the given system.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.RTL;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public abstract class AnalysisBaseWithProxies : AnalysisBase
    {
        public AnalysisBaseWithProxies(IRSASystem system, string name, string analysisType)
            : base(system, name, analysisType)
        {
        }

        protected override AnalysisControlStateMachine CreateStateMachine(IRSASystem system)
        {
            return new AnalysisControlStateMachineWithProxies(system);
        }
    }
}
