/*
 * Adds the cells that drive counted trace processing such as averaging and max or min hold: a
 * target count, a running count, a reset trigger and a switch that turns counting on.
 * CreateChildren builds these cells. CreateDependencies ties the settings description to the
 * running count so the shown text follows it. The description and completion checks then compare
 * the running count with the target.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// Define cells that support Average/MaxHold as well as the count
	/// </summary>
	public class ProcessedTraceCells : SavableTraceCells, IProcessedTraceParameters
	{
		/// <summary>
		/// The number of averages to perform, the count of averages performed, and whether to perform
		/// averages. These all come together in the Measurement Trace Panel.
		/// </summary>
		private NumericCell m_numProcessed;
		/// <summary>
		/// Running count, updated as traces are processed. It is marked not savable, so settings
		/// saves leave it out.
		/// </summary>
		private NumericCell m_currentProcessed;
		private TriggerCell m_resetProcessing;
		private BooleanCell m_enableCounting;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="db"></param>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <param name="trace"></param>
		public ProcessedTraceCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace,
			string saveFileExtension, string recallFileExtension, bool defaultActive, bool defaultEnabled)
			: base(db, name, description, trace, saveFileExtension, recallFileExtension, defaultActive, defaultEnabled)
		{
		}
		
		/// <summary>
		/// see CompositeCell
		/// </summary>
		public override void CreateChildren()
		{
			base.CreateChildren();

			// Target count: default 10, whole numbers only, range 1 to 10000. It steps by 10 for
			// value increments and by 1 from the keyboard.
			this.m_numProcessed = new NumericCell(ISDB, "numAvg", 10m, 10m);
			m_numProcessed.IntegerMode = true;
			m_numProcessed.SetDisplayAttributes("NumAvg", "Number of Averages");
			m_numProcessed.SaveSubsetMembershipDontInherit = SaveSubset.UserSettingsMode;
			m_numProcessed.InitRange(1, 10000);
			m_numProcessed.SetIncrementPolicy(IncrementPolicySet.ValueIncrementPolicies, IncrPolicy.ValueBase);
			m_numProcessed.SetIncrementSize(IncrementPolicySet.ValueIncrementPolicies, 10);
			m_numProcessed.SetIncrementSize(IncrementPolicySet.KeyboardIncrementPolicies, 1);
			m_numProcessed.Sensitive = false;
			AddChild(m_numProcessed);

			// current, not savable, little communication with DSP
			m_currentProcessed = new NumericCell(ISDB, "currentAverage", 0m, 0m);
			m_currentProcessed.IntegerMode = true;
			m_currentProcessed.Savable = false;
			AddChild(m_currentProcessed);

			this.m_resetProcessing = new TriggerCell(ISDB, "ResetProcessing");
			m_resetProcessing.SaveSubsetMembershipDontInherit = SaveSubset.UserSettingsMode;
			AddChild(m_resetProcessing);

			this.m_enableCounting = new BooleanCell(ISDB, "enableCount", true, true);
			m_enableCounting.SaveSubsetMembershipDontInherit = SaveSubset.UserSettingsMode;
			AddChild(m_enableCounting);
		}

		/// <summary>
		/// see Cell
		/// </summary>
		public override void CreateDependencies()
		{
			base.CreateDependencies();

			// Makes the description recompute whenever the running count changes, so the shown "n
			// of N" text advances with it.
			this.SettingsDescriptionCell.MakeDependentOn(m_currentProcessed);
		}

		protected override string GetDerivedSettingsDescription()
		{
			string settingsDescription = base.GetDerivedSettingsDescription();
			// When counting is on and the trace is not read from a file, the base description is
			// replaced rather than extended. For example, a running count of 3.0 with a target of
			// 10 gives "3 of 10".
			if (EnableCountedTraceProcessing.Value && TraceContent.Value != TraceDataSource.File)
			{
				int num = (int)Math.Round(CurrentProcessedTraceNumber.Value);
				int den = (int)Math.Round(NumberOfProcessedTraces.Value);
				settingsDescription = num + " of " + den;
			}
			return settingsDescription;
		}

		protected bool TraceProcessingCompleted(TraceProcessing processing)
		{
			// Only Average, MaxHold and MinHold have a count to reach, and only when counting is
			// enabled.
			bool completed = EnableCountedTraceProcessing.Value &&
				(processing == TraceProcessing.Average ||
				 processing == TraceProcessing.MaxHold ||
				 processing == TraceProcessing.MinHold);
			if (completed)
			{
				// With a target of 10, a running count of 9 leaves processing incomplete, while 10
				// or more completes it.
				completed = CurrentProcessedTraceNumber.ValueDecimal >= NumberOfProcessedTraces.ValueDecimal;
			}
			else
			{
				// If counting is off, or the mode is not one of the three counted modes,
				// processing counts as finished at once.
				completed = true;
			}
			return completed;
		}

		#region IProcessedTraceParameters

		public INumericParameter NumberOfProcessedTraces
		{
			get { return m_numProcessed; }
		}

		public INumericParameter CurrentProcessedTraceNumber
		{
			get { return m_currentProcessed; }
		}

		public IBooleanParameter ResetProcessing
		{
			get { return m_resetProcessing; }
		}

		public IBooleanParameter EnableCountedTraceProcessing
		{
			get { return m_enableCounting; }
		}

		#endregion
	}
}
