/*
 * Internal search definition that searches, reporting whether results are new, validates its
 * sources and is disposable.
 */
using System;
using SA=Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    internal interface ISearchDefinitionInternal:SA.ISearchDefinition,IDisposable
    {
        SA.ISearchResult[] Search(out bool newResults);
        void ValidateSources();
    }
}
