namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Provides the default center frequency and span.
    /// </summary>
    public interface IProvideDefaultSettings
    {
        /// <summary>
        /// Default center frequency.
        /// </summary>
        double CF { get; }

        /// <summary>
        /// Default span.
        /// </summary>
        double Span { get; }
    }
}
