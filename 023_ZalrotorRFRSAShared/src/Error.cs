using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An error reported to the user and/or the error log. An error made from a PI error number
	/// takes its text and severity from the system's PI error collection; Fire hands it to the
	/// system's error client, which logs it and broadcasts it to the registered clients.
	/// Derived errors set the protected fields in their constructors.
	/// </summary>
	[Serializable]
	public class Error
	{
		/// <summary>
		/// Error numbers used by the shared code.
		/// </summary>
		public static class ErrorCode
		{
			/// <summary>A file could not be loaded (LancerPIErrors.LoadError).</summary>
			public const int BadFile = (int)LancerPIErrors.LoadError;
		}

		protected string message = string.Empty;
		protected string additionalMessage = string.Empty;
		protected Severity errorLevel = Severity.Uninitialized;
		protected bool logError = true;
		protected string helpLink = string.Empty;
		private string stackTrace = string.Empty;
		private string fromSubsystemName = string.Empty;
		private PIErrorInformation errorInformation;

		public Error()
		{
		}

		/// <summary>
		/// An error given by its PI error number.
		/// </summary>
		public Error(int piErrorNumber)
		{
			SetPIError(piErrorNumber);
			PrepareError();
		}

		/// <summary>
		/// An unexpected exception: its message is the error's message, and the level is that of
		/// the collection's fatal error.
		/// </summary>
		public Error(Exception e)
		{
			IPIErrorCollection errors = PIErrors;
			if (errors != null)
				SetPIError(errors.FatalErrorNumber);
			else
				errorLevel = Severity.Fatal;
			message = e.Message;
			additionalMessage = string.Empty;
			SetException(e);
			PrepareError();
		}

		/// <summary>
		/// An exception reported as the given PI error; the exception's message is the additional message.
		/// </summary>
		public Error(Exception e, int piErrorNumber)
			: this(e, piErrorNumber, (e != null) ? e.Message : string.Empty)
		{
		}

		/// <summary>
		/// An exception reported as the given PI error, with the caller's additional message.
		/// </summary>
		public Error(Exception e, int piErrorNumber, string additionalMessage)
		{
			SetPIError(piErrorNumber);
			this.additionalMessage = additionalMessage;
			SetException(e);
			PrepareError();
		}

		/// <summary>
		/// The given PI error, with the caller's text as the additional message.
		/// </summary>
		public Error(string additionalMessage, int piErrorNumber)
		{
			SetPIError(piErrorNumber);
			this.additionalMessage = additionalMessage;
			PrepareError();
		}

		/// <summary>
		/// The given PI error raised by the named subsystem, with the caller's text as the additional message.
		/// </summary>
		public Error(string additionalMessage, string fromSubsystemName, int piErrorNumber)
			: this(additionalMessage, piErrorNumber)
		{
			this.fromSubsystemName = fromSubsystemName;
		}

		/// <summary>
		/// An error with its own message and severity.
		/// </summary>
		public Error(string message, Severity errorLevel)
			: this(message, errorLevel, string.Empty)
		{
		}

		public Error(string message, Severity errorLevel, string additionalMessage)
		{
			this.message = message;
			this.errorLevel = errorLevel;
			this.additionalMessage = additionalMessage;
			PrepareError();
		}

		public string Message
		{
			get { return message; }
		}

		public string AdditionalMessage
		{
			get { return additionalMessage; }
			set
			{
				additionalMessage = value;
				if (errorInformation != null)
					errorInformation.SecondaryDescription = value;
			}
		}

		public Severity ErrorLevel
		{
			get { return errorLevel; }
			set { errorLevel = value; }
		}

		/// <summary>
		/// True when the error system writes the error to the log.
		/// </summary>
		public bool LogError
		{
			get { return logError; }
		}

		public string HelpLink
		{
			get { return helpLink; }
		}

		public string StackTrace
		{
			get { return stackTrace; }
		}

		public string FromSubsystemName
		{
			get { return fromSubsystemName; }
		}

		/// <summary>
		/// The PI error this error was made from; null for errors given by message and severity.
		/// </summary>
		public PIErrorInformation ErrorInformation
		{
			get { return errorInformation; }
		}

		/// <summary>
		/// Sends the error to the system's error client to be logged and broadcast to the clients
		/// whose context matches.
		/// </summary>
		/// <param name="errorContext">The context of the error (null for none)</param>
		public void Fire(object errorContext)
		{
			IRSASystem system = RSASystem.System;
			if (system != null && system.ErrorClient != null)
				system.ErrorClient.ProcessError(this, true, errorContext);
		}

		public void Fire()
		{
			Fire(null);
		}

		/// <summary>
		/// Completes the error after its fields are set: the stack trace of the caller when no
		/// exception gave one, and the secondary description of the PI error information.
		/// </summary>
		protected void PrepareError()
		{
			if (stackTrace == null || stackTrace.Length == 0)
				stackTrace = Environment.StackTrace;
			if (errorInformation != null)
				errorInformation.SecondaryDescription = additionalMessage;
		}

		private static IPIErrorCollection PIErrors
		{
			get
			{
				IRSASystem system = RSASystem.System;
				return (system != null) ? system.ErrorCollection : null;
			}
		}

		private void SetPIError(int piErrorNumber)
		{
			IPIErrorCollection errors = PIErrors;
			PIErrorAttribute attribute = (errors != null) ? errors.GetError(piErrorNumber) : null;
			if (attribute != null)
			{
				errorInformation = new PIErrorInformation(piErrorNumber, attribute);
				message = attribute.Description;
				errorLevel = attribute.Severity;
			}
			else
			{
				message = "Error " + piErrorNumber;
				errorLevel = Severity.High;
			}
		}

		private void SetException(Exception e)
		{
			if (e == null)
				return;
			stackTrace = e.ToString();
		}
	}
}
