namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Indicates the actions to be performed when the search is stopped due to a match
    /// being found.  Note that these actions are globally applicable.  A different state is
    /// not maintained treater or later or earlier search nodes/operations/sets.
    /// </summary>
    public interface ISearchActions
    {
        /// <summary>
        /// Indicates whether to produce a sound when the search completes before the entire
        /// acquisition has been searched.
        /// </summary>
        IBooleanParameter Beep { get; }

        /// <summary>
        /// Indicates whether to stop searching data for the analysis hardware when the match occurs.
        /// </summary>
        IBooleanParameter Stop { get; }

        /// <summary>
        /// Indicates whether to save recorded raw data from the analysis hardware when the match occurs.
        /// This only applies in non-continuous runs and disables the search until RUN is pressed.
        /// </summary>
        IBooleanParameter SaveData { get; }

        /// <summary>
        /// Indicates whether to save the currently visible traces of the analysis when the match occurs.
        /// </summary>
        IBooleanParameter SaveTrace { get; }

        /// <summary>
        /// Indicates whether to save an image of the panadapters and traces of an analysis when the match occurs.
        /// </summary>
        IBooleanParameter SavePicture { get; }
    }
}
