/*
 * Lists the reasons a source can be suspended; each one carries a Description attribute with
 * readable text that System.ComponentModel can read.
 */
using System;
using System.ComponentModel;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    public enum SuspendChangeReason
    {
        /// <summary>
        /// Alignment is set to zero and the others count up by one each, so the reasons run from 0
        /// to 10 with no gaps.
        /// </summary>
        [DescriptionAttribute("Alignment in Progress")] Alignment = 0,
        [DescriptionAttribute("SA Diagnostics in Progress")] Diagnostics,
        [DescriptionAttribute("Multi Acquisition Inhibit in Progress")] MultiAcqInhibit,
        [DescriptionAttribute("Frequency Mask Trigger Inhibit in Progress")] FreqMaskTriggerInhibit,
        [DescriptionAttribute("Configuring RF Hardware")] RFHWConfigurationChanging,
        [DescriptionAttribute("Locking to External Frequency Reference")] ExternalReferenceLocking,
        [DescriptionAttribute("Restoring Data")] RestoreDataInProgress,
        [DescriptionAttribute("Saving Data")] SaveDataInProgress,
        [DescriptionAttribute("Setting up for Save/Restore")] SaveRestoreSetupInProgress,
        [DescriptionAttribute("Applying External Correction Table")] ApplyExtTableCorrections,
        [DescriptionAttribute("Fast Frame Multi Acquisition Inhibit in Progress")] FastFrameMultiAcqInhibit,
        /// <summary>
        /// SizeOfSuspendChangeReason is a count, not a reason: it equals 11, the number of reasons
        /// above it, so any new reason must be added before it.
        /// </summary>
        SizeOfSuspendChangeReason
    }
}
