using System.Runtime.InteropServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Sequential; it is the first block of WfmHeaderInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ReferenceFileData
    {
        public WfmSetType setType;
        public uint wfmCnt;
        public ulong acquisitionCounter;
        public ulong transactionStamp;
        public int slotID;
        public int isStatic;
        public uint updateSpecCnt;
        public uint impDimRefCnt;
        public uint expDimRefCnt;
        public WfmDataType dataType;
        public long genPurposeCounter;
        public uint accumulateWfmCnt;
        public uint targetAccumulationCnt;
        public uint curveRefCnt;
 
        ////////////////////
        // <-- V3: Fast Frame related:
        // Note: These 3 "reserved" fields used to be:
        //		  1- "impDimRefCntMap"
        //		  2- "expDimRefCntMap"
        //		  3- "curveRefCntMap"
        // the required sizes for storing these count values are, due
        // to the specs, not met by the available size in this file structure
        // (2^32-1 (32-bit) value needed, 2^16-1 (16-bit) available).
        //
        // Therefore, the counters are moved to the location below,
        // above the added "summaryFrameType" field.
 
        public uint numRequestedFastFrames;
        public uint numAcquiredFastFrames;
 
        // Summary frame: where index 0 contains the
        // "envelope" (min and max).
        // Shall not be set to WFMSUM_FRAME_ACCUMULATE
        // since accumulate is not supported in V2.
        /// <summary>
        /// WfmSumFrame
        /// </summary>
        public ushort summaryFrameType;
 
        ////////////////////
        // <-- V4: add pixel map related info:
        public DisplayFormat pixMapDsyFormat;
        /// <summary>
        /// pixMapDsyFormat is a DisplayFormat value, from 1 to 3 for real formats.
        /// </summary>
        public long pixMapMaxValue;
    }
}
