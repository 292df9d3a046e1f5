/*
 * Internal limit object whose operation turns a result into search results.
 */
using Zalrotor.RF.RSA.Shared;
using SA = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    internal interface ILimitObjectInternal : SA.ILimitObject
    {
        ISearchResult[] Operation(IResult source);
    }
}
