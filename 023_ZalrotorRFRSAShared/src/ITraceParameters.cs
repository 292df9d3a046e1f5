/*
 * Groups one trace's state as parameter objects, plus a plain short description and the
 * TraceSelection it refers to.
 */
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The parameters of a single trace.
    /// </summary>
    public interface ITraceParameters
    {
        IBooleanParameter Enable { get; }

        IBooleanParameter Active { get; }

        IBooleanParameter FreezeInView { get; }

        /// <summary>
        /// A plain string, unlike SettingsDescription, which is a parameter object.
        /// </summary>
        string ShortDescription { get; }

        TraceSelection Trace { get; }

        IStringParameter SettingsDescription { get; }

        IBooleanParameter Valid { get; }
    }
}
