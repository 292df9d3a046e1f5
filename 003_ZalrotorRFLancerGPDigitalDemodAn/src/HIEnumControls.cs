/*
 * Declares UI selector controls, each an EnumControl bound to one GP demod setting enum. The enums
 * cover points per symbol, filter type, EVM normalization, frequency error type, modulation type,
 * symbol coding, symbol readout and burst mode. No class adds behaviour beyond an empty
 * constructor.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class GPPointsPerSymbolControl : EnumControl<GPPointsPerSymbol>
    {
        public GPPointsPerSymbolControl()
        {
        }
    }

    /// <summary>
    /// ModulationControl's designer code creates this concrete type twice, once for the measurement
    /// filter selector and once for the reference filter selector.
    /// </summary>
    public class GPFilterTypeControl : EnumControl<GPFilterType>
    {
        public GPFilterTypeControl()
        {
        }
    }

    public class GPEVMNormalizationControl : EnumControl<GPEVMNormalization>
    {
        public GPEVMNormalizationControl()
        {
        }
    }

    public class GPFrequencyErrorTypeControl : EnumControl<GPFrequencyErrorType>
    {
        public GPFrequencyErrorTypeControl()
        {
        }
    }

    /// <summary>
    /// ModulationControl's designer code creates this type as the modulation type selector.
    /// </summary>
    public class GPModulationTypeControl : EnumControl<GPModulationType>
    {
        public GPModulationTypeControl()
        {
        }
    }

    public class GPSymbolCodingControl : EnumControl<GPSymbolCoding>
    {
        public GPSymbolCodingControl()
        {
        }
    }

    public class GPSymbolReadoutControl: EnumControl<GPSymbolReadout>
    {
        public GPSymbolReadoutControl()
        {
        }
    }

    public class GPBurstModeControl : EnumControl<GPBurstMode>
    {
        public GPBurstModeControl()
        {
        }
    }
}
