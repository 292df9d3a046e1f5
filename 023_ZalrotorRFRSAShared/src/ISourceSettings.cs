using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Provides access to the source-specific settings, including a UpdateSettings method, and a single extension
    /// for acquisition-oriented properties such as multiple acquisition settings.
    /// </summary>
    public interface ISourceSettings : ISourceSettingsBase
    {
        /// <summary>
        /// Provides access to a boolean setting that indicates whether the source is in <em>multiple acquisition</em> mode.
        /// </summary>
        IBooleanSetting MultipleAcquisitions
        {
            // Read and change it through the IBooleanSetting. InternalSettingsChanged typically
            // fires when multiple acquisition begins.
            get;
        }

        /// <summary>
        /// Provides access to the <em>record length</em>.
        /// </summary>
        double AcquisitionLength { get; set; }

        /// <summary>
        /// Provides access to the <em>pre-acquisition length</em>.
        /// </summary>
        double PreAcquisitionLength { get; set; }

        /// <summary>
        /// Provides access to the <em>post-acquisition length</em>.
        /// </summary>
        double PostAcquisitionLength { get; set; }

        /// <summary>
        /// Provides the maximum acquisition length currently supported by the source.
        /// </summary>
        double MaxAcquisitionLength
        {
            // Upper bound for AcquisitionLength. It can change, as MaxAcquisitionLengthChanged
            // signals.
            get;
        }

        /// <summary>
        /// Non-sticky, write-only attribute that indicates the type of reanalysis to perform, if any.
        /// </summary>
        ReanalysisState Reanalysis { get; set; }

        /// <summary>
        /// Gets the trigger position for the current acquisition.
        /// </summary>
        double TriggerPosition
        {
            // Trigger position for the current acquisition. TriggerPositionChanged reports
            // changes.
            get;
        }

        /// <summary>
        /// Event fired when SourceSettings have changed to allow objects controlling the source to know that it is
        /// time to update.
        /// </summary>
        /// <remarks>Typically, this is used to indicate that the multiple acquisition mode is beginning in the source.</remarks>
        event EventHandler InternalSettingsChanged;

        /// <summary>
        /// Indicates that the MaxAcquisitionLength has changed.
        /// </summary>
        event EventHandler MaxAcquisitionLengthChanged;

        /// <summary>
        /// Indicates that the TriggerPosition has changed.
        /// </summary>
        event EventHandler TriggerPositionChanged;
    }
}
