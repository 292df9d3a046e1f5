/*
 * Signature for a callback that receives the file name of a screen dump.
 */
namespace Zalrotor.RF.RSA.Shared {
    public delegate void ScreenDumpDelegate(string fileName);
}
