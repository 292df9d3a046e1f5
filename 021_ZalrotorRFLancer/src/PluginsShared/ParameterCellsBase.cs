using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// Base class for Analysis parameter cell classes for Lancer and Spectrum.
	/// </summary>
	public class ParameterCellsBase : CompositeCell
	{
		/// <summary>
		/// Cell class to propagate notifications to client applications indicating the
		/// settings have changed.
		/// Set settingsChanged to false to disable the notification. For example,
		/// SignalReferenceSetting changes do not require another analysis to get new I/Q data,
		/// but we want the resultant threshold settings to be recomputed, which is
		/// required by some of the measurement plugins.
		/// </summary>
		private class DependeeValueChangedCell : BooleanCell
		{
			#region private

			// indicates whether or not to fire the settings changed event
			private bool callSettingsChanged;

			// list of cells for which the settings changed event should not be called
			private List<Cell> dontCallSettingsChanged;

			// list of cells that should not trigger the abort
			private List<Cell> dontAbort;

			// the parameter set that owns this cell
			private ParameterCellsBase m_parent;

			#endregion

			#region constructor

			/// <summary>
			/// When ssc is false, this cell never calls SettingsChanged on its parent, whatever
			/// cells are registered.
			/// </summary>
			public DependeeValueChangedCell(InstrumentStateDatabase db, ParameterCellsBase parent, string name, bool ssc)
				: base(db, name, false, false)
			{
				ConstraintPriority = NotifyPriority.Highest;
				ClientNotifyPriority = NotifyPriority.Highest;
				// Always reporting a change keeps this cell in the changed list on every
				// transaction, so Update runs even when its own value is unchanged.
				AlwaysChanged = true;	// this ensures that ChangedList always contains this cell
				Savable = false;
				Touchable = false;
				Defaultable = false;
				m_parent = parent;
				callSettingsChanged = ssc;
			}

			#endregion

			#region public

			/// <summary>
			/// Specifiy that a particular cell should not cause SettingsChanged to be
			/// fired.
			/// This supports the following scenario. Several measurements depend on the Threshold.
			/// This cell tracks changes to Threshold and causes SettingsChanged to be fired. However,
			/// when the Threshold changes, we want to abort and re-run the Fastframe Demod measurement,
			/// but we don't want spectogram aborted at the same time.
			/// </summary>
			/// <param name="cell"></param>
			public void DontCallSettingsChanged(Cell cell)
			{
				// Registering is pointless when this cell never fires SettingsChanged, so nothing
				// is stored then. Duplicates are ignored.
				if (callSettingsChanged && cell != null)
				{
					if (dontCallSettingsChanged == null)
					{
						dontCallSettingsChanged = new List<Cell>();
					}
					if (!dontCallSettingsChanged.Contains(cell))
					{
						dontCallSettingsChanged.Add(cell);
					}
				}
			}

			/// <summary>
			/// Specifiy that a particular cell should not cause the parent parameter set cell to Update,
			/// and thus the acquisition (analysis) to abort
			/// See EossCaptureCqt AlgorithmSetting for an example
			/// </summary>
			/// <param name="cell"></param>
			public void DontAbort(Cell cell)
			{
				if (cell != null)
				{
					if (dontAbort == null)
					{
						dontAbort = new List<Cell>();
					}
					if (!dontAbort.Contains(cell))
					{
						dontAbort.Add(cell);
					}
				}
			}

			/// <summary>
			/// Looks at the first changed cell in the constraint list only; every path through the
			/// loop body that sees a change ends with break.
			/// </summary>
			public override void Update()
			{
				base.Update();

				bool paramMatch = false;
				bool ssc = true;		// SettingsChanged call
				bool abort = false;

				// check for abort and SettingsChanged settings
				ConstraintChangedList ccl = ISDB.GetConstraintChangedList();
				foreach (ChangeInfo ci in ccl)
				{
					if ((ci.ChangeReason & ChangeReason.Changed) != 0)
					{
						paramMatch = true;

						// see if SettingsChanged is to be fired for this cell
						if (dontCallSettingsChanged != null &&
							dontCallSettingsChanged.Contains(ci.ChangedCell))
						{
							// One excluded cell suppresses SettingsChanged for the whole update.
							ssc = false;
						}

						// abort settings has precedence over SettingsChanged
						if (abort || dontAbort != null && dontAbort.Contains(ci.ChangedCell))
						{
							break;
						}
						abort = true;

						break;
					}
				}

				if (paramMatch)
				{
					// This cell's state has changed, but invalidate the cells that depend on
					// this one by Noting that it has changed.
					AppearChanged(abort, ssc);
				}
			}

			/// <summary>
			/// Public entry always passes false for the second flag, so a forced change never calls
			/// SettingsChanged on the parent.
			/// </summary>
			public void AppearChanged(bool abort)
			{
				using (ISDB.BeginImplicitTransaction())
				{
					AppearChanged(abort, false);
				}
			}
			#endregion

			#region private

			private void AppearChanged(bool abort, bool changedCellCallSettingsChanged)
			{
				// A null args object signals an abort; non-null args mark a setup change without
				// aborting.
				SetupChangedArgs ssca = abort ? null : new SetupChangedArgs(false);
				Changed(ssca, ChangeReason.Changed);

				if (callSettingsChanged)
				{
					if (changedCellCallSettingsChanged)
					{
						m_parent.SettingsChanged();
					}
				}
			}

			#endregion
		}


		/// <summary>
		/// holds all the state data
		/// </summary>
		private CellArchive m_cellArchive = new CellArchive();

		/// <summary>
		/// Cell that is updated whenever any of the analysis and setup parameters
		/// change, except those parameters marked with appearAsParameterChange==false.
		/// Closely related to the next cell, except that parameters added using
		/// AddParameterForSettingsChange() are not included in the dependencies for the
		/// next cell.
		/// </summary>
		private DependeeValueChangedCell m_paramsChanged;

		/// <summary>
		/// Cell that is updated whenever any of the analysis and setup parameters
		/// change, and which includes those added using AddParameterForSettingsChange().
		/// Most applications never use this cell, however it is useful for cpanel implementations
		/// that need to determine whether to show a popup dialog asking the user whether
		/// to rerun an analysis.
		/// </summary>
		private DependeeValueChangedCell m_paramsChangedSetupAndReanalysis;

		/// <summary>
		/// Cell to track Analysis timing related variable.
		/// </summary>
		private BooleanCell m_dummyCell;

		/// <summary>
		/// interface to system parameters
		/// </summary>
		private ILancerAnalysisParameters m_systemParameters;

		/// <summary>
		/// the owner of these parameters
		/// </summary>
		private IAnalysis m_analysis;

		/// <summary>
		/// Set by SettingsChanged and cleared when ParametersForSettingsChanged is read, so each
		/// change is reported once.
		/// </summary>
		private bool m_paramsForSetupChanged;

		public ParameterCellsBase(InstrumentStateDatabase db, string name, IAnalysis analysis)
			: base(db, name + "_params")
		{
			SetAnalysis(analysis);
			Initialize();
		}

		#region public

		public IBooleanParameter ParameterChanged
		{
			get { return m_paramsChanged; }
		}

		public IBooleanParameter ParameterChangedSetupAndReanalysis
		{
			get { return m_paramsChangedSetupAndReanalysis; }
		}

		public virtual string SaveTraceFileExtension
		{
			get { return null; }
		}

		public virtual string RecallTraceFileExtension
		{
			get { return null; }
		}

		public override void CreateChildren()
		{
			base.CreateChildren();

			m_paramsChanged = new DependeeValueChangedCell(ISDB, this, "paramsChanged", true);
			AddChild(m_paramsChanged);

			m_paramsChangedSetupAndReanalysis = new DependeeValueChangedCell(ISDB, this, "paramsChangedSetupReanalysis", true);
			AddChild(m_paramsChangedSetupAndReanalysis);

			// Analysis timing tracking is only wired up when the analysis exposes Lancer system
			// parameters; otherwise only the two change cells exist.
			if (m_systemParameters != null)
			{
				m_dummyCell = new BooleanCell(ISDB, "dummy", false, false);
				m_dummyCell.Savable = false;
				m_dummyCell.Defaultable = false;
				m_dummyCell.Touchable = false;
				// The dummy cell exists only so that a change in timing length or offset runs
				// OnAnalysisTimingChanged.
				m_dummyCell.UpdateFunction = OnAnalysisTimingChanged;
				m_dummyCell.MakeDependentOn(m_systemParameters.AnalysisTiming.LengthRequested);
				m_dummyCell.MakeDependentOn(m_systemParameters.AnalysisTiming.Offset);
				AddChild(m_dummyCell);

				SetupAnalysisTimingDependency(m_systemParameters.AnalysisTiming.LengthRequested);
				SetupAnalysisTimingDependency(m_systemParameters.AnalysisTiming.Offset);
				AddParameterForSettingsChange(m_systemParameters.AnalysisTiming.StartReference);
				AddParameterForSettingsChange(m_systemParameters.RFReferenceLevel);
				AddParameterForSettingsChange(m_systemParameters.MeasurementFrequency);
			}
		}

		/// <summary>
		/// Enable or disable the setting for analysis start time reference
		/// </summary>
		/// <param name="cell"></param>
		private void OnAnalysisTimingChanged(Cell cell)
		{
			// Only the Appeared reason re-evaluates the dependency, so switching between auto and
			// manual updates the registration.
			if (ISDB.ParameterChangeReasonIncludes(m_systemParameters.AnalysisTiming.LengthRequested, ChangeReason.Appeared) == true)
			{
				SetupAnalysisTimingDependency(m_systemParameters.AnalysisTiming.LengthRequested);
			}
			if (ISDB.ParameterChangeReasonIncludes(m_systemParameters.AnalysisTiming.Offset, ChangeReason.Appeared) == true)
			{
				SetupAnalysisTimingDependency(m_systemParameters.AnalysisTiming.Offset);
			}
		}

        /// <summary>
		/// Cause settings to be recomputed if this parameter or cell is changed
		/// </summary>
		/// <param name="param"></param>
		private void SetupAnalysisTimingDependency(INumericParameter param)
		{
			// Auto timing values are computed, not chosen by the user, so they are dropped from
			// the settings dependencies; manual values are added and fire an abort-style change.
			if (param.Auto)
			{
				RemoveParameterForSettingsChange(param);
			}
			else
			{
				AddParameterForSettingsChange(param);
				FireSettingsChangedEvent(true);
			}
		}

		virtual public bool ParametersForSettingsChanged
		{
			// Reading this property clears the flag, so a second read returns false until
			// SettingsChanged runs again.
			get
			{
				bool p = m_paramsForSetupChanged;
				m_paramsForSetupChanged = false;
				return p;
			}
		}

		public void SettingsChanged()
		{
			m_paramsForSetupChanged = true;
		}

		public void FireSettingsChangedEvent(bool abort)
		{
			m_paramsChanged.AppearChanged(abort);
		}
		/// <summary>
		/// Save ourselves and our children to a file in XML format.
		/// </summary>
		/// <seealso cref="Cell.Save"/>
		public void Save(XmlWriter writer, SaveSubset saveWhat)
		{
			if ((SaveSubsetMembership & saveWhat) != 0)
			{
				m_cellArchive.SaveCells(writer, this, saveWhat);
			}
		}

		/// <summary>
		/// Restore our Cell to the state described in XML format in the specified file.
		/// </summary>
		/// <seealso cref="Cell.Restore"/>
		public void Restore(XmlReader reader, SaveSubset restoreWhat)
		{
			// The find spec is built from this cell's name so the archive locates the matching
			// element in the XML.
			FindSpec fs = new FindSpec(FindSpec.PathSeparator, Name);
			if ((SaveSubsetMembership & restoreWhat) != 0)
			{
				m_cellArchive.RestoreCell(reader, this, fs, restoreWhat);
				// Touch after restore so dependents see the restored values even if they compare
				// equal.
				Touch();
			}
		}

		public virtual void SetPrimaryMeasurement(bool primary)
		{
			if (primary && m_systemParameters != null)
			{
				//always enable measurement frequency step band if measurement is primary
				m_systemParameters.EnableMeasurementFrequenciesStepsize = true;
			}
		}
		#endregion
		#region public protected

		public void AddParameterForSettingsChange(Cell cell)
		{
			AddParameterForSettingsChange(cell, true);
		}

		public void AddParameterForSettingsChange(IParameter param)
		{
			AddParameterForSettingsChange(param, true);
		}

		public void AddParameterForSettingsChange(Cell cell, bool appearAsParameterChange)
		{
			// Cells added with appearAsParameterChange false still invalidate dependents but do
			// not raise SettingsChanged.
			m_paramsChanged.MakeDependentOn(cell);
			if (!appearAsParameterChange)
			{
				m_paramsChanged.DontCallSettingsChanged(cell);
			}
		}

		public void AddParameterForSettingsChange(IParameter param, bool appearAsParameterChange)
		{
			m_paramsChanged.MakeDependentOn(param);
			if (!appearAsParameterChange)
			{
				// A parameter that is not a Cell gives null, which DontCallSettingsChanged
				// ignores.
				m_paramsChanged.DontCallSettingsChanged(param as Cell);
			}
		}

		public void AddParameterForSettingsChangeNoAbort(Cell cell)
		{
			m_paramsChanged.MakeDependentOn(cell);
			// The cell still marks settings changed, but its changes never abort the running
			// analysis.
			m_paramsChanged.DontAbort(cell);
		}

		public void AddParameterForSettingsChangeNoAbort(IParameter param)
		{
			m_paramsChanged.MakeDependentOn(param);
			m_paramsChanged.DontAbort(param as Cell);
		}

		/// <summary>
		/// Used when only the Banner is to be invalidated, e.g. SpectrumRBW.
		/// </summary>
		/// <param name="cell"></param>
		public void AddParameterForSetupAndChangeAndReanalysis(Cell cell)
		{
			m_paramsChangedSetupAndReanalysis.MakeDependentOn(cell);
		}

		public void AddParameterForSetupAndChangeAndReanalysis(IParameter param)
		{
			m_paramsChangedSetupAndReanalysis.MakeDependentOn(param);
		}

		public void RemoveParameterForSettingsChange(Cell cell)
		{
			if (cell != null)
			{
				m_paramsChanged.RemoveDependencyOn(cell);
			}
		}

		public void RemoveParameterForSettingsChange(IParameter param)
		{
			// A parameter that is not a Cell yields null here, unlike the Cell overload which
			// checks for null.
			m_paramsChanged.RemoveDependencyOn(param as Cell);
		}

		#endregion

		#region private

		private void SetAnalysis(IAnalysis analysis)
		{
			m_analysis = analysis;
			if (analysis != null)
			{
				m_systemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
			}
		}

		#endregion

		#region protected

		protected IAnalysis Analysis
		{
			get { return m_analysis; }
		}

		protected void SetupRangeValueDependency(INumericParameter dependent, INumericSetting dependee, bool trackValue, bool trackMinimum, bool trackMaximum)
		{
			// Create and setup the link cell. It is a child of this Cell, so will go away
			// when we do
			ITransaction t = ISDB.BeginImplicitTransaction();
			try
			{
				LinkCell.TrackWhat what = 0;
				if (trackValue)
				{
					what = LinkCell.TrackWhat.Value;
				}
				if (trackMinimum && trackMaximum)
				{
					what |= LinkCell.TrackWhat.Both;
				}
				else if (trackMaximum)
				{
					what |= LinkCell.TrackWhat.Max;
				}
				else if (trackMinimum)
				{
					what |= LinkCell.TrackWhat.Min;
				}
				LinkCell link = new LinkCell(
					ISDB,
					"Link-" + System.Guid.NewGuid().ToString(),
					dependent,
					dependee,
					what);

				AddChild(link);
			}
			finally
			{
				if (t != null)
				{
					t.Dispose();
				}
			}
		}

		protected void SetupRangeDependency(INumericParameter dependent, INumericSetting dependee)
		{
			SetupRangeValueDependency(dependent, dependee, false, true, true);
		}

		protected void SetupRangeDependency(INumericParameter dependent, INumericSetting dependee, bool trackMinimum, bool trackMaximum)
		{
			SetupRangeValueDependency(dependent, dependee, false, trackMinimum, trackMaximum);
		}

		protected ILancerAnalysisParameters AnalysisParameters
		{
			get { return m_systemParameters; }
		}

		virtual protected void Initialize()
		{
			// Children and dependencies are built in one transaction, so dependency setup sees
			// every child.
			using (ISDB.BeginImplicitTransaction())
			{
				// Adding the user settings subset lets Save and Restore include this composite.
				SaveSubsetMembership |= SaveSubset.UserSettingsMode;
				CreateChildren();
				CreateDependencies();
			}
		}

		#endregion
	}
}
