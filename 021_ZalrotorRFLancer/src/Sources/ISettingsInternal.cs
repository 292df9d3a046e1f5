/*
 * Internal settings contract that connects through a Registration, exposes acquisition and trigger
 * parameters and version numbers, applies updates, and disconnects; it is disposable, so its owner
 * must release it.
 */
using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.Sources
{
	public interface ISettingsInternal : IDisposable
	{
		#region Internal server properties

		bool Connected { get; }

		#endregion

		#region Internal server methods
		void ConnectSettings(Registration reg);
		void DisconnectSettings();
		ISourceSettingsBase GetAcquisitionParameters();
		ISourceSettingsBase GetTriggerParameters();
		int GetCurrentSettingsVersion();
		int GetNewSettingsVersion();
		int UpdateSettings(bool controllingHW);
		CompositeCell PersistentCells { get; }
		#endregion
	}
}
