/*
 * Pairs time overview parameters with time overview results, on top of IMeasurement and
 * IDisposable.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ITimeOverviewMeasurement : IMeasurement, IDisposable
    {
        ITimeOverviewParameters Parameters { get; }
        ITimeOverviewResults Results { get; }
    }
}
