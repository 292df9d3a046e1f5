using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The ClientNotifyArgs will be marshaled across the net to carry notify
    /// information to the IStateDetectionDataClient.
    /// </summary>
    [Serializable]
    public class ClientNotifyArgs : EventArgs
    {
        #region Data Members
        /// <summary>
        /// All fields are set once in the constructor and exposed read-only, so a notification does
        /// not change after it is marshaled.
        /// </summary>
        private object			m_clientID;
        private SetVal			m_setVal;
        private object			m_userData;
        /// <summary>
        /// Lets a client match this notification to the request that returned the same ID when
        /// several sets overlap.
        /// </summary>
        private int				m_transactionId;
        /// <summary>
        /// Exposed as Restoring.
        /// </summary>
        private bool			m_restore;
        #endregion

        #region Public Methods
		/// <summary>
		/// Perform construction of the ClientNotifyArgs,
		/// initializing the object's members with coordinated values.
		/// </summary>
		/// <param name="originatingClientID">The client ID from the object that is
		/// setting the value. The object must register as a client and set its id
		/// to the client ID assigned in the SetupClient call.</param>
		/// <param name="userData">User data can be assigned by the setter.
		/// The userData value is defined in the
		/// SetSpectrumMarkerEvent call or any Algorithm(params) call.</param>
		/// <param name="setVal">Contains the results of how the set algorithm
		/// performed it's duties. Generally used on input with burst properties,
		/// a new setVal will have to be created zero based representing the
		/// changes made.</param>
		/// <param name="transactionId">This is the id that is returned to the client by
		/// either the ISetMarkerEvent or the ISetAlgorithm. It enables overlap of multiple
		/// sets and gets. It uniquely identifies each request for a value.</param>
		public ClientNotifyArgs(object originatingClientID, object userData, SetVal setVal, int transationId, bool restore)
        {
            // No argument is checked; a null client ID, user data or set value is carried through
            // as is.
            m_clientID = originatingClientID;
            m_setVal = setVal;
            m_userData = userData;
			m_transactionId = transationId;
			m_restore = restore;
        }
        #endregion
    
        #region Properties
        /// <summary>
		/// The originating ClientID of the notification.
		/// </summary>
		public object OriginatingClientID { get { return m_clientID; } }
        /// <summary>
		/// The results of the set algorithm operation.
		/// </summary>
		public SetVal ResultOfSet { get { return m_setVal; } }
        /// <summary>
		/// The user data that is recorded in the notification.
		/// </summary>
		public object Argument { get { return m_userData; } }
        /// <summary>
		/// The transaction ID of the notification.
		/// </summary>
		public int TransactionID { get { return m_transactionId; } }
		/// <summary>
		/// The restoring state of the notification.
		/// </summary>
		public bool Restoring { get { return m_restore; } }
        #endregion
    }
}
