/*
 * Converts an amplitude between power, voltage, current and field-strength units by way of dBm.
 * The first switch turns the input into dBm, and the second turns that dBm value into the target
 * unit. The voltage and current forms assume a 50 ohm load, through the two static fields at the
 * bottom. If both units are the same, or either one is outside SupportsUnits, the input comes back
 * unchanged. The class holds no state; the instance Convert only lets it serve as an
 * IUnitsConverter.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
	[Serializable]
	public class AmplitudeConverter : IUnitsConverter
	{
		/// <summary>
		/// Delegates to the static convert, so instance and static callers get identical results.
		/// </summary>
		public decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits) 
        {
	        return convert( x, originalUnits, targetUnits );
        }

        public static decimal convert(decimal dx, UnitsType originalUnits, UnitsType targetUnits)
		{       
            // Prevent unnecessary conversions; e.g. A->A.
            if (originalUnits == targetUnits) return dx;
            // An unsupported unit on either side returns the input unconverted instead of raising
            // an error.
            if ((!SupportsUnits(originalUnits)) || (!SupportsUnits(targetUnits))) return dx;

            // Stays NaN only if an exception escapes before x is assigned below; that value still
            // goes to RSAMath.SafeConvert.
            double x = double.NaN;
            
            try
            {
                double doubleVal = (double)dx;
        
                // Convert from original units to dBm.
                double refPwrIn_dBm = doubleVal;
                // dBm has no case here, because the starting value refPwrIn_dBm = doubleVal
                // already is the dBm value. Example: 1 W gives log10(1000)·10 = 30 dBm.
                switch (originalUnits)
                {
                    case UnitsType.W:
                        // Zero or negative watts have no logarithm, so they map to double.MinValue
                        // dBm, which the W output case turns back into 0 W.
                        if (doubleVal <= 0)
                            refPwrIn_dBm = double.MinValue;
                        else
                            refPwrIn_dBm = Math.Log10(doubleVal * 1000) * 10.0;
                        break;

                    case UnitsType.dBW:
                        refPwrIn_dBm = doubleVal + 30.0;
                        break;

                    case UnitsType.dBuW:
                        refPwrIn_dBm = doubleVal - 30.0;
                        break;

                    // P = V²/50, so dBm = 20·log10(V) + 30 − 10·log10(50). Example: 1 V gives 30 −
                    // 16.99 = 13.01 dBm.
                    case UnitsType.V:
                        if (doubleVal <= 0)
                            refPwrIn_dBm = double.MinValue;
                        else
                            refPwrIn_dBm = 20.0 * Math.Log10(doubleVal) + 30.0 - log50ohmsTimes10;
                        break;

                    case UnitsType.dBV:
                        refPwrIn_dBm = doubleVal + 30.0 - log50ohmsTimes10;
                        break;

                    case UnitsType.dBmV:
                        refPwrIn_dBm = doubleVal - 30.0 - log50ohmsTimes10;
                        break;

                    case UnitsType.dBuV:
                        refPwrIn_dBm = doubleVal - 90.0 - log50ohmsTimes10;
                        break;

                    // P = I²·50, so the 50 ohm term is added instead of subtracted: 1 A gives 30 +
                    // 16.99 = 46.99 dBm.
                    case UnitsType.A:
                        if (doubleVal <= 0)
                            refPwrIn_dBm = double.MinValue;
                        else
                            refPwrIn_dBm = 20.0 * Math.Log10(doubleVal) + 30.0 + log50ohmsTimes10;
                        break;

                    case UnitsType.dBuA:
                        refPwrIn_dBm = doubleVal - 90.0 + log50ohmsTimes10;
                        break;
                    // dBuV/m uses exactly the same formula as dBuV.
                    case UnitsType.dBuVPerMeter:
                        refPwrIn_dBm = doubleVal - 90.0 - log50ohmsTimes10;
                        break;
                    // Adds 10·log10(120π), about 25.76 dB, where dBuA adds the 50 ohm term.
                    case UnitsType.dBuAPerMeter:
                        refPwrIn_dBm = doubleVal - 90.0 + 10.0 * Math.Log10(120 * Math.PI);
                        break;
                }

                // Convert to the target units.
                // Note: break conditionals on the target units, not the original units.
                x = refPwrIn_dBm;
                // Each case inverts the matching input case; dBm again falls through to x =
                // refPwrIn_dBm.
                switch (targetUnits)
                {
                    case UnitsType.W:
                        x = 0.001 * Math.Pow(10.0, refPwrIn_dBm / 10.0);
                        break;

                    case UnitsType.dBW:
                        x = refPwrIn_dBm - 30.0;
                        break;

                    case UnitsType.dBuW:
                        x = refPwrIn_dBm + 30.0;
                        break;

                    // V = sqrt(P_mW·50/1000): 13.01 dBm gives 10^0.6505 ≈ 4.472, times sqrt(0.05)
                    // ≈ 0.2236, which is 1 V again.
                    case UnitsType.V:
                        x = Math.Pow(10.0, refPwrIn_dBm / 20.0) * sqrt50ohmsOver1000;
                        break;

                    case UnitsType.dBV:
                        x = refPwrIn_dBm - 30.0 + log50ohmsTimes10;
                        break;

                    case UnitsType.dBmV:
                        x = refPwrIn_dBm + 30.0 + log50ohmsTimes10;
                        break;

                    // Example: 30 dBm (1 W) gives 30 + 90 + 16.99 = 136.99 dBuV.
                    case UnitsType.dBuV:
                        x = refPwrIn_dBm + 90.0 + log50ohmsTimes10;
                        break;

                    case UnitsType.A:
                        // Inverse of the A input case: 46.99 dBm gives 10^((46.99 − 30 −
                        // 16.99)/20) = 1 A.
                        x = Math.Pow(10.0, (refPwrIn_dBm - 30.0 - log50ohmsTimes10) / 20.0) ;
                        break;

                    case UnitsType.dBuA:
                        x = refPwrIn_dBm + 90.0 - log50ohmsTimes10;
                        break;
                    case UnitsType.dBuVPerMeter:
                        x = refPwrIn_dBm + 90.0 + log50ohmsTimes10;
                        break;
                    case UnitsType.dBuAPerMeter:
                        x = refPwrIn_dBm + 90.0 - 10.0 * Math.Log10(120 * Math.PI);
                        break;
                }
            }
            catch { }
            
			// The double result is passed through RSAMath.SafeConvert to produce the decimal
			// return value.
			return RSAMath.SafeConvert(x);
		}

        /// <summary>
        /// Twelve units pass, dBm included; any other UnitsType value makes convert return its
        /// input unchanged.
        /// </summary>
        public static bool SupportsUnits(UnitsType units)
        {
            switch (units)
            {
                case UnitsType.W:
                case UnitsType.dBuW:
                case UnitsType.dBm:
                case UnitsType.dBW:

                case UnitsType.dBuV:
                case UnitsType.dBmV:
                case UnitsType.dBV:
                case UnitsType.V:
                case UnitsType.A:
                case UnitsType.dBuA:
                case UnitsType.dBuVPerMeter:
                case UnitsType.dBuAPerMeter:
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// 10·log10(50) ≈ 16.99 dB, the 50 ohm term used by the voltage and current cases.
        /// </summary>
        static double log50ohmsTimes10 = Math.Log10(50) * 10;
        /// <summary>
        /// sqrt(50/1000) ≈ 0.2236, which turns the square root of milliwatts into volts across 50
        /// ohms.
        /// </summary>
        static double sqrt50ohmsOver1000 = Math.Sqrt(0.05);
	}
}
