/*
 * Flags for what a data-processing step produced. Because of [Flags], values can be ORed. Each
 * base flag is its own power of two (1, 2, 4, 8, 128, 256 and 512), which leaves 16, 32 and 64
 * unused. The aliases only rename these bits, so Done | MoreData equals FullResultsComplete |
 * PartialResultsComplete = 3. ToString of 1 is not guaranteed to give any particular one of its
 * many names.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Flags]
    public enum ProcessDataResult {
        FullResultsComplete = 1,
        PartialResultsComplete = 2,
        NoResults = 4,
        ErrorEncountered = 8,
        NoConsumerWait = 128,
        // Flags that no member above stands for.
        NotAborted = 256,
        DataChanged = 512,
        // Other names that callers use for the flags above.
        OK = FullResultsComplete,
        LastData = FullResultsComplete,
        Ok = FullResultsComplete,
        Success = FullResultsComplete,
        CompleteResults = FullResultsComplete,
        Complete = FullResultsComplete,
        Completed = FullResultsComplete,
        CompleteResultsFinal = FullResultsComplete,
        AnalysisComplete = FullResultsComplete,
        ProcessingComplete = FullResultsComplete,
        MeasCompleted = FullResultsComplete,
        Processed_Completed = FullResultsComplete,
        Done = FullResultsComplete,
        ResultsUpdated = FullResultsComplete,
        ResultsAvailable = FullResultsComplete,
        Measured = FullResultsComplete,
        RecordDone = FullResultsComplete,
        TriggerMeasurement = FullResultsComplete,
        Merged = FullResultsComplete,
        Accepted = FullResultsComplete,
        PartialResults = PartialResultsComplete,
        ResultsPartialUpdate = PartialResultsComplete,
        IncompleteResultsWaitingForMore = PartialResultsComplete,
        Processed_NeedsMoreRecords = PartialResultsComplete,
        MoreData = PartialResultsComplete,
        MoreDataNeeded = PartialResultsComplete,
        AnalysisNotComplete = PartialResultsComplete,
        IncompleteRecord = PartialResultsComplete,
        InProgress = PartialResultsComplete,
        ProcessingContinue = PartialResultsComplete,
        /// <summary>
        /// None is NoResults (4), not 0. A value of 0 has no name here, so None does not mean an
        /// empty flag set.
        /// </summary>
        None = NoResults,
        NotProcessed = NoResults,
        NotAvailable = NoResults,
        SpectrumNotUpdated = NoResults,
        Duplicate = NoResults,
        /// <summary>
        /// Aborted and Abort share the value 4 with NoResults, while NotAborted is the separate 256
        /// bit. A value can therefore carry both.
        /// </summary>
        Aborted = NoResults,
        Abort = NoResults,
        MultiBehavior = NoResults,
        Error = ErrorEncountered,
        ProcessError = ErrorEncountered,
        AcquisitionError = ErrorEncountered,
        Failed = ErrorEncountered,
        DataError = ErrorEncountered,
        Invalid = ErrorEncountered,
        InvalidData = ErrorEncountered,
        ProcessingError = ErrorEncountered,
        /// <summary>
        /// WaitForConsumers is another name for the 128 bit, NoConsumerWait.
        /// </summary>
        WaitForConsumers = NoConsumerWait,

        DataChangedReplace = DataChanged,
        DataChangedTraceResync = DataChanged,
        FormatChange = DataChanged,
    }
}
