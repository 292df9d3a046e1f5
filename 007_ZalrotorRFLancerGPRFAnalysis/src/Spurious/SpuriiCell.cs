using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.GPRFAnalysis;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
	/// <summary>
	/// A cell to store ALL the Spurious results.
	/// </summary>
	public class SpuriiCell : CompositeCell, ISpuriiInternal
	{
		/// <summary>
		/// Individual spurious measurement results.
		/// </summary>
		[Serializable]
		public class SpuriousInfo
		{
			/// <summary>
			/// Range that this spur is associated with.
			/// </summary>
			public string Range = string.Empty;

			/// <summary>
			/// Constructor.
			/// </summary>
			public SpuriousInfo() { }
		}

		/// <summary>
		/// Individual spurious measurement results.
		/// </summary>
		[Serializable]
		public class Spurious: ISpurious, IComparable<Spurious>
		{
			private SpuriousInfo m_info;
			private IScalarResult m_freq;
			private IScalarResult m_relFreq;
			private IScalarResult m_absAmpl;
			private IScalarResult m_absLim;
			private IScalarResult m_relAmpl;
			private IScalarResult m_relLim;
			private bool m_inactive;
			private Zalrotor.RF.Lancer.GPRFAnalysis.LimitType m_limitType = Zalrotor.RF.Lancer.GPRFAnalysis.LimitType.Off;
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="info"></param>
			/// <param name="freq"></param>
			/// <param name="relFreq"></param>
			/// <param name="absAmpl"></param>
			/// <param name="absLim"></param>
			/// <param name="relAmpl"></param>
			/// <param name="relLim"></param>
			public Spurious(SpuriousInfo info, IScalarResult freq,
				IScalarResult relFreq, IScalarResult absAmpl, IScalarResult absLim,
				IScalarResult relAmpl, IScalarResult relLim)
			{
				m_info = info;
				m_freq = freq;
				m_relFreq = relFreq;
				m_absAmpl = absAmpl;
				m_absLim = absLim;
				m_relAmpl = relAmpl;
				m_relLim = relLim;
				m_inactive = false;
			}

			/// <summary>
			/// Range to which this spur belongs.
			/// </summary>
			public string Range
			{
				get { return m_info.Range; }
				set { m_info.Range = value; }
			}

			/// <summary>
			/// If limit checking is on, returns whether this spur violates
			/// the applicable limits.
			/// If limit checking is off, this will always be false.
			/// </summary>
			public bool ViolatesLimits
			{
				get
				{
					bool violates = false;
					switch (m_limitType)
					{
						case Zalrotor.RF.Lancer.GPRFAnalysis.LimitType.AbsAndRel:
							// AbsAndRel fails only when both checks fail, while AbsOrRel fails
							// when either one does. Any other limit type, including Off, never
							// fails.
							violates = ViolatesAbsoluteLimits && ViolatesRelativeLimits;
							break;
						case Zalrotor.RF.Lancer.GPRFAnalysis.LimitType.Absolute:
							violates = ViolatesAbsoluteLimits;
							break;
						case Zalrotor.RF.Lancer.GPRFAnalysis.LimitType.AbsOrRel:
							violates = ViolatesAbsoluteLimits || ViolatesRelativeLimits;
							break;
						case Zalrotor.RF.Lancer.GPRFAnalysis.LimitType.Relative:
							violates = ViolatesRelativeLimits;
							break;
					}
					return violates;
				}
			}

			/// <summary>
			/// If absolute limit checking is on, returns whether this spur
			/// violates the absolute limits.
			/// If absolute limit checking is off, this will always be false.
			/// </summary>
			public bool ViolatesAbsoluteLimits
			{
				get
				{
					bool violates = false;
					// An invalid amplitude never counts as a violation, whatever the limit holds.
					if (m_absAmpl.Status != ResultStatus.Invalid)
					{
						double amp = m_absAmpl.Value;
						double lim = m_absLim.Value;
						if (Zalrotor.RF.Lancer.GPRFAnalysis.LimitTypeHelper.IncludesAbsolute(m_limitType))
						{
							// The limit itself is allowed: only an amplitude strictly above it
							// fails.
							violates = (amp > lim);
						}
					}
					return violates;
				}
			}

			/// <summary>
			/// If relative limit checking is on, returns whether this spur
			/// violates the relative limits.
			/// If relative limit checking is off, this will always be false.
			/// </summary>
			public bool ViolatesRelativeLimits
			{
				get
				{
					bool violates = false;
					if (m_relAmpl.Status != ResultStatus.Invalid)
					{
						double amp = m_relAmpl.Value;
						double lim = m_relLim.Value;
						if (Zalrotor.RF.Lancer.GPRFAnalysis.LimitTypeHelper.IncludesRelative(m_limitType))
						{
							violates = (amp > lim);
						}
					}
					return violates;
				}
			}

			/// <summary>
			/// The spur frequency.
			/// </summary>
			public IScalarResult Frequency
			{
				get { return m_freq; }
			}

			/// <summary>
			/// The spur frequency relative to a reference frequency.
			/// </summary>
			public IScalarResult RelativeFrequency
			{
				get { return m_relFreq; }
			}

			/// <summary>
			/// The spur amplitude.
			/// </summary>
			public IScalarResult PeakAbsoluteAmplitude
			{
				get { return m_absAmpl; }
			}

			/// <summary>
			/// The limit at the spur frequency for absolute amplitude checking.
			/// </summary>
			public IScalarResult LimitAtPeakAbsolute
			{
				get { return m_absLim; }
			}

			/// <summary>
			/// The spur amplitude relative to a reference amplitude.
			/// </summary>
			public IScalarResult PeakRelativeAmplitude
			{
				get { return m_relAmpl; }
			}

			/// <summary>
			/// The limit at the spur frequency for relative amplitude checking.
			/// </summary>
			public IScalarResult LimitAtPeakRelative
			{
				get { return m_relLim; }
			}

			/// <summary>
			/// Whether this spur currently has valid data or does not.
			/// </summary>
			public bool Inactive
			{
				get { return m_inactive; }
				set { m_inactive = value; }
			}

			/// <summary>
			/// limit type  that determines how and what limits should be checked against.
			/// </summary>
			public LimitType LimitTypeSelection
			{
				set { m_limitType = value; }
			}

			/// <summary>
			/// Comparison to sort spurs by absolute amplitude.
			/// </summary>
			/// <param name="other"></param>
			/// <returns></returns>
			public int CompareTo(Spurious other)
			{
				// Sort in descending order
				if (PeakAbsoluteAmplitude.Value < other.PeakAbsoluteAmplitude.Value)
					return 1;
				if (PeakAbsoluteAmplitude.Value > other.PeakAbsoluteAmplitude.Value)
					return -1;
				return 0;
			}
		}

		// Sub cells for storage
		private ILancerAnalysisParameters m_analysisParameters;
		private ISpuriousParameters m_paramCells;

		// Arrays maintained in the data cells
		private List<SpuriousInfo> m_infos = new List<SpuriousInfo>();
		private List<Spurious> m_spurii = new List<Spurious>();
		private List<Spurious> m_visibleSpurii = new List<Spurious>();

		private int m_maxCount;

		private ScalarResultArrayCell m_frequency;
		private ScalarResultArrayCell m_relFrequency;
		private PowerScalarResultArrayCell m_absAmpl;
		private PowerScalarResultArrayCell m_limitAbs;
		private ScalarResultArrayCell m_relAmpl;
		private ScalarResultArrayCell m_limitRel;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="name"></param>
		/// <param name="analysisParameters"></param>
		/// <param name="paramCells"></param>
		public SpuriiCell(InstrumentStateDatabase db, string name,
			ILancerAnalysisParameters analysisParameters,
			ISpuriousParameters paramCells)
			: base(db, name)
		{
			m_analysisParameters = analysisParameters;
			m_paramCells = paramCells;
			using (ISDB.BeginImplicitTransaction())
			{
				CreateChildren();
			}
		}

		/// <summary>
		/// Create sub cells.
		/// </summary>
		public override void CreateChildren()
		{
			base.CreateChildren();

			m_frequency = new ScalarResultArrayCell(ISDB, "freq", UnitsType.Hz);
			m_frequency.SetDisplayAttributes(new DisplayAttributes(
				"Freq Abs", UnitsType.Hz,
				MetricPrefix.None, RoundMode.Significant, 6));
			AddChild(m_frequency);

			m_relFrequency = new ScalarResultArrayCell(ISDB, "relFreq", UnitsType.Hz);
			m_relFrequency.SetDisplayAttributes(DisplayAttributes.GetDefault(
				"Freq Rel", UnitsType.Hz));
			AddChild(m_relFrequency);

			m_absAmpl = new PowerScalarResultArrayCell(ISDB, "absAmpl",
				UnitsType.W, m_analysisParameters.PowerUnits);
			m_absAmpl.SetDisplayAttributes("Ampl Abs");
			AddChild(m_absAmpl);

			m_relAmpl = new ScalarResultArrayCell(ISDB, "relAmpl", UnitsType.dB);
			m_relAmpl.SetDisplayAttributes(DisplayAttributes.GetDefault(
				"Ampl Rel", UnitsType.dB, 2));
			AddChild(m_relAmpl);

			m_limitAbs = new PowerScalarResultArrayCell(ISDB, "absLim", UnitsType.W,
				m_analysisParameters.PowerUnits);
			m_limitAbs.SetDisplayAttributes("Limit Abs");
			AddChild(m_limitAbs);

			m_limitRel = new ScalarResultArrayCell(ISDB, "relLim", UnitsType.dB);
			m_limitRel.SetDisplayAttributes(DisplayAttributes.GetDefault(
				"Limit Rel", UnitsType.dB, 2));
			AddChild(m_limitRel);
		}

		/// <summary>
		/// Create dependencies.
		/// </summary>
		public override void CreateDependencies()
		{
			base.CreateDependencies();
			MakeDependentOn(m_analysisParameters.PowerUnits);
			MakeDependentOn(m_paramCells.WhichRanges);
			MakeDependentOn(m_paramCells.SelectedSingleRange);
			MakeDependentOn(m_paramCells.IncludeSpurs);
		}

		/// <summary>
		/// Save array for results.
		/// </summary>
		/// <param name="archive"></param>
		/// <param name="saveWhat"></param>
		public override void Save(CellArchive archive, SaveSubset saveWhat)
		{
			// A results save writes the base data and then the visible spurs as comma-separated
			// rows. This expects the archive to be an XmlArchive, since the cast is unchecked.
			if ((saveWhat & SaveSubset.ForResults) != 0)
			{
				BaseSave(archive, saveWhat);
				SaveForResults(((XmlArchive)archive).Writer);
			}
			else
			{
				base.Save(archive, saveWhat);
			}
		}

		/// <summary>
		/// Update.
		/// </summary>
		public override void Update()
		{
			base.Update();
			// A change in power units only re-signals the change. A change in the range or include
			// selection rebuilds the visible list.
			if (ISDB.ParameterChangeReasonIncludes(
				m_analysisParameters.PowerUnits, ChangeReason.Acquisition))
			{
				Changed(ChangeReason.Acquisition);
			}
			if (ISDB.ParameterChangeReasonIncludes(
					m_paramCells.WhichRanges, ChangeReason.Acquisition) ||
				ISDB.ParameterChangeReasonIncludes(
					m_paramCells.SelectedSingleRange, ChangeReason.Acquisition) ||
				ISDB.ParameterChangeReasonIncludes(
					m_paramCells.IncludeSpurs, ChangeReason.Acquisition))
			{
				UpdateVisibleSpurs();
			}
		}

		/// <summary>
		/// Initial maximum size of arrays.
		/// </summary>
		/// <param name="max"></param>
		public void InitMaximum(int max)
		{
			m_maxCount = max;
		}

		/// <summary>
		/// Check spurious measurements against the (possibly) user defined
		/// limits (depends on configuration of limit types in the range parameters).
		/// </summary>
		/// <param name="timespan"></param>
		/// <param name="referencePower"></param>
		/// <param name="whichReference"></param>
		public void CheckAgainstLimits(AcquisitionTimeSpan timespan,
			IScalarResult referencePower, PowerReferenceSelection whichReference)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				foreach (Spurious spur in m_spurii)
				{
					// Calculate relative amplitudes
					switch (referencePower.Status)
					{
						case ResultStatus.Invalid:
						case ResultStatus.OutOfMemory:
							spur.PeakRelativeAmplitude.Invalidate();
							spur.RelativeFrequency.Invalidate();
							break;
						default:
							if (whichReference != PowerReferenceSelection.None)
							{
								spur.PeakRelativeAmplitude.SetValue(
									spur.PeakAbsoluteAmplitude.GetValue(UnitsType.dBm) -
									referencePower.GetValue(UnitsType.dBm), timespan);
								// Relative frequency is defined only against the carrier. Any
								// other reference leaves it invalid.
								if (whichReference == PowerReferenceSelection.Carrier)
								{
									spur.RelativeFrequency.SetValue(
										spur.Frequency.Value -
											m_paramCells.CarrierFrequency.Value, timespan);
								}
								else
								{
									spur.RelativeFrequency.Invalidate();
								}
							}
							else
							{
								spur.PeakRelativeAmplitude.Invalidate();
								spur.RelativeFrequency.Invalidate();
							}
							break;
					}
					// Check against limits
					LimitCheck(spur, true, true, timespan);
				}
				UpdateVisibleSpurs();
			}
		}

		#region ISpurii Members

		/// <summary>
		/// Number of spurs in the currently selected range.
		/// </summary>
		public int Count
		{
			get
			{
				int cnt;
				using (ISDB.BeginImplicitTransaction())
				{
					cnt = m_visibleSpurii.Count;
				}
				return cnt;
			}
		}

		/// <summary>
		/// Indexed access of spurs in the currently selected range.
		/// </summary>
		public ISpurious this[int index]
		{
			get
			{
				using (ISDB.BeginImplicitTransaction())
				{
					// Index is 1-based: valid values run from 1 to Count, and 0, negatives or
					// anything past Count return null rather than throwing.
					if (index > 0 && index <= m_visibleSpurii.Count)  // yes
					{
						return m_visibleSpurii[index - 1];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Let interested parties subscribe to this event.
		/// They will also need to sync to the measurement event, but by
		/// then this array cell will be updated.
		/// </summary>
		public event EventHandler ValueChanged
		{
			add { addEvent(value, ChangeReason.Acquisition); }
			remove { removeEvent(value, ChangeReason.Acquisition); }
		}

		#endregion

		#region ISpuriiInternal Members

		/// <summary>
		/// Clear spurs.
		/// </summary>
		public void Clear()
		{
			using (ISDB.BeginImplicitTransaction())
			{
				m_spurii.Clear();
				UpdateVisibleSpurs();
			}
		}
		/// <summary>
		/// Sets the spurs for the specified range.
		/// </summary>
		/// <param name="range"></param>
		/// <param name="spurs"></param>
		/// <param name="referencePowerDbm"></param>
		/// <param name="referencePowerStatus"></param>
		/// <param name="timeSpan"></param>
		public void SetSpurs(string range, Spur[] spurs,
			double referencePowerDbm, ReferencePowerStatus referencePowerStatus,
			AcquisitionTimeSpan timeSpan)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				// Counts the incoming spurs used so far. Active spurs already stored for this
				// range are overwritten in list order, extra stored ones are marked inactive, and
				// any incoming spurs left over go through AddNewSpur.
				int inactiveSpurIndex = 0;
				for (int i = 0; i < m_spurii.Count; i++)
				{
					Spurious existingSpur = m_spurii[i];
					if (existingSpur != null &&
						existingSpur.Range == range &&
						!existingSpur.Inactive)
					{
						if (inactiveSpurIndex < spurs.Length)
						{
							// Update an existing Spurious object in m_spurii
							// with an updated Spur from spurs
							UpdateExistingSpur(existingSpur,
								spurs[inactiveSpurIndex++],
								referencePowerDbm, referencePowerStatus, timeSpan);
						}
						else
						{
							// Mark existing Spurious object in m_spurii
							// as inactive
							RemoveExistingSpur(i);
						}
					}
				}

				// Starts after the incoming spurs already placed into existing slots. Each new one
				// first reuses an inactive slot, including those just deactivated above, before
				// the arrays grow.
				for (int i = inactiveSpurIndex; i < spurs.Length; i++)
				{
					// Add a new Spurious object based on the Spur
					AddNewSpur(range, spurs[i],
						referencePowerDbm, referencePowerStatus, timeSpan);
				}
				UpdateVisibleSpurs();
			}
		}

		/// <summary>
		/// Number of spurs in all ranges.
		/// </summary>
		public int TotalCount
		{
			get
			{
				int tot;
				using (ISDB.BeginImplicitTransaction())
				{
					tot = m_spurii.Count;
				}
				return tot;
			}
		}

		/// <summary>
		/// Get a spur from the list of spurs in all ranges.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ISpurious GetSpur(int index)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				// Index is 1-based like the indexer: 1 maps to the first stored spur, and
				// out-of-range values return null.
				if (index > 0 && index <= m_spurii.Count)  // yes
				{
					return m_spurii[index - 1];
				}
			}
			return null;
		}

		/// <summary>
		/// List of results has changed, signal a change, so
		/// that agents (such as SpuriiService) will update themselves
		/// </summary>
		public void ResultsChanged()
		{
			using (ISDB.BeginImplicitTransaction())
			{
				UpdateVisibleSpurs();
			}
		}

		/// <summary>
		/// If limit checking is on, returns whether all visible spurs
		/// pass the applicable limits.
		/// </summary>
		public bool AllPass
		{
			get
			{
				bool allpass;
				using (ISDB.BeginImplicitTransaction())
				{
					allpass = true;
					foreach (Spurious spur in m_visibleSpurii)
					{
						if (spur.ViolatesLimits)
						{
							allpass = false;
							break;
						}
					}
				}
				return allpass;
			}
		}

		#endregion

		#region Private methods

		#region Allocation of arrays

		/// <summary>
		/// Change the number of spurious results in the array.
		/// </summary>
		/// <param name="count"></param>
		private void SetInfosCount(int count)
		{
			if (count > m_infos.Count)
			{
				for (int i = m_infos.Count; i < count; i++)
				{
					m_infos.Add(new SpuriousInfo());
				}
			}
			else if (count < m_infos.Count)
			{
				int cnt = m_infos.Count - count;
				// Removes from the end, so the remaining infos keep their positions and stay
				// aligned with the array elements.
				m_infos.RemoveRange(m_infos.Count - cnt, cnt);
			}
		}

		/// <summary>
		/// Change the number of Spurious objects in the array.
		/// </summary>
		/// <param name="count"></param>
		private void SetSpuriiCount(int count)
		{
			if (count > m_spurii.Count)
			{
				for (int i = m_spurii.Count; i < count; i++)
				{
					// Each Spurious wraps element i of every result array and info i. It holds
					// those element objects rather than copies, so writes through the spur land in
					// the cells.
					m_spurii.Add(new Spurious(m_infos[i],
						m_frequency.GetElement(i), m_relFrequency.GetElement(i),
						m_absAmpl.GetElement(i), m_limitAbs.GetElement(i),
						m_relAmpl.GetElement(i), m_limitRel.GetElement(i)));
				}
			}
			else if (count < m_spurii.Count)
			{
				int cnt = m_spurii.Count - count;
				m_spurii.RemoveRange(m_spurii.Count - cnt, cnt);
			}
		}

		/// <summary>
		/// For negative spur we start with -1.
		/// Hence set a range from 0 as number of available spurs else will
		/// stop at -2 for a reference frequency.
		/// </summary>
		/// <param name="count"></param>
		private void SetSpurNumber(int count)
		{
			if (m_paramCells != null && count > 0)
			{
				// The lower bound of 0 lets spur numbers run from 0 up to count.
				m_paramCells.SpurNumber.SetRange(0, count);
			}
		}

		#endregion

		/// <summary>
		/// Update the visible spurs list with all active spurs that belong to
		/// the range we are showing and meet the limit violation criterion.
		/// </summary>
		private void UpdateVisibleSpurs()
		{
			// Update cache of spurii to be shown
			string singleRangeName = null;
			// A null name means every range is shown. Only the Single selection filters by range
			// name.
			if (m_paramCells.WhichRanges.Value == FrequencyRangeSelection.Single)
			{
				singleRangeName = m_paramCells.SelectedSingleRange.Value;
			}
			bool includeAll =
				(m_paramCells.IncludeSpurs.Value == SpursSelection.All);
			m_visibleSpurii.Clear();
			foreach (Spurious spur in m_spurii)
			{
				// Range criterion
				if (singleRangeName == null || spur.Range == singleRangeName)
				{
					// Active criterion
					if (!spur.Inactive)
					{
						// Limit violation criterion
						if (includeAll || spur.ViolatesLimits)
						{
							m_visibleSpurii.Add(spur);
						}
					}
				}
			}
			// The sort relies on Spurious.CompareTo, so the visible list is ordered by descending
			// absolute amplitude.
			m_visibleSpurii.Sort();

			// Raising an Acquisition change notifies the ValueChanged subscribers after each
			// rebuild.
			Changed(ChangeReason.Acquisition);
		}

		/// <summary>
		/// Request the spur to update from the updated one supplied as a parameter.
		/// </summary>
		/// <param name="existingSpur"></param>
		/// <param name="updatedSpur"></param>
		/// <param name="referencePowerDbm"></param>
		/// <param name="referencePowerStatus"></param>
		/// <param name="timeSpan"></param>
		private void UpdateExistingSpur(Spurious existingSpur, Spur updatedSpur,
			double referencePowerDbm, ReferencePowerStatus referencePowerStatus,
			AcquisitionTimeSpan timeSpan)
		{
			existingSpur.Frequency.SetValue(updatedSpur.Frequency, timeSpan);

			existingSpur.PeakAbsoluteAmplitude.SetValue(
				updatedSpur.AbsoluteAmplitudeDbm, timeSpan, UnitsType.dBm);

			existingSpur.Inactive = false;

			SetRelative(existingSpur, updatedSpur,
				referencePowerDbm, referencePowerStatus, timeSpan);
			LimitCheck(existingSpur, true, true, timeSpan);
		}

		/// <summary>
		/// Mark a spur that was active as inactive (obsolete).
		/// </summary>
		/// <param name="spurIndex"></param>
		private void RemoveExistingSpur(int spurIndex)
		{
			Spurious spur = m_spurii[spurIndex];
			if (spur != null)
			{
				spur.Inactive = true;
			}
		}

		/// <summary>
		/// Add a new spurious measument in some existing spur in m_spurii or
		/// make the m_spurii array bigger and add it there.
		/// </summary>
		/// <param name="range"></param>
		/// <param name="newSpur"></param>
		/// <param name="referencePower"></param>
		/// <param name="referencePowerStatus"></param>
		/// <param name="timeSpan"></param>
		private void AddNewSpur(string range, Spur newSpur,
			double referencePower, ReferencePowerStatus referencePowerStatus,
			AcquisitionTimeSpan timeSpan)
		{
			// Look for an inactive spur
			foreach (Spurious existingSpur in m_spurii)
			{
				if (existingSpur.Inactive)
				{
					// Found one - update its values
					existingSpur.Range = range;
					UpdateExistingSpur(existingSpur,
						newSpur, referencePower, referencePowerStatus, timeSpan);
					return;
				}
			}

			// No available inactive spurs - expand m_spurii and 
			// add a new spur
			int oldCount = TotalCount;
			SetTotalCount(oldCount + 1);
			// TotalCount is re-read after SetTotalCount, so with 1-based GetSpur this fetches the
			// last slot. If SetTotalCount was capped at m_maxCount, the count does not grow and
			// this returns the last existing spur instead of a new one.
			Spurious dummySpur = GetSpur(TotalCount) as Spurious;
			if (dummySpur != null && TotalCount > oldCount)
			{
				dummySpur.Range = range;
				UpdateExistingSpur(dummySpur,
					newSpur, referencePower, referencePowerStatus, timeSpan);
			}
		}

		/// <summary>
		/// Check against the limits provided.
		/// </summary>
		/// <param name="spur"></param>
		/// <param name="absolute"></param>
		/// <param name="relative"></param>
		/// <param name="timeSpan"></param>
		private void LimitCheck(Spurious spur, bool absolute, bool relative,
			AcquisitionTimeSpan timeSpan)
		{
			ISpuriousMeasurementRange range =
				m_paramCells.Ranges.GetRange(spur.Range);
			if (range != null)
			{
				spur.LimitTypeSelection = range.LimitTypeSelection.Value;
				if (absolute)
				{
					double? limitAmpl = LimitAt(spur.Frequency.Value, range, true);
					if (limitAmpl != null)
						spur.LimitAtPeakAbsolute.SetValue(limitAmpl.Value, timeSpan);
				}
				if (relative)
				{
					double? limitAmpl = LimitAt(spur.Frequency.Value, range, false);
					if (limitAmpl != null)
						spur.LimitAtPeakRelative.SetValue(limitAmpl.Value, timeSpan);
				}
			}
		}

		/// <summary>
		/// Return the limit at that frequency.
		/// </summary>
		/// <param name="frequency"></param>
		/// <param name="range"></param>
		/// <param name="absolute"></param>
		/// <returns></returns>
		private double? LimitAt(double frequency,
			ISpuriousMeasurementRange range, bool absolute)
		{
			double? limit = null;
			double f0 = range.StartFrequency.Value;
			double f1 = range.StopFrequency.Value;
			// Fraction is the spur's position across the range, from 0 at the start frequency to 1
			// at the stop frequency. For example, a range of 1 to 3 GHz puts a spur at 2 GHz at
			// 0.5.
			double fraction = (frequency - f0) / (f1 - f0);
			// A frequency outside the range, or a range whose start and stop are equal, gives
			// null. The caller then leaves the stored limit untouched.
			if (fraction >= 0.0 && fraction <= 1.0)
			{
				double l0, l1;
				if (absolute)
				{
					l0 = range.AbsoluteLimitStart.Value;
					l1 = range.AbsoluteLimitStop.Value;
				}
				else
				{
					l0 = range.RelativeLimitStart.Value;
					l1 = range.RelativeLimitStop.Value;
				}
				// Linear interpolation of the limit. For example, a start limit of -30, a stop
				// limit of -50 and a fraction of 0.5 give a limit of -40.
				limit = l0 + ((l1 - l0) * fraction);
			}
			return limit;
		}

		/// <summary>
		/// Set the number of Spurious objects stored.
		/// </summary>
		/// <param name="count"></param>
		private void SetTotalCount(int count)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				int curCount = TotalCount;
				// The arrays never grow past the size given to InitMaximum. With m_maxCount still
				// 0, nothing can be stored.
				if (count > m_maxCount)
				{
					count = m_maxCount;
				}
				if (count != TotalCount)
				{
					// All six result arrays, the infos and the Spurious wrappers must stay the
					// same length. SetSpuriiCount indexes m_infos and each array by the same
					// position, so the arrays and m_infos have to be resized before it.
					m_frequency.Count = count;
					m_relFrequency.Count = count;
					m_absAmpl.Count = count;
					m_limitAbs.Count = count;
					m_relAmpl.Count = count;
					m_limitRel.Count = count;
					SetInfosCount(count);
					SetSpuriiCount(count);
					SetSpurNumber(count);
				}
				// curCount is taken before resizing, so the visible list is rebuilt only when the
				// stored count actually changed.
				if (count != curCount)
				{
					UpdateVisibleSpurs();
				}
			}
		}

		/// <summary>
		/// Calculate the relative parameters based on the reference
		/// power available.
		/// </summary>
		/// <param name="spur"></param>
		/// <param name="updatedSpur"></param>
		/// <param name="referencePowerDbm"></param>
		/// <param name="referencePowerStatus"></param>
		/// <param name="timeSpan"></param>
		private void SetRelative(Spurious spur, Spur updatedSpur,
			double referencePowerDbm, ReferencePowerStatus referencePowerStatus,
			AcquisitionTimeSpan timeSpan)
		{
			// Statuses other than NoReference and Valid leave the earlier relative values as they
			// were.
			switch (referencePowerStatus)
			{
				case ReferencePowerStatus.NoReference:
					// If no reference, set relative parameters to NaN
					spur.PeakRelativeAmplitude.Invalidate();
					spur.RelativeFrequency.Invalidate();
					break;

				case ReferencePowerStatus.Valid:
					// If reference, calculate relative parameters
					spur.PeakRelativeAmplitude.SetValue(
						updatedSpur.AbsoluteAmplitudeDbm - referencePowerDbm,
						timeSpan);
					if ((PowerReferenceSelection)m_paramCells.PowerReference.Value ==
						PowerReferenceSelection.Carrier)
					{
						spur.RelativeFrequency.SetValue(
								updatedSpur.Frequency - m_paramCells.CarrierFrequency.Value,
								timeSpan);
					}
					else
					{
						spur.RelativeFrequency.Invalidate();
					}
					break;
			}
		}

		/// <summary>
		/// Save all ranges result header.
		/// </summary>
		/// <param name="writer"></param>
		private void SaveForResults(XmlWriter writer)
		{
			SaveHeader(writer);
			int index = 1;
			foreach (Spurious spur in m_visibleSpurii)
			{
				SaveSpur(writer, spur, index++);
			}
		}

		/// <summary>
		/// Save header for results.
		/// </summary>
		/// <param name="writer"></param>
		private void SaveHeader(XmlWriter writer)
		{
			writer.WriteStartElement(ResultElementName);
			string val = "Range,";
			foreach (KeyValuePair<string, Cell> child in Children)
			{
				// Each child adds two columns, value and units, to match the two fields
				// AppendValue writes per result. Children are enumerated in their stored order,
				// and this order has to match the order of the AppendValue calls in SaveSpur.
				val += child.Value.LongName + ",,";
			}
			writer.WriteElementString(ValueElementName, val);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Save individual spur.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="spur"></param>
		/// <param name="spurNumber"></param>
		private void SaveSpur(XmlWriter writer, Spurious spur, int spurNumber)
		{
			writer.WriteStartElement(ResultElementName);
			// Spur numbers in the output start at 1 and follow the sorted visible order.
			writer.WriteAttributeString(LongNameAttributeName, spurNumber.ToString());
			StringBuilder val = new StringBuilder();
			val.Append(spur.Range + ",");
			AppendValue(spur.Frequency, val);
			AppendValue(spur.RelativeFrequency, val);
			AppendValue(spur.PeakAbsoluteAmplitude, val);
			AppendValue(spur.PeakRelativeAmplitude, val);
			AppendValue(spur.LimitAtPeakAbsolute, val);
			AppendValue(spur.LimitAtPeakRelative, val);
			writer.WriteElementString(ValueElementName, val.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Append unit value to string.
		/// </summary>
		/// <param name="result"></param>
		/// <param name="val"></param>
		private void AppendValue(IScalarResult result, StringBuilder val)
		{
			val.Append(result.Value.ToString() +",");
			val.Append(result.BaseUnits.ToString() + ",");
		}

		#endregion
	}
}
