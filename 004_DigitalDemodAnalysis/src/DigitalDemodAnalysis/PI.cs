using Zalrotor.RF.RSA.PiSharpWrapperdll;

using NativeErrorCodes=RSA.ErrorCodes;
using ManagedErrorCodes = Zalrotor.RF.RSA.ErrorCodes;
using Zalrotor.RF.RSA.RSAShared;
//Some interface names are the same between the wrapper and core libraries.  Rename the core interface namespaces
using CoreDataMap = RSA.DataMap;
using CoreTraceDataMap = RSA.TraceDataMap;

using CoreInformationFetcher = RSA.InformationFetcher;
using CoreBooleanMap = RSA.BooleanMap;
using CoreDoubleMap = RSA.DoubleMap;
using CoreStringMap = RSA.StringMap;
using CoreCompositeMap = RSA.CompositeMap;


namespace DigitalDemodAnalysis
{
    /// <summary>
    /// Empty class whose only role is to carry the IPI interface from the native wrapper into this
    /// namespace under the name PI.
    /// </summary>
    public class PI : Zalrotor.RF.RSA.PiNativeWrapperdll.IPI
    {
    }
}
