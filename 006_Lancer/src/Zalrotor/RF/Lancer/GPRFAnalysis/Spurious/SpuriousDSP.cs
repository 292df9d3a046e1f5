/*
 * Prepares spurious-search settings for a native DSP engine. It copies managed range settings into
 * a native array and reports whether anything changed. It copies native tuning plans back into
 * reusable RangePlan objects, and each plan yields a memory usage factor that DetermineMode
 * compares against a threshold. Reference-measurement parameters are cached with the same change
 * detection. A registry value can turn on simulation, which overrides the piece count of
 * multi-piece plans. AllocateRangePlans has to size rangePlans before CopyOneRangePlanOut indexes
 * into it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public unsafe partial class SpuriousDSP : IDisposable
    {
        private bool disposed;

        private DspLibrary.Spurious* pDSP;

        private DspLibrary.RangeSettingTag* pRangeSettings;

        /// <summary>
        /// Number of entries in the pRangeSettings buffer. It is compared against the input length
        /// to decide whether to reallocate.
        /// </summary>
        private int numRangeSettings;

        private DspLibrary.RangeTuningInfoTag* pRangePlans;

        private int numRangePlans;

        private int currentRangeIndex;

        private bool slowMode;

        private bool rangeSettingsChanged;

        private List<RangePlan> rangePlans;

        private DspLibrary.VecCplx32* vecCplx32;

        private DspLibrary.VecReal32* vecReal32;

        private bool m_referenceManual;

        private double m_referenceManualPower;

        private double m_referenceDetectionThreshold;

        /// <summary>
        /// Together with m_referenceIntStopFreq, caches the integration band as the reference
        /// frequency plus or minus half the integration bandwidth.
        /// </summary>
        private double m_referenceIntStartFreq;

        private double m_referenceIntStopFreq;

        private bool m_simulation;

        /// <summary>
        /// Piece count used in place of the native NumberOfPieces during simulation. It is set by
        /// InSimulationMode.
        /// </summary>
        private int m_simAcqs;

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool CopyAllSettingsIn(RangeSettings[] input)
        {
            RangeSettings rs;
            DspLibrary.RangeSettingTag* dspRs;
            int required;
            required = 0;
            int t;
            // The buffer always holds exactly one entry per input range, so any change in length
            // frees it and allocates a new one.
            if ((int) this.numRangeSettings != (int) input.Length)
            {
                if (this.pRangeSettings != null)
                {
                    DspLibrary.free(this.pRangeSettings);
                }
                uint num;
                uint num2;
                num = unchecked((uint) input.Length);
                // 67108863 is the largest count whose 64-byte product fits in a uint. Larger
                // counts request uint.MaxValue instead of wrapping around. For example, 3 ranges
                // request 192 bytes.
                if (num <= 67108863u)
                {
                    num2 = num * 64;
                }
                else
                {
                    num2 = uint.MaxValue;
                }

                DspLibrary.RangeSettingTag* pRangeSettings;
                pRangeSettings = (DspLibrary.RangeSettingTag*) DspLibrary.malloc(num2);
                this.pRangeSettings = pRangeSettings;
                this.numRangeSettings = (int)input.Length;
                // The new block's contents are not meaningful. Marking required here makes the
                // result true whatever the field comparisons below find.
                required = 1;
            }

            t = 0;
            while (t < input.Length)
            {
                rs = input[t];
                dspRs = this.pRangeSettings + t;
                DspLibrary.WindowType rbwFilter;
                rbwFilter = this.ConvertToWindowType(rs.FilterShape);
                double num3;
                // A disabled VBW is stored as 0.0, so toggling the enable flag counts as a change
                // unless the bandwidth was already zero.
                if (rs.VideoBandwidthEnabled)
                {
                    num3 = rs.VideoBandwidth;
                }
                else
                {
                    num3 = 0.0;
                }
                
                double vbw;
                vbw = num3;
                int required2;
                int required3;
                int required4;
                int required5;
                int required6;
                int required7;
                int required8;
                int required9;
                int required10;
                int required11;
                // Each field is compared with the stored native value before it is overwritten.
                // Once any field in any range differs, required stays set for the remaining
                // ranges.
                if (dspRs->StartFrequency != rs.StartFrequency)
                {
                    required2 = 1;
                }
                else
                {
                    required2 = 0;
                }

                required = ((required != 0) || (required2 != 0)) ? 1 : 0;
                if (dspRs->StopFrequency != rs.StopFrequency)
                {
                    required3 = 1;
                }
                else
                {
                    required3 = 0;
                }

                required = ((required != 0) || (required3 != 0)) ? 1 : 0;
                if (dspRs->AcqSamplingFrequency != rs.AcqSamplingFrequency)
                {
                    required4 = 1;
                }
                else
                {
                    required4 = 0;
                }

                required = ((required != 0) || (required4 != 0)) ? 1 : 0;
                if (dspRs->AcqSpan != rs.AcqSpan)
                {
                    required5 = 1;
                }
                else
                {
                    required5 = 0;
                }

                required = ((required != 0) || (required5 != 0)) ? 1 : 0;
                if ((double) dspRs->ResolutionBandwidth != (double) rs.ResolutionBandwidth)
                {
                    required6 = 1;
                }
                else
                {
                    required6 = 0;
                }

                required = ((required != 0) || (required6 != 0)) ? 1 : 0;
                if (dspRs->VideoBandwidth != vbw)
                {
                    required7 = 1;
                }
                else
                {
                    required7 = 0;
                }

                required = ((required != 0) || (required7 != 0)) ? 1 : 0;
                if ((int) dspRs->RangeType != (int) rs.RangeType)
                {
                    required8 = 1;
                }
                else
                {
                    required8 = 0;
                }

                required = ((required != 0) || (required8 != 0)) ? 1 : 0;
                if ((int) dspRs->RBWFilterType != (int) rbwFilter)
                {
                    required9 = 1;
                }
                else
                {
                    required9 = 0;
                }

                required = ((required != 0) || (required9 != 0)) ? 1 : 0;
                if ((int) dspRs->Detector != (int) rs.Detector)
                {
                    required10 = 1;
                }
                else
                {
                    required10 = 0;
                }

                required = ((required != 0) || (required10 != 0)) ? 1 : 0;
                if (dspRs->TracePoints != rs.TracePoints)
                {
                    required11 = 1;
                }
                else
                {
                    required11 = 0;
                }

                required = ((required != 0) || (required11 != 0)) ? 1 : 0;
                dspRs->StartFrequency = rs.StartFrequency;
                dspRs->StopFrequency = rs.StopFrequency;
                dspRs->AcqSamplingFrequency = rs.AcqSamplingFrequency;
                // AcqSpan is narrowed to float when stored in the native struct.
                dspRs->AcqSpan = (float)rs.AcqSpan;
                dspRs->ResolutionBandwidth = rs.ResolutionBandwidth;
                dspRs->VideoBandwidth = vbw;
                dspRs->RangeType = (DspLibrary.RangeType) rs.RangeType;
                dspRs->RBWFilterType = rbwFilter;
                dspRs->Detector = (DspLibrary.DetectorType) rs.Detector;
                dspRs->TracePoints = rs.TracePoints;
                // ColorMask is cleared on every copy and is not part of the change check.
                dspRs->ColorMask = 0;
                t += 1;
            }


            // Empty input with an unchanged count runs no comparisons and returns false.
            return required != 0;
        }

        private void AllocateRangePlans(int n)
        {
            int current;
            // Grows or trims the list to exactly n entries, keeping existing RangePlan objects so
            // later copies overwrite them in place. An n of 0 empties the list.
            if (this.rangePlans.Count < n)
            {
                current = this.rangePlans.Count;
                while (current < n)
                {
                    this.rangePlans.Add(new RangePlan());
                    current += 1;
                }

                return;
            }

            if (this.rangePlans.Count > n)
            {
                this.rangePlans.RemoveRange(n, this.rangePlans.Count - n);
            }
        }

        private unsafe int CopyOneRangePlanOut(RangeSettings rangeSettings, DspLibrary.RangeTuningInfoTag* @in, int n)
        {
            RangePlan rangePlan;
            // n must be below rangePlans.Count, otherwise the indexer throws
            // ArgumentOutOfRangeException.
            rangePlan = this.rangePlans[n];
            Helper.CopyDouble(&@in->TuningFrequency, rangePlan.TuningFrequency);
            Helper.CopyInt(&@in->Points, rangePlan.Points);
            Helper.CopyDouble(&@in->TuningSpan, rangePlan.TuningSpan);
            Helper.CopyInt(&@in->Samples, rangePlan.Samples);
            Helper.CopyDouble(&@in->TraceStartFrequency, rangePlan.TraceStartFrequency);
            Helper.CopyDouble(&@in->TraceStopFrequency, rangePlan.TraceStopFrequency);
            rangePlan.SamplingRate = @in->SamplingRate;
            rangePlan.ActualRBW = @in->ActualRBW;
            rangePlan.T2 = @in->T2;
            // The CISPRPeak detector always gets a single piece, whatever the native plan reports.
            if (rangeSettings.Detector == DetectorType.CISPRPeak)
            {
                rangePlan.NumberOfPieces = 1;
            }
            else
            {
                int num;
                num = @in->NumberOfPieces;
                rangePlan.NumberOfPieces = num;
                // Simulation replaces only multi-piece counts. Plans with one piece keep the
                // native value.
                if (this.m_simulation && @in->NumberOfPieces > 1)
                {
                    rangePlan.NumberOfPieces = this.m_simAcqs;
                }
            }

            int result;
            // The returned factor is computed from the plan that was just filled.
            result = this.GetMemoryUsageFactor(rangePlan);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool CacheReferenceParameters([MarshalAs(UnmanagedType.U1)] bool referenceManual, float referenceManualPower, float referenceDetectionThreshold_dBm, double referenceFrequency, double referenceIntegrationBW)
        {
            bool required;
            double num;
            // The integration band is centred on the reference frequency. For example, 1 GHz with
            // a 2 MHz bandwidth gives 999 MHz to 1001 MHz.
            num = referenceIntegrationBW/2.0;
            // The float powers are widened to double before comparison, the same way they are
            // stored below, so repeating the same values compares equal next time.
            if ((this.m_referenceManual != referenceManual) || (this.m_referenceManualPower != (double) referenceManualPower) || (this.m_referenceDetectionThreshold != (double) referenceDetectionThreshold_dBm) || (this.m_referenceIntStartFreq != referenceFrequency - num) || (this.m_referenceIntStopFreq != referenceFrequency + num))
            {
                required = true;
            }
            else
            {
                required = false;
            }

            // The cache is overwritten whether or not anything changed.
            this.m_referenceManual = referenceManual;
            this.m_referenceManualPower = (double) referenceManualPower;
            this.m_referenceDetectionThreshold = (double) referenceDetectionThreshold_dBm;
            this.m_referenceIntStartFreq = referenceFrequency - num;
            this.m_referenceIntStopFreq = referenceFrequency + num;
            return required;
        }

        private int GetMemoryUsageFactor(RangePlan plan)
        {
            int result;
            double num;
            double num2;
            double num3;
            num = 0.0;
            int current;
            current = 0;
            // Takes the largest tuning span in the plan. An empty list leaves it at 0, which
            // yields a factor of -7.
            while (current < plan.TuningSpan.Count)
            {
                num = Math.Max(num, plan.TuningSpan[current]);
                current += 1;
            }

            num2 = num/plan.ActualRBW;
            num3 = num2/1000.0 - 10.0;
            // Example: a maximum span of 40e6 with an ActualRBW of 30 gives about 1,333,333 bins.
            // Dividing by 1000 and subtracting 10 gives about 1323.3, and multiplying by 0.7 gives
            // about 926.3, which rounds to 926.
            result = RSAMath.RoundInt(0.7*num3);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool DetermineMode(int memoryUsageFactor)
        {
            bool result;
            // The threshold is strict, so a factor of exactly 750 returns false.
            if (memoryUsageFactor > 750)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        private DspLibrary.WindowType ConvertToWindowType(Filter filter)
        {
            DspLibrary.WindowType type;
            DspLibrary.WindowType windowType;
            // An unmapped filter trips the assert in debug builds. In builds where Debug.Assert is
            // compiled out, this initial value is returned.
            type = (DspLibrary.WindowType) 1;
            switch (filter)
            {
                case Filter.RBW:
                {
                    type = DspLibrary.WindowType.GAUSSIAN;
                    break;
                }

                case Filter.MIL6dB:
                {
                    type = DspLibrary.WindowType.MIL6DB;
                    break;
                }

                case Filter.CISPR:
                {
                    type = DspLibrary.WindowType.CISPR;
                    break;
                }

                default:
                {
                    Debug.Assert(false);
                    break;
                }
            }

            windowType = type;
            return windowType;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool InSimulationMode()
        {
            bool inSimulation;
            RegistryKey rsaKey;
            RegistryKey vendorKey = null;
            rsaKey = null;
            object value = null;
            try
            {
                this.m_simAcqs = 0;
                vendorKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("Zalrotor");
                if (vendorKey == null)
                {
                    inSimulation = false;
                }
                else
                {
                    rsaKey = vendorKey.OpenSubKey("RSA");
                    if (rsaKey == null)
                    {
                        inSimulation = false;
                    }
                    else
                    {
                        value = rsaKey.GetValue("CISPRSimulation");
                        if (value != null)
                        {
                            // A non-int registry value throws here, and the catch returns false
                            // with the count left at zero.
                            this.m_simAcqs = (int) value;
                        }

                        // An absent or zero value sets the count to 10, but simulation is reported
                        // only when the value exists.
                        if (this.m_simAcqs == 0)
                        {
                            this.m_simAcqs = 10;
                        }

                        inSimulation = (value != null);
                    }
                }
            }
            catch (Exception)
            {
                inSimulation = false;
            }

            return inSimulation;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Native buffers are released only on the disposing path; GC.SuppressFinalize
                // follows in the public Dispose.
                this.ReleaseNativeResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
