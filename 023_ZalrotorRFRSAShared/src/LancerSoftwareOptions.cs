/*
 * Licensed software options. Each is tagged with display text, an option code or null, a bool and
 * sometimes a fourth integer. Values are explicit and skip 4, 5, 10, 11 and 13 to 79, so adding
 * members never shifts existing numbers. Most entries whose text names an (Opt ...) code repeat
 * that code as the second argument; for example, Preamp passes "01".
 */
namespace Zalrotor.RF.RSA.Shared {
    public enum LancerSoftwareOptions {
        [EnabledOption("Internal Preamp (Opt 01)", "01", true, 1)]
        Preamp = 1,
        [EnabledOption("Frequency Mask Trigger / 256 MSample Memory Extension (Opt 02)", "02", false, 0)]
        FMT_ExtendedMemory = 2,
        [EnabledOption("Signal Output Package (Opt 05)", "05", true, 2)]
        DigitalIQOut = 3,
        [EnabledOption("110 MHz Capture BW (Opt 110)", "110", true, 3)]
        WideBW = 6,
        [EnabledOption("MCPR measurement", null, false)]
        MCPR = 7,
        [EnabledOption("DPX measurement", null, false, 4)]
        DPX = 8,
        /// <summary>
        /// The value 9 equals the fourth attribute argument of
        /// LancerHardwareOptions.ExtendedFrequency.
        /// </summary>
        [EnabledOption("14GHz frequency range", null, false, 5)]
        ExtendedFrequency = 9,
        [EnabledOption("Phase Noise and Jitter Measurement (Opt 11)", null, true)]
        PhaseNoise = 12,
        [EnabledOption("Essentials (Opt SVE)", "SVE", true)]
        SignalVuEssentials = 80,
        [EnabledOption("Pulse Measurements (Opt SVP)", "SVP", true)]
        PulseMeasurements = 81,
        [EnabledOption("General Purpose Modulation Analysis (Opt SVM)", "SVM", true)]
        GPDemod = 82,
    }
}
