/*
 * Groups the audio demodulation settings as child cells of one composite settings cell and exposes
 * them through the IAudioDemodSettings interfaces. The constructor builds the cells and then wires
 * their dependencies inside one implicit database transaction, so CreateChildren runs before
 * CreateDependencies. Mode starts as FM and status as Disabled. Enable starts as false, and the IF
 * bandwidth, tuning offset and gain start at zero.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Contains all analog modulation demodulation (audio demodulation) settings.
    /// </summary>
    public class AudioDemod : SettingsBase, IAudioDemodSettings
    {
        EnumCell<AudioDemodulationMode> mode;
        EnumCell<AudioDemodulationStatus> status;
        BooleanCell enable;
        NumericCell ifBW;
        NumericCell offsetF;
        NumericCell gain;

        public AudioDemod(InstrumentStateDatabase db, IAcqSource parent)
            : base(db, "adCells", string.Empty, parent)
        {
            // CreateDependencies subscribes to the parent's acquisition-control events, so parent
            // must be non-null here.
            using (db.BeginImplicitTransaction())
            {
                CreateChildren();
                CreateDependencies();
            }
        }

        /// <summary>
        /// Create all child cells.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();
            // Adds the Setting subset to the membership set by the base constructor rather than
            // replacing it.
            SaveSubsetMembership |= SaveSubset.Setting;

            mode = new EnumCell<AudioDemodulationMode>(ISDB, "mode", Zalrotor.RF.Lancer.Sources.AudioDemodulationMode.FM, Zalrotor.RF.Lancer.Sources.AudioDemodulationMode.FM);
            this.AddChild(mode);

            status = new EnumCell<AudioDemodulationStatus>(ISDB, "status", Zalrotor.RF.Lancer.Sources.AudioDemodulationStatus.Disabled, Zalrotor.RF.Lancer.Sources.AudioDemodulationStatus.Disabled);
            this.AddChild(status);

            enable = new BooleanCell(ISDB, "enable", false, false);
            this.AddChild(enable);

            ifBW = new NumericCell(ISDB, "bw", 0, 0);
            this.AddChild(ifBW);

            offsetF = new NumericCell(ISDB, "offset", 0, 0);
            this.AddChild(offsetF);

            gain = new NumericCell(ISDB, "gain", 0, 0);
            this.AddChild(gain);
        }

        public IEnumSetting<AudioDemodulationMode> AudioDemodulationMode
        {
            get { return mode; }
        }

        /// <summary>
        /// Status is exposed only through a read-only setting interface.
        /// </summary>
        public IEnumReadOnlySetting<AudioDemodulationStatus> AudioDemodulationStatus
        {
            get { return status; }
        }

        public IBooleanSetting Enable
        {
            get { return enable; }
        }

        public INumericSetting RequestedIFBandwidth
        {
            get { return ifBW; }
        }

        public INumericSetting TuningOffsetFrequency
        {
            get { return offsetF; }
        }

        public INumericSetting AudioGain
        {
            get { return gain; }
        }
    }
}
