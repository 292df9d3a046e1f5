namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public class ModulationInfo
    {
        /// <summary>
        /// Returns the bits carried by one symbol, which is log2 of the constellation size, for
        /// example QAM64 has 64 points and 2^6 = 64, so it returns 6.
        /// </summary>
        public static int BitsPerSymbol(GPModulationType modulation)
        {
            switch (modulation)
            {
                case GPModulationType.QPSK:
                    return 2;

                case GPModulationType.EightPSK:
                    return 3;

                // The differential forms carry the same bits per symbol as their plain
                // constellations, since only the symbol mapping differs.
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

            // Any modulation type not listed above, MSK_HP excepted, falls through to 8 bits per
            // symbol, so a newly added type silently reports 8 unless it gets its own case.
            return 8;
        }
    }
}

/// <summary>
/// Scalar results of one demodulation measurement, held as public fields.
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
        // Every float result starts at Module1.qx and every int at 99, so a field left unfilled by
        // a measurement can be told apart by comparing it against these starting values.
        FrequencyError = Module1.qx;
        PhaseOffset = Module1.qx;
        SymbolAmplitude = Module1.qx;
        SymbolFrequency = Module1.qx;
        DataLength = 99;
        OriginOffsetI = Module1.qx;
        OriginOffsetQ = Module1.qx;
        OriginOffsetIndB = Module1.qx;
        IQGainImbalance = Module1.qx;
        IQQuadratureError = Module1.qx;
        RmsEVM = Module1.qx;
        PeakEVM = Module1.qx;
        PeakEVMIndex = 99;
        RmsMag = Module1.qx;
        PeakMag = Module1.qx;
        PeakMagIndex = 99;
        RmsPhase = Module1.qx;
        PeakPhase = Module1.qx;
        PeakPhaseIndex = 99;
        Rho = Module1.qx;
        RmsMER = Module1.qx;
        SyncPosition = 99;
        SyncLength = 99;
        SyncAngle = Module1.qx;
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
