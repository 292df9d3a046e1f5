/*
 * SCPI handlers that do their work through the singleton CABase.Instance. Set handlers read their
 * argument from inputlist, look up the selected system, analysis or search, and write a parameter.
 * Query handlers append DTOs to outputlist. Handlers return early when a lookup gives null or an
 * output call returns false, and they call CheckCRLF only after their outputs or changes went
 * through. The search handlers share getSearchSystem, getSearchNode and getScalarOperation, which
 * pick the current search's nodes by FeedType. Save, recall and export handlers read a file name
 * and pass a SaveSubset or DataFormat on to CABase.
 */
using System;

/// <summary>
/// The SCPI handlers that Module1's Func_gpibBasicCmds_ wrappers call besides those in Module1.cs:
/// the error/event queue, options, color schemes, analysis runs, save/recall and export, and the
/// measurement and search queries.
/// </summary>
internal unsafe partial class Module1
{
    #region Error/event queue (SYSTem:ERRor)

    /// <summary>
    /// Outputs one error/event: its code and, unless codeOnly, its quoted text.
    /// </summary>
    internal static unsafe bool outputErrorEvent(EEInfoSrun* info, bool codeOnly, ParseStatusSrun* status, DTOListSrun* outputlist)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase ca = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance;
        // The error code is always output first. The text follows only if that succeeded and
        // codeOnly is false.
        bool ok = ca.OutputInteger((int)GetEEInfoErrorCode(info), status, outputlist);
        if (ok && !codeOnly)
        {
            string text = new string(GetEEInfoText1(info));
            string text2 = new string(GetEEInfoText2(info));
            string text3 = new string(GetEEInfoText3(info));
            // The three texts are joined with "; " and empty ones are skipped. For example, texts
            // "A", "" and "C" give "A; C".
            if (text2.Length > 0)
                text += "; " + text2;
            if (text3.Length > 0)
                text += "; " + text3;
            // ok now reflects the string output, so the caller stops on a failure of either the
            // code or the text.
            ok = ca.OutputString(text, status, outputlist);
        }
        return ok;
    }

    /// <summary>
    /// Takes the oldest error/event off the queue and outputs it; with all, every queued one (at
    /// least the "No error" entry).
    /// </summary>
    internal static unsafe void querySystErrors(CPSrun* cp, DTOListSrun* outputlist, DriverSrun* driver, ParseStatusSrun* status, bool all, bool codeOnly)
    {
        StatusHandlerSrun* handler = GetStatusHandler(cp);
        bool ok;
        // A do-while loop, so one entry is always reported. With all set, reporting repeats only
        // while each output succeeded and the handler's status value is still above 0.
        do
        {
            EEInfoSrun info;
            // Each EEInfo is constructed, filled by ReportStatus, output and destroyed within one
            // pass of the loop.
            ConstructEEInfo(&info);
            ReportStatus(handler, &info, driver);
            ok = outputErrorEvent(&info, codeOnly, status, outputlist);
            DestroyEEInfo(&info);
        } while (ok && all && GetStatusValue(handler) > 0);
        // Reached after the loop either way, but CheckCRLF is called only when the last output
        // succeeded.
        if (ok)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.CheckCRLF(status);
        }
    }

    /// <summary>
    /// The four SYSTem:ERRor queries differ only in the all and codeOnly flags they pass to
    /// querySystErrors.
    /// </summary>
    internal static unsafe void querySystErr(CPSrun* cp, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* driver,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        querySystErrors(cp, outputlist, driver, status, false, false);
    }

    internal static unsafe void querySystErrCode(CPSrun* cp, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* driver,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        querySystErrors(cp, outputlist, driver, status, false, true);
    }

    internal static unsafe void querySystErrAll(CPSrun* cp, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* driver,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        querySystErrors(cp, outputlist, driver, status, true, false);
    }

    internal static unsafe void querySystErrCodeAll(CPSrun* cp, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* driver,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        querySystErrors(cp, outputlist, driver, status, true, true);
    }

    internal static unsafe void querySystErrCount(CPSrun* cp, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* driver,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase ca = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance;
        // Outputs the same status value that querySystErrors loops on, without calling
        // ReportStatus, so nothing is taken off the queue.
        if (ca.OutputInteger(GetStatusValue(GetStatusHandler(cp)), status, outputlist))
        {
            ca.CheckCRLF(status);
        }
    }

    #endregion
    #region Options, color schemes, analysis runs

    /// <summary>*OPT?: the enabled options, separated by commas, as arbitrary ASCII.</summary>
    internal static unsafe void queryOptions(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase ca = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance;
        // The options string is taken as is from CABase.Instance.GetOptionsString.
        string options = ca.GetOptionsString();
        AnsiString text;
        AnsiStringFromString(&text, options);
        // The DTO's memory comes from PInvoke.alloc and is handed to outputlist through AddDto.
        ArbAsciiDTO* dto = (ArbAsciiDTO*)Zalrotor.RF.RSA.PiNativeWrapperdll.PInvoke.alloc((uint)sizeof(ArbAsciiDTO));
        // The length passed is the character count of the managed options string.
        ConstructArbAsciiDTO(dto, AnsiStringToPointer(&text), options.Length, BoolSrun.False, BoolSrun.True);
        FreeAnsiString(&text);
        AddDto(outputlist, (DTO*)dto, status);
        ca.CheckCRLF(status);
    }

    internal static unsafe void setColorSchemes(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        // The enum argument is read first. When GetSystem gives no ILancerSystem, nothing is set.
        sbyte* value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.InputEnum(inputlist);
        Zalrotor.RF.Lancer.ILancerSystem system = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSystem(status) as Zalrotor.RF.Lancer.ILancerSystem;
        if (null != system)
        {
            // Uses AppGlobals.MapColorSchemes, the same map that qryColorSchemes uses, so setting
            // and querying work with the same names.
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetEnumParameter(system.GlobalHIParameters.ColorScheme, new string(value),
                AppGlobals.MapColorSchemes, status);
        }
    }

    internal static unsafe void qryColorSchemes(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist,
        DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.Lancer.ILancerSystem system = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSystem(status) as Zalrotor.RF.Lancer.ILancerSystem;
        if (null != system)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OutputEnumParameter(system.GlobalHIParameters.ColorScheme,
                AppGlobals.MapColorSchemes, status, outputlist);
        }
    }

    /// <summary>Reanalyzes the current acquisition, or all acquisitions, of the selected analysis.</summary>
    internal static unsafe void Reanalyze(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DriverSrun* __unnamed002, HeaderSrun* __unnamed003,
        ParseStatusSrun* status, Zalrotor.RF.RSA.Shared.ReanalysisSelection which)
    {
        Zalrotor.RF.RSA.Shared.IAnalysisParameters ap = null;
        // When no analysis is selected, both the reanalysis and CheckCRLF are skipped.
        ap = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedAnalysisParameters(status);
        if (null != ap)
        {
            // The caller's choice between the current acquisition and all acquisitions is passed
            // on unchanged.
            ap.ReAnalyze(which);
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.CheckCRLF(status);
        }
    }

    /// <summary>Starts a run of the selected analysis, or resumes a suspended one.</summary>
    internal static unsafe void setInitImmediate(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DriverSrun* __unnamed002, HeaderSrun* __unnamed003,
        ParseStatusSrun* status, bool resume)
    {
        Zalrotor.RF.RSA.Shared.IAnalysisParameters ap = null;
        ap = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedAnalysisParameters(status);
        if (null != ap)
        {
            // Writes true to Resume when resuming and to Run otherwise. This handler does not call
            // CheckCRLF.
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetBooleanParameter(resume ? ap.Resume : ap.Run, true, status);
        }
    }

    #endregion
    #region Measurements and search

    /// <summary>Outputs the SCPI names of the measurements open in the selected analysis.</summary>
    internal static unsafe void selectAllActiveMeasurementQuery(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist,
        DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase ca = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance;
        // With no selected analysis chain, nothing is output and CheckCRLF is not called.
        Zalrotor.RF.RSA.Shared.IAnalysisChainParameter chain = ca.GetSelectedAnalysisChain(status);
        if (null != chain)
        {
            foreach (string view in chain.MeasurementViews)
            {
                string scpiName = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.MapMeasurements.Map.GetKey(view, true);
                // Views without an SCPI name in MapMeasurements are skipped. The first failed
                // output ends the handler without CheckCRLF.
                if (scpiName != null && !ca.OutputEnumDto(scpiName, status, outputlist))
                {
                    return;
                }
            }
            ca.CheckCRLF(status);
        }
    }

    internal static unsafe void enableSearch(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        // The boolean is read before the lookup and written to the SearchEnabled parameter of the
        // selected Lancer analysis' search system.
        bool value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.InputBool(inputlist);
        Zalrotor.RF.Lancer.ILancerAnalysisParameters ap = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedLancerAnalysisParameters(status);
        if (null != ap)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetBooleanParameter(ap.SearchSystem.SearchEnabled, value, status);
        }
    }

    internal static unsafe void enableSearchQry(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist,
        DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        // Outputs the same SearchEnabled parameter that enableSearch writes.
        Zalrotor.RF.Lancer.ILancerAnalysisParameters ap = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedLancerAnalysisParameters(status);
        if (null != ap)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OutputBooleanParameter(ap.SearchSystem.SearchEnabled, status, outputlist);
        }
    }


    /// <summary>
    /// The feeds of the search: the nodes of the selected analysis' current search definition, in
    /// this order.
    /// </summary>
    internal enum FeedType
    {
        /// <summary>
        /// Each member's numeric value is its index into CurrentSearch.Nodes: Measured is 0,
        /// Reference 1, MeasuredOutput1 2, ReferenceOutput1 3 and ResultOutput1 4.
        /// </summary>
        Measured,
        Reference,
        MeasuredOutput1,
        ReferenceOutput1,
        ResultOutput1
    }

    /// <summary>The search system of the selected analysis, or null (with an error status).</summary>
    internal static unsafe Zalrotor.RF.RSA.Shared.ISearchSystem getSearchSystem(ParseStatusSrun* status)
    {
        Zalrotor.RF.Lancer.ILancerAnalysisParameters ap = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedLancerAnalysisParameters(status);
        // Returns null when no Lancer analysis is selected; every search handler stops on that
        // null.
        return (null != ap) ? ap.SearchSystem : null;
    }

    /// <summary>The search node of a feed, or null (with an error status) when the search has no such node.</summary>
    internal static unsafe Zalrotor.RF.RSA.Shared.ISearchNode getSearchNode(ParseStatusSrun* status, FeedType feed)
    {
        Zalrotor.RF.RSA.Shared.ISearchSystem search = getSearchSystem(status);
        if (null == search)
        {
            return null;
        }
        Zalrotor.RF.RSA.Shared.ISearchNode[] nodes = search.CurrentSearch.Nodes;
        // A feed past the last node gives an execution error. With two nodes, for example,
        // Measured (0) and Reference (1) resolve but MeasuredOutput1 (2) fails.
        if ((int)feed >= nodes.Length)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "No such search feed");
            return null;
        }
        return nodes[(int)feed];
    }

    /// <summary>Turns the search of a feed on or off.</summary>
    internal static unsafe void matchFeed(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003,
        ParseStatusSrun* status, FeedType feed)
    {
        bool value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.InputBool(inputlist);
        Zalrotor.RF.RSA.Shared.ISearchNode node = getSearchNode(status, feed);
        if (null != node)
        {
            // Enables or disables the search of only the node chosen by feed.
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetBooleanParameter(node.SearchEnabled, value, status);
        }
    }

    internal static unsafe void matchFeedQry(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status, FeedType feed)
    {
        Zalrotor.RF.RSA.Shared.ISearchNode node = getSearchNode(status, feed);
        if (null != node)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OutputBooleanParameter(node.SearchEnabled, status, outputlist);
        }
    }

    /// <summary>Makes the named result the source of the search's first feed.</summary>
    internal static unsafe void selectFeed(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase ca = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance;
        // The source name is read with the same string reader used for file names.
        string name = inputFileName(inputlist);
        Zalrotor.RF.RSA.Shared.ISearchSystem search = getSearchSystem(status);
        if (null == search)
        {
            return;
        }
        foreach (Zalrotor.RF.RSA.Shared.ResultLimitInformation source in search.Sources)
        {
            // Compares case-insensitively, so "POWER" matches a source named "Power".
            if (0 == string.Compare(source.Name, name, true))
            {
                Zalrotor.RF.RSA.Shared.ISearchNode[] nodes = search.CurrentSearch.Nodes;
                // An existing first node only gets the new source and keeps its operation. An
                // empty search gets a new node with the source's first available operation.
                if (nodes.Length > 0)
                {
                    nodes[0].Source = source;
                }
                else
                {
                    search.CurrentSearch.AddNode(source, search.GetOperations(source)[0]);
                }
                ca.CheckCRLF(status);
                return;
            }
        }
        // Reached only when no source name matched.
        ca.SetParseStatusError(status, ErrorCodeSrun.IllegalParameterValue, "No such search source");
    }

    internal static unsafe void selectFeedQry(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        // Only the first (Measured) node's source name is reported.
        Zalrotor.RF.RSA.Shared.ISearchNode node = getSearchNode(status, FeedType.Measured);
        if (null != node && Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OutputString(node.Source.Name, status, outputlist))
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.CheckCRLF(status);
        }
    }

    /// <summary>Gives the first feed the search operation (LT, GT, IMASk, OMASk) of its source.</summary>
    internal static unsafe void searchOperation(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase ca = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance;
        // The SCPI enum is mapped to an operation's Output name before the node is looked up.
        string operation = SearchGlobals.MapSearchScalarOperation.Map.GetItem(new string(ca.InputEnum(inputlist)));
        Zalrotor.RF.RSA.Shared.ISearchNode node = getSearchNode(status, FeedType.Measured);
        if (null != node)
        {
            setSearchOperation(node, operation, status);
        }
    }

    internal static unsafe bool setSearchOperation(Zalrotor.RF.RSA.Shared.ISearchNode node, string operation, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase ca = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance;
        // Searches the operations available for the node's current source and compares Output
        // case-sensitively. The first match is set and CheckCRLF is called.
        foreach (Zalrotor.RF.RSA.Shared.ISearchOperation op in getSearchSystem(status).GetOperations(node.Source))
        {
            if (0 == string.Compare(op.Output, operation))
            {
                node.SearchOperation = op;
                ca.CheckCRLF(status);
                return true;
            }
        }
        // Reached when the node's source offers no operation with that Output. The false return
        // lets loadLimitMask skip loading.
        ca.SetParseStatusError(status, ErrorCodeSrun.IllegalParameterValue, "Search operation not available");
        return false;
    }

    internal static unsafe void searchOperationQry(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.Shared.ISearchNode node = getSearchNode(status, FeedType.Measured);
        if (null != node)
        {
            // Maps Output back to its SCPI name, the reverse of the mapping in searchOperation.
            string scpiName = SearchGlobals.MapSearchScalarOperation.Map.GetKey(node.SearchOperation.Output, true);
            if (Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OutputEnumDto(scpiName, status, outputlist))
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.CheckCRLF(status);
            }
        }
    }

    /// <summary>Loads a mask file as the limit of the first feed, tested for inside or outside the mask.</summary>
    internal static unsafe void loadLimitMask(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003,
        ParseStatusSrun* status, bool inside)
    {
        string fileName = inputFileName(inputlist);
        Zalrotor.RF.RSA.Shared.ISearchNode node = getSearchNode(status, FeedType.Measured);
        // Loading happens only when the node exists and the mask operation was set.
        // setSearchOperation has already called CheckCRLF by then.
        if (null != node && setSearchOperation(node, inside ? "InsideMask" : "OutsideMask", status))
        {
            Zalrotor.RF.RSA.Shared.IMaskSearchOperation op = node.SearchOperation as Zalrotor.RF.RSA.Shared.IMaskSearchOperation;
            // The file is loaded into LimitValue only after the operation has been switched, so
            // the limit belongs to the new mask operation.
            op.LimitValue.Load(fileName);
        }
    }

    /// <summary>Sets the scalar limit of the first feed.</summary>
    internal static unsafe void setScalarLimit(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        // The double is read first and written only when the first node's operation is a scalar
        // one.
        double value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.InputDouble(inputlist);
        Zalrotor.RF.RSA.Shared.IScalarSearchOperation op = getScalarOperation(status);
        if (null != op)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetNumericParameter(op.LimitValue, value, status);
        }
    }

    internal static unsafe void scalarLimitQry(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.Shared.IScalarSearchOperation op = getScalarOperation(status);
        if (null != op)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OutputNumericParameter(op.LimitValue, status, outputlist);
        }
    }

    internal static unsafe Zalrotor.RF.RSA.Shared.IScalarSearchOperation getScalarOperation(ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.Shared.ISearchNode node = getSearchNode(status, FeedType.Measured);
        if (null == node)
        {
            return null;
        }
        // A mask or other non-scalar operation gives null here, and an execution error is set.
        Zalrotor.RF.RSA.Shared.IScalarSearchOperation op = node.SearchOperation as Zalrotor.RF.RSA.Shared.IScalarSearchOperation;
        if (null == op)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetParseStatusError(status, ErrorCodeSrun.ExecutionError, "Search operation is not a scalar limit");
        }
        return op;
    }

    /// <summary>The matches of the latest search results of the selected analysis, or null (with an error status).</summary>
    internal static unsafe System.Collections.Generic.List<Zalrotor.RF.RSA.Shared.ISearchContext> getSearchMatches(ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.Shared.ISearchSystem search = getSearchSystem(status);
        if (null == search)
        {
            return null;
        }
        // An empty list, not null, is returned when there are no latest results or none has
        // matches. failQry then outputs false and pointsQry outputs 0.
        System.Collections.Generic.List<Zalrotor.RF.RSA.Shared.ISearchContext> matches = new System.Collections.Generic.List<Zalrotor.RF.RSA.Shared.ISearchContext>();
        Zalrotor.RF.RSA.Shared.ISearchResult[] results = search.CurrentSearch.LatestSearchResults;
        if (null != results)
        {
            foreach (Zalrotor.RF.RSA.Shared.ISearchResult result in results)
            {
                // Matches of all results are merged in order, and results with null Matches are
                // skipped.
                if (null != result.Matches)
                {
                    matches.AddRange(result.Matches);
                }
            }
        }
        return matches;
    }

    /// <summary>Whether the latest search found a match (the limit test failed).</summary>
    internal static unsafe void failQry(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        System.Collections.Generic.List<Zalrotor.RF.RSA.Shared.ISearchContext> matches = getSearchMatches(status);
        // True as soon as any result has at least one match.
        if (null != matches && Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OutputBool(matches.Count > 0, status, outputlist))
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.CheckCRLF(status);
        }
    }

    /// <summary>The start and end of each match of the latest search.</summary>
    internal static unsafe void reportQry(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase ca = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance;
        System.Collections.Generic.List<Zalrotor.RF.RSA.Shared.ISearchContext> matches = getSearchMatches(status);
        if (null == matches)
        {
            return;
        }
        foreach (Zalrotor.RF.RSA.Shared.ISearchContext match in matches)
        {
            // Each match gives two numbers, begin then end, so two matches give four values. A
            // failed output ends the handler without CheckCRLF.
            if (!ca.OutputDouble(match.Begin, status, outputlist) || !ca.OutputDouble(match.End, status, outputlist))
            {
                return;
            }
        }
        ca.CheckCRLF(status);
    }

    /// <summary>The number of matches of the latest search.</summary>
    internal static unsafe void pointsQry(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        System.Collections.Generic.List<Zalrotor.RF.RSA.Shared.ISearchContext> matches = getSearchMatches(status);
        // Counts the matches merged over all latest results, not the results themselves.
        if (null != matches && Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OutputInteger(matches.Count, status, outputlist))
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.CheckCRLF(status);
        }
    }
    #endregion
    #region Save, recall and export

    /// <summary>Reads the file name parameter of a save/recall command.</summary>
    internal static unsafe string inputFileName(DTOListSrun* inputlist)
    {
        // Every save, recall and export handler uses this reader, and selectFeed uses it for the
        // source name.
        return new string(Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.InputString(inputlist));
    }

    internal static unsafe void loadIQ(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        // Data recall goes through RecallData, while setup and trace recall go through Recall with
        // a SaveSubset.
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.RecallData(inputFileName(inputlist), status);
    }

    internal static unsafe void loadSetup(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        // Setup save and setup recall use the same flags: SavedSetup combined with
        // SavedSetupActiveWindow.
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.Recall(inputFileName(inputlist), Zalrotor.RF.RSA.Shared.SaveSubset.SavedSetup | Zalrotor.RF.RSA.Shared.SaveSubset.SavedSetupActiveWindow, status);
    }

    internal static unsafe void loadGenericTrace(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.Recall(inputFileName(inputlist), Zalrotor.RF.RSA.Shared.SaveSubset.SelectedTrace, status);
    }

    internal static unsafe void saveIQ(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        // The same SaveData call as exportAcqData, but with the setup flag fixed to true and
        // DataFormat.Internal.
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SaveData(inputFileName(inputlist), true,
            Zalrotor.RF.RSA.Shared.DataFormat.Internal, status);
    }

    /// <summary>Exports the acquisition data, with or without the setup.</summary>
    internal static unsafe void exportAcqData(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003,
        ParseStatusSrun* status, bool includeSetup)
    {
        // Only the format (Export) and the caller's includeSetup flag set this apart from saveIQ.
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SaveData(inputFileName(inputlist), includeSetup,
            Zalrotor.RF.RSA.Shared.DataFormat.Export, status);
    }

    internal static unsafe void exportMeasurementSettings(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        // Exports go through Export with the Selected subsets. Saves go through Save with the
        // SavedSetup flags or SelectedTrace.
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.Export(inputFileName(inputlist), Zalrotor.RF.RSA.Shared.SaveSubset.SelectedSetup, status);
    }

    internal static unsafe void exportResults(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.Export(inputFileName(inputlist), Zalrotor.RF.RSA.Shared.SaveSubset.SelectedResults, status);
    }

    internal static unsafe void saveSetup(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.Save(inputFileName(inputlist), Zalrotor.RF.RSA.Shared.SaveSubset.SavedSetup | Zalrotor.RF.RSA.Shared.SaveSubset.SavedSetupActiveWindow, status);
    }

    internal static unsafe void saveGenericTrace(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        // Trace save and trace recall share SaveSubset.SelectedTrace.
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.Save(inputFileName(inputlist), Zalrotor.RF.RSA.Shared.SaveSubset.SelectedTrace, status);
    }

    #endregion
}
