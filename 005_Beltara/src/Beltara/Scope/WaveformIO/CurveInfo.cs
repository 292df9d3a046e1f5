using System.Runtime.InteropServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Sequential layout mirrors the file's curve block; reordering shifts every offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CurveInfo
    {
        // Additional information about the curve buffer's content
        public int stateFlags;	// This one is not directly mapped on the file structure, this is a bit-field summary of the ones below.
        /// <summary>
        /// Each flag holds a StateInfo of Yes, No or Maybe.
        /// </summary>
        public StateInfo stateFlags_flagOver;
        public StateInfo stateFlags_flagUnder;
        public StateInfo stateFlags_flagValid;
        public StateInfo stateFlags_flagNulls;
        public int typeOfCheckSum;
        public short checkSum;

        // Description of the offsets contained inside the curve buffer
        public int preChargeStartOffset;
        /// <summary>
        /// Offsets describe the curve buffer in order: precharge, data, postcharge, end.
        /// </summary>
        public int dataStartOffset;
        public int postChargeStartOffset;
        public int postChargeStopOffset;
        public int endOfCurveBufferOffset;
    }
}
