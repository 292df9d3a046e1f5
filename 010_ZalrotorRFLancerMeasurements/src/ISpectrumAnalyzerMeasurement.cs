/*
 * Pairs a spectrum analyzer measurement's parameters with its results, on top of IMeasurement and
 * IDisposable.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISpectrumAnalyzerMeasurement : IMeasurement, IDisposable
    {
        #region ISpectrumAnalyzerMeasurement Members
        ISpectrumAnalyzerParameters Parameters { get; }
        ISpectrumAnalyzerResults Results { get; }

        #endregion
    }
}
