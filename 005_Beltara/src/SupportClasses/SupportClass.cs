using System;
using System.Collections.Specialized;

namespace SupportClasses
{
	/// <summary>
	/// Helpers that stand in for the Java runtime calls of the converted GPIB classes.
	/// </summary>
	public class SupportClass
	{
		/// <summary>
		/// The system properties by their Java names; "os.name" names the running platform, for
		/// example "Unix" or "Win32NT".
		/// </summary>
		public static NameValueCollection GetProperties()
		{
			NameValueCollection properties = new NameValueCollection();
			properties.Add("os.name", Environment.OSVersion.Platform.ToString());
			return properties;
		}
	}
}
