/*
 * Looks up a result by measurement id and result id.
 */
using SA=Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.RSA.Server
{
    public delegate SA.IResult GetResultDelegate(string measurementId, int resultId);
}
