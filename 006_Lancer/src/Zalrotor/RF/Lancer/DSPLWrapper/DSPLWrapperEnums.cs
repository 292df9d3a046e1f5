/*
 * Enumerations of settings exchanged with the DSP library wrapper: frequency band, power unit,
 * detector, standard, span mode, window, modulation, filter and EVM normalization. Many members
 * are aliases of another member's value. Explicit numbers fix the values that casts carry, and
 * ValueDescriptionAttribute attaches display text to some modulation and normalization members.
 */
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	public enum FreqBandNo
	{
		LowBand0 = 0,
		HighBand0 = 1,
		HighBand1=2,
		HighBand2=3,
		HighBand3 = 4
	}
	
	public enum PowerUnit
	{
		PowerUnitIndB,
		PowerUnitIndBm,
		PowerUnitInLinear,
		/// <summary>
		/// Implicit numbering gives 0, 1 and 2, so Watts equals PowerUnitInLinear at 2.
		/// </summary>
		Watts = PowerUnitInLinear
	}
	
	public enum DetectorType
	{
		Average = 0,
		Max = 1,
		Min = 2,
		MaxMin = 3,
		RMS = 4,
		Sample = 5,
		CISPRQPk = 6,
		CISPRAvg = 7,
		CISPRPk = 8,
		NoDetector = 9,
		/// <summary>
		/// Aliases map to the base values, for example CISPR_Peak, MaxHold and PeakDetector all
		/// equal Max at 1.
		/// </summary>
		CISPR_Average = Average,
		CISPR_Peak = Max,
		CISPR_NegativePeak = Min,
		CISPR_Max_Peak = CISPRPk,
		CISPR_VAverage = CISPRAvg,
		CISPR_QP = CISPRQPk,
		MaxHold = Max,
		MinHold = Min,
		VideoAverage = Average,
		SampleDetector = Sample,
		PeakDetector = Max,
		MinMax = MaxMin
	}

    public enum WirelessStandardType
    {
		IS95_FWD = 0,	
		IS95_REV = 1,
		WCDMA = 2,
		GSM = 3,
		PHS = 4,
		Bluetooth = 5,
		APCO = 6,
		TETRA = 7,
		VDL_3 = 8,
		DVB_C_16 = 9,
        DVB_C_32 = 10,
        DVB_C_64 = 11,
        NoStd = 12
    }

	public enum SpanSelectMode
	{
        SPAN,
        TDBW,
        /// <summary>
        /// SPAN is 0 and TDBW is 1; EntireSpan and Swept are aliases for those.
        /// </summary>
        EntireSpan = SPAN,
        Swept = TDBW
    }
	
	public enum WindowType
	{
		Rectangle = 0,
		BlackmanHarris = 1,
		Flattop = 2,
		Hann = 3,
		Gaussian =4,
		CISPR = 5,
		Mil6dB = 6, 
		Kaiser = 7,
		Hamming = 8,
		Blackman = 9,
		Barlett = 10,
		Triangular = 11,
		Tukey = 12,
		Chebyshev = 13,
		UserDefined = 14,
		None = 15,
		FlatTop = Flattop,
		Hanning = Hann,
		MIL6dB = Mil6dB,
		Rectangular = Rectangle
    }

	public enum GPModulationType
	{
		/// <summary>
		/// Declaration order differs from numeric order; only the explicit numbers matter when a
		/// value is cast. BPSK, DQPSK, D8PSK and QPSK have no description.
		/// </summary>
		[ValueDescriptionAttribute("MSK")]
		MSK_HP = 12,
		[ValueDescriptionAttribute("PI/4DQPSK")]
		PIOverFourDQPSK = 4,
		[ValueDescriptionAttribute("8PSK")]
		EightPSK = 1,
		[ValueDescriptionAttribute("256QAM")]
		QAM256 = 11,
		[ValueDescriptionAttribute("128QAM")]
		QAM128 = 10,
		[ValueDescriptionAttribute("64QAM")]
		QAM64 = 9,
		[ValueDescriptionAttribute("32QAM")]
		QAM32 = 8,
		[ValueDescriptionAttribute("16QAM")]
		QAM16 = 7,
		BPSK = 5,
		DQPSK = 3,
		D8PSK = 2,
	    QPSK = 0
	}

	public enum GPBurstMode
	{
		On = 0,
		Off = 1
	}

	public enum GPFilterType
	{
		None = 0,
		RootRaisedCosine = 1,
		RaisedCosine = 2,
		Gaussian = 3,
		Rectangular = 4,
		/// <summary>
		/// Value 5 is unused, and 7 is declared before 6.
		/// </summary>
		IS95TXEQ_MEA = 7,
		IS95TX_MEA = 6,
		IS95Ref = 8,
		Optimum = 9
	}
	
	public enum GPFrequencyErrorType
	{
		Auto = 0,
		Manual = 1
	}
	
	public enum GPEVMNormalization
	{
		[ValueDescriptionAttribute("Max Symbol Magnitude")]
		MaxSymbolMagnitude = 0,
		[ValueDescriptionAttribute("RMS Symbol Magnitude")]
		RMSSymbolMagnitude = 1
	}


	
}
