using System;
using System.Collections.Generic;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public unsafe partial class SpuriousDSP
    {
        private void ReleaseNativeResources()
        {
            if (!this.disposed)
            {
                DspLibrary.Spurious.Destroy(this.pDSP);
                DspLibrary.free(this.pRangeSettings);
                if (this.pRangePlans != null)
                {
                    for (int i = 0; i < this.numRangePlans; i++)
                    {
                        DspLibrary.RangeTuningInfoTag* plan = this.pRangePlans + i;
                        DspLibrary.VecReal64_Free(&plan->TuningFrequency);
                        DspLibrary.VecInt32_Free(&plan->Points);
                        DspLibrary.VecReal64_Free(&plan->TuningSpan);
                        DspLibrary.VecInt32_Free(&plan->Samples);
                        DspLibrary.VecReal64_Free(&plan->TraceStartFrequency);
                        DspLibrary.VecReal64_Free(&plan->TraceStopFrequency);
                    }
                    DspLibrary.free(this.pRangePlans);
                }
                DspLibrary.VecCplx32_Delete(this.vecCplx32);
                DspLibrary.VecReal32_Delete(this.vecReal32);
                this.pDSP = null;
                this.pRangeSettings = null;
                this.numRangeSettings = 0;
                this.pRangePlans = null;
                this.numRangePlans = 0;
                this.vecCplx32 = null;
                this.vecReal32 = null;
                this.disposed = true;
            }
        }
    }
}
