using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// An enumeration control for displaying MarkerMode ISDB params. 
    /// Indicates whether a selected marker shows its position on a trace, or independently.
    /// </summary>
    public class MarkerModeControl : Zalrotor.RF.RSA.HI.EnumControl<MarkerMode>
    {
        /// <summary>
        /// Constructs an empty marker mode control.
        /// </summary>
        public MarkerModeControl()
        {
        }
    }

    /// <summary>
    /// An enumeration control for displaying analysis power units ISDB params.  A simple
    /// control to allow the user to select in which units SA traces, peak tables and measurements
    /// should be displayed in the UI.
    /// </summary>
    public class AnalysisPowerUnitsControl : Zalrotor.RF.RSA.HI.EnumControl<Zalrotor.RF.Lancer.AnalysisPowerUnits>
    {
        /// <summary>
        /// Constructs an empty analysis power units control.
        /// </summary>
        public AnalysisPowerUnitsControl()
        {
        }
    }

    /// <summary>
    /// An enumeration control for displaying color scheme selection ISDB params.  This control
    /// allows the user to choose the background color scheme of the SA display.
    /// </summary>
    public class ColorSchemeControl : Zalrotor.RF.RSA.HI.EnumControl<Zalrotor.RF.Lancer.ColorSchemeSelection>
    {
        /// <summary>
        /// Constructs an empty color selection control.
        /// </summary>
        public ColorSchemeControl()
        {
        }
    }
}
