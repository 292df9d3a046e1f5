namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Trace parameters for traces that can be saved and recalled.
    /// </summary>
    public interface ISavableTraceParameters : ITraceParameters
    {
        /// <summary>
        /// Where the trace content comes from.
        /// </summary>
        IEnumParameter<TraceDataSource> TraceContent { get; }

        /// <summary>
        /// File the trace was recalled from.
        /// </summary>
        IStringParameter SourceFilename { get; }

        /// <summary>
        /// Extension used when saving a trace.
        /// </summary>
        string SaveFileExtension { get; }

        /// <summary>
        /// Extension accepted when recalling a trace.
        /// </summary>
        string RecallFileExtension { get; }
    }
}
