using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This interface is associated with a parameter that describes <em>a named, limited numeric value</em>
    /// that can be used to control certain attributes of an object.  For instance, a span attribute is used to control the amount of the spectrum
    /// to display.  A numeric parameter object might be associated with span that has a value of 1000 Hz, a minimum value of 100 Hz,
    /// and a maximum value of 10 MHz.
    /// 
    /// This interface allows one to specify the <em>value</em>, the available <em>range</em>.  
    /// </summary>
    public interface IReadOnlyNumericSetting : IParameter
    {
        /// <summary>
        /// Gets the value in the base units.
        /// </summary>
        double Value
        {
            // Value in the units reported by BaseUnits.
            get;
        }

        /// <summary>
        /// Gets the base units of this setting.
        /// </summary>
        UnitsType BaseUnits
        {
            // The units in which Value and GetRange are expressed.
            get;
        }

        /// <summary>
        /// Gets the minimum and maximum range values for the context of the amplitude, amplitude deltas or container amplitude.
        /// </summary>
        void GetRange(
            out double minimum,
            out double maximum
            );

        /// <summary>
        /// Event fired when the value of the setting is changed.
        /// </summary>
        event EventHandler ValueChanged;

        /// <summary>
        /// Event fired when the range has changed.
        /// </summary>
        event EventHandler RangeChanged;
    }

}
