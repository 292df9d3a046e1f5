/*
 * Holds the display and range description of one value and reports it in absolute or relative
 * form. The three constructors fill the same fields from explicit arguments, from an
 * ArrayResultDomain, or by copying another IValueInformation. After construction only the Absolute
 * flag can change. When it is false, Minimum and Maximum describe a span as wide as the absolute
 * range and centred on zero, and logarithmic units read as dB; name, prefix, rounding, digits,
 * sort and duplicate flags read the same in both modes.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// ValueInformation
    /// </summary>
    [Serializable]
    public class ValueInformation : IValueInformation
    {
        /// <summary>
        /// ValueInformation
        /// </summary>
        // name, units are in logical form already (i.e. not in relative form)
        public ValueInformation(string name, bool sort, UnitsType units, double min, double max, 
            MetricPrefix unitsPrefix, RoundMode roundingMode, int numberDigits, bool duplicatesAllowed)
        {
            // Always starts absolute; min and max are stored as the absolute bounds the relative
            // getters derive from.
            this.absolute = true;
            this.name = name;
            this.sort = sort;
            this.units = units;
            this.min = min;
            this.max = max;
            this.unitsPrefix = unitsPrefix;
            this.roundingMode = roundingMode;
            this.numDigits = numberDigits;
            this.dups = duplicatesAllowed;
        }

        /// <summary>
        /// ValueInformation
        /// </summary>
        public ValueInformation(ArrayResultDomain domain, bool duplicatesAllowed, bool sort)
        {
            this.absolute = true;
            // The name is the upper-cased axis text, a colon and a space, then the domain, e.g.
            // axis "x" and domain "Time" give "X: Time".
            this.name = domain.Axis.ToString().ToUpper() + ": " + domain.Domain;
            this.sort = sort;
            this.units = domain.Units;
            this.min = domain.MinimumValue;
            this.max = domain.MaximumValue;
            this.unitsPrefix = domain.UnitsPrefix;
            this.roundingMode = domain.RoundingMode;
            this.numDigits = domain.NumberDigits;
            this.dups = duplicatesAllowed;
        }

        /// <summary>
        /// ValueInformation
        /// </summary>
        public ValueInformation(IValueInformation val)
        {
            // The source is read in absolute form so stored min, max and units are unconverted;
            // its flag is saved, forced to true for the reads and restored afterwards.
            bool wasAbsolute = val.Absolute;

            val.Absolute = true;

            this.absolute = true;
            this.name = val.DisplayName;
            this.sort = val.Sort;
            this.units = val.Units;
            this.min = val.Minimum;
            this.max = val.Maximum;
            this.unitsPrefix = val.UnitsPrefix;
            this.roundingMode = val.RoundingMode;
            this.numDigits = val.NumberDigits;
            this.dups = val.DuplicatesAllowed;

            val.Absolute = wasAbsolute;
            // The copy then takes the source's mode, so a relative source gives a relative copy
            // whose Minimum and Maximum match it.
            this.absolute = wasAbsolute;
        }
        #region IValueInformation Members

        /// <summary>
        /// Absolute
        /// </summary>
        public bool Absolute
        {
            set { absolute = value; }
            get { return absolute; }
        }
        
        /// <summary>
        /// Name
        /// </summary>
        public string DisplayName
        {
            get { return name; }
        }
        
        /// <summary>
        /// Sort
        /// </summary>
        public bool Sort
        {
            get { return sort; }
        }

        /// <summary>
        /// Minimum
        /// </summary>
        public double Minimum
        {
            get 
            {
                // Relative minimum is the negated width: min 10 and max 50 give -40.
                if (absolute)
                    return min;
                else
                    return -(max - min);
            }
        }
        
        /// <summary>
        /// Maximum
        /// </summary>
        public double Maximum
        {
            get 
            {
                // Relative maximum is the width itself, so the same 10 to 50 range gives 40.
                if (absolute)
                    return max;
                else
                    return (max - min);
            }
        }

        /// <summary>
        /// Units
        /// </summary>
        public UnitsType Units
        {
            get 
            {
                // The stored units are never overwritten, so setting Absolute back to true returns
                // the original units.
                if (absolute)
                    return units;
                else if (UnitsTypeHelper.IsLogaramithic(units))
                    return UnitsType.dB;
                else
                    return units;
            }
        }
        
        /// <summary>
        /// UnitsPrefix
        /// </summary>
        public MetricPrefix UnitsPrefix
        {
            get { return unitsPrefix; }
        }
        
        /// <summary>
        /// RoundingMode
        /// </summary>
        public RoundMode RoundingMode
        {
            get { return roundingMode; }
        }
        
        /// <summary>
        /// NumberDigits
        /// </summary>
        public int NumberDigits
        {
            get { return numDigits; }
        }
        
        /// <summary>
        /// DuplicatesAllowed
        /// </summary>
        public bool DuplicatesAllowed
        {
            get { return dups; }
        }
        #endregion
        #region Private Fields
        /// <summary>
        /// The only field with a setter; the others are fixed once a constructor has run.
        /// </summary>
        private bool absolute;
        private string name;
        private bool sort;
        private UnitsType units;
        private double min;
        private double max;
        private MetricPrefix unitsPrefix;
        private RoundMode roundingMode;
        private int numDigits;
        private bool dups;
        #endregion
    }
}
