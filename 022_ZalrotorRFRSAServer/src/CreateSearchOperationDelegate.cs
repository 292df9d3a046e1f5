/*
 * Creates an internal search operation from a type name and output.
 */
using SA=Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.RSA.Server
{
    public delegate SA.ISearchOperationInternal CreateSearchOperationDelegate(string searchOpTypeName, string output);
}
