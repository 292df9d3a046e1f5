/*
 * Holds one measurement that several facades share. Each facade calls a Request_ method, which
 * records that facade as m_callingFacade so that GetSource answers for it, and then runs the
 * measurement's own virtual work. m_contextIds keeps, for each InterfaceId slot, the time-context
 * id in which that work last ran, so the first facade in a context does the work and later facades
 * in the same context reuse the stored results. Processing results are pushed to every activated
 * facade's callbacks. Status conditions and change notifications are fanned out under the
 * m_facades.SyncRoot lock. The time context comes from the analysis through SetDataStreamIndex.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Runtime.CompilerServices;

	using Zalrotor.RF.RSA.Shared;
	using Zalrotor.RF.RSA.Server;

	public abstract class MeasurementImplementation : MeasurementBase
	{
		/// <summary>
		/// Backing delegate for the LastFacadeRemoved event; RemoveFacade raises it when the facade
		/// list ends up empty.
		/// </summary>
		private EventHandler LastFacadeRemovedEvent;

		/// <summary>
		/// One slot per InterfaceId value before NUMBER_OF_INTERFACES (Setup through AddSource is
		/// 12 values), so adding an enum member means raising this constant too.
		/// </summary>
		private const int c_ContextDataLength = 12;

		public MeasurementImplementation(IRSASystem system)
			: base(system)
		{
			m_contextIds = new Int32[c_ContextDataLength];
			for (int i = 0; i < m_contextIds.Length; i++)
			{
				m_contextIds[i] = -1;						//force a miss the first time a function is called
			}
		}

		public int Request_NumberAcquisitionsNeeded
		{
			get
			{
				return NumberAcquisitionsNeeded;
			}
		}

		public double Request_AnalysisLength
		{
			get
			{
				return AnalysisLength;
			}
		}

		public double Request_MinimumAnalysisOffset
		{
			get
			{
				return MinimumAnalysisOffset;
			}
		}

		public void Request_SetPrimary(MeasurementFacade facade, bool primary)
		{
			// Recorded first so that any GetSource call made while the request runs resolves
			// through the facade that asked.
			m_callingFacade = facade;
			bool foundPrimary = primary;

			// if this facade thinks it's a primary - look no further
			// if multiple facades exist, set this implementation to primary
			// for getting measurement settings
			foreach (MeasurementFacade otherFacade in m_facades)
			{
				if (otherFacade.Primary)
				{
					foundPrimary = true;
					break;
				}
			}
			// The flag becomes true when this facade asks for primary or some registered
			// facade already reports Primary, and false otherwise.
			Primary = foundPrimary;
		}

		public void Request_AddSource(MeasurementFacade facade, IAcquisitionSourceInternal source, ISourceSettings settings)
		{
			m_callingFacade = facade;
			AddSource(source, settings);
		}

		public void Request_RemoveSource(MeasurementFacade facade, IAcquisitionSourceInternal source)
		{
			m_callingFacade = facade;
			RemoveSource(source);
		}

		public void Request_Setup(MeasurementFacade facade)
		{
			m_callingFacade = facade;
			Setup();
		}

		//used to consolidate the return values as the return from all measurements is stored and returned on the next call
		public ProcessDataResult Request_ProcessRecord(MeasurementFacade facade, string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShotMode, out bool lastInRecordSet)
		{
			m_callingFacade = facade;

			bool lastFromFacades;
			if (!HasBeenCalledOnCurrentContext(InterfaceId.ProcessRecordSet))					//ProcessRecordxxxxx() and LimitChecking() MUST be together (ie at the same context level)
			{
				if (OKToCall(InterfaceId.ProcessRecord))
				{
					try
					{
						m_processRecordResult = ProcessRecord(dataSourceType, dataSourceIndex, recordSets, recordInfo, singleShotMode, out m_lastInRecordSet);
					}
					catch (OutOfMemoryException)
					{
						m_processRecordResult = ProcessDataResult.DataError;
						throw;
					}

					// The return value is not needed here, because each facade's result is read
					// back from facade.LastResult when results are combined.
					ForwardToFacades(dataSourceType, dataSourceIndex, recordSets, recordInfo, singleShotMode, facade, out lastFromFacades);

					// Example: the measurement reports last (true) but the calling facade reports
					// false, so the stored flag becomes false.
					m_lastInRecordSet &= lastFromFacades;
				}
			}
			else
			{
				m_processRecordResult = m_processRecordSetResult;
				m_lastInRecordSet = true;
			}

			lastInRecordSet = m_lastInRecordSet;
			
			bool junk;
			// With last passed as false the out flag is always false and is ignored. The
			// measurement result wins unless, with NotAborted masked off, it equals OK. In that
			// case the facade's own LastResult is returned.
			ProcessDataResult r = CombineProcessReturns(m_processRecordResult, facade.LastResult, false, false, out junk);
			// Called once per request, that is once per facade, even when the work itself was
			// skipped for this context.
			ProcessingCompleted(r);

			return r;
		}

		public ProcessDataResult Request_ProcessRecordSet(MeasurementFacade facade, string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo)
		{
			m_callingFacade = facade;

			// Mirrors Request_ProcessRecord: if ProcessRecord already ran in this context, its
			// result becomes the record-set result. m_lastInRecordSet is not touched on either
			// branch.
			if (!HasBeenCalledOnCurrentContext(InterfaceId.ProcessRecord))							//ProcessRecordxxxxx() and LimitChecking() MUST be together (ie at the same context level)
			{
				if (OKToCall(InterfaceId.ProcessRecordSet))
				{
					try
					{
						m_processRecordSetResult = ProcessRecordSet(dataSourceType, dataSourceIndex, recordSets, recordSetInfo);
					}
					catch (OutOfMemoryException)
					{
						m_processRecordSetResult = ProcessDataResult.DataError;
						throw;
					}

					ForwardToFacades(dataSourceType, dataSourceIndex, recordSets, recordSetInfo, facade);
				}
			}
			else
			{
				m_processRecordSetResult = m_processRecordResult;
			}

			bool junk;
			ProcessDataResult r = CombineProcessReturns(m_processRecordSetResult, facade.LastResult, false, false, out junk);
			ProcessingCompleted(r);

			return r;
		}

		public void Request_SetupForNextMultiAcquisition(MeasurementFacade facade)
		{
			m_callingFacade = facade;
			if (OKToCall(InterfaceId.SetupForNextMultiAcquisition))
			{
				SetupForNextMultiAcquisition();
			}
		}

		public void Request_ClearResults(MeasurementFacade facade)
		{
			m_callingFacade = facade;
			if (OKToCall(InterfaceId.ClearResults))
			{
				ClearResults();
			}
		}


		/// <summary>
		/// Unlike the other requests, this one leaves m_callingFacade unchanged.
		/// </summary>
		public void Request_Abort(MeasurementFacade facade)
		{
			Abort();
		}


		public void Request_EnteringStoppedState(MeasurementFacade facade)
		{
			m_callingFacade = facade;
			EnteringStoppedState();
		}


		public void Request_LeavingStoppedState(MeasurementFacade facade, bool resuming)
		{
			m_callingFacade = facade;
			LeavingStoppedState(resuming);
		}

		public DataSourceInstance[] Request_DataSourcesUsed
		{
			get
			{
				return DataSourcesUsed;
			}
		}

		public void Request_SubscribeDataSourcesUsedChangedEvent(MeasurementFacade facade, EventHandler handler)
		{
			SubscribeDataSourcesUsedChangedEvent(handler);
		}

		public void Request_UnsubscribeDataSourcesUsedChangedEvent(MeasurementFacade facade, EventHandler handler)
		{
			UnsubscribeDataSourcesUsedChangedEvent(handler);
		}

		public int Request_DataStreamIndex
		{
			get
			{
				return DataStreamIndex;					//get
			}

			set
			{
				SetDataStreamIndex(value);				//set
			}
		}

		/// <summary>
		/// Does nothing unless the value changes; then every registered facade is notified,
		/// activated or not.
		/// </summary>
		public void Request_SetOptimized(bool optimized)
		{ 
			if (Optimized != optimized)
			{
				SetOptimized(optimized);

				lock (m_facades.SyncRoot)
				{
					foreach (MeasurementFacade facade in m_facades)
					{
						facade.FireOptimizedChanged();
					}
				}
			}
		}

		public bool Request_Optimized
		{
			get
			{
				return Optimized;
			}
		}

		public override void Initialize(IAnalysis analysis)
		{
			// The flag is set before base initialization runs. The stored stream index is applied
			// afterwards so the time context is fetched from the analysis. While the index is
			// still -1 nothing is fetched and m_context stays as it was.
			m_initialized = true;
			base.Initialize(analysis);
			SetDataStreamIndex(m_dataStreamIndex);
		}

		public sealed override IMeasurementViewInformation Type
		{
			get
			{
				return null;
			}
		}

		public sealed override IMarkerTrace[] Traces
		{
			get
			{
				return base.Traces;
			}
		}

		public override void StoreDataStatusConditions(IRecord record)
		{
			lock (m_facades.SyncRoot)
			{
				foreach (MeasurementFacade fac in m_facades)
				{
					if (fac.Activated)
						fac.StoreDataStatusConditions(record);
				}
			}
		}

		/// <summary>
		/// Only activated facades receive the condition; this overload passes a null message.
		/// </summary>
		public override void MeasurementStatusCondition(int id, bool add)
		{
			lock (m_facades.SyncRoot)
			{
				foreach (MeasurementFacade fac in m_facades)
				{
					if (fac.Activated)
						fac.MeasurementStatusCondition(id, add, null);
				}
			}
		}

		public override void MeasurementStatusCondition(int id, bool add, string additionalMessage)
		{
			lock (m_facades.SyncRoot)
			{
				foreach (MeasurementFacade fac in m_facades)
				{
					if (fac.Activated)
						fac.MeasurementStatusCondition(id, add, additionalMessage);
				}
			}
		}

		public override void MeasurementStatusCondition(StatusConditionInformation condition, bool add, string additionalMessage)
		{
			lock (m_facades.SyncRoot)
			{
				foreach (MeasurementFacade fac in m_facades)
				{
					if (fac.Activated)
						fac.MeasurementStatusCondition(condition, add, additionalMessage);
				}
			}
		}

		public override void RemoveAllMeasurementStatusConditions()
		{
			lock (m_facades.SyncRoot)
			{
				foreach (MeasurementFacade fac in m_facades)
				{
					if (fac.Activated)
						fac.RemoveAllMeasurementStatusConditions();
				}
			}
		}

		/// <summary>
		/// Returns null until some facade has made a request that records it as the caller.
		/// </summary>
		public override SourceInterfaces GetSource(Type typeOfSourceSettings)
		{
			if (m_callingFacade != null)
				return m_callingFacade.GetSource(typeOfSourceSettings);

			return null;
		}

		/// <summary>
		/// All facades are notified, including inactive ones, unlike the status-condition fan-out.
		/// </summary>
		public sealed override void FireAnalysisLengthChanged()
		{
			lock (m_facades.SyncRoot)
			{
				foreach (MeasurementFacade fac in m_facades)
				{
					fac.FireAnalysisLengthChanged();
				}
			}
		}

		public sealed override void FireMinimumAnalysisOffsetChanged()
		{
			lock (m_facades.SyncRoot)
			{
				foreach (MeasurementFacade fac in m_facades)
				{
					fac.FireMinimumAnalysisOffsetChanged();
				}
			}
		}

		public sealed override void FireNumberAcquisitionsNeededChanged()
		{
			lock (m_facades.SyncRoot)
			{
				foreach (MeasurementFacade fac in m_facades)
				{
					fac.FireNumberAcquisitionsNeededChanged();
				}
			}
		}

		/// <summary>
		/// Guarded per context, so Setup requests from several facades in one context run the base
		/// setup once.
		/// </summary>
		public override void Setup()
		{
			if (OKToCall(InterfaceId.Setup))
			{
				base.Setup();
			}
		}

		//facade methods
		/// <summary>
		/// Adds a Facade to the facades data member.
		/// </summary>
		/// <param name="facade">The Facade to add to the Facades data member.</param>
		public virtual void AddFacade(MeasurementFacade facade)
		{
			lock (m_facades.SyncRoot)
			{
				// Adding a facade that is already registered has no effect.
				if (!m_facades.Contains(facade))
				{
					m_facades.Add(facade);
				}
			}
		}

		public virtual void RemoveFacade(MeasurementFacade facade)
		{
			int count = 0;

			lock (m_facades.SyncRoot)
			{
				if (m_facades.Contains(facade))
				{
					m_facades.Remove(facade);
				}
				count = m_facades.Count;
			}

			// The event is raised outside the lock whenever the list is empty after the call. For
			// example, removing an unregistered facade from an empty list still raises it.
			if (count == 0 && LastFacadeRemovedEvent != null)
			{
				LastFacadeRemovedEvent(this, EventArgs.Empty);	//no more, tell someone
			}
		}

		public bool Initialized
		{
			get
			{
				return m_initialized;
			}
		}

		public ProcessDataResult ProcessRecordResult
		{
			get
			{
				return m_processRecordResult;
			}
		}

		public bool LastInRecordSet
		{
			get
			{
				return m_lastInRecordSet;
			}
		}

		public ProcessDataResult ProcessRecordSetResult
		{
			get
			{
				return m_processRecordSetResult;
			}
		}

		public int FacadeCount
		{
			get
			{
				int count;

				lock (m_facades.SyncRoot)
				{
					count = m_facades.Count;
				}

				return count;
			}
		}

		public event EventHandler LastFacadeRemoved
		{
			// Synchronized accessors lock on this instance, not on m_facades.SyncRoot.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				LastFacadeRemovedEvent += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				LastFacadeRemovedEvent -= value;
			}
		}

		/// <summary>
		/// Hook for derived classes that receives the combined result of each process request; the
		/// default does nothing.
		/// </summary>
		protected virtual void ProcessingCompleted(ProcessDataResult result)
		{
		}
		/// <summary>
		/// Shared by many threads; every access in this class except the loop in Request_SetPrimary
		/// takes SyncRoot first.
		/// </summary>
		protected ArrayList m_facades = new ArrayList();

		private class SourceReferenceCount
		{
			public int Count;
			public IAcquisitionSourceInternal Source;

			public SourceReferenceCount(IAcquisitionSourceInternal source)
			{
				Source = source;
				Count = 1;
			}
		}

		/// <summary>
		/// Starts as DataError, so a facade that skips the work before any processing has run gets
		/// DataError.
		/// </summary>
		private ProcessDataResult m_processRecordResult = ProcessDataResult.DataError;
		private ProcessDataResult m_processRecordSetResult = ProcessDataResult.DataError;
		private bool m_lastInRecordSet = true;
		private ListDictionary m_sourcesRefCounts = new ListDictionary();		//used to ref count sources incase a single measurement uses the same source more than once.
		/// <summary>
		/// Stays null until SetDataStreamIndex gets a non-negative index and the analysis
		/// implements IProvideTimeContext.
		/// </summary>
		private ITimeContext m_context;
		private int[] m_contextIds;

		private MeasurementFacade m_callingFacade;
		private bool m_initialized = false;
		/// <summary>
		/// -1 marks "not set"; SetDataStreamIndex ignores negative values.
		/// </summary>
		private int m_dataStreamIndex = -1;

		/// <summary>
		/// Each value is an index into m_contextIds.
		/// </summary>
		private enum InterfaceId
		{
			Setup = 0,								//some functions are only called once per each context as they can be called more than once by different facades
			ProcessRecord,
			ProcessRecordSet,
			SetupForNextMultiAcquisition,
			DoLimitChecks,
			ClearResults,
			SetPrimary,
			Save,
			Restore,
			Default,
			DataStreamIndex,
			AddSource,
			NUMBER_OF_INTERFACES					//MUST BE LAST !!!!!
		}

		private void SetDataStreamIndex(int index)
		{
			// A negative index is ignored entirely. A non-negative index is stored even when the
			// analysis cannot supply a time context, and in that case m_context keeps its previous
			// value.
			if (index >= 0)
			{
				m_dataStreamIndex = index;
				IProvideTimeContext provider = Analysis as IProvideTimeContext;
				if (provider != null)
				{
					m_context = provider.GetTimeContext(index);
				}
			}
		}

		/// <summary>
		/// Checks and records in one step. Example: the slot holds 6 and the context id is 7, so
		/// the slot becomes 7 and the call returns true; a second facade in context 7 then gets
		/// false. With no context it always returns false.
		/// </summary>
		private bool OKToCall(InterfaceId id)
		{
			bool okToCall = false;
			if (m_context != null)																	//some times (restore) this is null
			{
				if (!HasBeenCalledOnCurrentContext(id))
				{
					m_contextIds[(int)id] = m_context.ContextId;
					return true;
				}
			}
			return okToCall;
		}

		/// <summary>
		/// Only compares ids and records nothing; the initial -1 in every slot makes the first
		/// comparison miss.
		/// </summary>
		private bool HasBeenCalledOnCurrentContext(InterfaceId id)
		{
			int idIndex = (int)id;

			int contextId = m_context.ContextId;
			int storedId = m_contextIds[idIndex];

			if (contextId != storedId)
			{
				return false;																		//never been called on this context - its safe to call now
			}

			return true;
		}

		/// <summary>
		/// Calls every activated facade, each after ResetAborting. The out flag takes only the
		/// calling facade's value; if that facade is inactive or unregistered, the flag stays true.
		/// </summary>
		private ProcessDataResult ForwardToFacades(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singlshotMode, MeasurementFacade callingFacade, out bool lastInRecordSet)
		{
			bool lastIRS;
			ProcessDataResult callingResult;

			lock (m_facades.SyncRoot)
			{
				lastInRecordSet = true;

				foreach (MeasurementFacade facade in m_facades)
				{
					if (facade.Activated)
					{
						facade.ResetAborting();
						facade.LastResult = facade.ProcessRecordCallback(dataSourceType, dataSourceIndex, recordSets, recordInfo, singlshotMode, out lastIRS);
						if (facade == callingFacade)
						{
							lastInRecordSet = lastIRS;
						}
					}
				}
				callingResult = callingFacade.LastResult;
			}

			return callingResult;
		}

		/// <summary>
		/// Same fan-out as the record overload, but without a last-in-record-set flag.
		/// </summary>
		private ProcessDataResult ForwardToFacades(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo, MeasurementFacade callingFacade)
		{
			lock (m_facades.SyncRoot)
			{
				foreach (MeasurementFacade facade in m_facades)
				{
					if (facade.Activated)
					{
						facade.ResetAborting();
						facade.LastResult = facade.ProcessRecordSetCallback(dataSourceType, dataSourceIndex, recordSets, recordSetInfo);
					}
				}
				return callingFacade.LastResult;
			}
		}

		/// <summary>
		/// ProcessDataResult is used as a bit-flag enum: masking off NotAborted lets OK|NotAborted
		/// count as OK. The out flag copies lastFacades only when last is true and is false
		/// otherwise.
		/// </summary>
		private ProcessDataResult CombineProcessReturns(ProcessDataResult result, ProcessDataResult resultFacades, bool last, bool lastFacades, out bool lastInRecordSet)
		{
			ProcessDataResult processResult = result;
			if ((result & ~ProcessDataResult.NotAborted) == ProcessDataResult.OK)			//no problems, use results from Facades
			{
				processResult = resultFacades;
			}
			if (last)
			{
				lastInRecordSet = lastFacades;
			}
			else
			{
				lastInRecordSet = false;
			}
			return processResult;
		}
	}
}
