/*
 * Connects the spurious measurement to a native DSP object. GetRanges copies the range settings
 * and reference parameters into native form. Only when something changed, or the plan count
 * differs, does it ask the native planner to fill an unmanaged array of tuning-info records, which
 * are then copied out as managed RangePlan objects. For each tuning, Init selects the range,
 * SetData feeds IQ chunks through one reused native complex vector, and GetTrace reads a trace
 * back through one reused native real vector. The unmanaged plan array is freed whenever its size
 * changes and when the native resources are released.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public unsafe partial class SpuriousDSP
    {
        public SpuriousDSP()
        {
            this.rangePlans = new List<RangePlan>();
            this.pDSP = DspLibrary.Spurious.Create();
            this.vecCplx32 = DspLibrary.VecCplx32_New(0);
            this.vecReal32 = DspLibrary.VecReal32_New(0);
            this.m_simulation = this.InSimulationMode();
        }

        /// <summary>
        /// Plans the ranges (tunings, samples, trace points and edges, actual RBW) for the settings,
        /// replanning only when a setting or the reference changed; the reference is the manual
        /// power when no range is a reference range, else the carrier found above the threshold and
        /// integrated over referenceIntegrationBW around referenceFrequency.
        /// </summary>
        public unsafe RangePlan[] GetRanges(RangeSettings[] settings, [MarshalAs(UnmanagedType.U1)] bool enableSmartMixerOptimizationOnLastRange,
            float referenceManualPower, float referenceDetectionThreshold_dBm, double referenceFrequency, double referenceIntegrationBW)
        {
            // The reference stays manual unless at least one range is a reference range. With an
            // empty settings array it stays manual.
            bool referenceManual = true;
            foreach (RangeSettings rs in settings)
            {
                if (rs.RangeType == RangeType.Reference)
                {
                    referenceManual = false;
                }
            }

            bool changed = this.CopyAllSettingsIn(settings);
            // The cache call is evaluated before the OR, so it always runs, even when the settings
            // already changed. Written the other way round, the reference cache would be skipped
            // and go stale.
            changed = this.CacheReferenceParameters(referenceManual, referenceManualPower, referenceDetectionThreshold_dBm, referenceFrequency, referenceIntegrationBW) || changed;
            // A count mismatch forces a replan even when nothing changed. An example is when
            // rangePlans still holds plans for a different number of ranges.
            if (changed || this.rangePlans.Count != settings.Length)
            {
                // The unmanaged array is reallocated only when the number of ranges changes. With
                // the same count, the existing records are handed to the planner again.
                if (this.numRangePlans != settings.Length)
                {
                    this.FreeRangePlans();
                    // The request is the record size times the range count; for example, three
                    // 200-byte records request 600 bytes. The product is cast to uint for malloc.
                    this.pRangePlans = (DspLibrary.RangeTuningInfoTag*) DspLibrary.malloc((uint) (sizeof(DspLibrary.RangeTuningInfoTag) * settings.Length));
                    this.numRangePlans = settings.Length;
                }

                try
                {
                    // The planner reads the cached m_reference fields rather than the method
                    // arguments. This is why CacheReferenceParameters has to run before this call.
                    DspLibrary.Spurious.Plan(this.pDSP, this.pRangeSettings, settings.Length, this.pRangePlans, enableSmartMixerOptimizationOnLastRange,
                        this.m_referenceManual, this.m_referenceManualPower, this.m_referenceDetectionThreshold,
                        this.m_referenceIntStartFreq, this.m_referenceIntStopFreq);
                }
                catch (Exception e)
                {
                    throw DSPLException.Wrap(e);
                }

                // Runs only after planning, so the native records are filled before any of them is
                // copied out.
                this.AllocateRangePlans(settings.Length);
                this.slowMode = false;
                for (int i = 0; i < settings.Length; i++)
                {
                    // slowMode ends true if any range's plan calls for it. DetermineMode is
                    // evaluated before the OR, so every range is still copied out after one has
                    // already set slowMode.
                    this.slowMode = this.DetermineMode(this.CopyOneRangePlanOut(settings[i], this.pRangePlans + i, i)) || this.slowMode;
                }
            }

            // Callers get a new array each time, so changing it leaves the cached list as it is.
            return this.rangePlans.ToArray();
        }

        /// <summary>Prepares the range for the data sets (CISPR pieces) of its next tuning.</summary>
        public unsafe void Init(int rangeIndex, int numberDatasets)
        {
            // The index is stored before the native call, so it is updated even if Init throws.
            this.currentRangeIndex = rangeIndex;
            try
            {
                DspLibrary.Spurious.Init(this.pDSP, rangeIndex, numberDatasets);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>
        /// Adds one chunk of IQ of a tuning; kInvalidCarrierFromSmartToneCarrierFrequency when the
        /// reference range finds no carrier above the threshold.
        /// </summary>
        public unsafe DSPLErrorCode SetData(IQArray iq, int dataSetIndex, int tuningIndex, int rangeIndex)
        {
            // The whole chunk overwrites the single reused native vector, whose contents last only
            // until the next SetData.
            Helper.CopyIQ32(iq, this.vecCplx32);
            try
            {
                // The native status code is returned to the caller rather than thrown. Only
                // exceptions are wrapped.
                return (DSPLErrorCode) DspLibrary.Spurious.SetData(this.pDSP, this.vecCplx32, dataSetIndex, tuningIndex, rangeIndex);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>The tuning's trace in dBm, combining its last traceOffset + 1 chunks with the detector.</summary>
        public unsafe void GetTrace(FloatArray spectrum, int rangeIndex, int tuningIndex, int traceOffset, DetectorType detector)
        {
            try
            {
                DspLibrary.Spurious.GetTrace(this.pDSP, rangeIndex, tuningIndex, traceOffset, (DspLibrary.DetectorType) detector, this.vecReal32);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            // The copy runs only after the native call succeeded; on an exception, spectrum is
            // left untouched.
            Helper.CopyFloat(this.vecReal32, spectrum);
        }

        /// <summary>The reference (carrier) power of the range, in watts.</summary>
        public unsafe double GetCarrierPower(int rangeIndex)
        {
            // Unlike the other calls, this native call is not wrapped, so its exceptions reach the
            // caller as they are.
            return DspLibrary.Spurious.GetCarrierPower(this.pDSP, rangeIndex);
        }

        private unsafe void FreeRangePlans()
        {
            // A null pointer means no array exists, so the method does nothing before the first
            // plan.
            if (this.pRangePlans != null)
            {
                for (int i = 0; i < this.numRangePlans; i++)
                {
                    DspLibrary.RangeTuningInfoTag* plan = this.pRangePlans + i;
                    // Each record owns six native vectors, which are freed before the array
                    // holding them.
                    DspLibrary.VecReal64_Free(&plan->TuningFrequency);
                    DspLibrary.VecInt32_Free(&plan->Points);
                    DspLibrary.VecReal64_Free(&plan->TuningSpan);
                    DspLibrary.VecInt32_Free(&plan->Samples);
                    DspLibrary.VecReal64_Free(&plan->TraceStartFrequency);
                    DspLibrary.VecReal64_Free(&plan->TraceStopFrequency);
                }
                DspLibrary.free(this.pRangePlans);
                this.pRangePlans = null;
                // Resetting the count to zero makes the next GetRanges allocate a new array.
                this.numRangePlans = 0;
            }
        }

        private void ReleaseNativeResources()
        {
            // The guard keeps a second call from freeing anything twice.
            if (!this.disposed)
            {
                DspLibrary.Spurious.Destroy(this.pDSP);
                DspLibrary.free(this.pRangeSettings);
                if (this.pRangePlans != null)
                {
                    // Frees the same per-record vectors that FreeRangePlans frees.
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
