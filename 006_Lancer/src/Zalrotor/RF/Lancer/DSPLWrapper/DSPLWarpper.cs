/*
 * Maps each listed modulation type to the number of bits one symbol carries, and holds a set of
 * scalar demodulation measurements. BitsPerSymbol is a stateless switch. GPDemodScalarResults is a
 * plain record of public fields that its constructor presets to placeholder values. Neither class
 * calls the other here, and GPDemodScalarResults is declared outside the namespace, at global
 * scope.
 */
namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public class ModulationInfo
    {
        /// <summary>
        /// The count is the base-two logarithm of the constellation size, so QAM64 with 64 points
        /// returns 6 and BPSK with 2 points returns 1.
        /// </summary>
        public static int BitsPerSymbol(GPModulationType modulation)
        {
            switch (modulation)
            {
                case GPModulationType.QPSK:
                    return 2;

                // D8PSK returns the same count as EightPSK, and DQPSK and PIOverFourDQPSK return
                // the same count as QPSK, because each pair shares its number of constellation
                // points.
                case GPModulationType.EightPSK:
                    return 3;

                case GPModulationType.D8PSK:
                    return 3;

                case GPModulationType.DQPSK:
                    return 2;

                case GPModulationType.PIOverFourDQPSK:
                    return 2;

                case GPModulationType.BPSK:
                    return 1;

                case GPModulationType.QAM16:
                    return 4;

                case GPModulationType.QAM32:
                    return 5;

                case GPModulationType.QAM64:
                    return 6;

                case GPModulationType.QAM128:
                    return 7;

                case GPModulationType.QAM256:
                    return 8;

                case GPModulationType.MSK_HP:
                    return 1;
            }

            // Any value not matched above, including an integer cast to the enum that has no named
            // member, falls through to 8, the same result as QAM256.
            return 8;
        }
    }
}

/// <summary>
/// The fields are public and written directly, with no checks on their values; the float fields
/// hold measured quantities and the int fields hold lengths, positions and indices.
/// </summary>
public class GPDemodScalarResults
{
    #region "Constructor"
    /// <summary>
    /// The constructor for GPDemodScalarResults.
    /// </summary>
    public GPDemodScalarResults()
        : base()
    {
        // Every float result starts at Module1.NotANumber and every int at 99, so a field left unfilled by
        // a measurement can be told apart by comparing it against these starting values.
        FrequencyError = Module1.NotANumber;
        PhaseOffset = Module1.NotANumber;
        SymbolAmplitude = Module1.NotANumber;
        SymbolFrequency = Module1.NotANumber;
        DataLength = 99;
        OriginOffsetI = Module1.NotANumber;
        OriginOffsetQ = Module1.NotANumber;
        OriginOffsetIndB = Module1.NotANumber;
        IQGainImbalance = Module1.NotANumber;
        IQQuadratureError = Module1.NotANumber;
        RmsEVM = Module1.NotANumber;
        PeakEVM = Module1.NotANumber;
        PeakEVMIndex = 99;
        RmsMag = Module1.NotANumber;
        PeakMag = Module1.NotANumber;
        PeakMagIndex = 99;
        RmsPhase = Module1.NotANumber;
        PeakPhase = Module1.NotANumber;
        PeakPhaseIndex = 99;
        Rho = Module1.NotANumber;
        RmsMER = Module1.NotANumber;
        SyncPosition = 99;
        SyncLength = 99;
        SyncAngle = Module1.NotANumber;
        PointsPerSymbol = 99;
    }
    #endregion

    #region "Fields"
    public float FrequencyError;
    public float PhaseOffset;
    public float SymbolAmplitude;
    public float SymbolFrequency;
    public int DataLength;
    public float OriginOffsetI;
    public float OriginOffsetQ;
    public float OriginOffsetIndB;
    public float IQGainImbalance;
    public float IQQuadratureError;
    public float RmsEVM;
    public float PeakEVM;
    public int PeakEVMIndex;
    public float RmsMag;
    public float PeakMag;
    public int PeakMagIndex;
    public float RmsPhase;
    public float PeakPhase;
    public int PeakPhaseIndex;
    public float Rho;
    public float RmsMER;
    public int SyncPosition;
    public int SyncLength;
    public float SyncAngle;
    public int PointsPerSymbol;
    #endregion
}
