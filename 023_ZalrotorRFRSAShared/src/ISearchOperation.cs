using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Used to specify operations that are performed by a search node on a source.  This provides an overridable
    /// mechanism by which search operations can be provided and serviced by analysis code.
    /// 
    /// The <c>Output</c> attribute is different than the trace result.  The Output attribute only applies to operations
    /// which produce outputs, and the actual output produced does not have to be of the same type as the input
    /// source result.  For instance, a spectrum trace search can return a vector out of compare operator hits, positive and
    /// negative slope detector transition instances, and as such, outputs a vector, even though the source search
    /// result is a spectrum trace and not a vector result.  
    /// </summary>
    public interface ISearchOperation : IDisposable
    {
        /// <summary>
        /// Provides the output type of a search operation, and may be one and only one of <c>Output.Scalar</c>,
        /// <c>Output.Bool</c>, <c>Output.WaveForm</c>.  This does not dictate
        /// the type returned by the attribute, but allows one to obtain the <c>Result</c>
        /// at the programmer's discretion.
        /// </summary>
        string Output { get; }

        /// <summary>
        /// Gets the optional display name for the search operation.  This is particularly useful for
        /// PASS/FAIL type searches where the search name should be displayed as seen in the
        /// graphical user interface.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets the limit object.  This may be null if the search operation does not support an optional limit.
        /// </summary>
        ILimitObject LimitObject { get; }

        /// <summary>
        /// Event indicating the output has changed.
        /// </summary>
        event EventHandler OutputChanged;
    }
}
