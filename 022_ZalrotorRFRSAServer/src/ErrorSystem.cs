using System;
using System.Collections;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
   /// <summary>Error system.</summary>
    /// <remarks>
	/// Singleton of RsaSystem.   Error system logs errors to the error log and signals streams which use the SignalingServer.
	/// </remarks>
	public class ErrorSystem : RemotableObject, IErrorSystem, IErrorSystemClient, IRSASubsystem
    {
        /// <summary>
        /// One entry per client ID, holding the client's handler wrapped in an STADelegate and the
        /// context that filters which errors it receives.
        /// </summary>
        private class ErrorSystemClient
        {
            public STADelegate ErrorHandler;
            public object ErrorContext;
            public ErrorSystemClient(STADelegate errorHandler, object errorContext)
            {
                ErrorHandler = errorHandler;
                ErrorContext = errorContext;
            }
        }

        /// <summary>
        /// Wraps a plain message so it can be logged at Informational severity, which maps to
        /// an Information entry.
        /// </summary>
        private class ErrorForLogging : Shared.Error
        {
            public ErrorForLogging(string message)
            {
                this.message = message;
                ErrorLevel = Severity.Informational;
                PrepareError();
            }
        }

        private class CachedError
        {
            public Error TheError;
            public object FireOnContext;
            public CachedError(Error error, object fireOnContext)
            {
                TheError = error;
                FireOnContext = fireOnContext;
            }
        }

        /// <summary>
        /// Holds broadcast errors that arrive before CreationComplete. Access is guarded by
        /// clients.SyncRoot.
        /// </summary>
        private ArrayList cachedErrors = new ArrayList();
        private ErrorLog log = new ErrorLog();
        private ListDictionary clients;
        private bool readyToFireErrors = false;
        private string name = "ErrorSystem";

        /// <summary>
		/// The constructor creates the table of registered clients.
		/// The table is indexed by the client ID's of the objects requesting errors.
		/// The table will be allocated but blank until errors are requested.
		/// </summary>
        public ErrorSystem()
        {
            clients = new ListDictionary();
        }

        ///<summary>Associate the client with the error handler delegate.</summary>
		///<param name="errorHandler">Client delegate that is associated with this client</param>
		///<param name="errorContext">context which means any error that comes in associated with this context should be omitted to the client</param>
		public void Register(ErrorSystemDelegate errorHandler, object errorContext)
        {
            if (errorHandler == null)
            {
                throw new ArgumentNullException("Null error handler delegate");
            }

            // The client is identified through ClientContext, so the caller must have initialized
            // it beforehand.
            if (ClientContext.ClientID == null)
            {
                throw new ArgumentNullException("ErrorSystem.Register - ClientID not initialized - call ClientContext.Initialize");
            }

            lock (clients.SyncRoot)
            {
                // A client that is already registered keeps its first handler and context, and a
                // second Register is ignored.
                if (clients.Contains(ClientContext.ClientID))
                {
                    return;
                }
            }

            STADelegate sh = new STADelegate(ClientContext.ClientID.Delegator);
            sh.Target = errorHandler;
            lock (clients.SyncRoot)
                clients.Add(ClientContext.ClientID, new ErrorSystemClient(sh, errorContext));
        }

        ///<summary>Disassociate the client with the error handler delegate.</summary>
        public void Unregister()
        {
            if (ClientContext.ClientID == null)
            {
                throw new ArgumentNullException("ErrorSystem.Register - ClientID not initialized - call ClientContext.Initialize");
            }
            lock (clients.SyncRoot)
            {
                // Unregistering a client that is not registered does nothing.
                if (clients.Contains(ClientContext.ClientID) == true)
                {
                    clients.Remove(ClientContext.ClientID);
                }
            }
        }

        ///<summary>Allow cached errors to be fired.</summary>
        public void CreationComplete()
        {
            // The flag is set and the cache drained under the same lock that ProcessError uses. No
            // error can be cached after the drain, and cached errors fire in arrival order.
            lock (clients.SyncRoot)
            {
                readyToFireErrors = true;
                if (cachedErrors.Count > 0)
                {
                    foreach (CachedError ce in cachedErrors)
                    {
                        FireAnError(ce.TheError, ce.FireOnContext);
                    }
                    cachedErrors.Clear();
                }
            }
        }

        ///<summary>Log Error.</summary>
        ///<param name="message">Error message to include</param>
        public void LogError(String message)
        {
            log.LogError(new ErrorForLogging(message));
        }

        ///<summary>Log Error.</summary>
        ///<param name="e">The error</param>
        ///<exclude />
        public void LogError(Shared.Error e)
        {
            log.LogError(e);
        }

        ///<summary>
        /// The ProcessError method logs the error to the error log if requested and, when
		/// broadcasting, passes it to every registered client whose context matches.
		/// Errors processed before creation is complete are cached and fired later.
		/// </summary>
		/// <param name="error">Error object to process</param>
		/// <param name="broadcast">TRUE if this Error object should be broadcast to to all clients</param>
		/// <param name="fireOnErrorContext">Will fire any error with no context, or an error with the same as context object fireOnErrorContext</param>
        ///<exclude />
        public void ProcessError(Error error, bool broadcast, object fireOnErrorContext)
        {
            // Logging happens at once, whether or not the error is broadcast and even while
            // broadcasting is deferred.
            if (error.LogError)
                log.LogError(error);

            if (broadcast)
            {
                lock (clients.SyncRoot)
                {
                    // Before creation is complete, the error is kept together with its context and
                    // fired by CreationComplete.
                    if (!readyToFireErrors)
                    {
                        cachedErrors.Add(new CachedError(error, fireOnErrorContext));
                        return;
                    }
                    FireAnError(error, fireOnErrorContext);
                }
			}
        }

        ///<exclude />
        public int CreationOrder
        {
            get { return 0; }       // we want error system to be created first 
        }

        ///<exclude />
        public bool Shutdown(IRSASystem system)
        {
           (system as IRSASystemInternal).SetErrorSystem(null);
            return true;
        }

        ///<exclude />
        public String Name
        {
            get { return name; }
        }

        ///<exclude />
        public bool Startup(IRSASystem system)
        {
            (system as IRSASystemInternal).SetErrorSystem(this);
            return true;
        }

        ///<exclude />
        public bool StartupCompleted
        {
            get { return true; }    // we want error system to be ready before anybody else 
        }

        ///<exclude />
        public event EventHandler StartupCompletedChanged;

        private void FireAnError(Shared.Error error, object fireOnErrorContext)
        {
            try
            {
                ErrorSystemClient item;
                // This lock is taken again while callers already hold it. Monitor locks are
                // reentrant on the same thread, so this does not deadlock.
                lock (clients.SyncRoot)
                {
                    foreach (DictionaryEntry entry in clients)
                    {
                        item = entry.Value as ErrorSystemClient;
                        if (item != null)
                        {

                            // A client with a null context receives every error. Any other client
                            // receives an error only when its context Equals the error's context.
                            if (item.ErrorContext == null || item.ErrorContext.Equals(fireOnErrorContext))
                            {
                                // The handler receives the error and the context as its two
                                // arguments.
                                item.ErrorHandler.BlindInvoke(new object[] { error, fireOnErrorContext });
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                string exceptionMessage = "ErrorSystem.FireAnError: ";
                if (exception.InnerException != null)
                    exceptionMessage += exception.InnerException.Message;
                else
                    exceptionMessage += exception.Message;

                // Log the error without disturbing clients further down the event chain.
                ErrorLog.LogError(exceptionMessage, Severity.Medium, Name);
            }
        }

    }
}
