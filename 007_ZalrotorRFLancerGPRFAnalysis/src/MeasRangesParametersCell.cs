/*
 * Keeps an ordered list of measurement range cells as children of one composite cell, links each
 * range to its neighbours, and caches the lowest start and highest stop frequency across the
 * included ranges. Changes to any range's start, stop or enabled state re-run Update, which
 * recomputes that cached span and fires a change. Ranges can be checked for overlaps and for spans
 * that are too small, and written to CSV or to an XML results archive. Loading a CSV reads the
 * header, subclass extra info and range rows, rejects overlaps, and only then commits values,
 * disabling ranges the file does not name.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
	public abstract class MeasRangesParametersCell<T, I> : CompositeCell, IEnumerable<T>, IMeasurementRangesParameters<I> where T:MeasurementRange where I:class
	{
		#region variables

		/// <summary>
		/// Written as the CSV version; on load the file's version must equal it exactly or loading
		/// fails.
		/// </summary>
		private const string s_versionString = "1";
		private const string s_comma = ",";
		private const string s_nl = "\n";

		private const string s_version = "Version";
		private const string s_meas = "Measurement";
		private const string s_numRanges = "NumberRanges";

		private BooleanCell m_dependencyCell;
		private List<T> m_ranges;
		private string m_measName;
		/// <summary>
		/// Counts every line GetLine reads, blank ones included, so LoadException messages point at
		/// the file line.
		/// </summary>
		private int m_loadLinenumber;
		/// <summary>
		/// Cached by SetOverallStartStopFrequencies; when nothing is included these hold
		/// decimal.MaxValue and decimal.MinValue and the valid flag is false.
		/// </summary>
		private decimal m_overallStartF;
		private decimal m_overallStopF;
		private bool m_overallFreqsValid;
		/// <summary>
		/// Shared scratch buffer that GetRangesHeader and GetRangesParameter clear before each use.
		/// </summary>
		private StringBuilder m_builder = new StringBuilder();
		
		public enum changeReason
		{
			/// <summary>
			/// Bit flags cast to ChangeReason when fired; AnyRangeFrequencyChanged is always sent,
			/// OverallFrequenciesChanged is added only when the cached span or its validity
			/// changed.
			/// </summary>
			OverallFrequenciesChanged = 1 << 5,
			AnyRangeFrequencyChanged = 1 << 6,
		}

		#endregion

		#region construction / destruction

		public MeasRangesParametersCell(InstrumentStateDatabase db, string name, string measDisplayName,
            T[] initialValue)
            : base(db, name)
		{
			Initialize(measDisplayName, initialValue);
		}

		#endregion

		/// <summary>
		/// Smallest allowed stop minus start; ConflictInRange flags any range narrower than this.
		/// </summary>
		protected abstract decimal MinimumRangeSpan { get; }

		public IEnumerator<T> GetEnumerator()
		{
			return m_ranges.GetEnumerator();
		}
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
			return m_ranges.GetEnumerator();
        }

        /// <summary>
        /// A results save must be given an XmlArchive, since the archive is cast to one to get its
        /// writer; other subsets use the base save.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            if ((saveWhat & SaveSubset.Results) != 0)
            {
                BaseSave(archive, saveWhat);
				Dictionary<string, PropertyValue[]> elements = GetRangesProperties(false);
                XmlWriter writer = ((XmlArchive)archive).Writer;
				SaveForResults(writer, elements);
            }
            else
            {
                base.Save(archive, saveWhat);
            }
        }

		/// <summary>
		/// Runs when a start, stop or enabled cell this depends on changes, so the cached overall
		/// span stays in step with the ranges.
		/// </summary>
		public override void Update()
		{
			base.Update();
			SetOverallStartStopFrequencies();
		}

		#region transaction functions

        /// <summary>
        /// Update function of the hidden dependency cell; any change in a range cell marks this
        /// composite as changed.
        /// </summary>
        private void UpdateDependency(Cell _cell)
        {
            Changed();
        }

		public void GetOverallFrequencies(out decimal start, out decimal stop, out bool valid)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				start = m_overallStartF;
				stop = m_overallStopF;
				valid = m_overallFreqsValid;
			}
		}

        public int Count
        {
            get 
			{ 
				using (ISDB.BeginImplicitTransaction())
				{
					return m_ranges.Count;
				}
			}
        }
        /// <summary>
        /// Returns null for an index at or past Count, or when the range is not an I.
        /// </summary>
        public I this[int index]
        {
			get 
			{ 
				using (ISDB.BeginImplicitTransaction())
				{
					if (index < m_ranges.Count)
						return m_ranges[index] as I;
					return null;
				}
			}
        }

        /// <summary>
        /// Returns the first range whose name matches exactly, or null if none does.
        /// </summary>
        public I GetRange(string rangeName)
        {
			using (ISDB.BeginImplicitTransaction())
			{
	            I range = null;
	            foreach (var r in m_ranges)
	            {
	                if (r.RangeName == rangeName)
	                {
	                    range = r as I;
	                    break;
	                }
	            }
	            return range;
			}
        }

		/// <summary>
		/// Public form passes true to the range property gathering; the CSV and results writers
		/// pass false.
		/// </summary>
		public Dictionary<string, PropertyValue[]> GetRangesProperties()
		{
			Dictionary<string, PropertyValue[]> elements;
			using (ISDB.BeginImplicitTransaction())
			{
				elements = GetRangesProperties(true);
			}
			return elements;
		}

        public void SaveCSV(string filename)
        {
			using (ISDB.BeginImplicitTransaction())
			{
				Dictionary<string, PropertyValue[]> elements = GetRangesProperties(false);
				SaveCSV(filename, elements);
			}
        }
		/// <summary>
		/// Starts from an empty dictionary that the load fills with one array per property row.
		/// </summary>
		public void LoadCSV(string filename)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				Dictionary<string, PropertyValue[]> elements = new Dictionary<string, PropertyValue[]>();
				LoadCSV(filename, elements);
			}
		}

        #endregion

		#region events

		public event EventHandler FrequencyRangeChanged
		{
			// Subscribers are registered against ChangeReason.InternalReason1.
			add { this.addEvent(value, ChangeReason.InternalReason1); }
			remove { this.removeEvent(value, ChangeReason.InternalReason1); }
		}

		#endregion

		#region CSV file formation

        /// <summary>
        /// Hook for extra lines written after the three header lines and before the blank line and
        /// range table.
        /// </summary>
        protected virtual void WriteAdditionalInfo(TextWriter writer)
		{
		}

		/// <summary>
		/// Hook that reads at the same point in the file; returned ranges join the overlap check,
		/// and additionalInfo reaches CommitAdditionalInfo only once loading has passed all checks.
		/// </summary>
		protected virtual FreqRange[] ReadAdditionalInfo(TextReader reader, out object additionalInfo)
		{
			additionalInfo = null;
			return null;
		}

		protected virtual void CommitAdditionalInfo(object additionalInfo)
		{
		}

		#endregion

		#region protected functions

		/// <summary>
		/// Filter for which enabled ranges count toward the overall span; the default keeps all of
		/// them.
		/// </summary>
		protected virtual bool IncludeInOverallStartStopFrequencies(T range)
		{
			return true;
		}

		protected virtual bool IncludeInOverallStartStopFrequencies(FreqRange range)
		{
			return true;
		}

		/// <summary>
		/// Returns sorted indices of enabled ranges that overlap another entry or are narrower than
		/// MinimumRangeSpan. The index counts disabled ranges too, so for ranges A (disabled), B,
		/// C, a B/C overlap gives [1, 2].
		/// </summary>
		protected int[] DetermineFrequencyConflicts()
		{
			using (ISDB.BeginImplicitTransaction())
			{
				List<FreqRange> ranges = new List<FreqRange>(m_ranges.Count);

				int i = 0;
				foreach (T range in m_ranges)
				{
					if (range.Enabled.Value)
					{
						ranges.Add(new FreqRange(i, range.StartFrequency.ValueDecimal, range.StopFrequency.ValueDecimal));
					}
					i++;
				}
				if (AdditionalRanges != null)
				{
					foreach (FreqRange range in AdditionalRanges)
					{
						ranges.Add(range);
					}
				}

				Set<int> conflictingIndices = new Set<int>();
				FindConflictsAmongstRanges(conflictingIndices, ranges);
				FindConflictsWithinRanges(conflictingIndices, ranges);

				conflictingIndices.Sort();
				return conflictingIndices.ToArray();
			}
		}

		/// <summary>
		/// Skips empty lines and returns null at end of file; a line holding only spaces is not
		/// skipped and is split like any other.
		/// </summary>
		protected string[] GetLine(TextReader reader)
		{
			string line;
			do
			{
				line = reader.ReadLine();
				m_loadLinenumber++;
			} while (line == string.Empty);
			if (line == null)
				return null;

			return line.Split(new char[] { s_comma[0] });
		}


		protected Exception LoadException(string msg)
		{
			return new InvalidOperationException(msg + " line " + m_loadLinenumber.ToString());
		}

		protected string Comma
		{
			get
			{
				return s_comma;
			}
		}

		protected string NewLine
		{
			get
			{
				return s_nl;
			}
		}

		/// <summary>
		/// Extra fixed ranges counted in overlap checks and in the overall span; the default
		/// supplies none.
		/// </summary>
		protected virtual FreqRange[] AdditionalRanges
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Only enabled ranges are written to CSV, so this count is what the NumberRanges header
		/// line holds.
		/// </summary>
		protected int EnabledCount
		{
			get
			{
				int count = 0;
				foreach (T range in m_ranges)
				{
					MeasurementRange mrange = (MeasurementRange)range;
					if (mrange.Enabled.Value)
						count++;
				}
				return count;
			}
		}
		#endregion

		#region private functions

		/// <summary>
		/// The array's range objects become the children; each one is tied to its predecessor and
		/// successor, and the first has no previous and the last no next set.
		/// </summary>
		private void Initialize(string measName, T[] initialValue)
		{
            RemoveElements();

            // Create dependency cell
            m_dependencyCell = new BooleanCell(ISDB, "dep", false, false);
            m_dependencyCell.Savable = false;
            m_dependencyCell.Touchable = false;
            m_dependencyCell.Defaultable = false;
            m_dependencyCell.UpdateFunction = UpdateDependency;
            AddChild(m_dependencyCell);

			m_measName = measName;
			m_ranges = new List<T>(initialValue.Length);
			for (int i = 0; i < initialValue.Length; i++)
			{
				m_ranges.Add(initialValue[i]);
				m_dependencyCell.MakeDependentOn(initialValue[i]);
				AddChild(initialValue[i]);
				if (i >= 1)
					initialValue[i].PreviousRange = initialValue[i - 1];
				if (i < initialValue.Length - 1)
					initialValue[i].NextRange = initialValue[i + 1];
				// Depending directly on these three cells makes Update recompute the overall span
				// whenever one of them changes.
				MakeDependentOn(initialValue[i].StartFrequency);
				MakeDependentOn(initialValue[i].StopFrequency);
				MakeDependentOn(initialValue[i].Enabled);
			}
			SetOverallStartStopFrequencies();
		}
		private void RemoveElements()
		{
			if (m_ranges != null)
			{
				foreach(T range in m_ranges)
				{
					base.RemoveChild(range);
				}
				m_ranges.Clear();
			}
		}
		/// <summary>
		/// Checks the values read from a file rather than the live cells, and only for overlaps;
		/// any overlap throws so nothing is committed.
		/// </summary>
		private void CheckFrequencyConflicts(
			Dictionary<string, PropertyValue[]> properties,
			FreqRange[] additionalRanges)
		{
			List<FreqRange> ranges = new List<FreqRange>();

			int i = 0;
			decimal startF, stopF;
			bool startStopValid;
			foreach (T range in m_ranges)
			{
				range.GetFrequencies(properties, out startF, out stopF, out startStopValid);
				if (startStopValid)
				{
					ranges.Add(new FreqRange(i, startF, stopF));
				}
				i++;
			}
			if (additionalRanges != null)
			{
				foreach (FreqRange range in additionalRanges)
				{
					ranges.Add(range);
				}
			}

			Set<int> conflictingIndices = new Set<int>();
			FindConflictsAmongstRanges(conflictingIndices, ranges);
			if (conflictingIndices.Count > 0)
				throw new InvalidOperationException(conflictingIndices.Count + " overlapping frequency ranges found");
		}

		/// <summary>
		/// Each entry is tested against all others, so every overlapping pair is seen twice, once
		/// from each side.
		/// </summary>
		private bool FindConflictsAmongstRanges(Set<int> conflictingIndices,
			List<FreqRange> ranges)
		{
			bool conflicts = false;
			for (int i = 0; i < ranges.Count; i++)
			{
				FreqRange range = ranges[i];
				conflicts |= ConflictsWithRanges(conflictingIndices, ranges, range.StartF, range.StopF, range.RangeIndex);
			}
			return conflicts;
		}

		private bool FindConflictsWithinRanges(Set<int> conflictingIndices, List<FreqRange> ranges)
		{
			bool conflicts = false;
			for (int i = 0; i < ranges.Count; i++)
			{
				FreqRange range = ranges[i];
				conflicts |= ConflictInRange(conflictingIndices,
					range.StartF,
					range.StopF,
					range.RangeIndex);
			}
			return conflicts;
		}

		/// <summary>
		/// Entries sharing the given RangeIndex are skipped, so a range is never compared with
		/// itself; both indices of an overlapping pair are recorded.
		/// </summary>
		private bool ConflictsWithRanges(Set<int> conflictingIndices,
			List<FreqRange> ranges,
			decimal startF,
			decimal stopF,
			int? rangeIndex)
		{
			bool conflicts = false;
			int i = 0;
			foreach (FreqRange range in ranges)
			{
				if (!rangeIndex.HasValue || range.RangeIndex != rangeIndex.Value)
				{
					if (Intersect(startF, stopF, range))
					{
						if (rangeIndex.HasValue)
							conflictingIndices.Add(rangeIndex.Value);
						conflictingIndices.Add(range.RangeIndex);
						conflicts = true;
					}
					i++;
				}
			}
			return conflicts;
		}

		/// <summary>
		/// Touching edges do not count: candidate 1–2 against range 2–3 ends at or below 2 and
		/// returns false, while 1–3 against 2–4 passes neither early exit and returns true.
		/// </summary>
		private bool Intersect(decimal start, decimal stop, FreqRange range)
		{
			if ((start <= range.StartF) && (stop <= range.StartF))
				return false;
			if ((start >= range.StopF) && (start >= range.StopF))
				return false;
			return true;
		}

		/// <summary>
		/// With MinimumRangeSpan 1, start 10 and stop 10.5 give 10 &gt; 9.5 and are flagged, while
		/// stop 11 gives 10 &gt; 10, which is false, so a span of exactly the minimum is allowed.
		/// </summary>
		private bool ConflictInRange(Set<int> conflictingIndices, decimal start, decimal stop, int rangeIndex)
		{
			if (start > (stop - MinimumRangeSpan))
			{
				conflictingIndices.Add(rangeIndex);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gaps are not excluded: enabled ranges 1–2 and 3–5 give an overall span of 1 to 5.
		/// </summary>
		protected void SetOverallStartStopFrequencies()
		{
			var startF = decimal.MaxValue;
			var stopF = decimal.MinValue;
			bool valid = false;
			foreach (T range in m_ranges)
			{
				if (range.Enabled.Value && IncludeInOverallStartStopFrequencies(range))
				{
					startF = Math.Min(startF, range.StartFrequency.ValueDecimal);
					stopF = Math.Max(stopF, range.StopFrequency.ValueDecimal);
					valid = true;
				}
			}
			if (AdditionalRanges != null)
			{
				foreach (FreqRange range in AdditionalRanges)
				{
					if (IncludeInOverallStartStopFrequencies(range))
					{
						startF = Math.Min(startF, range.StartF);
						stopF = Math.Max(stopF, range.StopF);
						valid = true;
					}
				}
			}

		    changeReason reason = changeReason.AnyRangeFrequencyChanged;
		    if (startF != m_overallStartF ||
				stopF != m_overallStopF ||
				m_overallFreqsValid != valid)
			{
				m_overallStartF = startF;
				m_overallStopF = stopF;
				m_overallFreqsValid = valid;
				reason |= changeReason.OverallFrequenciesChanged;
			}
			Changed((ChangeReason)reason);
		}

		/// <summary>
		/// All ranges add their properties into one dictionary keyed by property name, each key
		/// holding an array of values.
		/// </summary>
		private Dictionary<string, PropertyValue[]> GetRangesProperties(bool pretty)
		{
			Dictionary<string, PropertyValue[]> elements = new Dictionary<string, PropertyValue[]>();
			foreach (T range in m_ranges)
			{
				range.GetProperties(elements, pretty);
			}
			return elements;
		}
		
		/// <summary>
		/// Used to save the ranges to a CSV file
		/// </summary>
		private void SaveCSV(string filename,
			Dictionary<string, PropertyValue[]> elements)
		{
			TextWriter writer = null;
			try
			{
				writer = new StreamWriter(filename);
				if (writer != null)
				{
					WriteOutput(writer, elements);
				}
			}
			catch (Exception e)
			{
				//create an error (and don't throw as function could take a while to execute)
				(new Error(e, StatusCode.ErrorWritingFile, e.Message)).Fire();
			}
			finally
			{
				if (writer != null)
				{
					writer.Flush();
				    writer.Dispose();
				}
			}
		}

		/// <summary>
		/// Header is three name,value lines, for example Version,1 then Measurement,name then
		/// NumberRanges,2.
		/// </summary>
		private void WriteHeader(TextWriter writer)
		{
			writer.WriteLine(s_version + s_comma + s_versionString);
			writer.WriteLine(s_meas + s_comma + m_measName);
			writer.WriteLine(s_numRanges + s_comma + EnabledCount);
		}

		private void WriteOutput(TextWriter writer,
			Dictionary<string, PropertyValue[]> elements)
		{
			WriteHeader(writer);
			WriteAdditionalInfo(writer);

			writer.WriteLine();

			writer.Write(GetRangesHeader(true));

			foreach (var property in elements)
			{
				string name = property.Key;
				PropertyValue[] values = property.Value;

				writer.Write(GetRangesParameter(name, values, true));
			}
		}

		/// <summary>
		/// Each enabled range adds a comma, its name and a comma, so ranges A and B give ",A,,B,",
		/// which splits into five fields with names at odd positions.
		/// </summary>
		private string GetRangesHeader(bool nl)
		{
			m_builder.Length = 0;
			for (int i = 0; i < m_ranges.Count; i++)
			{
				T range = m_ranges[i];
				if (range != null && range.Enabled.Value)
				{
					m_builder.Append(s_comma + range.RangeName + s_comma);
				}
			}
			if (nl)
				m_builder.Append(s_nl);
			return m_builder.ToString();
		}

		/// <summary>
		/// Walks m_ranges in step with the values and skips disabled ranges, as the header does, so
		/// each row has a value and unit pair per enabled range, for example "Span,10,Hz,20,Hz".
		/// </summary>
		private string GetRangesParameter(string name,
			PropertyValue[] elements,
			bool nl)
		{
			m_builder.Length = 0;
			if (name != null)
				m_builder.Append(name);
			int rangeIndex = 0;
			foreach (PropertyValue element in elements)
			{
				T range = m_ranges[rangeIndex++];
				if (range != null && range.Enabled.Value)
				{
					string units = element.Units.HasValue ? element.Units.Value.ToString() : string.Empty;
					m_builder.Append(s_comma + element.Value + s_comma + units);
				}
			}
			if (nl)
				m_builder.Append(s_nl);
			return m_builder.ToString();
		}

        /// <summary>
        /// Writes an empty parameter, then one named LongName holding the range-name header, then
        /// one per property holding only the value and unit pairs, with no names or newlines.
        /// </summary>
        private void SaveForResults(XmlWriter writer,
			Dictionary<string, PropertyValue[]> elements)
        {
            if (writer == null)
                return;

            writer.WriteStartElement(ParameterElementName);
            writer.WriteElementString(ValueElementName, string.Empty);
            writer.WriteEndElement();

            writer.WriteStartElement(ParameterElementName);
            writer.WriteAttributeString(LongNameAttributeName, LongName);
            writer.WriteElementString(ValueElementName, GetRangesHeader(false));
            writer.WriteEndElement();

			foreach (var property in elements)
			{
				string name = property.Key;
				PropertyValue[] values = property.Value;

				writer.WriteStartElement(ParameterElementName);
				writer.WriteAttributeString(LongNameAttributeName, name);
				writer.WriteElementString(ValueElementName, GetRangesParameter(null, values, false));
				writer.WriteEndElement();
			}
		}

        #region read CSV file

		private void LoadCSV(string filename,
			Dictionary<string, PropertyValue[]> elements)
		{
			TextReader file;
			try
			{
				file = new StreamReader(filename);
			}
			catch (Exception e)
			{
				//create an error (and don't throw as function could take a while to execute)
				(new Error(e, StatusCode.ErrorReadingFile, e.Message)).Fire();
				return;
			}
			try
			{
				// read header
				int numRanges = ReadHeader(file);
				// More ranges in the file than cells here cannot be matched and fail the load.
				if (numRanges > m_ranges.Count)
					throw LoadException("Too many ranges");

				// read additional info
				object additionalInfo;
				FreqRange[] additionalRanges = ReadAdditionalInfo(file, out additionalInfo);

				// read ranges
				List<string> rangeNames = new List<string>();
				// Values go only into the local dictionary; the live ranges are untouched until
				// Commit, so a failure before it leaves them as they were.
				ReadRanges(numRanges, file, elements, rangeNames);

				// check frequencies don't overlap
				CheckFrequencyConflicts(elements, additionalRanges);

				// commit
				Commit(rangeNames, elements, additionalInfo);
			}
			catch (Exception e)
			{
				//create an error (and don't throw as function could take a while to execute)
				(new Error(e, StatusCode.ErrorReadingFile, e.Message)).Fire();
				return;
			}
			finally
			{
				if (file != null)
					file.Dispose();
			}
		}

		private int ReadHeader(TextReader reader)
		{
			// Restarts the line count so error messages count from the start of this file.
			m_loadLinenumber = 0;
			string version = ReadElement(reader, s_version);
			if (version != s_versionString)
				throw LoadException("Incorrect version number");

			string measName = ReadElement(reader, s_meas);
			if (measName != m_measName)
				throw LoadException("Invalid measurement name");

			string numRangesString = ReadElement(reader, s_numRanges);
			// Non-numeric text throws here, and the caller reports it as a read error.
			int numRanges = Convert.ToInt32(numRangesString);
			return numRanges;
		}

		private void ReadRanges(int numRanges,
			TextReader reader,
			Dictionary<string, PropertyValue[]> elements,
			List<string> rangeNames)
		{
			string[] titles = GetLine(reader);
			CheckLineLength(titles, numRanges);
			for (int i = 0; i < numRanges; i++)
			{
				rangeNames.Add(titles[i * 2 + 1]);
			}

			while (true)
			{
				string[] line = GetLine(reader);
				if (line == null) // end of file?
					break;

				// Every row must have exactly one name plus two fields per range, so for two
				// ranges that is five fields.
				CheckLineLength(line, numRanges);
				AddProperty(line, elements, numRanges);
				for (int i = 0; i < numRanges; i++)
				{
					int valueIndex = i * 2 + 1;
					int unitsIndex = i * 2 + 2;

					UnitsType? units = null;
					if (line[unitsIndex] != string.Empty)
					{
						object unitsType = null;
						try
						{
							// Units are matched case-insensitively against UnitsType; an empty
							// units field leaves the unit null.
							unitsType = Enum.Parse(typeof(UnitsType), line[unitsIndex], true);
						}
						catch
						{
							throw LoadException(line[unitsIndex] + " is an invalid units string");
						}

						if (unitsType != null)
							units = (UnitsType)unitsType;
					}
					elements[line[0]][i] = new PropertyValue(line[valueIndex], units);
				}
			}
		}
		
		private void CheckLineLength(string[] line, int numRanges)
		{
			if (line.Length != numRanges * 2 + 1)
				throw LoadException("Incorrect number of ranges found");
		}

		/// <summary>
		/// Extra fields after the second are ignored; a missing second field or a different first
		/// field fails with "Format mismatch".
		/// </summary>
		private string ReadElement(TextReader reader, string expectedHeader)
		{
			string[] tokens = GetLine(reader);
			if (tokens.Length < 2 || tokens[0] != expectedHeader)
				throw LoadException("Format mismatch");
			return tokens[1];
		}
		
		/// <summary>
		/// Each property name may appear once; a repeated row name fails the load.
		/// </summary>
		private void AddProperty(string[] line,
			Dictionary<string, PropertyValue[]> elements,
			int numRanges)
		{
			if (elements.ContainsKey(line[0]))
				throw LoadException("Duplicate range property");
			elements.Add(line[0], new PropertyValue[numRanges]);
		}

		/// <summary>
		/// Matches file names to ranges in order, and unmatched ranges are disabled. With ranges A,
		/// B, C and file names A, C, A takes column 0, B is disabled and C takes column 1; with
		/// file names C, A, both A and B are disabled and only C gets column 0.
		/// </summary>
		private void Commit(List<string> rangeNames,
			Dictionary<string, PropertyValue[]> elements,
			object additionalInfo)
		{
			int i = 0;
			foreach (T range in m_ranges)
			{
				if ((i < rangeNames.Count) && (range.RangeName == rangeNames[i]))
				{
					range.SetProperties(elements, i);
					i++;
				}
                else
                {
                    range.Enabled.Value = false;
                }
			}
			CommitAdditionalInfo(additionalInfo);
		}

		#endregion

		#endregion
	}
}
