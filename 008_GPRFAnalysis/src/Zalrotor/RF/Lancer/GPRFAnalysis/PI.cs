using Zalrotor.RF.RSA.PiNativeWrapperdll;
#if USE_PLUGINS_SHARED
#else
using BeltaraProPIComWrapper = Zalrotor.RF.RSA.PiNativeWrapperdll.BeltaraProPIComWrapper;
#endif



namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    public class PI : IPI
    {
    }
}
