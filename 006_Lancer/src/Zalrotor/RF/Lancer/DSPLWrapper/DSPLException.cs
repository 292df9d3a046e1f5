/*
 * Turns errors raised by the native DSP library into managed exceptions and defines the numeric
 * error codes they carry. Wrap checks whether an incoming exception is a DspLibrary.Error; if it
 * is, Wrap replaces it with a DSPLException whose ErrorCode is the native code cast to
 * DSPLErrorCode. Every exception, converted or not, is then handed to
 * DSPLWrapperException.NewException, and that result is returned. Several enum members are aliases
 * that share one value.
 */
using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// A failure reported by the native DSP library, with its DSPL error code.
    /// </summary>
    public class DSPLException : ApplicationException
    {
        /// <summary>
        /// Public and set only by the constructor, so callers can switch on the code without
        /// parsing the message.
        /// </summary>
        public DSPLErrorCode ErrorCode;

        public DSPLException(DSPLErrorCode errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// The exception a wrapper throws for one raised in the native library: its errors become
        /// a DSPLException, and everything is passed through DSPLWrapperException.NewException.
        /// </summary>
        internal static Exception Wrap(Exception e)
        {
            DspLibrary.Error native = e as DspLibrary.Error;
            if (native != null)
            {
                // The enum cast is unchecked, so a native code with no named member, such as 8009,
                // is still stored as that number and prints as "8009".
                e = new DSPLException((DSPLErrorCode)native.Code, native.Message);
            }
            // Exceptions that are not DspLibrary.Error skip the conversion and reach NewException
            // unchanged.
            return DSPLWrapperException.NewException(e);
        }
    }

    public enum DSPLErrorCode
    {
        DSPLSuccess = 0,
        DSPLAbort = 1,
        DSPLEarlyTermination = 2,
        ErrorInputDataTooShort          = 8007,
        ErrorInputDataTooLong           = 8008,
        ErrorCalSrc						= 8016,
        ErrorCalRFAmp					= 8017,
        ErrorCalHighBandIF				= 8018,
        ErrorNormWBIF					= 8019,
        ErrorNormNBIF					= 8020,
        ErrorNormHighBandCalAmpExceedLimit = 8021,
        /// <summary>
        /// This value follows the 8016 to 8024 sequence.
        /// </summary>
        ErrorNormWBPingPongLargeMismatch = 8022,
        ErrorExternalCorrectionOverallAmpExceedLimit= 8023,
        ErrorExternalCorrectionChannelAmpExceedLimit= 8024,
        ErrorCCDFNotSufficientAcqBW     = 8034,
        ErrorPulseAmbiguousPulseTrain   = 8035,
        // spectrum error codes
        ErrorInputParameters            = 8044, 
        // OBW specific
        ErrorOBWInvalidWindowType       = 8047,
        ErrorOBWInvalidSpectralCombining= 8048,
        ErrorXdBBWLeftRightSearch       = 8049,
        ErrorXdBBWRightLeftSearch       = 8050,
        ErrorSpuriousCarrierDetection   = 8040,
        Error                           = -1,
        /// <summary>
        /// ErrNone, OK and kOk all equal 0, so ToString on a success code may return any of these
        /// names rather than DSPLSuccess.
        /// </summary>
        ErrNone = DSPLSuccess,
        OK = DSPLSuccess,
        kOk = DSPLSuccess,
        EarlyTermination = DSPLEarlyTermination,
        XDB_LEVEL = ErrorXdBBWLeftRightSearch,
        XDB_TOOMANY_CROSSINGS = ErrorXdBBWRightLeftSearch,
        kInvalidCarrierFromSmartToneCarrierFrequency = ErrorSpuriousCarrierDetection,
    }

    /// <summary>
    /// Shares 0, 1, 8007 and 8008 with DSPLErrorCode but is a separate type, so moving a code
    /// between the two needs an explicit cast.
    /// </summary>
    public enum GPDDErrorCode
    {
        DSPLSuccess = 0,
        DSPLAbort = 1,
        ErrorInputDataTooShort          = 8007,
        ErrorInputDataTooLong           = 8008,
        ErrorBurstNotDetected           = 8009,
        ErrorBurstIncomplete            = 8010,
        NO_ERROR = DSPLSuccess,
        BURST_NOT_DETECTED = ErrorBurstNotDetected,
        BURST_NOT_DETECTED_INCOMPLETE_BURST = ErrorBurstIncomplete
    }
}
