/*
 * Reads a range of IQ samples, given by a start index and a count, in single or double precision.
 * Each method fills either a passed array or one returned through out, and reports a bool.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Record holding IQ data.
    /// </summary>
    public interface IIQData : IRecord, IDisposable
    {
        bool GetData(int StartIndex, int Count, IQArray array);
        bool GetData2(int StartIndex, int Count, out IQArray array);
        bool GetDoubleData(int StartIndex, int Count, IQDoubleArray array);
        bool GetDoubleData2(int StartIndex, int Count, out IQDoubleArray array);
    }
}
