using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An interface for the error system
	/// </summary>
	public interface IErrorSystem
	{
		/// <summary>
		/// Register for calls back to process broadcast errors
		/// </summary>
		/// <param name="d">delegate to be called to process broadcast error message</param>
		/// <param name="errorContext">context data to assist with processing errors</param>
		void Register(ErrorSystemDelegate d, Object errorContext);

		/// <summary>
		/// Unregister for calls back on error broadcasts
		/// </summary>
		void Unregister();

		/// <summary>
		/// This method exists to delay initialization of the error system.
		/// This allows us to let the splash window appear before doing 
		/// potentially long initialization processes.
		/// </summary>
		void CreationComplete();

		/// <summary>
		/// Context independent log message
		/// </summary>
		/// <param name="message">Message to be logged</param>
		void LogError(string message);

		/// <summary>
		/// Context independent log error
		/// </summary>
		/// <param name="error">Error to be logged</param>
		void LogError(Error error);
	}

	/// <summary>
	/// An interface for an error system client
	/// </summary>
	public interface IErrorSystemClient
	{
		/// <summary>
		/// Callback to process broadcast error message
		/// </summary>
		/// <param name="error">The error</param>
		/// <param name="broadcast">Set to true if the notification is a broadcast
		/// Message</param>
		/// <param name="errorContext">Context information provided (may be null)</param>
		void ProcessError(Error error, bool broadcast, Object errorContext);
	}
}
