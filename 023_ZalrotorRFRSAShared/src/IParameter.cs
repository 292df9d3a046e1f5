namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Base interface of all named parameters.
    /// </summary>
    public interface IParameter : IDisposed2, IDefaultable
    {
        /// <summary>
        /// Abbreviated name for compact display.
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// Full display name.
        /// </summary>
        string LongName { get; }

        /// <summary>
        /// The parameter rendered as display strings.
        /// </summary>
        string[] ToStrings();
    }
}
