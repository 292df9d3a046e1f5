namespace Zalrotor.RF.RSA {
	
	/// <summary>Provides the current version of the Application (DSPL, Viewer, and Device)</summary>
	internal class ApplicationVersionInfo {
		/// <summary>This is the Application Version String that is returned to clients. Always update this to match the last tag (release)</summary>
		public const string Version = "1.3.576";	
	}
}
