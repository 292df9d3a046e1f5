/*
 * Folds each new spectrum into one cumulative spectrogram line through
 * ISpectrogramLineCompression.AddLine. The four modes are replace, running maximum, running
 * minimum and running average. Every AddLine first calls the shared ValidateParameters and does
 * nothing when it fails. With numberAdded at 1 the hold and average modes copy the spectrum in.
 * Above 1 they combine it point by point with the values the line already holds.
 */
using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class LineCompressionBase
    {
        public LineCompressionBase()
        {}
        /// <summary>
        /// Fails for a null line or spectrum, or when the lengths differ and numberAdded is
        /// positive; with numberAdded 0 or less a length mismatch still passes, so 100 versus 80
        /// points with numberAdded 0 returns true.
        /// </summary>
        protected bool
        ValidateParameters(FloatArray addedSpectrum,
                            SpectrogramLine cumulativeLine,
                            int numberAdded)
        {
            if ((null == cumulativeLine)
                || ((null == addedSpectrum)
                    || ((addedSpectrum.Count != cumulativeLine.Count)
                        && (numberAdded > 0))))
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Copies all values from addedLine into cumulativeLine only when this is the first added
        /// line; any other count leaves cumulativeLine unchanged.
        /// </summary>
        protected void
        SetScalarValues(SpectrogramLine addedLine,
                        SpectrogramLine cumulativeLine,
                        int numberAdded)
        {
            if (1 == numberAdded)
            {
                cumulativeLine.SetValues(addedLine, null);
            }
        }
    }

    public class NormalLineCompression
    : LineCompressionBase, ISpectrogramLineCompression
    {
        public NormalLineCompression()
        {}

        public void AddLine(FloatArray addedSpectrum,
            SpectrogramLine cumulativeLine, int numberAdded)
        {
            if (this.ValidateParameters(addedSpectrum, cumulativeLine,
                                        numberAdded))
            {
                // Keeps only the latest spectrum, so numberAdded matters here only to validation.
                cumulativeLine.SetSpectrum(addedSpectrum);
            }
        }
    }

    public class MaxHoldLineCompression
    : LineCompressionBase, ISpectrogramLineCompression
    {
        public MaxHoldLineCompression() 
        {}

        public void AddLine(FloatArray addedSpectrum,
            SpectrogramLine cumulativeLine, int numberAdded)
        {
            if (this.ValidateParameters(addedSpectrum, cumulativeLine,
                                        numberAdded))
            {
                // The first spectrum seeds the line, so later comparisons start from real data
                // rather than whatever the line held before.
                if (1 == numberAdded)
                {
                    cumulativeLine.SetSpectrum(addedSpectrum);
                }
                else
                {
                    for (int tracePointNumber = 0;
                            tracePointNumber < addedSpectrum.Count;
                            tracePointNumber++)
                    {
                        // Each point keeps the larger of the new and held values; for example,
                        // held -40 and new -35 gives -35.
                        cumulativeLine.SetPoint(tracePointNumber,
                            Math.Max(addedSpectrum[tracePointNumber],
                                        cumulativeLine[tracePointNumber]));
                    }
                }
            }
        }
    }

    public class MinHoldLineCompression
    : LineCompressionBase, ISpectrogramLineCompression
    {
        public MinHoldLineCompression()
        {}

        public void AddLine(FloatArray addedSpectrum,
            SpectrogramLine cumulativeLine, int numberAdded)
        {
            if (this.ValidateParameters(addedSpectrum, cumulativeLine,
                                        numberAdded))
            {
                // The first spectrum seeds the line so the minimum below starts from real data.
                if (1 == numberAdded)
                {
                    cumulativeLine.SetSpectrum(addedSpectrum);
                }
                else
                {
                    for (int tracePointNumber = 0;
                            tracePointNumber < addedSpectrum.Count;
                            tracePointNumber++)
                    {
                        // Each point keeps the smaller value; for example, held -40 and new -35
                        // stays -40.
                        cumulativeLine.SetPoint(tracePointNumber,
                            Math.Min(addedSpectrum[tracePointNumber],
                                        cumulativeLine[tracePointNumber]));
                    }
                }
            }
        }
    }

    public class AverageLineCompression
    : LineCompressionBase, ISpectrogramLineCompression
    {
        public AverageLineCompression() 
        {}

        public void AddLine(FloatArray addedSpectrum,
            SpectrogramLine cumulativeLine, int numberAdded)
        {
            if (this.ValidateParameters(addedSpectrum, cumulativeLine,
                                        numberAdded))
            {
                if (1 == numberAdded)
                {
                    cumulativeLine.SetSpectrum(addedSpectrum);
                }
                else
                {
                    // numberAdded counts this spectrum too, so the held line stands for
                    // numberAdded - 1 spectra.
                    float numberOfSpectrums = numberAdded;

                    for (int tracePointNumber = 0;
                            tracePointNumber < addedSpectrum.Count;
                            tracePointNumber++)
                    {
                        // Running mean: the held value is weighted by n-1, the new point is added
                        // and the sum is divided by n; for example, n 3, held 2.0 and new 5.0 give
                        // (5 + 2*2)/3 = 3.0.
                        float average = (addedSpectrum[tracePointNumber]
                            + (((float) numberOfSpectrums - 1.0f)
                                * cumulativeLine[tracePointNumber]))
                            / (float) numberOfSpectrums;

                        cumulativeLine.SetPoint(tracePointNumber, average);
                    }
                }
            }
        }
    }
}
