// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the CISPR 16-1-1 receiver
// tables (6 dB bandwidth and quasi-peak time constants per band) the CISPR detector works with.
using System;

public unsafe partial class DspLibrary
{
    public struct CISPRDetector
    {
        private int m_unused;

        private struct Band
        {
            public double Stop, Bandwidth, Charge, Discharge;
        }

        // Bands A (9-150 kHz), B (0.15-30 MHz), C/D (30-1000 MHz), E (1-18 GHz).
        private static readonly Band[] s_bands =
        {
            new Band { Stop = 150e3, Bandwidth = 200, Charge = 45e-3, Discharge = 500e-3 },
            new Band { Stop = 30e6, Bandwidth = 9e3, Charge = 1e-3, Discharge = 160e-3 },
            new Band { Stop = 1e9, Bandwidth = 120e3, Charge = 1e-3, Discharge = 550e-3 },
            new Band { Stop = double.MaxValue, Bandwidth = 1e6, Charge = 1e-3, Discharge = 550e-3 },
        };

        private static Band BandAt(double cf)
        {
            foreach (Band b in s_bands)
            {
                if (cf <= b.Stop)
                {
                    return b;
                }
            }
            return s_bands[s_bands.Length - 1];
        }

        public static CISPRDetector* Create()
        {
            return (CISPRDetector*)malloc((uint)sizeof(CISPRDetector));
        }

        public static void Destroy(CISPRDetector* p)
        {
            free(p);
        }

        /// <summary>
        /// The band's 6 dB bandwidth, and the range allowed around it: the quasi-peak detector takes
        /// the band's bandwidth only; the others from a tenth to ten times it.
        /// </summary>
        public static void Get6dBBW(double cf, DetectorType detector, out double auto, out double min, out double max)
        {
            auto = BandAt(cf).Bandwidth;
            if (detector == DetectorType.CISPRQPk)
            {
                min = max = auto;
            }
            else
            {
                min = auto / 10;
                max = auto * 10;
            }
        }

        /// <summary>
        /// The observation time of one acquisition (the band's quasi-peak discharge time constant) and
        /// how many acquisitions of 16 charge time constants make it up (at least one).
        /// </summary>
        public static void GetAcqParameters(CISPRDetector* p, double cf, double rbw, out double t2, out int acquisitions)
        {
            if (rbw <= 0)
            {
                throw new Error(ErrorInputParameters, "Invalid RBW");
            }
            Band b = BandAt(cf);
            t2 = b.Discharge;
            acquisitions = Math.Max(1, (int)Math.Ceiling(b.Discharge / (16 * b.Charge)));
        }
    }
}
