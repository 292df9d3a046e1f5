using System;
using Zalrotor.RF.RSA.Shared;
using System.Runtime.CompilerServices;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
	/// <summary>Provides access to the Pi native dll.</summary>
	public class PiNativeWrapper
	{
		/// <summary>Initializes the Gpib server</summary>
		public static void GpibInit()
		{
			Module1.GpibInitialize();
		}

		/// <summary>Starts the Gpib server</summary>
		public static void GpibRun()
		{
			Module1.GpibStartRunning();
		}

		/// <summary>Initializes the Virtual Gpib server</summary>
		public static void VirtualGpibInit()
		{
			Module1.AppsInterfaceStartup();
		}

		/// <summary>Shuts down the Gpib server</summary>
		public static void GPIBShutdown()
		{
			Module1.GpibShutdown();
		}

		/// <summary>Loads all the IPI submodules of the default plug-in folder.</summary>
		public static void LoadGrammars()
		{
			LoadGrammarsHelper(PluginManager.DefaultPluginPath);
		}

		/// <summary>Loads all the IPI submodules.</summary>
		/// <param name="path">Containing the IPI submodules.</param>
		private static void LoadGrammarsHelper(String path)
		{
			PluginManager.PluginPath = path;

			Type[] arguments = new Type[] { typeof(IPI) };
			// Only the first result row is read, because a single plugin interface type is passed
			// in.
			Type[][] piModuleTypes = PluginManager.LoadPluginTypes(arguments);

			for (int index = 0; index < piModuleTypes[0].Length; index++)
			{
				Type pluginType = piModuleTypes[0][index];
				object plugin = PluginManager.CreateInstance(pluginType);
				IPI ipi = plugin as IPI;
				// Types that load but don't implement IPI are skipped quietly.
				if (null != ipi)
				{
					try
					{
						ipi.AddPIGrammar();
					}
					catch (Exception)
					{
						// We don't want the scope to crash if a DDL plugin doesn't initialize properly
					}
				}
			}
		}
	}
}
