using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Source of the trigger.
    /// </summary>
    [Serializable]
    public enum TriggerSource
    {
        /// <summary>
        /// The ValueDescription text is what users see. Enum names may differ from it, so keep both
        /// in step when adding a source.
        /// </summary>
        [ValueDescription("RF Input")]
        RFInput,
        [ValueDescription("IQ Input")]
        IQInput,
        [ValueDescription("Trig In (front)")]
        ExternalIn1,
        [ValueDescription("Trig 2 In (rear)")]
        ExternalIn2,
        /// <summary>
        /// This is the gated form of ExternalIn1, not a third input.
        /// </summary>
        [ValueDescription("Gated")]
        ExternalIn1Gated,
        [ValueDescription("Line")]
        Line,
        [ValueDescription("BeltaraLink")]
        BeltaraLink,
        // Values that no member above stands for.
        None,
    }

    /// <summary>
    /// Kind of trigger.
    /// </summary>
    [Serializable]
    public enum TriggerType
    {
        [ValueDescription("Power")]
        Power,
        [ValueDescription("Frequency Mask")]
        FrequencyMask,
        // Values that no member above stands for.
        Internal,
    }

    /// <summary>
    /// Trigger settings of the RF input source.
    /// </summary>
    public interface ITriggerSettings
    {
        /// <summary>
        /// Read-only, so the trigger source cannot be changed through this interface.
        /// </summary>
        IEnumReadOnlySetting<TriggerSource> Source { get; }
        IBooleanSetting FreeRunModeSetting { get; }
        /// <summary>
        /// Read-only selection; only the mask level and power TDBW request are writable here.
        /// </summary>
        IEnumReadOnlySetting<TriggerType> SelectionSetting { get; }
        IMask FrequencyViolationMaskInput { get; }
        INumericSetting FrequencyMaskMinLevelSetting { get; }
        IReadOnlyNumericSetting PowerLevelSetting { get; }
        INumericSetting PowerRequestedTDBWSetting { get; }
    }
}
