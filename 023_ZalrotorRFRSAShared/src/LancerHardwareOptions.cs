/*
 * Hardware options valued 0 to 5. Each is tagged with display text, a null code and false. Only
 * ExtendedFrequency adds 9, which equals LancerSoftwareOptions.ExtendedFrequency.
 */
namespace Zalrotor.RF.RSA.Shared {
    public enum LancerHardwareOptions {
        [EnabledOption("FMT and 256 MSample Memory", null, false)]
        ExtendedAcqMemory,
        [EnabledOption("Preamp", null, false)]
        Preamp,
        [EnabledOption("Signal Output", null, false)]
        DigitalIQOut,
        [EnabledOption("Wideband", null, false)]
        WideBW,
        [EnabledOption("CTBoard", null, false)]
        CTBoard,
        [EnabledOption("14GHz front end", null, false, 9)]
        ExtendedFrequency,
    }
}
