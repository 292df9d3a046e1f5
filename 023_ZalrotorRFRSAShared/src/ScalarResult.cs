/*
 * Exposes the shared invalid-value constant as a static field on ScalarResult.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public class ScalarResult
    {
        public ScalarResult()
        {
        }
        public static double InvalidValue = Constants.InvalidValue;
    }
}
