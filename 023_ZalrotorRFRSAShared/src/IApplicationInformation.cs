namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// General information on the application.
	/// </summary>
	public interface IApplicationInformation
	{
		/// <summary>
		/// 32x32 pixel icon on main app
		/// </summary>
		System.Drawing.Icon AppIcon { get; }

		/// <summary>
		/// Application splash window image.
		/// </summary>
		System.Drawing.Image SplashImage { get; }

		/// <summary>
		/// Main Window Name
		/// </summary>
		string MainWindowName { get; }

		/// <summary>
		/// Root directory for the application's own files, kept apart from the other product and
		/// window identity values returned by this interface.
		/// </summary>
		string AppFilesDirectory { get; }
				
		/// <summary>
		/// Get the product type.  This should be a short indentifier that is used in file names.
		/// </summary>
		string ProductType { get; }
        
		/// <summary>
		/// Get the product name.
		/// </summary>
		string ProductName { get; }
	}
}
