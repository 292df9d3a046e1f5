/*
 * Converts a power ratio between decibel units (dB, dBc) and linear units, working in double and
 * converting back to decimal.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
  public class PowerRatioConverter : IUnitsConverter
    {
    #region IUnitsConverter Members

    public decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
      {
      if (originalUnits == targetUnits)
        {
        return x;
        }

      double value = (double)x;

      // A decibel input becomes a linear ratio, so 20 dB becomes 100. Between dB and dBc, the
      // value goes to linear and back unchanged.
      if (originalUnits == UnitsType.dB || originalUnits == UnitsType.dBc)
        {
        value = Math.Pow(10, (double)x / 10.0);
        }

      double retVal = value;

      // A linear value becomes decibels, so 100 becomes 20 dB. A value that is zero or negative
      // gives double.MinValue before SafeConvert.
      if (targetUnits == UnitsType.dB || targetUnits == UnitsType.dBc)
        {
        if (value <= 0)
          {
          //math error...
          retVal = double.MinValue;
          }
        else
          {
          retVal = Math.Log10(value) * 10.0;
          }
        }

      return RSAMath.SafeConvert(retVal);
      }
    #endregion
    }
}
