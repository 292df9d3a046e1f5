using System;
using System.Resources;

namespace Zalrotor.RF.RSA.Shared
{
	using DataSourceId = Identifier;

	[Serializable]
	public class StatusConditionInformation
	{
		public int Identifier;
		public int Priority;
		public string Message;
		public int PIErrorNumber;
		public bool Flag;
		public bool RetainForMultiAcq;
		public int Group;

		/// <summary>
		/// Conditions of a search node whose result has errors, or is no longer available.
		/// </summary>
		public static readonly StatusConditionInformation ChildContainsErrors = new StatusConditionInformation((int)LancerPIErrors.SearchResultNotEnabled);
		public static readonly StatusConditionInformation ChildResultDisposed = new StatusConditionInformation((int)LancerPIErrors.SearchResultNotValid);

		/// <summary>
		/// Constructor for a status condition where the error corresponds to a PI error.
		/// The message will be retrieved from the PI xml file, priority determined
		/// from the error group, the flag will be false (meaning raise the condition)
		/// and RetainForMultiAcq will be true.
		/// </summary>
		/// <param name="piErrorNumber">The PI Error number</param>
		public StatusConditionInformation(int piErrorNumber)
		{
			Identifier = piErrorNumber;
			Priority = -1;  // will be set properly from the PI file when the controller gets it
			Message = null; // will be set properly from the PI file when the controller gets it
			PIErrorNumber = piErrorNumber;
			Flag = false;
			RetainForMultiAcq = true;
		}

		/// <summary>
		/// Constructor for a status condition with all fields given
		/// </summary>
		/// <param name="identifier">The unique PI status condition identifier</param>
		/// <param name="priority">The priority with which the condition should be shown, on a scale of 0-9 (low to high),
		/// or -1 for unknown</param>
		/// <param name="message">The message of the condition</param>
		public StatusConditionInformation(int identifier, int priority, string message)
		{
			Identifier = identifier;
			Priority = priority;
			Message = message;
			Flag = false;
			RetainForMultiAcq = true;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="info">Object to copy from</param>
		public StatusConditionInformation(StatusConditionInformation info)
		{
			Identifier = info.Identifier;
			Priority = info.Priority;
			Message = info.Message;
			PIErrorNumber = info.PIErrorNumber;
			Flag = info.Flag;
			RetainForMultiAcq = info.RetainForMultiAcq;
			Group = info.Group;
		}
	}

	/// <summary>
	/// Represents a condition that the user should be aware of. All these conditions are
	/// described in the command set. They have a unique identifier, message, and priority.
	/// May contain any additional relevant information.
	/// </summary>
	[Serializable]
	public class StatusCondition : IStatusCondition
	{
		private StatusConditionInformation m_info;	            // condition information (immutable)
		private string m_message;		                        // additional info to append to cond info (mutable)
		private SourceOfStatusCondition m_source;               // the source of the condition (acq, measurement, plugin)
		private string m_measurementId;		                    // the id of the measurement triggering the condition (if applicable, else empty)
		private Identifier m_sourceId;                          // the data source identifier of the condition (if applicable, else empty)
		public int MultiAcqCount = 0;                           // The number of multi-acquisitions since this condition was last recorded
		[NonSerialized]public bool m_toBeRemoved;               // The condition is about to be removed from the list of conditions.
		private bool m_changed;                                 // a flag to indicate that the condition information has changed

		[NonSerialized]
		private PIErrorInformation m_piInfo;

		private static IPIErrorCollection s_piErrors;

		/// <summary>
		/// Identifier of the condition raised for a setup from the user interface that cannot be applied.
		/// </summary>
		public const int UIError = (int)LancerPIErrors.SetupFailure;

		/// <summary>
		/// Creates and initializes a new instance of the StatusCondition class
		/// </summary>
		public StatusCondition()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="c">Object to copy from</param>
		public StatusCondition(StatusCondition c)
		{
			m_info = c.m_info;
			m_source = c.m_source;
			m_measurementId = c.m_measurementId;
			m_sourceId = c.m_sourceId;
			m_message = c.m_message;
			Group = c.Group;
			// m_info is shared with the source object, not copied. SetupPIErrorInfo and the Group
			// setter write through to it. MultiAcqCount and Changed are not copied.
			SetupPIErrorInfo(m_info);
		}

		/// <summary>
		/// The numerical identifier of this condition type.
		/// Different StatusCondition objects may have the same identifier,
		/// if they represent the same condition type.
		/// </summary>
		public int ConditionIdentifier { get { return m_info.Identifier; } }

		/// <summary>
		/// Data describing the specific type of this condition.
		/// Different StatusCondition objects may have the same ConditionInformation,
		/// if they represent the same condition type.
		/// </summary>
		public StatusConditionInformation ConditionInformation { get { return m_info; } }

		/// <summary>
		/// Additional information to display beyond the standard text for this condition.
		/// </summary>
		public string AdditionalMessage
		{
			get { return m_message; }
			set
			{
				m_message = value;
				if (m_piInfo != null)
					m_piInfo.SecondaryDescription = value;
			}
		}

		/// <summary>
		/// A flag indicating if the condition information has changed since
		/// the last time it was displayed to the user.  This is set to true when the information is changed,
		/// and set back to false when refreshed.
		/// </summary>
		public bool Changed
		{
			get { return m_changed; }
			set { m_changed = value; }
		}

		/// <summary>
		/// Use this to set the status condition when it comes from an analysis plugin or data source
		/// </summary>
		/// <param name="info">The StatusConditionInformation object with information describing the
		/// status condition</param>
		/// <param name="dataSourceId">If from an analysis plugin, this should be the data 
		/// source identifier of the analysis chain it is from. Else empty.</param>
		/// <param name="additionalMessage">An optional message which may be displayed in addition</param>
		public void SetSourceCondition(StatusConditionInformation info, Identifier dataSourceId, string additionalMessage)
		{
			// A private copy is taken, because SetupPIErrorInfo overwrites Priority and Group on
			// it.
			m_info = new StatusConditionInformation(info);
			// An empty or null message leaves any earlier additional message in place.
			if (additionalMessage != null && additionalMessage != string.Empty)
				m_message = string.Copy(additionalMessage);
			m_source = SourceOfStatusCondition.SourcePlugin;
			m_sourceId = dataSourceId;
			m_measurementId = string.Empty;
			SetupPIErrorInfo(m_info);
		}

		/// <summary>
		/// Use this to set the status condition when it comes upon computing measurement results.
		/// This is used by the CrossAnalysisState to set measurement specific status conditions.
		/// </summary>
		/// <param name="info">The StatusConditionInformation object with information describing the
		/// status condition</param>
		/// <param name="measurementId">The view identifier of the measurement the condition is from</param>
		/// <param name="additionalMessage">An optional message which may be displayed in addition</param>
		public void SetMeasurementCondition(StatusConditionInformation info, string measurementId, string additionalMessage)
		{
			m_info = new StatusConditionInformation(info);
			if (additionalMessage != null && additionalMessage != String.Empty)
				m_message = string.Copy(additionalMessage);
			m_source = SourceOfStatusCondition.Measurement;
			m_sourceId = Identifier.Empty;
			m_measurementId = measurementId;
			SetupPIErrorInfo(m_info);
		}

		/// <summary>
		/// Use this to set the status condition when it comes upon computing measurement results.
		/// This is used by the CrossAnalysisState to set data specific status conditions.
		/// </summary>
		/// <param name="info">The StatusConditionInformation object with information describing the
		/// status condition</param>
		/// <param name="measurementId">The view identifier of the measurement the condition is from</param>
		/// <param name="additionalMessage">An optional message which may be displayed in addition</param>
		public void SetDataCondition(StatusConditionInformation info, string measurementId, string additionalMessage)
		{
			m_info = new StatusConditionInformation(info);
			if (additionalMessage != null && additionalMessage != String.Empty)
				m_message = string.Copy(additionalMessage);
			m_source = SourceOfStatusCondition.AcquisitionData;
			m_sourceId = Identifier.Empty;
			m_measurementId = measurementId;
			SetupPIErrorInfo(m_info);
		}

        /// <summary>
        /// Check if the status condition refers to one with the given parameters
        /// </summary>
        /// <param name="s1">First status condition.</param>
        /// <param name="s2">Second status condition.</param>
        /// <returns>True if the conditions match.  False otherwise.</returns>
		public static bool Match(StatusCondition s1, StatusCondition s2)
		{
            return (s1 != null) && (s2 != null) && Match(s1.SourceOfCondition, s1.SourceIdentifier, s1.MeasurementIdentifier,
                s1.ConditionIdentifier, s2);
		}

        /// <summary>
        /// Check if the status condition refers to one with the given parameters
        /// </summary>
        /// <param name="conditionSource">Status condition source.</param>
        /// <param name="dataSourceId">Status condition data Source Id</param>
        /// <param name="measurementId">Status condition Measurement Id</param>
        /// <param name="conditionId">Status condition Id</param>
        /// <param name="condition">The status condition being compared against</param>
        /// <returns>True if the conditions match.  False otherwise.</returns>
		public static bool Match(SourceOfStatusCondition conditionSource, DataSourceId dataSourceId, string measurementId,
			int conditionId, StatusCondition condition)
		{
			bool match = false;
			// A negative conditionId matches any condition identifier from the given source.
			if (condition != null && condition.SourceOfCondition == conditionSource &&
				(conditionId < 0 || condition.ConditionIdentifier == conditionId))
			{
				// Sources not listed in the switch never match.
				switch (condition.SourceOfCondition)
				{
					case SourceOfStatusCondition.SourcePlugin:
						match = condition.SourceIdentifier == dataSourceId;
						break;
					case SourceOfStatusCondition.Measurement:
					case SourceOfStatusCondition.AcquisitionData:
						match = condition.MeasurementIdentifier == measurementId;
						break;
				}
			}
			return match;
		}

		/// <summary>
		/// To check if a given error number is a PI Error
		/// </summary>
		/// <param name="errorNumber">The number to check.</param>
		/// <returns>true if the error number is a PI Error number.</returns>
		public static bool IsPIError(int errorNumber)
		{
			bool isError = false;
			if (s_piErrors != null)
			{
				if (s_piErrors.GetError(errorNumber) != null)
					isError = true;
			}
			return isError;

		}
		#region Public Properties


		public string Message
		{
			get
			{
				string message;
				// Text from the error collection takes precedence over the message stored in the
				// information record.
				if (m_piInfo != null)
					message = m_piInfo.Description;
				else
					message = m_info.Message;

                // An empty additional message still adds a trailing space.
                if (AdditionalMessage != null)
                {
                    if (message != null)
                        return message + " " + AdditionalMessage;
                    return AdditionalMessage;
                }
                return message;
			}
		}

		public int Priority
		{
			get { return m_info.Priority; }
		}

		/// <summary>
		/// The source of the condition. This can be neither, one, or both of analysis plugin, and measurement.
		/// </summary>
		public SourceOfStatusCondition SourceOfCondition
		{
			get { return m_source; }
		}

		/// <summary>
		/// Gets or sets the Id of the measurement whose measurement or acquisition data is the source of this condition.
		/// </summary>
		public string MeasurementIdentifier
		{
			get { return m_measurementId; }
			set { m_measurementId = value; }
		}

		/// <summary>
		/// The Id of the data source, whose analysis chain is the source of this condition.
		/// This can be empty if not applicable.
		/// </summary>
		public DataSourceId SourceIdentifier
		{
			get { return m_sourceId; }
		}

		/// <summary>
		/// If applicable, this returns the PIErrorInformation for this condition.
		/// If not applicable, this is null.
		/// </summary>
		public PIErrorInformation ErrorInformation
		{
			get { return m_piInfo; }
		}

		/// <summary>
		/// Gets the status group the condition belongs to.  This
		/// is used for acquisition only to distinguish between which
		/// status read actions will include the relevant condition.
		/// </summary>
		public int Group
		{
			get { return m_info.Group; }
			set { m_info.Group = value; }
		}

		private void SetupPIErrorInfo(StatusConditionInformation info)
		{
			// Without a collection set by SetPIErrorCollection, PI numbers are not resolved,
			// Priority stays as given (-1 from the PI-number constructor) and Message may stay
			// null.
			m_piInfo = null;
			if (info.PIErrorNumber != 0 && s_piErrors != null)
			{
				PIErrorAttribute err = s_piErrors.GetError(info.PIErrorNumber);
				if (err != null)
				{
					m_piInfo = new PIErrorInformation(info.PIErrorNumber, err);
                    // Must run after m_piInfo is replaced, so the new object carries the current
                    // additional message.
                    m_piInfo.SecondaryDescription = AdditionalMessage;  // insure the secondary description is correct
					m_info.Priority = err.Priority;
					m_info.Group = err.Group;
				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Shared by every StatusCondition. Conditions set up before this call are not updated
		/// afterwards.
		/// </summary>
		public static void SetPIErrorCollection(IPIErrorCollection errors)
		{
			s_piErrors = errors;
		}
		#endregion
	}

    /// <summary>
    /// Exception class thrown for a status condition exception.  Should only be
    /// used in cases when a specific status condition cannot be resolved by the caller.
    /// </summary>
    [Serializable]
    public class StatusConditionException : Exception
    {
        private int id;

        /// <summary>
        /// Constructor.  This indicates the specific condition that has
        /// caused the exception.
        /// </summary>
        /// <param name="conditionIdentifier">Id of the condition</param>
        public StatusConditionException (int conditionIdentifier)
        {
            id = conditionIdentifier;
        }

        /// <summary>
        /// ConditionIdentifier
        /// </summary>
        public int ConditionIdentifier
        {
            get { return id; }
        }
    }
}
