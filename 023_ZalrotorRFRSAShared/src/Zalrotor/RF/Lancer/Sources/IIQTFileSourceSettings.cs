using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Settings of an acquisition source that reads its data from an IQT file.
    /// </summary>
    public interface IIQTFileSourceSettings : ISourceSettings, ISourceSettingsBase
    {
        /// <summary>
        /// Name of the file the data is read from.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// Sets the name of the file the data is read from.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>True if the file name was accepted.</returns>
        bool SetFileName(string fileName);
    }
}
