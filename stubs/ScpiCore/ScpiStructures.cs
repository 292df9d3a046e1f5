// Stand-in for the structures of the native SCPI command core that the remote-interface library
// (013 PiNativeWrapperdll) was linked against: the parser's context, header, parse status, status
// handler and data transfer objects (DTOs). The native core is not to be had; these structures
// keep the field offsets that 013's Module1 reads (f_N is the byte offset N), and ScpiCore.cs
// holds the calls on them.
using System.Runtime.InteropServices;

/// <summary>A SCPI boolean: 0 is false, anything else true.</summary>
public enum BoolSrun
{
    False = 0,
    True = 1
}

/// <summary>SCPI error and event numbers (IEEE 488.2 / SCPI 1999) the core reports.</summary>
public enum ErrorCodeSrun
{
    HeaderSuffixOutOfRange = -114,
    ExecutionError = -200,
    DataOutOfRange = -222,
    IllegalParameterValue = -224,
    OutOfMemory = -225,
    QueueOverflow = -350
}

/// <summary>Output formats of numeric responses (SCPI NR1 integer, NR3 exponential).</summary>
public enum NumericOutputTypesSrun
{
    NR1 = 1,
    NR3 = 3
}

/// <summary>Block response formats: definite-length (#nN...) or indefinite (#0...).</summary>
public enum BlockFormatSrun
{
    Definite = 0,
    Indefinite = 1
}

/// <summary>Kinds of DTO, kept in f_0 of every DTO.</summary>
public enum DtoKindSrun
{
    Nrf = 1,
    Numeric,
    Bool,
    Enum,
    StringBuf,
    ArbAscii,
    Block,
    NrfArray,
    Suffix
}

/// <summary>An ANSI string: f_0 owns a copy, f_1 borrows one.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct AnsiString
{
    public sbyte* f_0;
    public sbyte* f_1;
}

/// <summary>Common head of every DTO: f_0 its kind, f_4 the "set" flag.</summary>
[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct DTO
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public int f_4;
}

/// <summary>A numeric value (NRf): f_24 value, f_44 output format.</summary>
[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct NrfDTO
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public int f_4;
    [FieldOffset(24)] public double f_24;
    [FieldOffset(44)] public int f_44;
}

/// <summary>A numeric value with units: f_24 value, f_44 output format.</summary>
[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct NumericDTO
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public int f_4;
    [FieldOffset(24)] public double f_24;
    [FieldOffset(44)] public int f_44;
}

/// <summary>A boolean: f_24 value.</summary>
[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct BoolDTO
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public int f_4;
    [FieldOffset(24)] public int f_24;
}

/// <summary>A character data keyword: f_8 its list of allowed keywords, f_16 the text.</summary>
[StructLayout(LayoutKind.Explicit, Size = 112)]
public unsafe struct EnumDTO
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public int f_4;
    [FieldOffset(8)] public EnumListSrun* f_8;
    [FieldOffset(16)] public fixed sbyte f_16[96];
}

/// <summary>A string: f_24 its length, f_28 the capacity, f_32 quoted, f_36 the buffer (owned).</summary>
[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct StringBufDTO
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public int f_4;
    [FieldOffset(24)] public int f_24;
    [FieldOffset(28)] public int f_28;
    [FieldOffset(32)] public int f_32;
    [FieldOffset(36)] public sbyte* f_36;
}

/// <summary>Arbitrary ASCII response data: same layout as a string.</summary>
[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct ArbAsciiDTO
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public int f_4;
    [FieldOffset(24)] public int f_24;
    [FieldOffset(28)] public int f_28;
    [FieldOffset(32)] public int f_32;
    [FieldOffset(36)] public sbyte* f_36;
}

/// <summary>Block data: f_24 capacity, f_28 data length, f_32 buffer (owned), f_40 format.</summary>
[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct BlockDTO
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public int f_4;
    [FieldOffset(24)] public int f_24;
    [FieldOffset(28)] public int f_28;
    [FieldOffset(32)] public sbyte* f_32;
    [FieldOffset(40)] public int f_40;
}

/// <summary>A list of numbers: f_44 output format, f_48 the values (owned), f_56 their count.</summary>
[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct NrfArrayDTO
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public int f_4;
    [FieldOffset(44)] public int f_44;
    [FieldOffset(48)] public float* f_48;
    [FieldOffset(56)] public int f_56;
}

/// <summary>A keyword with numeric suffix choices: f_8 its list of keywords.</summary>
[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct SuffixDTO
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public int f_4;
    [FieldOffset(8)] public EnumListSrun* f_8;
}

/// <summary>The DTOs of one command's parameters or one query's response: f_4 the DTO pointers,
/// f_8196 their count.</summary>
[StructLayout(LayoutKind.Explicit, Size = 8200)]
public unsafe struct DTOListSrun
{
    [FieldOffset(4)] public fixed long f_4[1024];
    [FieldOffset(8196)] public int f_8196;
}

/// <summary>Keywords of an enum: f_0 their count, f_8 the keywords (each up to 31 characters,
/// upper case marking the short form).</summary>
[StructLayout(LayoutKind.Explicit, Size = 8 + 64 * 32)]
public unsafe struct EnumListSrun
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(8)] public fixed sbyte f_8[64 * 32];
}

/// <summary>One header keyword: f_0 its text, f_24 its numeric suffix.</summary>
[StructLayout(LayoutKind.Explicit, Size = 36)]
public unsafe struct KeywordSrun
{
    [FieldOffset(0)] public fixed sbyte f_0[24];
    [FieldOffset(24)] public int f_24;
}

/// <summary>A parsed command header: its keywords from byte 16, 36 bytes each.</summary>
[StructLayout(LayoutKind.Explicit, Size = 16 + 16 * 36)]
public unsafe struct HeaderSrun
{
    [FieldOffset(16)] public fixed byte f_16[16 * 36];
}

/// <summary>Outcome of one command: f_0 error text, f_1024 detail, f_2048 operation complete,
/// f_2060 error code (0 = no error).</summary>
[StructLayout(LayoutKind.Explicit, Size = 2064)]
public unsafe struct ParseStatusSrun
{
    [FieldOffset(0)] public fixed sbyte f_0[1024];
    [FieldOffset(1024)] public fixed sbyte f_1024[1024];
    [FieldOffset(2048)] public int f_2048;
    [FieldOffset(2060)] public int f_2060;
}

/// <summary>An error/event: f_0 code, f_4 texts (three of 256 characters).</summary>
[StructLayout(LayoutKind.Explicit, Size = 4 + 3 * 256)]
public unsafe struct EEInfoSrun
{
    [FieldOffset(0)] public int f_0;
    [FieldOffset(4)] public fixed sbyte f_4[3 * 256];
}

/// <summary>The status system (error/event queue) of one interface.</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct StatusHandlerSrun
{
}

/// <summary>The command processor of one interface: f_1044 its status handler.</summary>
[StructLayout(LayoutKind.Explicit, Size = 1056)]
public unsafe struct CPSrun
{
    [FieldOffset(1044)] public StatusHandlerSrun* f_1044;
}

/// <summary>The interface driver (GPIB, virtual GPIB) a command came from.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct DriverSrun
{
}

/// <summary>A command tree (grammar): f_0 its handle.</summary>
[StructLayout(LayoutKind.Explicit, Size = 8)]
public unsafe struct ParseTreeSrun
{
    [FieldOffset(0)] public System.IntPtr f_0;
}

/// <summary>Errors found in a command tree: f_0 their count.</summary>
[StructLayout(LayoutKind.Explicit, Size = 8)]
public unsafe struct PTErrorSrun
{
    [FieldOffset(0)] public int f_0;
}

/// <summary>Callback registration record passed by value to ParseCommandTree.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct CRRSrun
{
}
