/*
 * Parses binary wfm waveform files: a fixed file header, then a waveform header of reference data,
 * two explicit and two implicit dimension blocks, base, per-frame and curve info, followed by
 * curve bytes and a trailing byte-sum checksum. The byte-order marker read first sets a swap flag
 * that every later multi-byte read passes to the helpers, and the version text decides which
 * optional or widened fields are read, so the header readers must run in file order on one
 * BinaryReader. Files with one explicit and two implicit dimensions are treated as two-dimensional
 * grids and copied eagerly into an IWaveformDB by ReadWfmDB. Other files are exposed through
 * INormalizedVector, whose samples a VectorReader fetches on demand from the still-open stream,
 * while the IsValid methods run only the header parse and classification.
 */
using System;
using System.IO;
using System.Text;


namespace Beltara.Scope.WaveformIO
{
    public class WfmReader
    {
        #region Utility Functions
        /// <summary>
        /// Reads a 16-bit value; with bSwapFlag the two bytes are stored in reverse order, so
        /// stream bytes 0x12 0x34 give 0x1234 on a little-endian machine instead of the 0x3412
        /// BinaryReader returns. Any exception, such as end of stream, yields false.
        /// </summary>
        static unsafe bool ReadUInt16(BinaryReader reader, out ushort v, bool bSwapFlag)
        {
            // v is assigned first so the out parameter is set even when the read throws.
            v = 0;
            try
            {
                if (!bSwapFlag)
                {
                    v = reader.ReadUInt16();
                    return true;
                }
                else
                {
                    // fixed pins v so its bytes can be written through a pointer; the first byte
                    // from the stream lands at the higher address.
                    fixed (ushort* pV = &v)
                    {
                        byte* pByte = (byte*)pV;
                        *(pByte + 1) = reader.ReadByte();
                        *pByte = reader.ReadByte();
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Signed counterpart of ReadUInt16 with the same byte placement and failure behaviour.
        /// </summary>
        static unsafe bool ReadInt16(BinaryReader reader, out short v, bool bSwapFlag)
        {
            v = 0;
            try
            {
                if (!bSwapFlag)
                {
                    v = reader.ReadInt16();
                    return true;
                }
                else
                {
                    v = 0;
                    fixed (short* pV = &v)
                    {
                        byte* pByte = (byte*)pV;
                        *(pByte + 1) = reader.ReadByte();
                        *pByte = reader.ReadByte();
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads one character through the reader's encoding; bSwapFlag is ignored, and since every
        /// reader built here uses ASCII, each char field takes one byte.
        /// </summary>
        static bool ReadChar(BinaryReader reader, out char v, bool bSwapFlag)
        {
            v = '\0';
            try
            {
                v = reader.ReadChar();
                return true;
            }

            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same scheme for four bytes: the first byte read goes to the highest address, so with
        /// swapping the stream bytes 00 00 01 02 become 0x00000102 on a little-endian machine.
        /// </summary>
        static unsafe bool ReadInt32(BinaryReader reader, out int v, bool bSwapFlag)
        {
            v = 0;
            try
            {
                if (!bSwapFlag)
                {
                    v = reader.ReadInt32();
                    return true;
                }
                else
                {
                    v = 0;
                    fixed (int* pV = &v)
                    {
                        byte* pByte = (byte*)pV;
                        *(pByte + 3) = reader.ReadByte();
                        *(pByte + 2) = reader.ReadByte();
                        *(pByte + 1) = reader.ReadByte();
                        *pByte = reader.ReadByte();
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unsigned counterpart of ReadInt32, used for the counts and sizes in the headers.
        /// </summary>
        static unsafe bool ReadUInt32(BinaryReader reader, out uint v, bool bSwapFlag)
        {
            v = 0;
            try
            {
                if (!bSwapFlag)
                {
                    v = reader.ReadUInt32();
                    return true;
                }
                else
                {
                    v = 0;
                    fixed (uint* pV = &v)
                    {
                        byte* pByte = (byte*)pV;
                        *(pByte + 3) = reader.ReadByte();
                        *(pByte + 2) = reader.ReadByte();
                        *(pByte + 1) = reader.ReadByte();
                        *pByte = reader.ReadByte();
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Eight-byte version; stream bytes are written from pByte + 7 down to pByte, fully
        /// reversing their order.
        /// </summary>
        static unsafe bool ReadInt64(BinaryReader reader, out long v, bool bSwapFlag)
        {
            v = 0;
            try
            {
                if (!bSwapFlag)
                {
                    v = reader.ReadInt64();
                    return true;
                }
                else
                {
                    v = 0;
                    fixed (long* pV = &v)
                    {
                        byte* pByte = (byte*)pV;
                        *(pByte + 7) = reader.ReadByte();
                        *(pByte + 6) = reader.ReadByte();
                        *(pByte + 5) = reader.ReadByte();
                        *(pByte + 4) = reader.ReadByte();
                        *(pByte + 3) = reader.ReadByte();
                        *(pByte + 2) = reader.ReadByte();
                        *(pByte + 1) = reader.ReadByte();
                        *pByte = reader.ReadByte();
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unsigned counterpart of ReadInt64; GetWfmDB uses it for grid cells and ValidateCheckSum
        /// for the stored checksum.
        /// </summary>
        static unsafe bool ReadUInt64(BinaryReader reader, out ulong v, bool bSwapFlag)
        {
            v = 0;
            try
            {
                if (!bSwapFlag)
                {
                    v = reader.ReadUInt64();
                    return true;
                }
                else
                {
                    v = 0;
                    fixed (ulong* pV = &v)
                    {
                        byte* pByte = (byte*)pV;
                        *(pByte + 7) = reader.ReadByte();
                        *(pByte + 6) = reader.ReadByte();
                        *(pByte + 5) = reader.ReadByte();
                        *(pByte + 4) = reader.ReadByte();
                        *(pByte + 3) = reader.ReadByte();
                        *(pByte + 2) = reader.ReadByte();
                        *(pByte + 1) = reader.ReadByte();
                        *pByte = reader.ReadByte();
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// The four raw bytes are reversed before being seen as a float, so the swap acts on the
        /// bit pattern, not on a converted number.
        /// </summary>
        static unsafe bool ReadFloat(BinaryReader reader, out float v, bool bSwapFlag)
        {
            v = 0.0F;
            try
            {
                if (!bSwapFlag)
                {
                    v = reader.ReadSingle();
                    return true;
                }
                else
                {
                    v = 0.0F;
                    fixed (float* pV = &v)
                    {
                        byte* pByte = (byte*)pV;
                        *(pByte + 3) = reader.ReadByte();
                        *(pByte + 2) = reader.ReadByte();
                        *(pByte + 1) = reader.ReadByte();
                        *pByte = reader.ReadByte();
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Double counterpart of ReadFloat; every scale, offset and range field of the dimension
        /// blocks goes through it.
        /// </summary>
        static unsafe bool ReadDouble(BinaryReader reader, out double v, bool bSwapFlag)
        {
            v = 0.0;
            try
            {
                if (!bSwapFlag)
                {
                    v = reader.ReadDouble();
                    return true;
                }
                else
                {
                    v = 0.0;
                    fixed (double* pV = &v)
                    {
                        byte* pByte = (byte*)pV;
                        *(pByte + 7) = reader.ReadByte();
                        *(pByte + 6) = reader.ReadByte();
                        *(pByte + 5) = reader.ReadByte();
                        *(pByte + 4) = reader.ReadByte();
                        *(pByte + 3) = reader.ReadByte();
                        *(pByte + 2) = reader.ReadByte();
                        *(pByte + 1) = reader.ReadByte();
                        *pByte = reader.ReadByte();
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Counts the chars before the first NUL, as for a C string, so the buffer has to contain a
        /// NUL for the loop to stop inside it.
        /// </summary>
        static unsafe int Length(char* s)
        {
            int i = 0;
            try
            {
                while (s[i] != 0)
                {
                    ++i;
                }
            }
            catch
            {

            }
            return i;
        }
        /// <summary>
        /// Compares a NUL-terminated buffer with a managed string: the lengths must match first, so
        /// a buffer with extra chars before its NUL never equals a shorter string, then each char
        /// is compared.
        /// </summary>
        static unsafe bool Equal(char* s, string str)
        {
            try
            {
                int length = Length(s);
                if (str.Length != length) return false;
                for (int i = 0; i < length; ++i)
                {
                    if (s[i] != str[i]) return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region File Read Functions
        /// <summary>
        /// Reads the fixed file header and sets versionNum and bSwapFlag for every later read. An
        /// unreadable or unknown byte-order marker throws ArgumentException instead of returning
        /// false; a failed read of any later field returns false.
        /// </summary>
        static unsafe bool ReadFileHeader(BinaryReader file, ref FileInfo fileInfo, ref int versionNum, ref bool bSwapFlag)
        {
            // The marker is read without swapping: both accepted values have equal high and low
            // bytes, so they read the same either way, and which of the two it is decides the
            // order of everything after it.
            if (!(ReadUInt16(file, out fileInfo.byteOrder, false)))
                throw new ArgumentException("File is not a valid wfm file", "file");
            if (fileInfo.byteOrder != 0xF0F0 && fileInfo.byteOrder != 0x0F0F)
                throw new ArgumentException("File is not a valid wfm file", "file");
            // Version text matching neither known string leaves the file handled as version 1.
            versionNum = 1;
            // 0xF0F0 marks a file whose multi-byte values must be reversed; 0x0F0F is read
            // natively.
            bSwapFlag = (0xF0F0 == fileInfo.byteOrder);

            try
            {
                // Copies the 8 version bytes one byte per char and writes a NUL at index 8, so
                // fileInfo.version has to hold at least 9 chars for Equal and Length to find its
                // end.
                fixed (char* pVer = fileInfo.version)
                {
                    int i;
                    byte[] buffer = new byte[8];
                    file.Read(buffer, 0, 8);
                    for (i = 0; i < 8; ++i)
                    {
                        pVer[i] = (char)buffer[i];
                    }
                    pVer[i] = '\0';
                }
            }
            catch
            {
                return false;
            }
            // Version 2 adds summaryFrameType to the reference data and version 3 stores
            // pointDensity as a double in each user view; versionNum carries this to the later
            // readers.
            fixed (char* s = fileInfo.version)
            {
                if (Equal(s, ":WFM#002"))
                    versionNum = 2;
                if (Equal(s, ":WFM#003"))
                    versionNum = 3;
            }
            // From here fields are read strictly in file order; each helper advances the stream,
            // so reordering or skipping one misaligns every field after it.
            if (!(ReadChar(file, out fileInfo.digInByteCount, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out fileInfo.bytesInEof, bSwapFlag)))
                return false;
            if (!(ReadChar(file, out fileInfo.bytesPerPoint, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out fileInfo.byteOffset, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out fileInfo.horzZoomScaleFactor, bSwapFlag)))
                return false;
            if (!(ReadFloat(file, out fileInfo.horzZoomPosition, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out fileInfo.vertZoomScaleFactor, bSwapFlag)))
                return false;
            if (!(ReadFloat(file, out fileInfo.vertZoomPosition, bSwapFlag)))
                return false;
            try
            {
                // The 32-byte label gets the same byte-to-char copy plus a NUL at index 32, so the
                // label buffer needs 33 chars.
                fixed (char* pLabel = fileInfo.label)
                {
                    int i;
                    byte[] buffer = new byte[32];
                    file.Read(buffer, 0, 32);
                    for (i = 0; i < 32; ++i)
                    {
                        pLabel[i] = (char)buffer[i];
                    }
                    pLabel[i] = '\0';
                }
            }
            catch
            {
                return false;
            }

            if (!(ReadInt32(file, out fileInfo.numOfFrames, bSwapFlag)))
                return false;
            return true;
        }
        /// <summary>
        /// Reads the reference-data block that opens the waveform header. Only reference sets
        /// holding vector or pixmap data pass; other set or data types throw instead of returning
        /// false, so callers receive the message.
        /// </summary>
        static bool ReadReferenceFileData(BinaryReader file, ref ReferenceFileData filedata, int versionNum, bool bSwapFlag)
        {
            int temp;
            if (!(ReadInt32(file, out temp, bSwapFlag)))
                return false;
            // The raw int is cast before the check, so an unknown value simply fails the
            // REFERENCE_SET comparison.
            filedata.setType = (WfmSetType)temp;
            if (filedata.setType != WfmSetType.REFERENCE_SET)
                throw new Exception(filedata.setType.ToString() + " wfm file type is not supported");
            if (!(ReadUInt32(file, out filedata.wfmCnt, bSwapFlag)))
                return false;
            if (!(ReadUInt64(file, out filedata.acquisitionCounter, bSwapFlag)))
                return false;
            if (!(ReadUInt64(file, out filedata.transactionStamp, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out filedata.slotID, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out filedata.isStatic, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out filedata.updateSpecCnt, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out filedata.impDimRefCnt, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out filedata.expDimRefCnt, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out temp, bSwapFlag)))
                return false;
            // temp is reused for the data type, read after the three dimension counts.
            filedata.dataType = (WfmDataType)temp;
            if (filedata.dataType != WfmDataType.WFMDATA_VECTOR &&
               filedata.dataType != WfmDataType.WFMDATA_PIXMAP)
                throw new Exception("Unsupported wfm file type");
            if (!(ReadInt64(file, out filedata.genPurposeCounter, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out filedata.accumulateWfmCnt, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out filedata.targetAccumulationCnt, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out filedata.curveRefCnt, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out filedata.numRequestedFastFrames, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out filedata.numAcquiredFastFrames, bSwapFlag)))
                return false;

            // summaryFrameType exists only from version 2 on; for version 1 it keeps its default
            // and the next int is taken as the display format.
            if (versionNum >= 2)
            {
                if (!(ReadUInt16(file, out filedata.summaryFrameType, bSwapFlag)))
                    return false;
            }
            if (!(ReadInt32(file, out temp, bSwapFlag)))
                return false;
            filedata.pixMapDsyFormat = (DisplayFormat)temp;
            if (!(ReadInt64(file, out filedata.pixMapMaxValue, bSwapFlag)))
                return false;
            return true;
        }
        /// <summary>
        /// Reads the user-view block that closes every explicit and implicit dimension.
        /// </summary>
        static unsafe bool ReadUserView(BinaryReader file, ref UserView view, int versionNum, bool bSwapFlag)
        {
            if (!(ReadDouble(file, out view.userScale, bSwapFlag)))
                return false;
            try
            {
                // userUnits receives 20 bytes as chars and no NUL is added, so its text is bounded
                // only by the 20-char width.
                fixed (char* pUserUnits = view.userUnits)
                {
                    byte[] buffer = new byte[20];
                    file.Read(buffer, 0, 20);
                    for (int i = 0; i < 20; ++i)
                    {
                        pUserUnits[i] = (char)buffer[i];
                    }
                }
            }
            catch
            {
                return false;
            }
            if (!(ReadDouble(file, out view.userOffset, bSwapFlag)))
                return false;
            uint temp;
            // Versions 1 and 2 store point density as a 32-bit unsigned count, widened here into
            // the double field; version 3 stores the double itself, so picking the wrong branch
            // shifts every later field by four bytes.
            if (versionNum <= 2)
            {
                if (!(ReadUInt32(file, out temp, bSwapFlag)))
                    return false;
                else
                    view.pointDensity = temp;
            }
            else
            {
                if (!(ReadDouble(file, out view.pointDensity, bSwapFlag)))
                    return false;
            }
            if (!(ReadDouble(file, out view.dHRef, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out view.dTrigDelay, bSwapFlag)))
                return false;
            return true;
        }
        /// <summary>
        /// Reads one explicit dimension: the scale and offset that turn stored values into physical
        /// ones, the 20-byte units, range values, sample format and storage type, range markers and
        /// a closing user view.
        /// </summary>
        static unsafe bool ReadExplicitDim(BinaryReader file, ref ExplicitDim dim, int versionNum, bool bSwapFlag)
        {
            int temp = 0;
            if (!(ReadDouble(file, out dim.dimScale, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out dim.offset, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out dim.size, bSwapFlag)))
                return false;
            try
            {
                // Units are copied byte by byte into 20 chars without an added NUL; ReadWfmDB and
                // Read stop copying at the first NUL or after 20 chars.
                fixed (char* pUnits = dim.units)
                {
                    byte[] buffer = new byte[20];
                    file.Read(buffer, 0, 20);
                    for (int i = 0; i < 20; ++i)
                    {
                        pUnits[i] = (char)buffer[i];
                    }
                }
            }
            catch
            {
                return false;
            }
            if (!(ReadDouble(file, out dim.min, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out dim.max, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out dim.resolution, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out dim.refPnt, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out temp, bSwapFlag)))
                return false;
            // format decides how VectorReader and GetWfmDB decode each stored sample; the cast
            // accepts any int, and unknown values end in their default branches.
            dim.format = (ExpFormatType)temp;
            if (!(ReadInt32(file, out temp, bSwapFlag)))
                return false;
            dim.storageType = (ExpStorateType)temp;
            if (!(ReadUInt32(file, out dim.nValue, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out dim.overRange, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out dim.underRange, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out dim.highRange, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out dim.lowRange, bSwapFlag)))
                return false;
            // The user view gets the same versionNum, so its pointDensity width follows the file
            // version.
            if (!(ReadUserView(file, ref dim.userView, versionNum, bSwapFlag)))
                return false;
            return true;
        }
        /// <summary>
        /// Reads one implicit dimension, laid out like an explicit one up to refPt, then a spacing
        /// count instead of the format and range fields, then a user view. The first implicit
        /// dimension supplies the horizontal axis in ReadWfmDB and Read; the second supplies
        /// ReadWfmDB's vertical axis.
        /// </summary>
        static unsafe bool ReadImplicitDim(BinaryReader file, ref ImplicitDim dim, int versionNum, bool bSwapFlag)
        {
            if (!(ReadDouble(file, out dim.dimScale, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out dim.offset, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out dim.size, bSwapFlag)))
                return false;
            try
            {
                fixed (char* pUnits = dim.units)
                {
                    byte[] buffer = new byte[20];
                    file.Read(buffer, 0, 20);
                    for (int i = 0; i < 20; ++i)
                    {
                        pUnits[i] = (char)buffer[i];
                    }
                }
            }
            catch
            {
                return false;
            }
            if (!(ReadDouble(file, out dim.min, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out dim.max, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out dim.resolution, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out dim.refPt, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out dim.spacing, bSwapFlag)))
                return false;
            if (!(ReadUserView(file, ref dim.userView, versionNum, bSwapFlag)))
                return false;
            return true;
        }
        /// <summary>
        /// Three fixed fields with no version-dependent layout; ReadWfmHeader calls it twice, once
        /// per base block.
        /// </summary>
        static bool ReadBaseInfo(BinaryReader file, ref BaseInfo baseinfo, bool bSwapFlag)
        {
            if (!(ReadUInt32(file, out baseinfo.realPointSpacing, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out baseinfo.sweep, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out baseinfo.typeOfBase, bSwapFlag)))
                return false;
            return true;
        }
        /// <summary>
        /// Reads the per-frame block for the one frame held in the header; its layout does not
        /// change with the version.
        /// </summary>
        static bool ReadPerFrameInfo(BinaryReader file, ref PerFrameInfo frame, bool bSwapFlag)
        {

            if (!(ReadUInt32(file, out frame.realPointOffset, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out frame.ttOffset, bSwapFlag)))
                return false;
            if (!(ReadDouble(file, out frame.fractSec, bSwapFlag)))
                return false;
            if (!(ReadUInt32(file, out frame.gmtSec, bSwapFlag)))
                return false;
            return true;
        }
        /// <summary>
        /// Reads the curve block whose offsets locate the samples: data begins dataStartOffset
        /// bytes after fileInfo.byteOffset, and the span up to postChargeStartOffset sets the
        /// vector sample count in GetHSize.
        /// </summary>
        static bool ReadCurveInfo(BinaryReader file, ref CurveInfo curve, bool bSwapFlag)
        {
            if (!(ReadInt32(file, out curve.stateFlags, bSwapFlag)))
                return false;
            // stateFlags packs four 2-bit fields, lowest bits first. For 0x9B (binary 10 01 10 11)
            // nulls is 3, valid 2, under 1 and over 2.
            curve.stateFlags_flagNulls = (StateInfo)(curve.stateFlags & 0x03);
            curve.stateFlags_flagValid = (StateInfo)((curve.stateFlags >> 2) & 0x03);
            curve.stateFlags_flagUnder = (StateInfo)((curve.stateFlags >> 4) & 0x03);
            curve.stateFlags_flagOver = (StateInfo)((curve.stateFlags >> 6) & 0x03);

            if (!(ReadInt32(file, out curve.typeOfCheckSum, bSwapFlag)))
                return false;
            if (!(ReadInt16(file, out curve.checkSum, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out curve.preChargeStartOffset, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out curve.dataStartOffset, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out curve.postChargeStartOffset, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out curve.postChargeStopOffset, bSwapFlag)))
                return false;
            if (!(ReadInt32(file, out curve.endOfCurveBufferOffset, bSwapFlag)))
                return false;
            return true;
        }
        /// <summary>
        /// Reads the waveform header that follows the file header; the sections must come in
        /// exactly this order: reference data, two explicit dimensions, two implicit dimensions,
        /// two base blocks, one per-frame block, then curve info. A failed read returns false at
        /// once, leaving later sections at their defaults.
        /// </summary>
        static bool ReadWfmHeader(BinaryReader file, ref WfmHeaderInfo wfmInfo, int versionNum, bool bSwapFlag)
        {
            ushort len;
            // The leading 16-bit value is consumed so that the reference data starts at the right
            // position.
            if (!(ReadUInt16(file, out len, bSwapFlag)))
                return false;
            if (!(ReadReferenceFileData(file, ref wfmInfo.refFileData, versionNum, bSwapFlag)))
                return false;
            if (!(ReadExplicitDim(file, ref wfmInfo.explicitDim1, versionNum, bSwapFlag)))
                return false;
            if (!(ReadExplicitDim(file, ref wfmInfo.explicitDim2, versionNum, bSwapFlag)))
                return false;
            if (!(ReadImplicitDim(file, ref wfmInfo.implicitDim1, versionNum, bSwapFlag)))
                return false;
            if (!(ReadImplicitDim(file, ref wfmInfo.implicitDim2, versionNum, bSwapFlag)))
                return false;
            if (!(ReadBaseInfo(file, ref wfmInfo.baseInfo1, bSwapFlag)))
                return false;
            if (!(ReadBaseInfo(file, ref wfmInfo.baseInfo2, bSwapFlag)))
                return false;
            if (!(ReadPerFrameInfo(file, ref wfmInfo.perFrameInfo, bSwapFlag)))
                return false;
            if (!(ReadCurveInfo(file, ref wfmInfo.curveInfo, bSwapFlag)))
                return false;
            return true;
        }
        static bool ReadFastFrameInfo(BinaryReader file, ref FFrameInfo ffInfo, bool bSwapFlag)
        {
            return true;
        }
        #endregion
        /// <summary>
        /// Classifies a header as a two-dimensional grid file: a reference set with one explicit
        /// and two implicit dimensions holding pixmap or database data. Every other header counts
        /// as a vector file in IsValidVectorFile and Read.
        /// </summary>
        static bool IsDPOWfm(WfmHeaderInfo wfmInfo)
        {
            return wfmInfo.refFileData.setType == WfmSetType.REFERENCE_SET &&
               wfmInfo.refFileData.expDimRefCnt == 1 &&
               wfmInfo.refFileData.impDimRefCnt == 2 &&
               (
                  wfmInfo.refFileData.dataType == WfmDataType.WFMDATA_PIXMAP ||
                  wfmInfo.refFileData.dataType == WfmDataType.WFMDATA_WFMDB);
        }
        /// <summary>
        /// Number of horizontal samples. Grid files take implicitDim1.size; vector files divide the
        /// curve's data span by the point width, e.g. dataStartOffset 0 and postChargeStartOffset
        /// 2000 with 2 bytes per point give 1000 samples. A zero point width gives 0 instead of
        /// dividing by zero.
        /// </summary>
        static long GetHSize(FileInfo fileInfo, WfmHeaderInfo wfmInfo)
        {
            if (IsDPOWfm(wfmInfo))
                return wfmInfo.implicitDim1.size;
            if (fileInfo.bytesPerPoint == 0)
                return 0;
            // Integer division drops a trailing partial point; bytesPerPoint is a char and widens
            // to int here.
            return (wfmInfo.curveInfo.postChargeStartOffset - wfmInfo.curveInfo.dataStartOffset) / (fileInfo.bytesPerPoint);
        }
        /// <summary>
        /// Loads a grid file's cells into a [vertical, horizontal] array. A 0-by-0 array signals
        /// any failure, which ReadWfmDB turns into an exception through its dimension check.
        /// </summary>
        static ulong[,] GetWfmDB(BinaryReader file, FileInfo fileInfo, WfmHeaderInfo wfmInfo, bool bSwapFlag)
        {
            long nCurveStart;
            // The uint sizes are cast to int, so a size above int.MaxValue turns negative and is
            // rejected by the check below.
            int hSize = (int)wfmInfo.implicitDim1.size;
            int vSize = (int)wfmInfo.implicitDim2.size;
            nCurveStart = (long)fileInfo.byteOffset + wfmInfo.curveInfo.dataStartOffset;
            // Bytes from the first cell to end of file; negative when the header points past the
            // end.
            long available = file.BaseStream.Length - nCurveStart;
            // Rejects grids that cannot fit in the remaining bytes at 8 bytes per cell; the long
            // cast and the division of available avoid overflow. E.g. 1000 by 252 cells need
            // 2,016,000 bytes, so available must be at least that.
            if (hSize < 0 || vSize < 0 || nCurveStart < 0 || available < 0 ||
                (long)hSize * vSize > available / sizeof(ulong))
                return new ulong[0, 0];
            ulong[,] ret = new ulong[vSize, hSize];
            try
            {
                file.BaseStream.Seek(nCurveStart, SeekOrigin.Begin);
                // Cells are stored column by column: for each horizontal index, all vSize vertical
                // cells follow in turn. With hSize 0 the loop never runs and the zero-width array
                // is returned whatever the format.
                for (int i = 0; i < hSize; ++i)
                {
                    // Only 64-bit unsigned cells are decoded; any other format returns the empty
                    // grid on the first column.
                    switch (wfmInfo.explicitDim1.format)
                    {
                        case ExpFormatType.EXPLICIT_UINT64:
                            ulong v = 0;
                            for (int j = 0; j < vSize; ++j)
                            {
                                ReadUInt64(file, out v, bSwapFlag);
                                // Each count is scaled as a double and truncated back to ulong;
                                // with dimScale 1 and offset 0 the stored count passes through
                                // unchanged.
                                ret[j, i] = (ulong)(v * wfmInfo.explicitDim1.dimScale + wfmInfo.explicitDim1.offset);
                            }
                            break;

                        default:
                            return new ulong[0, 0];
                    }
                }

            }
            catch
            {
                // Seek or read exceptions raised inside the loop also produce the empty grid.
                return new ulong[0, 0];
            }
            return ret;
        }
        /// <summary>
        /// Sets up a vector without reading samples: it stores the count and a VectorReader holding
        /// the open stream, reader and parsed headers, which decodes samples when asked. The stream
        /// therefore has to stay open after Read returns.
        /// </summary>
        static void GetCurveData(ref INormalizedVector v, Stream file, BinaryReader binFile, FileInfo fileInfo, WfmHeaderInfo wfmInfo, bool bSwapFlag)
        {
            v.Count = (int)GetHSize(fileInfo, wfmInfo);
            v.ReadVector = new VectorReader(file, binFile, fileInfo, wfmInfo, bSwapFlag);
        }

        /// <summary>
        /// Sums every byte in [dataStart, dataEnd) as an unsigned value and restores the stream
        /// position, so it can run in the middle of parsing. E.g. bytes 0x01 0xFF 0x10 sum to
        /// 0x110.
        /// </summary>
        public static ulong CalculateChecksum(long dataStart, long dataEnd, long checksumStart, BinaryReader file)
        {
            long pos = file.BaseStream.Position;
            ulong checksum = 0;
            file.BaseStream.Seek(dataStart, SeekOrigin.Begin);
            for (long i = dataStart; i < dataEnd; ++i)
            {
                checksum += file.ReadByte();
            }
            file.BaseStream.Seek(pos, SeekOrigin.Begin);
            return checksum;
        }

        /// <summary>
        /// Compares the byte sum of everything before offset bytesInEof + 7 with the 8-byte value
        /// stored at that offset, read in the file's byte order. The position is saved and restored
        /// around both steps, so this can run between other reads.
        /// </summary>
        static bool ValidateCheckSum(FileInfo fileInfo, BinaryReader file, bool bSwapFlag)
        {
            long pos = file.BaseStream.Position;
            long dataStart = 0;
            long dataEnd = fileInfo.bytesInEof + 7;
            long checksumStart = fileInfo.bytesInEof + 7;
            ulong checksum = CalculateChecksum(dataStart, dataEnd, checksumStart, file);
            ulong check = 0;
            file.BaseStream.Seek(checksumStart, SeekOrigin.Begin);
            ReadUInt64(file, out check, bSwapFlag);
            file.BaseStream.Seek(pos, SeekOrigin.Begin);
            return check == checksum;
        }
        /// <summary>
        /// Opens the file, parses only the two headers, and reports true for a vector file: a
        /// header that parses and that IsDPOWfm does not class as a grid.
        /// </summary>
        public static bool IsValidVectorFile(string filename)
        {
            // File.OpenRead sits outside the try, so a missing or unreadable file throws to the
            // caller instead of returning false.
            FileStream file = File.OpenRead(filename);
            try
            {
                int versionNum = 1;
                // Closing this BinaryReader also closes file; the finally close covers the paths
                // that leave through an exception.
                BinaryReader readerFile = new BinaryReader(file, System.Text.Encoding.ASCII);
                FileInfo fileInfo = new FileInfo();
                WfmHeaderInfo wfmInfo = new WfmHeaderInfo();
                bool bSwapFlag = false;
                if (!(ReadFileHeader(readerFile, ref fileInfo, ref versionNum, ref bSwapFlag)))
                {
                    readerFile.Close();
                    return false;
                }
                if (!(ReadWfmHeader(readerFile, ref wfmInfo, versionNum, bSwapFlag)))
                {
                    readerFile.Close();
                    return false;
                }
                readerFile.Close();
                return !IsDPOWfm(wfmInfo);
            }
            catch
            {
                // Parse exceptions, such as the byte-order or unsupported-type errors, become
                // false here.
                return false;
            }
            finally
            {
                file.Close();
            }

        }
        /// <summary>
        /// Same header parse as IsValidVectorFile with the opposite verdict: true only for grid
        /// files.
        /// </summary>
        public static bool IsValidWfmDBFile(string filename)
        {
            FileStream file = File.OpenRead(filename);
            try
            {
                int versionNum = 1;
                BinaryReader readerFile = new BinaryReader(file, System.Text.Encoding.ASCII);
                FileInfo fileInfo = new FileInfo();
                WfmHeaderInfo wfmInfo = new WfmHeaderInfo();
                bool bSwapFlag = false;
                if (!(ReadFileHeader(readerFile, ref fileInfo, ref versionNum, ref bSwapFlag)))
                {
                    readerFile.Close();
                    return false;
                }
                if (!(ReadWfmHeader(readerFile, ref wfmInfo, versionNum, bSwapFlag)))
                {
                    readerFile.Close();
                    return false;
                }
                readerFile.Close();
                return IsDPOWfm(wfmInfo);
            }
            catch
            {
                return false;
            }
            finally
            {
                file.Close();
            }
        }
        /// <summary>
        /// True for any file whose two headers parse, grid or vector; curve data and checksum are
        /// not examined.
        /// </summary>
        public static bool IsValidFile(string filename)
        {
            FileStream file = File.OpenRead(filename);
            try
            {
                int versionNum = 1;
                BinaryReader readerFile = new BinaryReader(file, System.Text.Encoding.ASCII);
                FileInfo fileInfo = new FileInfo();
                WfmHeaderInfo wfmInfo = new WfmHeaderInfo();
                bool bSwapFlag = false;
                if (!(ReadFileHeader(readerFile, ref fileInfo, ref versionNum, ref bSwapFlag)))
                {
                    readerFile.Close();
                    return false;
                }
                if (!(ReadWfmHeader(readerFile, ref wfmInfo, versionNum, bSwapFlag)))
                {
                    readerFile.Close();
                    return false;
                }
                readerFile.Close();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                file.Close();
            }
        }
        /// <summary>
        /// Loads a grid file into wfmdb in full, in this order: headers, grid cells, checksum, size
        /// check, then cells and axis settings. Every failure throws, either ArgumentException or
        /// the parser's own exception, so the method returns true or throws.
        /// </summary>
        public static unsafe bool ReadWfmDB(IWaveformDB wfmdb, string filename)
        {
            FileStream file = File.OpenRead(filename);
            try
            {
                int versionNum = 1;
                BinaryReader readerFile = new BinaryReader(file, System.Text.Encoding.ASCII);
                FileInfo fileInfo = new FileInfo();
                WfmHeaderInfo wfmInfo = new WfmHeaderInfo();
                FFrameInfo ffInfo = new FFrameInfo();
                bool bSwapFlag = false;
                if (!(ReadFileHeader(readerFile, ref fileInfo, ref versionNum, ref bSwapFlag)))
                {
                    readerFile.Close();
                    throw new ArgumentException("File is not a valid wfm file - bad file header", "filename");
                }
                if (!(ReadWfmHeader(readerFile, ref wfmInfo, versionNum, bSwapFlag)))
                {
                    readerFile.Close();
                    throw new ArgumentException("File is not a valid wfm file - bad wfm header", "filename");
                }
                if (!(ReadFastFrameInfo(readerFile, ref ffInfo, bSwapFlag)))
                {
                    readerFile.Close();
                    throw new ArgumentException("File is not a valid wfm file - bad fast frame info", "filename");
                }
                // The grid is read before the checksum; ValidateCheckSum seeks on its own and
                // restores the position GetWfmDB left.
                ulong[,] wfm = GetWfmDB(readerFile, fileInfo, wfmInfo, bSwapFlag);
                if (!ValidateCheckSum(fileInfo, readerFile, bSwapFlag))
                {
                    readerFile.Close();
                    throw new ArgumentException("Invalid Checksum", "filename");
                }
                // An empty grid from GetWfmDB fails this size check unless both header sizes are
                // zero, which is how decoding failures become an exception.
                int hSize = (int)wfmInfo.implicitDim1.size;
                int vSize = (int)wfmInfo.implicitDim2.size;
                if (wfm.GetLength(0) != vSize || wfm.GetLength(1) != hSize)
                {
                    readerFile.Close();
                    throw new ArgumentException("File is not a valid wfm file - bad curve data", "filename");
                }
                wfmdb.Horizontal.Count = hSize;
                wfmdb.Vertical.Count = vSize;
                // acquisitionCounter from the reference data becomes the database's write count.
                wfmdb.WriteCount = wfmInfo.refFileData.acquisitionCounter;

                for (int j = 0; j < vSize; ++j)
                    for (int i = 0; i < hSize; ++i)
                    {
                        wfmdb[j, i] = wfm[j, i];
                    }
                wfmdb.SourceName = filename;
                // Spacing and Offset come from the first implicit dimension; a zero scale forces
                // Offset to 0.
                wfmdb.Horizontal.Spacing = wfmInfo.implicitDim1.dimScale;
                if (wfmInfo.implicitDim1.dimScale != 0)
                    wfmdb.Horizontal.Offset = wfmInfo.implicitDim1.offset;
                else
                    wfmdb.Horizontal.Offset = 0;
                // Units start empty and gain chars up to the first NUL or the 20-char limit, since
                // the stored units carry no terminator of their own.
                wfmdb.Horizontal.Units = "";
                for (int i = 0; i < 20; ++i)
                {
                    if (wfmInfo.implicitDim1.units[i] == '\0')
                        break;
                    wfmdb.Horizontal.Units += wfmInfo.implicitDim1.units[i];
                }
                // The second implicit dimension supplies the vertical axis in the same way.
                wfmdb.Vertical.Spacing = wfmInfo.implicitDim2.dimScale;
                if (wfmInfo.implicitDim2.dimScale != 0)
                    wfmdb.Vertical.Offset = wfmInfo.implicitDim2.offset;
                else
                    wfmdb.Vertical.Offset = 0;
                wfmdb.Vertical.Units = "";
                for (int i = 0; i < 20; ++i)
                {
                    if (wfmInfo.implicitDim2.units[i] == '\0')
                        break;
                    wfmdb.Vertical.Units += wfmInfo.implicitDim2.units[i];
                }

                readerFile.Close();
                return true;
            }
            catch (Exception e)
            {
                // Rethrows the caught exception; the finally block still closes the file.
                throw e;
            }
            finally
            {
                file.Close();
            }
        }
        /// <summary>
        /// Parses a vector file from an already open stream and attaches a lazy VectorReader to v.
        /// On success the stream and reader stay open for that VectorReader; on any failure both
        /// are closed before the exception is rethrown.
        /// </summary>
        public static unsafe bool Read(INormalizedVector v, Stream file, string sourcename)
        {
            BinaryReader read = new BinaryReader(file, System.Text.Encoding.ASCII);
            try
            {
                int versionNum = 1;
                FileInfo fileInfo = new FileInfo();
                WfmHeaderInfo wfmInfo = new WfmHeaderInfo();
                FFrameInfo ffInfo = new FFrameInfo();
                bool bSwapFlag = false;
                if (!(ReadFileHeader(read, ref fileInfo, ref versionNum, ref bSwapFlag)))
                    throw new ArgumentException("File is not a valid wfm file - bad file header", "filename");
                if (!(ReadWfmHeader(read, ref wfmInfo, versionNum, bSwapFlag)))
                    throw new ArgumentException("File is not a valid wfm file - bad wfm header", "filename");
                // Grid files are rejected before any curve setup.
                if (IsDPOWfm(wfmInfo))
                    throw new ArgumentException("File is not a vector wfm file", "filename");

                if (!(ReadFastFrameInfo(read, ref ffInfo, bSwapFlag)))
                    throw new ArgumentException("File is not a valid wfm file - bad fast frame info", "filename");
                // Only the sample count and reader are set here; no samples are read before the
                // checksum is checked.
                GetCurveData(ref v, file, read, fileInfo, wfmInfo, bSwapFlag);
                // A mismatch throws, and the catch closes the stream that v's reader now holds.
                if (!ValidateCheckSum(fileInfo, read, bSwapFlag))
                    throw new ArgumentException("Invalid Checksum", "filename");
                v.SourceName = sourcename;
                v.Horizontal.Spacing = wfmInfo.implicitDim1.dimScale;
                // ZeroIndex is the sample index where the axis value is zero, -offset / dimScale.
                // E.g. offset -5e-6 and dimScale 1e-8 give 500; a zero scale gives index 0 instead
                // of dividing by zero.
                if (wfmInfo.implicitDim1.dimScale != 0)
                    v.Horizontal.ZeroIndex = -(wfmInfo.implicitDim1.offset /
                                                wfmInfo.implicitDim1.dimScale);
                else
                    v.Horizontal.ZeroIndex = 0;
                v.Horizontal.Units = "";
                for (int i = 0; i < 20; ++i)
                {
                    if (wfmInfo.implicitDim1.units[i] == '\0')
                        break;
                    v.Horizontal.Units += wfmInfo.implicitDim1.units[i];
                }
                // Vertical units come from the explicit dimension, which also scales the sample
                // values, while the horizontal axis uses the first implicit dimension.
                v.Vertical.Units = "";
                for (int i = 0; i < 20; ++i)
                {
                    if (wfmInfo.explicitDim1.units[i] == '\0')
                        break;
                    v.Vertical.Units += wfmInfo.explicitDim1.units[i];
                }
                return true;
            }
            catch (Exception e)
            {
                read.Close();
                file.Close();
                throw e;
            }
        }
        /// <summary>
        /// Opens the file and hands the stream to Read; on success the VectorReader attached to v
        /// keeps it and closes it in Dispose.
        /// </summary>
        public static bool Read(INormalizedVector v, string filename)
        {
            return Read(v, File.OpenRead(filename), filename);
        }

        /// <summary>
        /// Fetches scaled samples on demand for a vector set up by Read, using the stream and
        /// headers captured at that time.
        /// </summary>
        internal class VectorReader : IReadWaveformData, IDisposable
        {
            /// <summary>
            /// The stream given to Read; Dispose closes it together with the reader.
            /// </summary>
            private Stream m_file;
            /// <summary>
            /// All seeking and sample reads go through this reader and its BaseStream.
            /// </summary>
            private BinaryReader m_binFile;
            private FileInfo m_fileInfo;
            private WfmHeaderInfo m_wfmInfo;
            /// <summary>
            /// Byte order taken from the file's marker, applied to every multi-byte sample read.
            /// </summary>
            private bool m_bSwapFlag;

            /// <summary>
            /// Only stores the parsed state; nothing is read from the stream until Read is called.
            /// </summary>
            public VectorReader(Stream file, BinaryReader binFile, FileInfo fileInfo, WfmHeaderInfo hdr, bool swap)
            {
                m_file = file;
                m_binFile = binFile;
                m_fileInfo = fileInfo;
                m_wfmInfo = hdr;
                m_bSwapFlag = swap;
            }
            /// <summary>
            /// offset is a sample count, converted to bytes at the file's point size, and buf
            /// must hold at least length values. Returns length, or 0 for a format it cannot
            /// decode. A read past the end yields offset-only values, because the helpers return 0
            /// on failure.
            /// </summary>
            public long Read(long offset, long length, double[] buf)
            {
                // Samples begin dataStartOffset bytes after byteOffset. E.g. byteOffset 1000,
                // dataStartOffset 64, 2 bytes per point and offset 10 seek to byte 1084.
                long nCurveStart = m_fileInfo.byteOffset + m_wfmInfo.curveInfo.dataStartOffset;
                m_binFile.BaseStream.Seek(nCurveStart + offset * m_fileInfo.bytesPerPoint, SeekOrigin.Begin);
                // The seek uses bytesPerPoint while each case reads the width its format implies,
                // so the two agree only when the file's point size matches its format. Each raw
                // value becomes value * dimScale + offset from the first explicit dimension.
                switch (m_wfmInfo.explicitDim1.format)
                {
                    // Single bytes need no swap and are read directly with ReadSByte, which throws
                    // at end of stream rather than returning false.
                    case ExpFormatType.EXPLICIT_INT8:
                        for (int i = 0; i < length; ++i)
                            buf[i] = m_binFile.ReadSByte() * m_wfmInfo.explicitDim1.dimScale + m_wfmInfo.explicitDim1.offset;
                        break;
                    case ExpFormatType.EXPLICIT_INT16:
                        {
                            short val = 0;
                            for (int i = 0; i < length; ++i)
                            {
                                // Each pass reads the next 2 bytes in the file's byte order; e.g.
                                // raw 100 with dimScale 0.01 and offset -0.5 gives 0.5.
                                ReadInt16(m_binFile, out val, m_bSwapFlag);
                                buf[i] = val * m_wfmInfo.explicitDim1.dimScale + m_wfmInfo.explicitDim1.offset;
                            }
                            break;
                        }
                    case ExpFormatType.EXPLICIT_INT32:
                        {
                            int val = 0;
                            for (int i = 0; i < length; ++i)
                            {
                                ReadInt32(m_binFile, out val, m_bSwapFlag);
                                buf[i] = val * m_wfmInfo.explicitDim1.dimScale + m_wfmInfo.explicitDim1.offset;
                            }
                            break;
                        }
                    case ExpFormatType.EXPLICIT_FP32:
                        {
                            float val = 0F;
                            for (int i = 0; i < length; ++i)
                            {
                                ReadFloat(m_binFile, out val, m_bSwapFlag);
                                buf[i] = val * m_wfmInfo.explicitDim1.dimScale + m_wfmInfo.explicitDim1.offset;
                            }
                            break;
                        }
                    case ExpFormatType.EXPLICIT_FP64:
                        {
                            double val = Double.NaN;
                            for (int i = 0; i < length; ++i)
                            {
                                ReadDouble(m_binFile, out val, m_bSwapFlag);
                                buf[i] = val * m_wfmInfo.explicitDim1.dimScale + m_wfmInfo.explicitDim1.offset;
                            }
                            break;
                        }
                    // Formats with no decoder here return 0 and leave buf untouched, although the
                    // seek has already moved the stream.
                    default:
                        return 0;
                }
                return length;
            }
            /// <summary>
            /// Closes the stream and then its reader; Read cannot be called after this.
            /// </summary>
            public void Dispose()
            {
                m_file.Close();
                m_binFile.Close();
            }
        }
    }
}
