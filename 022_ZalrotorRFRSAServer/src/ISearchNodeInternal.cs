/*
 * Internal search node tied to a measurement id and result id, which validates its source,
 * searches and is disposable.
 */
using System;
using SA = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    internal interface ISearchNodeInternal : SA.ISearchNode, IDisposable
    {
        string MeasurementId { get; }
        int ResultId { get; }
        void ValidateSource();
        SA.ISearchResult[] Search();
    }
}
