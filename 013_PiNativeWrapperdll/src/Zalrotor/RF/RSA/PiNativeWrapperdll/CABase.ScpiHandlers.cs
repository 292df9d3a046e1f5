/*
 * Carries SCPI commands between the native parser's data structures and the analyzer's managed
 * objects. Input DTOs are read by index from the input list, the system, selected analysis,
 * markers or Lancer parameters are looked up, and results are written back as newly allocated DTOs
 * on the output list. Every handler shares one ParseStatusSrun: lookups and checks set an error on
 * it and return null or false, and later steps test that result, so a failure stops the chain
 * without an exception. A command is completed only when CheckCRLF finds the status still OK, so
 * handlers call it last, after their output was added. Window and file operations run through
 * ClientInvoke or wait on analysis chain changes with a time limit.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    /// <summary>The SCPI data transfer, error and marker/spectrum handlers of CABase.</summary>
    public partial class CABase
    {
        #region Error handling

        /// <summary>Reports an exception thrown by a SCPI handler as an execution error of the command.</summary>
        /// <param name="status">Parse status of the command</param>
        /// <param name="ex">The exception</param>
        public unsafe void HandleException(ParseStatusSrun* status, Exception ex)
        {
            // The message is traced before it becomes the command's error, so it also shows in the
            // command trace; the exception is not rethrown, so the caller goes on with an error
            // status instead.
            TraceCommand("CABase.HandleException: " + ex.Message);
            SetParseStatusError(status, ErrorCodeSrun.ExecutionError, ex.Message);
        }

        /// <summary>Puts a PI error on the SCPI error/event queue</summary>
        /// <param name="info">Error information</param>
        /// <param name="messageView">Measurement view the error belongs to, or null</param>
        public unsafe void AddErrorToEventQueue(PIErrorInformation info, string messageView)
        {
            // Each managed string is converted to a native AnsiString first, and all three are
            // freed in the finally block, so they are released even when ReportErrorText throws;
            // the pointers passed to it are freed right after that call returns.
            AnsiString description;
            AnsiString secondary;
            AnsiString view;
            Module1.AnsiStringFromString(&description, info.Description);
            Module1.AnsiStringFromString(&secondary, info.SecondaryDescription);
            Module1.AnsiStringFromString(&view, messageView);
            try
            {
                Module1.ReportErrorText(info.ProgrammaticNumber, Module1.AnsiStringToPointer(&description),
                    Module1.AnsiStringToPointer(&secondary), Module1.AnsiStringToPointer(&view));
            }
            finally
            {
                Module1.FreeAnsiString(&description);
                Module1.FreeAnsiString(&secondary);
                Module1.FreeAnsiString(&view);
            }
        }

        /// <summary>Marks the command failed with the given SCPI error and message</summary>
        public unsafe void SetParseStatusError(ParseStatusSrun* status, ErrorCodeSrun code, string message)
        {
            // Same convert, call, free order as AddErrorToEventQueue: the native copy of the
            // message is freed as soon as SetParseStatusError returns.
            AnsiString text;
            Module1.AnsiStringFromString(&text, message);
            try
            {
                Module1.SetParseStatusError(status, code, Module1.AnsiStringToPointer(&text), null);
            }
            finally
            {
                Module1.FreeAnsiString(&text);
            }
        }

        /// <summary>Completes the command's operation when it ended without error</summary>
        /// <param name="status">Parse status</param>
        public unsafe void CheckCRLF(ParseStatusSrun* status)
        {
            // Any nonzero BoolSrun counts as OK. Once an earlier step has set an error, nothing is
            // completed here, which is why handlers can end with CheckCRLF whatever happened
            // before.
            if (Module1.IsParseStatusOk(status) != BoolSrun.False)
            {
                Module1.CompleteOperation(status);
            }
        }

        /// <summary>Turns the result of setting a parameter into the command's status</summary>
        /// <param name="result">Result of the set</param>
        /// <param name="status">Parse status</param>
        public unsafe void ParameterSetResultHandler(SetVal result, ParseStatusSrun* status)
        {
            // Only two SetVal outcomes become SCPI errors: NotSet is reported as data out of range
            // and NoChangeDisabled as an execution error. Every other value falls to the default
            // and completes the command if the status is still OK.
            switch (result)
            {
                case SetVal.NotSet:
                    SetParseStatusError(status, ErrorCodeSrun.DataOutOfRange, "Data out of range");
                    break;
                case SetVal.NoChangeDisabled:
                    SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "Setting is disabled");
                    break;
                default:
                    CheckCRLF(status);
                    break;
            }
        }

        /// <summary>Checks that the numeric suffix of a header keyword is within min and max</summary>
        public unsafe void VerifyHeader(int keyWord, uint min, uint max, HeaderSrun* header, ParseStatusSrun* status)
        {
            // The suffix of keyword number keyWord is checked inclusively and unsigned: with min 1
            // and max 4, suffixes 1 to 4 pass while 0 or 5 set HeaderSuffixOutOfRange. Passing
            // leaves the status untouched and does not complete the command.
            uint value = Module1.GetKeywordValue(Module1.GetKeyword(header, keyWord));
            if (value < min || value > max)
            {
                SetParseStatusError(status, ErrorCodeSrun.HeaderSuffixOutOfRange, "Header suffix out of range");
            }
        }

        #endregion
        #region System and analysis access with error status

        /// <summary>Gets the system; sets an execution error when there is none</summary>
        public unsafe IRSASystem GetSystem(ParseStatusSrun* status)
        {
            // A null system becomes an error on the status, but the null is still returned, so
            // callers must test it before use.
            IRSASystem pSystem = GetSystem();
            if (pSystem == null)
            {
                SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "Server not running");
            }
            return pSystem;
        }

        /// <summary>Gets the selected analysis; sets an execution error when there is none</summary>
        public unsafe IAnalysis GetSelectedAnalysis(ParseStatusSrun* status)
        {
            IAnalysis pAnalysis = null;
            // The system is checked first, so with no system the error is "Server not running" and
            // the analysis lookup is skipped; at most one error is set either way.
            if (GetSystem(status) != null)
            {
                pAnalysis = GetSelectedAnalysis();
                if (pAnalysis == null)
                {
                    SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "No analysis window");
                }
            }
            return pAnalysis;
        }

        #endregion
        #region Output helper functions

        /// <summary>Adds a response DTO to the output list</summary>
        /// <returns>True if the command has no error</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool AddOutputDto(DTO* dto, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            // AddDto reports failure through the status rather than a return value, so the status
            // is read back right after it; handlers use this result to decide whether to call
            // CheckCRLF.
            Module1.AddDto(outputlist, dto, status);
            return Module1.IsParseStatusOk(status) != BoolSrun.False;
        }

        /// <summary>Outputs a real number</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool OutputDouble(double value, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            // The DTO is allocated with PInvoke.alloc and handed to the output list, with no free
            // here. NR3 is the IEEE 488.2 exponential form for real numbers.
            NrfDTO* dto = (NrfDTO*)PInvoke.alloc((uint)sizeof(NrfDTO));
            Module1.ConstructNrfDTO(dto, value, NumericOutputTypesSrun.NR3);
            return AddOutputDto((DTO*)dto, status, outputlist);
        }

        /// <summary>Outputs an integer</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool OutputInteger(int value, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            NrfDTO* dto = (NrfDTO*)PInvoke.alloc((uint)sizeof(NrfDTO));
            // NR1 is the IEEE 488.2 integer form, so the value is output with no decimal point or
            // exponent.
            Module1.ConstructNrfDTO(dto, value, NumericOutputTypesSrun.NR1);
            return AddOutputDto((DTO*)dto, status, outputlist);
        }

        /// <summary>Outputs a boolean</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool OutputBool([MarshalAs(UnmanagedType.U1)] bool value, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            BoolDTO* dto = (BoolDTO*)PInvoke.alloc((uint)sizeof(BoolDTO));
            // The managed bool is mapped to the two BoolSrun values explicitly rather than cast.
            Module1.ConstructBoolDTO(dto, value ? BoolSrun.True : BoolSrun.False);
            return AddOutputDto((DTO*)dto, status, outputlist);
        }

        /// <summary>Outputs a quoted string; nothing is output for null</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool OutputString(string value, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            // Null outputs nothing and returns false without setting an error, so callers that
            // gate CheckCRLF on the result leave the command incomplete.
            if (value == null)
            {
                return false;
            }
            AnsiString text;
            Module1.AnsiStringFromString(&text, value);
            try
            {
                StringBufDTO* dto = (StringBufDTO*)PInvoke.alloc((uint)sizeof(StringBufDTO));
                // The DTO is built and added to the list while the AnsiString is still alive; the
                // finally block frees it only after AddOutputDto has returned.
                Module1.ConstructStringBufDTO(dto, Module1.AnsiStringToPointer(&text), value.Length, BoolSrun.True, BoolSrun.True);
                return AddOutputDto((DTO*)dto, status, outputlist);
            }
            finally
            {
                Module1.FreeAnsiString(&text);
            }
        }

        /// <summary>Outputs a SCPI keyword (character data); nothing is output for null</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool OutputEnumDto(string scpiString, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            // Null is handled as in OutputString: false, no DTO and no error. Only the keyword
            // text is given to ConstructEnumDTO; its first argument is null.
            if (scpiString == null)
            {
                return false;
            }
            AnsiString text;
            Module1.AnsiStringFromString(&text, scpiString);
            try
            {
                EnumDTO* dto = (EnumDTO*)PInvoke.alloc((uint)sizeof(EnumDTO));
                Module1.ConstructEnumDTO(dto, null, Module1.AnsiStringToPointer(&text));
                return AddOutputDto((DTO*)dto, status, outputlist);
            }
            finally
            {
                Module1.FreeAnsiString(&text);
            }
        }

        /// <summary>Outputs a definite-length block of bytes; the block is copied</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool OutputBlock(sbyte* buffer, int length, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            BlockDTO* dto = (BlockDTO*)PInvoke.alloc((uint)sizeof(BlockDTO));
            // The definite block format is set after construction and before the DTO joins the
            // output list.
            Module1.ConstructBlockDTO(dto, buffer, length, BoolSrun.True, BoolSrun.False);
            Module1.SetBlockFormat(dto, BlockFormatSrun.Definite);
            return AddOutputDto((DTO*)dto, status, outputlist);
        }

        #endregion
        #region Input helper functions

        /// <summary>Reads the input at index as a double</summary>
        public unsafe double InputDouble(DTOListSrun* inputlist, int index)
        {
            // No type check is made: the entry at index is read as an NrfDTO and its f_24 field
            // returned, so the command's parameter definition must put a numeric value at that
            // index.
            NrfDTO* dto = (NrfDTO*)Module1.GetDtoAt(inputlist, index);
            return dto->f_24;
        }

        /// <summary>Reads the input at index as an integer</summary>
        public unsafe int InputInteger(DTOListSrun* inputlist, int index)
        {
            // Math.Round uses banker's rounding by default: 2.5 becomes 2, 3.5 becomes 4 and 2.6
            // becomes 3.
            return (int)Math.Round(InputDouble(inputlist, index));
        }

        /// <summary>Reads the input at index as an enum keyword, into the scratch buffer</summary>
        public unsafe sbyte* InputEnum(DTOListSrun* inputlist, int index)
        {
            EnumDTO* dto = (EnumDTO*)Module1.GetDtoAt(inputlist, index);
            // The keyword is fetched through the shared m_buffer of m_bufferSize bytes, so the
            // returned pointer is reused by the next InputEnum; callers copy it with new string
            // before reading another enum.
            return Module1.GetEnumText(dto, m_buffer, m_bufferSize);
        }

        /// <summary>Reads the input at index as a string</summary>
        public unsafe sbyte* InputString(DTOListSrun* inputlist, int index)
        {
            int size = 0;
            StringBufDTO* dto = (StringBufDTO*)Module1.GetDtoAt(inputlist, index);
            // GetStringBuffer also fills size, but only the pointer is returned; the text comes
            // from the DTO, not from m_buffer.
            return Module1.GetStringBuffer(dto, &size);
        }

        /// <summary>Reads the input at index as a boolean</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool InputBool(DTOListSrun* inputlist, int index)
        {
            BoolDTO* dto = (BoolDTO*)Module1.GetDtoAt(inputlist, index);
            // Any nonzero BoolSrun becomes true.
            return Module1.GetBoolValue(dto) != BoolSrun.False;
        }

        /// <summary>Reads the input at index as up to bufSize integers</summary>
        public unsafe void InputIntegerArray(DTOListSrun* inputlist, int* buffer, int bufSize, int* arraySize, int index)
        {
            NrfArrayDTO* dto = (NrfArrayDTO*)Module1.GetDtoAt(inputlist, index);
            // At most bufSize values are copied and the rest dropped without error: 10 values into
            // a buffer of 4 give the first four and *arraySize 4. Each float is rounded as in
            // InputInteger, so 1.5 becomes 2 and 0.5 becomes 0.
            int count = Math.Min(Module1.GetNrfArrayCount(dto), bufSize);
            float* data = Module1.GetNrfArrayData(dto);
            for (int i = 0; i < count; i++)
            {
                buffer[i] = (int)Math.Round(data[i]);
            }
            *arraySize = count;
        }

        /// <summary>Reads the input at index as a block of up to bufSize bytes</summary>
        public unsafe void InputBlock(DTOListSrun* inputlist, sbyte* buffer, int bufSize, int* arraySize, int index)
        {
            int size = 0;
            int length = 0;
            BlockDTO* dto = (BlockDTO*)Module1.GetDtoAt(inputlist, index);
            // GetBlockBuffer fills both size and length; the copy uses length clamped to bufSize,
            // so a 300 byte block into a 256 byte buffer copies 256 bytes and sets *arraySize to
            // 256.
            sbyte* data = Module1.GetBlockBuffer(dto, &size, &length);
            int count = Math.Min(length, bufSize);
            for (int i = 0; i < count; i++)
            {
                buffer[i] = data[i];
            }
            *arraySize = count;
        }

        /// <summary>Sets an enum parameter from its SCPI keyword</summary>
        public unsafe void SetEnumParameter(IEnumParameterBase parameter, string value, EnumMappings mapping, ParseStatusSrun* status)
        {
            // value is the SCPI keyword and the map returns the matching enum text, or null when
            // the keyword is not in it; then the parameter is left unchanged and
            // IllegalParameterValue is set.
            string enumString = mapping.Map.GetItem(value);
            if (enumString == null)
            {
                SetParseStatusError(status, ErrorCodeSrun.IllegalParameterValue, "Illegal parameter value");
                return;
            }
            TraceCommand("GPIBCMD: " + parameter.LongName + "->" + enumString);
            // The result of the set decides the status through ParameterSetResultHandler, so out
            // of range and disabled settings are reported there.
            ParameterSetResultHandler(parameter.SetValueString(enumString), status);
        }

        #endregion
        #region Marker functions

        /// <summary>Gets the markers of the selected analysis</summary>
        public unsafe IMarkers GetMarkers(ParseStatusSrun* status)
        {
            IAnalysisParameters pParams = GetSelectedAnalysisParameters(status);
            // A null parameters object means an error is already on the status, so null is
            // returned without a second error.
            return (pParams != null) ? pParams.Markers : null;
        }

        /// <summary>Gets a marker of the selected analysis by index; an index out of range is a header suffix error</summary>
        public unsafe IMarkerParameter GetMarkerParameter(ParseStatusSrun* status, int index)
        {
            IMarkers pMarkers = GetMarkers(status);
            if (pMarkers == null)
            {
                return null;
            }
            // Indexes are zero-based against pMarkers.Count: with four markers 0 to 3 are valid,
            // and 4 or a negative index is a header suffix error.
            if (index < 0 || index >= pMarkers.Count)
            {
                SetParseStatusError(status, ErrorCodeSrun.HeaderSuffixOutOfRange, "Header suffix out of range");
                return null;
            }
            return pMarkers.GetMarker(index);
        }

        /// <summary>Enables the next marker</summary>
        public unsafe void MarkerAdd(ParseStatusSrun* status)
        {
            IMarkers pMarkers = GetMarkers(status);
            if (pMarkers != null)
            {
                // The marker change and completion happen only when the markers were found;
                // otherwise the status already holds the lookup error.
                pMarkers.EnableNextMarker();
                CheckCRLF(status);
            }
        }

        /// <summary>Disables the last enabled marker</summary>
        public unsafe void MarkerDelete(ParseStatusSrun* status)
        {
            IMarkers pMarkers = GetMarkers(status);
            if (pMarkers != null)
            {
                pMarkers.DisableLastMarker();
                CheckCRLF(status);
            }
        }

        /// <summary>Sets the marker mode (absolute or delta)</summary>
        public unsafe void SetMarkerMode(sbyte* value, ParseStatusSrun* status)
        {
            IMarkers pMarkers = GetMarkers(status);
            if (pMarkers != null)
            {
                // The native keyword is copied to a managed string before mapping; MapMarkerMode
                // turns it into the enum text of the Mode parameter.
                SetEnumParameter(pMarkers.Mode, new string(value), MapMarkerMode, status);
            }
        }

        /// <summary>Sets a numeric parameter of the markers from the first input</summary>
        private unsafe void SetMarkersNumeric(Func<IMarkers, INumericParameter> which, DTOListSrun* inputlist, ParseStatusSrun* status)
        {
            // The input is read before the markers are looked up, so it is consumed whatever the
            // lookup finds; which picks the parameter from the markers, so one body serves every
            // numeric marker setting.
            double value = InputDouble(inputlist);
            IMarkers pMarkers = GetMarkers(status);
            if (pMarkers != null)
            {
                SetNumericParameter(which(pMarkers), value, status);
            }
        }

        /// <summary>Outputs a numeric parameter of the markers</summary>
        private unsafe void QueryMarkersNumeric(Func<IMarkers, INumericParameter> which, DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            IMarkers pMarkers = GetMarkers(status);
            if (pMarkers != null)
            {
                // Output and completion are left to OutputNumericParameter.
                OutputNumericParameter(which(pMarkers), status, outputlist);
            }
        }

        public unsafe void SetPeakThreshold(DTOListSrun* inputlist, ParseStatusSrun* status)
        {
            // Each set/query pair below passes a lambda that picks one numeric parameter of the
            // markers: the peak threshold and excursion, then the DPx parameters for the signal
            // density commands.
            SetMarkersNumeric(m => m.PeakThreshold, inputlist, status);
        }

        public unsafe void QueryPeakThreshold(DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            QueryMarkersNumeric(m => m.PeakThreshold, outputlist, status);
        }

        public unsafe void SetPeakExcursion(DTOListSrun* inputlist, ParseStatusSrun* status)
        {
            SetMarkersNumeric(m => m.PeakExcursion, inputlist, status);
        }

        public unsafe void QueryPeakExcursion(DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            QueryMarkersNumeric(m => m.PeakExcursion, outputlist, status);
        }

        public unsafe void SetMarkerSignalDensityThreshold(DTOListSrun* inputlist, ParseStatusSrun* status)
        {
            SetMarkersNumeric(m => m.DPxThreshold, inputlist, status);
        }

        public unsafe void QryMarkerSignalDensityThreshold(DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            QueryMarkersNumeric(m => m.DPxThreshold, outputlist, status);
        }

        public unsafe void SetMarkerSignalDensityExcursion(DTOListSrun* inputlist, ParseStatusSrun* status)
        {
            SetMarkersNumeric(m => m.DPxExcursion, inputlist, status);
        }

        public unsafe void QryMarkerSignalDensityExcursion(DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            QueryMarkersNumeric(m => m.DPxExcursion, outputlist, status);
        }

        public unsafe void SetMarkerSignalDensitySmoothing(DTOListSrun* inputlist, ParseStatusSrun* status)
        {
            SetMarkersNumeric(m => m.DPxSmoothing, inputlist, status);
        }

        public unsafe void QryMarkerSignalDensitySmoothing(DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            QueryMarkersNumeric(m => m.DPxSmoothing, outputlist, status);
        }

        /// <summary>Connects a marker of a measurement to the trace named by the first input</summary>
        public unsafe void SetMarkerTrace(string measurementId, int whichMarker, EnumMappings mapping, DTOListSrun* inputlist, ParseStatusSrun* status)
        {
            // The keyword is read into the shared buffer first and copied with new string only
            // after GetMeasurementMarkerParameter, so no enum may be read between those steps.
            sbyte* value = InputEnum(inputlist);
            IMeasurementMarkerParameter pMeasMarker = GetMeasurementMarkerParameter(status, whichMarker, measurementId);
            if (pMeasMarker != null)
            {
                string traceName = mapping.Map.GetItem(new string(value));
                if (traceName == null)
                {
                    SetParseStatusError(status, ErrorCodeSrun.IllegalParameterValue, "Illegal parameter value");
                    return;
                }
                // The mapped name must spell a TraceSelection member exactly: Enum.Parse is
                // case-sensitive in this form and throws ArgumentException for other text. The
                // connection is assigned directly, so no SetVal result is checked.
                pMeasMarker.TraceConnection = (TraceSelection)Enum.Parse(typeof(TraceSelection), traceName);
                CheckCRLF(status);
            }
        }

        /// <summary>Outputs the trace a marker of a measurement is connected to</summary>
        public unsafe void QueryMarkerTrace(string measurementId, int whichMarker, EnumMappings mapping, DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            IMeasurementMarkerParameter pMeasMarker = GetMeasurementMarkerParameter(status, whichMarker, measurementId);
            if (pMeasMarker != null)
            {
                // OutputEnum gets the mapping to turn the connection back into a keyword;
                // completion depends on that output succeeding.
                if (OutputEnum(pMeasMarker.TraceConnection, mapping, status, outputlist))
                {
                    CheckCRLF(status);
                }
            }
        }

        /// <summary>Moves a marker of a measurement by a peak search</summary>
        public unsafe void SetMarkerX(SearchMode mode, string measurementId, int whichMarker, ParseStatusSrun* status)
        {
            IMeasurementMarkerParameter pMeasMarker = GetMeasurementMarkerParameter(status, whichMarker, measurementId);
            if (pMeasMarker != null)
            {
                // Only a search mode is given, so the marker is moved by the search; the SetVal
                // result becomes the status.
                ParameterSetResultHandler(pMeasMarker.SetXValues(mode), status);
            }
        }

        /// <summary>Moves a marker of a measurement to x in the given domain</summary>
        public unsafe void SetMarkerX(double x, string measurementId, IXDomainDescription xDomain, int whichMarker, ParseStatusSrun* status)
        {
            IMeasurementMarkerParameter pMeasMarker = GetMeasurementMarkerParameter(status, whichMarker, measurementId);
            if (pMeasMarker != null)
            {
                // SearchMode.None with an explicit MarkerXValue places the marker at x in xDomain
                // instead of searching.
                ParameterSetResultHandler(pMeasMarker.SetXValues(SearchMode.None, new MarkerXValue(xDomain, x)), status);
            }
        }

        /// <summary>Outputs the X (in xDomain) or the Y value of a marker of a measurement, or their delta to the reference marker</summary>
        public unsafe void QueryMarker(WaveformPointProperty which, string measurementId, IXDomainDescription xDomain, int whichMarker,
            DTOListSrun* outputlist, ParseStatusSrun* status, [MarshalAs(UnmanagedType.U1)] bool delta)
        {
            double value;
            IMeasurementMarkerParameter pMeasMarker = GetMeasurementMarkerParameter(status, whichMarker, measurementId);
            if (pMeasMarker != null)
            {
                if (which == WaveformPointProperty.X)
                {
                    // X values are kept per domain, so the indexer picks the one for xDomain;
                    // delta selects the distance to the reference marker instead of the absolute
                    // value, for X and Y alike.
                    IMeasurementMarkerXDomain x = pMeasMarker.X[xDomain];
                    value = delta ? x.DeltaXValue : x.XValue;
                }
                else
                {
                    value = delta ? pMeasMarker.DeltaYValue : pMeasMarker.YValue;
                }
                if (OutputDouble(value, status, outputlist))
                {
                    CheckCRLF(status);
                }
            }
        }

        /// <summary>Outputs how many results per second the selected analysis produces, counted over one second</summary>
        public unsafe void UpdateRatio([MarshalAs(UnmanagedType.U1)] bool dpsa, ParseStatusSrun* status, DTOListSrun* outputList)
        {
            IAnalysisParameters pParams = GetSelectedAnalysisParameters(status);
            if (pParams == null)
            {
                return;
            }
            IResultsCollectionParameter[] results = pParams.ResultsConsumedParameters;
            IsdbNotifyHelper helper = new IsdbNotifyHelper();
            EventHandler handler = new EventHandler(this.OnResultsCompleteForUpdateRatio);
            // The counter is cleared and the start time taken just before subscribing, so the
            // value read after the wait covers only this call.
            m_numOfMessages = 0;
            DateTime then = DateTime.Now;
            try
            {
                for (int i = 0; i < results.Length; i++)
                {
                    // Only a collection whose producer is available is subscribed to; when none
                    // is, nothing is subscribed and the counter stays at zero.
                    if (results[i].ProducerAvailable)
                    {
                        helper.Add((IDisposed2)results[i], "CompleteResultsConsumed", handler, false);
                        // One result collection is counted: the measurement's update.
                        break;
                    }
                }
                // The loop spins until DoEventsTimeout(then, 1000) returns true; the subscription
                // stays open for that whole time.
                while (!DoEventsTimeout(then, 1000))
                {
                }
            }
            finally
            {
                // RemoveAll and Dispose run in finally, so the handler is detached even when the
                // wait throws.
                helper.RemoveAll();
                ((IDisposable)helper).Dispose();
            }
            // The measured elapsed time is used, not exactly one second: 25 messages over 1.25 s
            // give 20 per second.
            double seconds = DateTime.Now.Subtract(then).TotalSeconds;
            if (OutputDouble(m_numOfMessages / seconds, status, outputList))
            {
                CheckCRLF(status);
            }
        }

        #endregion
        #region Spectrum time and measurement frequency

        public unsafe void SetMeasurementFrequency(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            // The Lancer handlers below share one order: read the input, fetch the Lancer
            // parameters of the selected analysis, then set or output one parameter of them; a
            // null lookup already carries its error, so they just return.
            double value = InputDouble(inputlist);
            ILancerAnalysisParameters pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                SetNumericParameter(pLParams.MeasurementFrequency, value, status);
            }
        }

        public unsafe void SetSpectrumTimeMode(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            sbyte* value = InputEnum(inputlist);
            ILancerAnalysisParameters pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                // MapSpectrumTime converts between SCPI keywords and the SpectrumMode enum text
                // for both the set and the query.
                SetEnumParameter(pLParams.AnalysisTiming.SpectrumMode, new string(value), MapSpectrumTime, status);
            }
        }

        public unsafe void QuerySpectrumTimeMode(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                OutputEnumParameter(pLParams.AnalysisTiming.SpectrumMode, MapSpectrumTime, status, outputlist);
            }
        }

        public unsafe void SetSpectrumStart(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            double value = InputDouble(inputlist);
            ILancerAnalysisParameters pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                // SpectrumOffset is the parameter behind the spectrum start commands.
                SetNumericParameter(pLParams.AnalysisTiming.SpectrumOffset, value, status);
            }
        }

        public unsafe void QuerySpectrumStart(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                OutputNumericParameter(pLParams.AnalysisTiming.SpectrumOffset, status, outputlist);
            }
        }

        public unsafe void SetSpectrumLength(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            double value = InputDouble(inputlist);
            ILancerAnalysisParameters pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                // Set and query work on the requested length; QuerySpectrumLengthActual reads
                // SpectrumLengthActual instead.
                SetNumericParameter(pLParams.AnalysisTiming.SpectrumLengthRequested, value, status);
            }
        }

        public unsafe void QuerySpectrumLength(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                OutputNumericParameter(pLParams.AnalysisTiming.SpectrumLengthRequested, status, outputlist);
            }
        }

        public unsafe void SetAutoSpectrumLength(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            bool value = InputBool(inputlist);
            ILancerAnalysisParameters pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                // The boolean switches the auto state of the requested length; no length value is
                // set here.
                SetNumericParameterAuto(pLParams.AnalysisTiming.SpectrumLengthRequested, value, status);
            }
        }

        public unsafe void QueryAutoSpectrumLength(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                OutputNumericParameterAuto(pLParams.AnalysisTiming.SpectrumLengthRequested, status, outputlist);
            }
        }

        public unsafe void QuerySpectrumLengthActual(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                OutputNumericParameter(pLParams.AnalysisTiming.SpectrumLengthActual, status, outputlist);
            }
        }

        /// <summary>Outputs the SCPI name of the measurement that the selected analysis optimizes its
        /// acquisition for: its primary measurement view</summary>
        public unsafe void OptimizeMeasWindowQuery(DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            IAnalysisChainParameter pChain = GetSelectedAnalysisChain(status);
            if (pChain != null)
            {
                // The primary measurement view is looked up in reverse, from value to SCPI key; a
                // null key outputs nothing and leaves the command incomplete.
                string scpiName = MapMeasurements.Map.GetKey(pChain.PrimaryMeasurementView, true);
                if (OutputEnumDto(scpiName, status, outputlist))
                {
                    CheckCRLF(status);
                }
            }
        }

        #endregion
        #region Save, recall and export

        /// <summary>Reports the error text a save/recall delegate returned; completes the command otherwise</summary>
        private unsafe void SaveRecallResult(object errString, ParseStatusSrun* status)
        {
            // ClientInvoke returns what the delegate returned: null on success, error text
            // otherwise, which is cast to string for the error.
            if (errString != null)
            {
                SetParseStatusError(status, ErrorCodeSrun.ExecutionError, (string)errString);
            }
            else
            {
                CheckCRLF(status);
            }
        }

        /// <summary>Saves a subset of the setup (or a trace) to a file, on the client thread</summary>
        public unsafe void Save(string fileName, SaveSubset what, ParseStatusSrun* status)
        {
            // The file is tested for writability on this thread before ClientInvoke runs
            // SaveInternal with fileName and what.
            if (GetFileName(null, fileName, status, SaveAction.SaveSetup, true) != null)
            {
                SaveRecallResult(ClientInvoke(new SaveRestoreDelegate(this.SaveInternal), new object[] { fileName, what }), status);
            }
        }

        /// <summary>Recalls a subset of the setup (or a trace) from a file, on the client thread</summary>
        public unsafe void Recall(string fileName, SaveSubset what, ParseStatusSrun* status)
        {
            // checkWritable is false, so the name is only checked for being present and the file
            // is not opened here.
            if (GetFileName(null, fileName, status, SaveAction.SaveSetup, false) != null)
            {
                SaveRecallResult(ClientInvoke(new SaveRestoreDelegate(this.RestoreInternal), new object[] { fileName, what }), status);
            }
        }

        /// <summary>Saves the acquisition data, with or without the setup, on the client thread</summary>
        public unsafe void SaveData(string fileName, [MarshalAs(UnmanagedType.U1)] bool includeSetup, DataFormat format, ParseStatusSrun* status)
        {
            // Only DataFormat.Export selects the export save action; every other format uses
            // SaveAcquisitionData.
            SaveAction action = (format == DataFormat.Export) ? SaveAction.SaveAcquisitionDataExport : SaveAction.SaveAcquisitionData;
            if (GetFileName(null, fileName, status, action, true) != null)
            {
                SaveRecallResult(ClientInvoke(new SaveRestoreDataDelegate(this.SaveDataInternal),
                    new object[] { fileName, includeSetup, format }), status);
            }
        }

        /// <summary>Recalls acquisition data with its setup from a data file, on the client thread</summary>
        public unsafe void RecallData(string fileName, ParseStatusSrun* status)
        {
            // The extension check comes first, so a wrong file type fails before any file access.
            // The data is always recalled with its setup, in DataFormat.Internal.
            if (!AppGlobals.RecallDataFileExtensionIsTIQ(fileName))
            {
                SetParseStatusError(status, ErrorCodeSrun.IllegalParameterValue, "Not an acquisition data file");
                return;
            }
            if (GetFileName(null, fileName, status, SaveAction.SaveAcquisitionData, false) != null)
            {
                SaveRecallResult(ClientInvoke(new SaveRestoreDataDelegate(this.RestoreDataInternal),
                    new object[] { fileName, true, DataFormat.Internal }), status);
            }
        }

        /// <summary>Exports the settings or the results of the selected analysis, in the format the file extension names</summary>
        public unsafe void Export(string fileName, SaveSubset what, ParseStatusSrun* status)
        {
            // Only SelectedResults exports results; every other subset exports the setup. The
            // extension compare is case-insensitive: "a.TXT" gives TXT, while "a.csv", "a.dat" or
            // no extension give CSV.
            SaveAction action = (what == SaveSubset.SelectedResults) ? SaveAction.ExportResults : SaveAction.ExportSetup;
            // The exporter writes CSV or TXT only; nothing reads DetermineFromFileExtension.
            ExportFormat format = (string.Compare(Path.GetExtension(fileName), ".txt", true) == 0) ? ExportFormat.TXT : ExportFormat.CSV;
            if (GetFileName(null, fileName, status, action, true) != null)
            {
                SaveRecallResult(ClientInvoke(new ExportDelegate(this.ExportInternal),
                    new object[] { fileName, what, format }), status);
            }
        }

        #endregion
        #region Window functions

        /// <summary>Makes the analysis of the given type and index the selected and active one</summary>
        /// <returns>The analysis, or null (with an error status) when there is none</returns>
        public unsafe IAnalysis SetSelectedAnalysis(ParseStatusSrun* status, string analysisType, int index)
        {
            IAnalysis pAnalysis = null;
            IRSASystem pSystem = GetSystem(status);
            if (pSystem != null)
            {
                // The analysis is found by type and index; a miss is a header suffix error because
                // the index comes from the header.
                pAnalysis = pSystem.Analyses.GetAnalysisInstance(analysisType, index);
                if (pAnalysis == null)
                {
                    SetParseStatusError(status, ErrorCodeSrun.HeaderSuffixOutOfRange, "No such analysis window");
                }
                else
                {
                    // The analysis is made active in the chains and also stored in
                    // m_pSelectedAnalysis, so the system and this object agree on the selection.
                    pSystem.AnalysisChains.SetActiveAnalysis(pAnalysis.ID);
                    m_pSelectedAnalysis = pAnalysis;
                }
            }
            return pAnalysis;
        }

        /// <summary>Makes an open measurement view of the selected analysis its primary view</summary>
        public unsafe void SelectMeasWindowHelper(string measurementViewId, ParseStatusSrun* status)
        {
            IAnalysisChainParameter pChain = GetSelectedAnalysisChain(status);
            if (pChain != null)
            {
                // Only a measurement already open in the chain can become primary; the change runs
                // on the client thread through ClientInvoke, with pChain, the view id and false.
                if (!IsMeasurementOpen(pChain, measurementViewId))
                {
                    SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "Measurement not open");
                    return;
                }
                ClientInvoke(new WaitDelegate(this.WaitForPrimaryMeasurementChangedInternal),
                    new object[] { pChain, measurementViewId, false });
            }
        }

        /// <summary>Checks the file name of a save and, if asked, that the file can be written</summary>
        /// <returns>The file name, or null (with an error status) when it cannot be used</returns>
        public unsafe string GetFileName(string measurementId, string fileName, ParseStatusSrun* status, SaveAction action,
            [MarshalAs(UnmanagedType.U1)] bool checkWritable)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                SetParseStatusError(status, ErrorCodeSrun.IllegalParameterValue, "File name missing");
                return null;
            }
            if (checkWritable)
            {
                try
                {
                    // Opening with OpenOrCreate and write access tests that the path can be
                    // written: an absent file is created empty and an existing one is not
                    // truncated. The exception's message becomes the execution error.
                    using (FileStream stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                    }
                }
                catch (Exception e)
                {
                    SetParseStatusError(status, ErrorCodeSrun.ExecutionError, e.Message);
                    return null;
                }
            }
            return fileName;
        }

        /// <summary>Opens an analysis window of the given type, as a new window or in place of the selected one</summary>
        public unsafe void DisplayNewOrReplaceWindow(string analysisType, string sourceType, ParseStatusSrun* status,
            [MarshalAs(UnmanagedType.U1)] bool newWindow)
        {
            IRSASystem pSystem = GetSystem(status);
            if (pSystem == null)
            {
                return;
            }
            // sourceType is optional: null skips the source check and the search, and the chain is
            // requested with a null source.
            if (!IsAnalysisTypeAvailable(analysisType) || (sourceType != null && !IsSourceTypeAvailable(sourceType)))
            {
                SetParseStatusError(status, ErrorCodeSrun.IllegalParameterValue, "Illegal parameter value");
                return;
            }
            AcquisitionSourceInformation source = null;
            if (sourceType != null)
            {
                // The loop has no break, so the last source whose type matches wins; the as cast
                // gives null when it is not an AcquisitionSourceInformation. String.Compare in
                // this form is case-sensitive.
                foreach (IAcquisitionSourceInformation available in pSystem.Sources.AvailableSources)
                {
                    if (0 == String.Compare(sourceType, available.SourceType))
                    {
                        source = available as AcquisitionSourceInformation;
                    }
                }
            }
            IAnalysis selected = GetSelectedAnalysis();
            // The identifier is created before the request so that the same id can be activated
            // and looked up once the change is done.
            Identifier newId = Identifier.NewIdentifier();
            // With no selected analysis there is nothing to replace, so a new window is added even
            // when newWindow is false.
            if (newWindow || selected == null)
            {
                pSystem.AnalysisChains.RequestAddAnalysisChain(newId, analysisType, null, source);
            }
            else
            {
                pSystem.AnalysisChains.RequestReplaceAnalysisChain(selected.ID, newId, analysisType, null, source);
            }
            // 60 * 1000 gives a 60000 ms limit for the change; on time-out the selection is left
            // as it was and an execution error is set.
            if (WaitForAnalysisChanges(pSystem.AnalysisChains, 60 * 1000))
            {
                pSystem.AnalysisChains.SetActiveAnalysis(newId);
                m_pSelectedAnalysis = pSystem.Analyses.GetAnalysisInstance(newId);
                CheckCRLF(status);
            }
            else
            {
                SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "Analysis window not opened");
            }
        }

        /// <summary>Closes the analysis window of the given type and index</summary>
        public unsafe void DisplayWindowDelete(string analysisType, int index, ParseStatusSrun* status)
        {
            IRSASystem pSystem = GetSystem(status);
            if (pSystem == null)
            {
                return;
            }
            // As in SetSelectedAnalysis, a missing type and index pair is reported as a header
            // suffix error.
            IAnalysis pAnalysis = pSystem.Analyses.GetAnalysisInstance(analysisType, index);
            if (pAnalysis == null)
            {
                SetParseStatusError(status, ErrorCodeSrun.HeaderSuffixOutOfRange, "No such analysis window");
                return;
            }
            pSystem.AnalysisChains.RequestRemoveAnalysisChain(pAnalysis.ID);
            // Completion waits for the removal, with the same 60 second limit as opening a window.
            if (WaitForAnalysisChanges(pSystem.AnalysisChains, 60 * 1000))
            {
                CheckCRLF(status);
            }
            else
            {
                SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "Analysis window not closed");
            }
        }

        #endregion
    }
}
