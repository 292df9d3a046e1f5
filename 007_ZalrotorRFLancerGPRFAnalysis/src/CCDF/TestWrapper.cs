/*
 * Declares an empty public class whose single declared member is a parameterless constructor with
 * no body.
 */
namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    public class TestWrapper
     {
       public TestWrapper()
        {
        }
     }
}
