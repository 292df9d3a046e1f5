namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Converts vertical scale values (e.g. those attached to dBPerDiv or to dBAbsRBW) between 
    /// log and linear representations.
    /// </summary>
    internal class VertScaleUnitsConverter : IUnitsConverter
    {
        /// <summary>Converts the value <c>x</c> expressed in <c>originalUnits</c> to the same value expressed in <c>targetUnits</c>.</summary>
        /// <param name="x">Value to convert.</param>
        /// <param name="originalUnits">Units type of the original value.</param>
        /// <param name="targetUnits">Units type of the target value.</param>
        /// <returns>Value <c>x</c> converted to target units.</returns>
        public decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
        {
            // Any unit pair other than dB to unitless or unitless to dB is returned unchanged.
            decimal retVal = x;

            if ((originalUnits == UnitsType.dB) && (targetUnits == UnitsType.None))
            {
                // x is rounded to a whole dB/div first. Positive values map to 100 divided by the
                // value using integer division, so 3 dB/div gives 33, not 33.33. Negative values
                // map to 100 times their magnitude, so -2 gives 200. Zero rounds to 0 and is
                // returned unchanged.
                int dbPerDiv = RSAMath.RoundInt(x);

                if (dbPerDiv > 0)
                {
                    retVal = 100 / dbPerDiv;
                }
                else if (dbPerDiv < 0)
                {
                    retVal = 100 * -dbPerDiv;
                }
            }
            else if ((targetUnits == UnitsType.dB) && (originalUnits == UnitsType.None))
            {
                // Account for potential divide by zero errors
                if (x == 0)
                {
                    // A linear value of 0 has no dB equivalent. int.MaxValue is returned instead
                    // of dividing by zero.
                    return int.MaxValue;
                }

                // Converting Linear div to dB/div
                if (x <= 100)
                {
                    // Values up to 100 invert back to a positive dB/div: 33 gives round(100/33) =
                    // 3, and 100 gives 1.
                    retVal = RSAMath.RoundInt(100 / x);
                }
                else
                {
                    // Values above 100 map to a negative dB/div that counts hundreds: 300 gives
                    // -3, which matches the dB-to-linear branch above.
                    retVal = -(RSAMath.RoundInt(x / 100));
                }
            }

            return retVal;
        }
    }
}
