// Stand-in for the native SCPI command core that the remote-interface library (013
// PiNativeWrapperdll) was linked against: it builds and reads the DTOs that carry a command's
// parameters and a query's response, keeps a command's parse status, the enum keyword lists, the
// operation-complete state and the SCPI error/event queue (ReportStatus takes its oldest entry,
// GetStatusValue counts it). 013's Module1 declares these calls as
// native externs; there they forward here. There is no command table: which SCPI header runs which
// Func_gpibBasicCmds_N wrapper is the grammar's business (the plug-ins' AddPIGrammar), and
// ParseCommandTree only keeps a grammar's text.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static unsafe class ScpiCore
{
    /// <summary>Longest error/event queue of the SCPI status system; one more is an overflow.</summary>
    public const int ErrorQueueLength = 32;

    private static readonly object s_lock = new object();
    private static readonly Queue<KeyValuePair<int, string>> s_errorQueue = new Queue<KeyValuePair<int, string>>();
    private static readonly List<string> s_grammars = new List<string>();
    private static int s_pendingOperations;

    #region Strings

    private static string Text(sbyte* s)
    {
        return s == null ? null : new string(s);
    }

    private static void CopyText(sbyte* dest, int size, string text)
    {
        int n = 0;
        if (text != null)
        {
            for (; n < text.Length && n < size - 1; n++)
                dest[n] = (sbyte)text[n];
        }
        dest[n] = 0;
    }

    private static sbyte* AllocText(sbyte* src, int length)
    {
        sbyte* buffer = (sbyte*)Marshal.AllocHGlobal(length + 1).ToPointer();
        for (int i = 0; i < length; i++)
            buffer[i] = src == null ? (sbyte)0 : src[i];
        buffer[length] = 0;
        return buffer;
    }

    private static void QueueError(int code, string text)
    {
        lock (s_lock)
        {
            if (s_errorQueue.Count >= ErrorQueueLength)
                return;
            if (s_errorQueue.Count == ErrorQueueLength - 1)
                s_errorQueue.Enqueue(new KeyValuePair<int, string>((int)ErrorCodeSrun.QueueOverflow, "Queue overflow"));
            else
                s_errorQueue.Enqueue(new KeyValuePair<int, string>(code, text));
        }
    }

    private static string JoinTexts(params string[] texts)
    {
        List<string> parts = new List<string>();
        foreach (string t in texts)
        {
            if (!string.IsNullOrEmpty(t))
                parts.Add(t);
        }
        return string.Join("; ", parts.ToArray());
    }

    #endregion

    #region Parse status, errors and events

    public static ParseStatusSrun* ConstructParseStatus(ParseStatusSrun* status)
    {
        status->f_0[0] = 0;
        status->f_1024[0] = 0;
        status->f_2048 = 0;
        status->f_2060 = 0;
        return status;
    }

    public static void DestroyParseStatus(ParseStatusSrun* status)
    {
    }

    /// <summary>Marks the command failed with a SCPI error and puts the error on the queue.</summary>
    public static void SetParseStatusError(ParseStatusSrun* status, ErrorCodeSrun code, sbyte* text, sbyte* detail)
    {
        status->f_2060 = (int)code;
        CopyText(status->f_0, 1024, Text(text));
        CopyText(status->f_1024, 1024, Text(detail));
        QueueError((int)code, JoinTexts(Text(text), Text(detail)));
    }

    /// <summary>Marks the command's operation complete.</summary>
    public static void CompleteOperation(ParseStatusSrun* status)
    {
        status->f_2048 = 1;
    }

    public static void ReportErrorText(int code, sbyte* text1, sbyte* text2, sbyte* text3)
    {
        QueueError(code, JoinTexts(Text(text1), Text(text2), Text(text3)));
    }

    public static void AILReportError(int code, sbyte* text)
    {
        QueueError(code, Text(text));
    }

    public static void AILsetOperationPending(int operation)
    {
        lock (s_lock) { s_pendingOperations++; }
    }

    public static void AILsetOperationComplete(int operation)
    {
        lock (s_lock)
        {
            if (s_pendingOperations > 0)
                s_pendingOperations--;
        }
    }

    public static EEInfoSrun* ConstructEEInfo(EEInfoSrun* info)
    {
        info->f_0 = 0;
        info->f_4[0] = 0;
        info->f_4[256] = 0;
        info->f_4[512] = 0;
        return info;
    }

    public static void DestroyEEInfo(EEInfoSrun* info)
    {
    }

    public static ErrorCodeSrun GetEEInfoErrorCode(EEInfoSrun* info)
    {
        return (ErrorCodeSrun)info->f_0;
    }

    public static sbyte* GetEEInfoText1(EEInfoSrun* info)
    {
        return info->f_4;
    }

    public static sbyte* GetEEInfoText2(EEInfoSrun* info)
    {
        return info->f_4 + 256;
    }

    public static sbyte* GetEEInfoText3(EEInfoSrun* info)
    {
        return info->f_4 + 512;
    }

    /// <summary>Takes the oldest error/event of the queue into info; code 0, "No error" when the
    /// queue is empty.</summary>
    public static void ReportStatus(StatusHandlerSrun* handler, EEInfoSrun* info, DriverSrun* driver)
    {
        int code = 0;
        string text = "No error";
        lock (s_lock)
        {
            if (s_errorQueue.Count > 0)
            {
                KeyValuePair<int, string> entry = s_errorQueue.Dequeue();
                code = entry.Key;
                text = entry.Value;
            }
        }
        info->f_0 = code;
        CopyText(info->f_4, 256, text);
        info->f_4[256] = 0;
        info->f_4[512] = 0;
    }

    /// <summary>The number of errors/events in the queue.</summary>
    public static int GetStatusValue(StatusHandlerSrun* handler)
    {
        lock (s_lock) { return s_errorQueue.Count; }
    }

    #endregion

    #region Command trees

    public static void ParseCommandTree(ParseTreeSrun* tree, sbyte* grammar, int* length, CRRSrun callbacks, int count, PTErrorSrun* errors)
    {
        errors->f_0 = 0;
        string text = length != null ? new string(grammar, 0, *length) : Text(grammar);
        if (string.IsNullOrEmpty(text))
        {
            errors->f_0 = 1;
            return;
        }
        lock (s_lock)
        {
            s_grammars.Add(text);
            tree->f_0 = new IntPtr(s_grammars.Count);
        }
    }

    public static BoolSrun HasParseTreeError(PTErrorSrun* errors)
    {
        return errors->f_0 != 0 ? BoolSrun.True : BoolSrun.False;
    }

    #endregion

    #region Enum keyword lists

    /// <summary>A list of up to 48 keywords; the first null ends it.</summary>
    public static EnumListSrun* ConstructEnumList(EnumListSrun* list, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6, sbyte* p7, sbyte* p8, sbyte* p9, sbyte* p10, sbyte* p11, sbyte* p12, sbyte* p13, sbyte* p14, sbyte* p15, sbyte* p16, sbyte* p17, sbyte* p18, sbyte* p19, sbyte* p20, sbyte* p21, sbyte* p22, sbyte* p23, sbyte* p24, sbyte* p25, sbyte* p26, sbyte* p27, sbyte* p28, sbyte* p29, sbyte* p30, sbyte* p31, sbyte* p32, sbyte* p33, sbyte* p34, sbyte* p35, sbyte* p36, sbyte* p37, sbyte* p38, sbyte* p39, sbyte* p40, sbyte* p41, sbyte* p42, sbyte* p43, sbyte* p44, sbyte* p45, sbyte* p46, sbyte* p47, sbyte* p48)
    {
        sbyte** keywords = stackalloc sbyte*[] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13, p14, p15, p16, p17, p18, p19, p20, p21, p22, p23, p24, p25, p26, p27, p28, p29, p30, p31, p32, p33, p34, p35, p36, p37, p38, p39, p40, p41, p42, p43, p44, p45, p46, p47, p48 };
        list->f_0 = 0;
        for (int i = 0; i < 48 && keywords[i] != null; i++)
            EnumListAppend(list, keywords[i]);
        return list;
    }

    public static void EnumListAppend(EnumListSrun* list, sbyte* keyword)
    {
        if (list->f_0 >= 64)
            return;
        CopyText(list->f_8 + list->f_0 * 32, 32, Text(keyword));
        list->f_0++;
    }

    /// <summary>The keyword of the list that the text names in its short or long form (the short
    /// form is the keyword's upper-case head), or null.</summary>
    private static string MatchKeyword(EnumListSrun* list, string text)
    {
        for (int i = 0; i < list->f_0; i++)
        {
            string keyword = Text(list->f_8 + i * 32);
            int shortLength = 0;
            while (shortLength < keyword.Length && !char.IsLower(keyword[shortLength]))
                shortLength++;
            if (string.Compare(text, keyword, StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(text, keyword.Substring(0, shortLength), StringComparison.OrdinalIgnoreCase) == 0)
                return keyword;
        }
        return null;
    }

    #endregion

    #region DTO lists

    public static void AddDto(DTOListSrun* list, DTO* dto, ParseStatusSrun* status)
    {
        if (list->f_8196 >= 1024)
        {
            sbyte* text = stackalloc sbyte[32];
            CopyText(text, 32, "Out of memory");
            SetParseStatusError(status, ErrorCodeSrun.OutOfMemory, text, null);
            return;
        }
        list->f_4[list->f_8196] = (long)dto;
        list->f_8196++;
    }

    public static DTO* GetDtoAt(DTOListSrun* list, int index)
    {
        if (index < 0 || index >= list->f_8196)
            return null;
        return (DTO*)list->f_4[index];
    }

    #endregion

    #region DTOs

    public static NrfDTO* ConstructNrfDTO(NrfDTO* dto)
    {
        return ConstructNrfDTO(dto, 0.0, NumericOutputTypesSrun.NR3);
    }

    public static NrfDTO* ConstructNrfDTO(NrfDTO* dto, double value, NumericOutputTypesSrun type)
    {
        dto->f_0 = (int)DtoKindSrun.Nrf;
        dto->f_4 = 0;
        dto->f_24 = value;
        dto->f_44 = (int)type;
        return dto;
    }

    public static NumericDTO* ConstructNumericDTO(NumericDTO* dto, double value, NumericOutputTypesSrun type)
    {
        dto->f_0 = (int)DtoKindSrun.Numeric;
        dto->f_4 = 0;
        dto->f_24 = value;
        dto->f_44 = (int)type;
        return dto;
    }

    public static BoolDTO* ConstructBoolDTO(BoolDTO* dto, BoolSrun value)
    {
        dto->f_0 = (int)DtoKindSrun.Bool;
        dto->f_4 = 0;
        dto->f_24 = value != BoolSrun.False ? 1 : 0;
        return dto;
    }

    public static EnumDTO* ConstructEnumDTO(EnumDTO* dto, EnumListSrun* list, sbyte* value)
    {
        dto->f_0 = (int)DtoKindSrun.Enum;
        dto->f_4 = 0;
        dto->f_8 = list;
        CopyText(dto->f_16, 96, Text(value));
        return dto;
    }

    /// <summary>An enum DTO that takes one of up to eight keywords (the first null ends them); the
    /// list is kept in the DTO, which is why it is allocated here.</summary>
    public static EnumDTO* ConstructEnumDTO(EnumDTO* dto, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6, sbyte* p7, sbyte* p8)
    {
        EnumListSrun* list = (EnumListSrun*)Marshal.AllocHGlobal(sizeof(EnumListSrun)).ToPointer();
        ConstructEnumList(list, p1, p2, p3, p4, p5, p6, p7, p8, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
        return ConstructEnumDTO(dto, list, null);
    }

    /// <summary>Sets the value to the list's keyword that the text names; an unknown keyword is an
    /// illegal parameter value.</summary>
    public static void SetEnumValue(EnumDTO* dto, sbyte* value, ParseStatusSrun* status)
    {
        string text = Text(value);
        string keyword = dto->f_8 != null ? MatchKeyword(dto->f_8, text) : text;
        if (keyword == null)
        {
            sbyte* message = stackalloc sbyte[64];
            CopyText(message, 64, "Illegal parameter value");
            SetParseStatusError(status, ErrorCodeSrun.IllegalParameterValue, message, value);
            return;
        }
        CopyText(dto->f_16, 96, keyword);
        dto->f_4 = 1;
    }

    public static sbyte* GetEnumText(EnumDTO* dto, sbyte* buffer, int size)
    {
        CopyText(buffer, size, Text(dto->f_16));
        return buffer;
    }

    /// <summary>A keyword DTO that takes one of up to six keywords (the first null ends them).</summary>
    public static SuffixDTO* ConstructSuffixDTO(SuffixDTO* dto, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6)
    {
        EnumListSrun* list = (EnumListSrun*)Marshal.AllocHGlobal(sizeof(EnumListSrun)).ToPointer();
        ConstructEnumList(list, p1, p2, p3, p4, p5, p6, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
        dto->f_0 = (int)DtoKindSrun.Suffix;
        dto->f_4 = 0;
        dto->f_8 = list;
        return dto;
    }

    public static StringBufDTO* ConstructStringBufDTO(StringBufDTO* dto, int size, BoolSrun quoted)
    {
        dto->f_0 = (int)DtoKindSrun.StringBuf;
        dto->f_4 = 0;
        dto->f_24 = 0;
        dto->f_28 = size;
        dto->f_32 = quoted != BoolSrun.False ? 1 : 0;
        dto->f_36 = AllocText(null, size);
        return dto;
    }

    public static StringBufDTO* ConstructStringBufDTO(StringBufDTO* dto, sbyte* text, int length, BoolSrun quoted, BoolSrun copy)
    {
        dto->f_0 = (int)DtoKindSrun.StringBuf;
        dto->f_4 = 0;
        dto->f_24 = length;
        dto->f_28 = length;
        dto->f_32 = quoted != BoolSrun.False ? 1 : 0;
        dto->f_36 = copy != BoolSrun.False ? AllocText(text, length) : text;
        return dto;
    }

    public static void SetStringBufValue(StringBufDTO* dto, sbyte* text, int length, BoolSrun quoted, BoolSrun copy)
    {
        dto->f_24 = length;
        dto->f_28 = length;
        dto->f_32 = quoted != BoolSrun.False ? 1 : 0;
        dto->f_36 = copy != BoolSrun.False ? AllocText(text, length) : text;
        dto->f_4 = 1;
    }

    public static ArbAsciiDTO* ConstructArbAsciiDTO(ArbAsciiDTO* dto, sbyte* text, int length, BoolSrun quoted, BoolSrun copy)
    {
        dto->f_0 = (int)DtoKindSrun.ArbAscii;
        dto->f_4 = 0;
        dto->f_24 = length;
        dto->f_28 = length;
        dto->f_32 = quoted != BoolSrun.False ? 1 : 0;
        dto->f_36 = copy != BoolSrun.False ? AllocText(text, length) : text;
        return dto;
    }

    public static BlockDTO* ConstructBlockDTO(BlockDTO* dto, sbyte* data, int length, BoolSrun copy, BoolSrun indefinite)
    {
        dto->f_0 = (int)DtoKindSrun.Block;
        dto->f_4 = 0;
        dto->f_24 = length;
        dto->f_28 = length;
        dto->f_32 = copy != BoolSrun.False ? AllocText(data, length) : data;
        dto->f_40 = (int)(indefinite != BoolSrun.False ? BlockFormatSrun.Indefinite : BlockFormatSrun.Definite);
        return dto;
    }

    public static NrfArrayDTO* ConstructNrfArrayDTO(NrfArrayDTO* dto, int count, NumericOutputTypesSrun type)
    {
        dto->f_0 = (int)DtoKindSrun.NrfArray;
        dto->f_4 = 0;
        dto->f_44 = (int)type;
        dto->f_48 = (float*)Marshal.AllocHGlobal(Math.Max(count, 1) * sizeof(float)).ToPointer();
        dto->f_56 = count;
        return dto;
    }

    #endregion
}
