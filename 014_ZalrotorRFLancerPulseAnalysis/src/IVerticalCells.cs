using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{

    ///<summary>
    /// The vertical cells.
    ///</summary>
    public interface IVerticalCells
    {
        /// <summary>
        /// Gets the log per div cell.
        /// </summary>
        NumericCell dBperDivCell { get; }

        /// <summary>
        /// Gets the scale cell.
        /// </summary>
        NumericCell ScaleCell { get; }

        /// <summary>
        /// Gets the top of graph cell.
        /// </summary>
        NumericCell TopOfGraphCell { get; }

        /// <summary>
        /// Gets the bottom of graph cell.
        /// </summary>
        NumericCell BottomOfGraphCell { get; }

        /// <summary>
        /// Gets the offset cell.
        /// </summary>
        NumericCell OffsetCell { get; }

        /// <summary>
        /// Gets the auto scale top or bottom cell.
        /// </summary>
        BooleanCell AutoScaleCell { get; }

        /// <summary>
        /// Gets the vertical axis window.
        /// </summary>
        IAxisWindow VerticalAxisWindow { get; }

        /// <summary>
        /// Gets the reset scale cell.
        /// </summary>
        BooleanCell ResetScaleCell { get; }

        /// <summary>
        /// Sets the scale with an offset and a length.
        /// </summary>
        /// <param name="offset">Offset to set.</param>
        /// <param name="length">Length to set.</param>
        void SetScale(decimal offset, decimal length);

        /// <summary>
        /// Gets a value indicating whether this instance is in log mode.
        /// </summary>
        /// <value>
        /// True or false.
        /// </value>
        bool LogMode { get; }
    }
}
