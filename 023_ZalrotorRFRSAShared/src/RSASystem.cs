/*
 * Holds the process-wide IRSASystem in a static field and builds the RSA folder paths from the
 * application base folder and the per-machine data folder.
 */
using System.Diagnostics;
using System;

namespace Zalrotor.RF.RSA.Shared
{
    public class RSASystem : RemotableObject
    {
        static IRSASystem s_system;
        private RSASystem() {}
        ////////////////////////////////////////////////////////////////////////////////////
        public static IRSASystem System
        {
            get {return s_system;}
            set
            {
                // In debug builds, only the first assignment or a repeat of the same object
                // passes; release builds skip the check.
                Debug.Assert((s_system == null) || (s_system == value));
                s_system = value;
            }
        }

        public static String RSADirectoryRelative 
		{
			get 
			{
				return "RSA" + global::System.IO.Path.DirectorySeparatorChar; 
			}
		}

        public static String AppInfoDirectory
        {
            get 
			{
                // Per-machine data folder plus Zalrotor\RSA\ and the product name, with no trailing
                // separator after the product name.
                string LocPath = global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.CommonApplicationData);
				LocPath = global::System.IO.Path.Combine(LocPath, @"Zalrotor\RSA\");				
				LocPath = global::System.IO.Path.Combine(LocPath, ApplicationInformation.Info.ProductName);
                return LocPath;
            }
        }

		public static String RSADirectory 
		{
			get 
			{
				// The result ends with a separator because RSADirectoryRelative does.
				return global::System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RSADirectoryRelative);
			}
		}

		public static string RSAPluginsDirectory
		{
			get
			{
				// If DefaultPluginPathRelRSA is rooted, Path.Combine returns it as is instead of
				// placing it under RSADirectory.
				return global::System.IO.Path.Combine(RSADirectory, PluginManager.DefaultPluginPathRelRSA);
			}
		}

    }
}
