using System;
using System.Diagnostics;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	///<summary>Wrapper for the Event Log</summary>
	public class ErrorLog
    {
        ///<summary>Constructor. Does one time setup of the event viewer Error Log.</summary>
        public ErrorLog()
        {
            // The setup runs again for every ErrorLog instance created.
            ErrorLogConfiguration.SetupErrorLog();
        }

	    // Prints version/option/hw info, on shut down and when errors occur.
		private static string BuildVersionAndHWInfo()
		{
			//Create system version and info text.
            Shared.IRSASystem rsaSystem = Zalrotor.RF.RSA.Shared.RSASystem.System;

			// With no system available this stays empty, so the method returns just "\n".
			string strVersionAndHWInfo = string.Empty;

			if (rsaSystem != null)
			{
				// Any failure while reading system details adds a note instead of throwing, so
				// building a log entry cannot fail here. Lines gathered before the failure are
				// kept.
				try
				{
					//Build the VERSION and OPTIONS Information
					strVersionAndHWInfo = strVersionAndHWInfo + "\nOption and Version Information\n";

					//Product
					strVersionAndHWInfo = strVersionAndHWInfo + "\nProduct: " + rsaSystem.ProductNomenclature + '\n';

                    //Software Version Number
					strVersionAndHWInfo = strVersionAndHWInfo + "\nSoftware Version Number: 1.3.576\n";

        			//Enabled Options
					//pull all of the enabled options (strings) and add them to the log
					strVersionAndHWInfo = strVersionAndHWInfo + "\nInstalled Options:\n";
                    IAnalysisPlugins iAP = rsaSystem.Analyses;
					foreach (string strEnabledOption in rsaSystem.Options.EnabledOptions.EnabledOptionsStrings)
					{
						strVersionAndHWInfo = strVersionAndHWInfo + strEnabledOption + '\n';
					}

					//Build the HW INFORMATION
					strVersionAndHWInfo = strVersionAndHWInfo + "\nHardware Information:\n";

					strVersionAndHWInfo = strVersionAndHWInfo + "Serial Number: " + rsaSystem.SerialNumber + '\n';

					IAcquisitionSourcePlugins iASP = rsaSystem.Sources;
                    foreach (string strHWInventoryString in iASP.HWInventoryStrings)
					{
						strVersionAndHWInfo = strVersionAndHWInfo + '\n' + strHWInventoryString + '\n';
					}
				}
			    catch //An exception was thrown doing this, just note that no more information is available.
				{
					strVersionAndHWInfo = strVersionAndHWInfo + "\nAdditional information not currently available.\n";
				}
			}

            return strVersionAndHWInfo + "\n";
		}

        ///<summary>Log Error event</summary>
        ///<param name="e">The error object</param>
        public void LogError(Error e)
        {
            // The source is checked on every call, because WriteEntry needs the source to be
            // registered with the log.
            ErrorLogConfiguration.CheckSource(ErrorLogConfiguration.DefaultErrorSource, ErrorLogConfiguration.LogName);

            EventLog eventLog = new EventLog(ErrorLogConfiguration.LogName);
            eventLog.Source = ErrorLogConfiguration.DefaultErrorSource;

            EventLogEntryType eventLogEntryType = EventLogEntryType.Information;

            // Mapping: Informational becomes Information, Warning stays Warning, and every
            // other severity becomes Error.
            if (e.ErrorLevel == Severity.Informational)
            {
                eventLogEntryType = EventLogEntryType.Information;
            }
            else if (e.ErrorLevel == Severity.Warning)
            {
                eventLogEntryType = EventLogEntryType.Warning;
            }
            else
            {
                eventLogEntryType = EventLogEntryType.Error;
            }

            // Severity
            string sLogEntry = "Severity:\n" + e.ErrorLevel.ToString() + "\n\n";

            // Message
            string strLogEntry =
                "Message:\n" + e.Message + "\n\n" +
                sLogEntry +
                "Additional Message:\n" + e.AdditionalMessage + "\n\n" +
                "Stack Trace:\n" + e.StackTrace + "\n\n" +
                "FromSubsystem:\n" + e.FromSubsystemName + "\n" +
                BuildVersionAndHWInfo() +
                "Help Link:\n" + e.HelpLink;


            try
            {
                // The severity's numeric value is used as the event ID.
                eventLog.WriteEntry(strLogEntry, eventLogEntryType, (int)e.ErrorLevel);
            }
            catch
            {
                // ignore any problems with the logging, prevent error feedback loop
            }
        }

        ///<summary>Log an error event</summary>
        ///<param name="strEntry">String to be logged </param>
        ///<param name="s">Severity level</param>
        ///<param name="subSystem">Subsystem where the error was found</param>
        public static void LogError(String strEntry, Severity s, String subSystem)
        {
            // Empty entries are skipped without writing anything. A null entry throws when Length
            // is read.
            if (1 > strEntry.Length)
                return;

            ErrorLogConfiguration.CheckSource(ErrorLogConfiguration.DefaultErrorSource, ErrorLogConfiguration.LogName);

            EventLog eventLog = new EventLog(ErrorLogConfiguration.LogName);
            eventLog.Source = ErrorLogConfiguration.DefaultErrorSource;

            EventLogEntryType eventLogEntryType = EventLogEntryType.Information;

            if (s == Severity.Informational)
            {
                eventLogEntryType = EventLogEntryType.Information;
            }
            else if (s == Severity.Warning)
            {
                eventLogEntryType = EventLogEntryType.Warning;
            }
            else
            {
                eventLogEntryType = EventLogEntryType.Error;
            }

            strEntry = "Log Entry: \n\n" + strEntry + "\n\n" + "FromSubsystem:\n\n" + subSystem + '\n' + BuildVersionAndHWInfo();

            try
            {
                // Unlike the instance overload, this passes no event ID and turns a write failure
                // into an ApplicationException for the caller.
                eventLog.WriteEntry(strEntry, eventLogEntryType);
            }
            catch
            {
                throw new System.ApplicationException("ErrorLog.LogError: Error Log Exception");
            }
        }
	}
}
