/*
 * Registers an event log source through System.Diagnostics.EventLog, using DefaultErrorSource
 * under LogName. CheckSource returns the source name when it exists or was created, and returns an
 * empty string when the check or the creation throws.
 */
using System.Diagnostics;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class ErrorLogConfiguration
    {
        
        /// <summary>
        /// Returns true whatever CheckSource returns.
        /// </summary>
        public static bool SetupErrorLog()
        {
            string keyName = @"SYSTEM\CurrentControlSet\Services\Eventlog\" + LogName;
            string source;

            source = CheckSource(DefaultErrorSource, LogName);

            return true;
        } // SetupErrorLog

        public static string CheckSource(string source, string logfile)
		{
			try
			{
                // Add the Event Log message source to the registry.
                if (!EventLog.SourceExists(source))
				{
					EventLog.CreateEventSource(source, logfile);
					return(source);
				}
			}
			catch
			{
				return ("");
			}
			return(source);
        }
              

        public static string LogName = "Application";
        public static string DefaultErrorSource = "BeltaraRSA";

    }

}
