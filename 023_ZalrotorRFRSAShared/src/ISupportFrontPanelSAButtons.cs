namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A simple interface that indicates a setup supports the ability to have its span and
    /// bandwidth controls changed by pressing the instruments front panel <em>SPAN</em> or
    /// <em>BW</em> buttons.  The span and bandwidth controls of the analyzer must
    /// support IController and IController2 to properly support this behaviour.
    /// </summary>
    public interface ISupportFrontPanelSAButtons
    {
        /// <summary>
        /// Performs the span change if there is a control to access in this instance.
        /// </summary>
        void SpanPress();

        /// <summary>
        /// Performs the bandwidth change if there is a control to access in this instance.
        /// </summary>
        void BWPress();

        /// <summary>
        /// Performs the spanre if there is a control to access in this instance.
        /// </summary>
        void SpanHold();

        /// <summary>
        /// Performs the bandwidth control if there is a control to access in this instance.
        /// </summary>
        void BWHold();
    }
}
