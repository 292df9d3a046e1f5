/*
 * Lets a trace group be checked for merging, then merged.
 */
namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    internal interface IMergeAcquisition
	{
		bool CanMerge(TraceGroup tg);
		void Merge(TraceGroup tg);
	}
}
