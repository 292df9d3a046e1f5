using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Time units converter class implements the IUnitsConverter inteface
    /// </summary>
    public class TimeUnitsConverter : IUnitsConverter
    {
        private INumericParameter m_symbolRate;
        private bool m_roundSymbols;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="symbolRate">Symbol Rate parameter needed by the conversion</param>
        /// <param name="roundSymbols">round the symbols based on the symbol rate</param>
        public TimeUnitsConverter( INumericParameter symbolRate, bool roundSymbols )
        {
            Initialize( symbolRate, roundSymbols );
        }

        /// <summary>
        /// Converts the input number between seconds and symbols
        /// </summary>
        public decimal Convert( decimal x, UnitsType originalUnits, UnitsType targetUnits )
        {
            // The conversion runs in double, so a decimal input can lose precision before
            // SafeConvert turns the result back into a decimal.
            double input = (double) x;
            double result = input;
            double rate = m_symbolRate.Value;

            // Same units return x untouched, without the round trip through double.
            if ( targetUnits == originalUnits )
            {
                return x;
            }
            else if ( originalUnits == UnitsType.s &&
                targetUnits == UnitsType.Sym )
            {
                // A rate of zero or less leaves the input unchanged instead of dividing by zero.
                // Unit pairs not handled below also pass through unchanged.
                if ( rate > 0 )
                {
                    if ( m_roundSymbols )
                    {
                        // Rounding applies to the symbol count. For example, 0.0010002 s at 2.5e6
                        // symbols/s is 2500.5 symbols before rounding.
                        result = RSAMath.Round( input * rate );
                    }
                    else
                    {
                        result = input * rate;
                    }
                }
            }
            else if ( originalUnits == UnitsType.Sym &&
                targetUnits == UnitsType.s )
            {
                if ( rate > 0 )
                {
                    if ( m_roundSymbols )
                    {
                        // The symbol count is rounded before dividing. For example, 2500.4 symbols
                        // at 2.5e6 symbols/s becomes 2500 symbols, which gives 0.001 s.
                        result = RSAMath.Round( input ) / rate;
                    }
                    else
                    {
                        result = input / rate;
                    }
                }
            }

            return RSAMath.SafeConvert( result );
        }

        /// <summary>
        /// Conversion changed event handler
        /// </summary>
        private event EventHandler ConversionChanged
        {
            // Subscribers are forwarded to the symbol rate's ValueChanged, because the rate is the
            // only input that changes the conversion.
            add
            {
                m_symbolRate.ValueChanged += value;
            }
            remove
            {
                m_symbolRate.ValueChanged -= value;
            }
        }

        /// <summary>
        /// Initialize the TimeUnitsConverter class members
        /// </summary>
        /// <param name="symbolRate">Symbol Rate parameter needed by the conversion</param>
        /// <param name="roundSymbols">round the symbols based on the symbol rate</param>
        private void Initialize( INumericParameter symbolRate, bool roundSymbols )
        {
            m_symbolRate = symbolRate;
            m_roundSymbols = roundSymbols;
        }
    }
}
