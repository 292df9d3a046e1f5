/*
 * Persist and Exit both have empty bodies, so calling either one does nothing.
 */
namespace Zalrotor.RF.RSA.Server
{
	public class AppModuleManager
	{
		public void Persist()
		{
		}

		public void Exit()
        {
		}
	}
}
