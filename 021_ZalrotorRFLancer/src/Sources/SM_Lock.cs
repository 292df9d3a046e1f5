/*
 * Declares SM_Lock as a public class with no members.
 */
namespace Zalrotor.RF.Lancer.Sources
{
	public class SM_Lock
	{
	}
}
