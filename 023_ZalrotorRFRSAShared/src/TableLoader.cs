using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.IO;
using System.Text;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Static reader and writer for limit tables. The CSV layout is one header line ("abs" or
	/// "rel", column count, segment count, then one units field per column), followed for each
	/// segment by a type line and one line per point. Lines starting with '#' and blank lines are
	/// skipped on read.
	/// </summary>
	public class TableLoader
	{
        // valid file formats
        public enum Format
        {
            CSV,
            // Other names that callers use for the value above.
            Ascii = CSV,
            Limit = CSV
        }

        // CSV characters and strings
        private const char comma = ',';
        private const char comment = '#';

        private const string commaStr = ",";
        private const string commentStr = "#";

        /// <summary>
        /// Store a table to a file,
        /// passing a filename to the stream reader using the overloaded stream reader function
        /// </summary>
        /// <param name="filename">path to file to store</param>
        /// <param name="metaData">ITableInformation object that describes characteristic of the table</param>
		/// <param name="table">the table to be stored</param>
        /// <param name="format">Format in which to store the table to file</param>
		public static void Store(string filename, ITableInformation metaData, Table table, Format format)
		{
            try
            {
                // Create truncates an existing file, so no old tail bytes remain after the
                // new content.
                System.IO.FileStream f = System.IO.File.Open(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                if (f != null)
                {
                    // Any exception, including the validation errors thrown by the stream
                    // overload, is reported through Error with code 125 and not rethrown, so
                    // callers of this overload never see a failure.
                    Store(f, metaData, table, format); // Passes a FileStream object to our generic stream writer function.                
                }
            }
            catch (Exception ex)
            {
                (new Error(ex, 125, ex.Message)).Fire(null);
            }
		}

        /// <summary>
        /// Store a table to a stream.
        /// This is a generic stream writer function.
        /// </summary>
        /// <param name="stream">Stream to store the table contents too.</param>
        /// <param name="metaData">ITableInformation object that describes characteristic of the table</param>
        /// <param name="table">the table to be stored</param>
        /// <param name="format">Format in which to store the table to file</param>
		public static void Store(System.IO.Stream stream, ITableInformation metaData, Table table, Format format)
		{
			// Validation runs before anything is written, so a rejected table leaves the stream
			// untouched.
			if (stream == null || !stream.CanWrite)
			{
				throw new System.ArgumentException("Stream not open for writing");
			}

			if (metaData == null || table == null)
			{
				throw new System.ArgumentException("Null parameters passed to Store");
			}

			// Check for problems
			CheckConsistency(metaData, table);

			switch (format)
			{
				case Format.CSV:
					WriteCSV(stream, metaData, table);
					break;

				default:
					throw new System.ArgumentException("Format not supported: " + format);
			}

			// If we made it here, and it's a FileStream, save its position as a table file
			System.IO.FileStream fs = stream as System.IO.FileStream;
			if (fs != null)
			{
				// This runs only after WriteCSV has returned without throwing, so only a
				// completely written file is recorded.
				FileNames.SaveFilename(null, fs.Name, SaveSubset.None, false, false);
			}
		}

        /// <summary>
        /// Load a table from a file.
        /// </summary>
        /// <param name="filename">path to file to load</param>
        /// <param name="metaData">ITableInformation object that describes characteristic of the table</param>
		/// <param name="format">the format of the file to be loaded</param>
        /// <param name="table">if no errors, table loaded from file, if errors, table is null</param>
		public static void Load(string filename, ITableInformation metaData, Format format, out Table table)
		{
			// The out parameter must be assigned before the try block, so table is null whenever
			// the open or the load throws.
			table = null;
            try
            {
                System.IO.FileStream f = System.IO.File.Open(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                if (f != null)
                {
                    // Failures are reported with code 124 and swallowed here, so a null table is
                    // the only sign of an error.
                    Load(f, metaData, format, out table); // Passes a FileStream object to our generic stream reader function.                
                }
            }
            catch (Exception ex)
            {
                (new Error(ex, 124, ex.Message)).Fire(null);
                table = null;
            }
		}

		/// <summary>
		/// Load a table from a stream.
		/// This is a generic stream reader function.
		/// </summary>
		/// <param name="stream">Stream to read the table from</param>
        /// <param name="metaData">ITableInformation object that describes characteristic of the table</param>
        /// <param name="format">the format of the file to be loaded</param>
        /// <param name="table">if no errors, table loaded from file, if errors, table is null</param>
		public static void Load(System.IO.Stream stream, ITableInformation metaData, Format format, out Table table)
		{            
			try
			{
                UnitsType units1;
                UnitsType units2;
                UnitsType units3;
				// Alternate units are refused on this path, so the unit outs always equal the
				// expected units and are discarded.
				Load(stream, metaData, format, false, out table, out units1, out units2, out units3);
                // Range checking happens only on this path. The SupportAlternateUnits path skips
                // it because values in other units are not yet comparable to the limits.
                CheckAgainstPointLimits(metaData, table, true);
			}
			catch
			{
				// Clears any partly built table before rethrowing, so the caller's out value is
				// null on failure.
				table = null;
				throw;
			}
		}

        /// <summary>
        /// Load a table from a file, potentially with units different from the expected units.
        /// This overload should only be used by SavePreview, for previewing files and converting
        /// units at that time.
        /// </summary>
        /// <param name="filename">path to file to load</param>
        /// <param name="metaData">ITableInformation object that describes characteristic of the table</param>
		/// <param name="format">the format of the file to be loaded</param>
        /// <param name="table">if no errors, table loaded from file, if errors, table is null</param>
		/// <param name="units1">if no errors, units of column 1, if errors UnitsType.invalid</param>
		/// <param name="units2">if no errors, units of column 2, if errors UnitsType.invalid</param>
		/// <param name="units3">if no errors, units of column 3, if errors UnitsType.invalid</param>
		public static void Load_SupportAlternateUnits(string filename, ITableInformation metaData, Format format, out Table table, out UnitsType units1, out UnitsType units2, out UnitsType units3)
		{
			table = null;
			units1 = units2 = units3 = UnitsType.invalid;
            try
            {
                System.IO.FileStream f = System.IO.File.Open(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                if (f != null)
                {
                    Load_SupportAlternateUnits(f, metaData, format, out table, out units1, out units2, out units3); // Passes a FileStream object to our generic stream reader function.                
                }
            }
            catch (Exception ex)
            {
                (new Error(ex, 124, ex.Message)).Fire(null);
                table = null;
            }			
		}

		/// <summary>
		/// Load a table from a stream, potentially with units different from the expected units.
		/// This overload should only be used by SavePreview, for previewing files
		/// and converting units at that time.
		/// This is a generic stream reader function.
		/// </summary>
		/// <param name="stream">Stream to read the table from</param>
        /// <param name="metaData">ITableInformation object that describes characteristic of the table</param>
        /// <param name="format">the format of the file to be loaded</param>
        /// <param name="table">if no errors, table loaded from file, if errors, table is null</param>
		/// <param name="units1">if no errors, units of column 1, if errors UnitsType.invalid</param>
		/// <param name="units2">if no errors, units of column 2, if errors UnitsType.invalid</param>
		/// <param name="units3">if no errors, units of column 3, if errors UnitsType.invalid</param>
		public static void Load_SupportAlternateUnits(System.IO.Stream stream, ITableInformation metaData, Format format, out Table table, out UnitsType units1, out UnitsType units2, out UnitsType units3)
		{
			try
			{
				// No point-limit check is done here. The caller must convert units first and then
				// call CheckAgainstPointLimits itself.
				Load(stream, metaData, format, true, out table, out units1, out units2, out units3);
			}
			catch
			{
				table = null;
				throw;
			}
		}


        /// <summary>
        /// Check that the points in the table are on the appropriate point limits
        /// </summary>
        /// <param name="metaData">ITableInformation object that describes characteristic of the table</param>
        /// <param name="table">the table to check</param>
        /// <param name="throwExceptions">whether to throw or suppress exceptions</param>
        /// <returns>true if an exception was thrown, false otherwise</returns>
        public static bool CheckAgainstPointLimits(ITableInformation metaData, Table table, bool throwExceptions)
        {
            // Returns true when a check failed and the error was reported rather than thrown.
            bool hasException = false;
            IValueInformation val1 = null;
            bool val1Absolute = true;
            try
            {
                val1 = metaData.Val1Information;
                if (val1 != null)
                {
                    // Val1's limits depend on whether the table is absolute or relative, so its
                    // Absolute flag is set temporarily to match the table. The finally block
                    // restores it, even when a check throws.
                    val1Absolute = val1.Absolute;
                    val1.Absolute = table.Absolute;
                }
                IValueInformation val2 = metaData.Val2Information;
                IValueInformation val3 = metaData.Val3Information;
                System.Diagnostics.Debug.Assert((val2 == null || val2.Absolute == true)
                    && (val3 == null || val3.Absolute == true), 
                    "Expected val2 and val3 point limits to always be absolute");
                // Val2 and Val3 are always checked as absolute. Their Absolute flag is not
                // restored afterwards.
                if (val2 != null)
                    val2.Absolute = true;
                if (val3 != null)
                    val3.Absolute = true;
                
                foreach (ISegment segment in table.Segments)
                {
                    Triplet[] points = segment.Points;
                    foreach (Triplet triplet in points)
                    {
                        // Only the first NumberColumns values of each point are checked. With 2
                        // columns, Val3 is never range-checked.
                        if (metaData.NumberColumns >= 1)
                            checkPointLimit(triplet.Val1, val1);
                        if (metaData.NumberColumns >= 2)
                            checkPointLimit(triplet.Val2, val2);
                        if (metaData.NumberColumns >= 3)
                            checkPointLimit(triplet.Val3, val3);
                    }
                }
            }
            catch (Exception ex)
            {
                hasException = true;
                if (throwExceptions)
                    throw;
                (new Error(ex, 124, ex.Message)).Fire(null);
            }
            finally
            {
                if (val1 != null) //Restore absolute property
                    val1.Absolute = val1Absolute;
            }
            return hasException;
        }

        /// <summary>
        /// Check if duplicate values are allowed as defined by metaData
        /// </summary>
        /// <param name="metaData">ITableInformation object that describes characteristic of the table</param>
        /// <param name="points">the points in a segment to check</param>
        public static void CheckDuplicates(ITableInformation metaData, Triplet[] points)
        {
            // Copy the points first, since CheckDuplicates will modify the order of the points
            Triplet[] pointscopy = new Triplet[points.Length];
            Array.Copy(points, pointscopy, points.Length);

            // Each column that disallows duplicates is checked on its own. For example, points
            // (1,5) and (2,5) pass column 1 but fail column 2.
            if (metaData.Val1Information != null && !metaData.Val1Information.DuplicatesAllowed)
                CheckDuplicates(1, metaData.Val1Information.DisplayName, pointscopy);
            if (metaData.Val2Information != null && !metaData.Val2Information.DuplicatesAllowed)
                CheckDuplicates(2, metaData.Val2Information.DisplayName, pointscopy);
            if (metaData.Val3Information != null && !metaData.Val3Information.DuplicatesAllowed)
                CheckDuplicates(3, metaData.Val3Information.DisplayName, pointscopy);
        }

		#region CSV private methods
		private static void WriteCSV(System.IO.Stream stream, ITableInformation metaData, Table table)
		{
			// Disposing the writer also closes the caller's stream, so a stream passed to Store
			// cannot be used afterwards.
			System.IO.StreamWriter writer = new System.IO.StreamWriter(stream, System.Text.Encoding.ASCII); // Passes a StreamWriter object

			using (writer)
			{
				WriteHeaderCSV(writer, metaData, table);
				
                for(int i = 0; i<table.Segments.Length; i++)
                {
                    WriteSegmentCSV(writer, metaData, table.Segments[i]);
                }
			}
		}

		private static void WriteHeaderCSV(System.IO.StreamWriter writer, ITableInformation metaData, Table table)
		{
			string units = string.Empty;
			if (metaData.NumberColumns >= 1)
				units += metaData.Val1Information.Units + commaStr;
			if (metaData.NumberColumns >= 2)
				units += metaData.Val2Information.Units + commaStr;
			if (metaData.NumberColumns >= 3)
				units += metaData.Val3Information.Units + commaStr;

			// The header starts with the comment character, so the reader skips it. The first data
			// line is the values line.
			writer.WriteLine(commentStr + "abs/rel" + commaStr + "NumPerPoint" + commaStr + "NumSegs");
            // Every field, including the last units field, ends with a comma. The reader accepts
            // the resulting empty trailing field.
            writer.WriteLine(absString(table.Absolute) + commaStr + metaData.NumberColumns + commaStr
                            + table.Segments.Length + commaStr + units);
		}

		private static void WriteSegmentCSV(System.IO.StreamWriter writer, ITableInformation metaData, ISegment segment)
		{
			// Both segment label lines are comments, so segment numbering is not read back. On
			// load, segments are renumbered from their position.
			writer.WriteLine(commentStr + "segment" + segment.Number);
			writer.WriteLine(commentStr + "type" + commaStr + "numPoints");

			// For the segment, the second line contains the information about it
			writer.WriteLine(segment.LimitType.ToString().ToLower() + commaStr + segment.Points.Length);

            Triplet[] points = segment.Points;
			// Now the points
			for (int i = 0; i < points.Length; i++)
			{
				string point = string.Empty;
				Triplet pt = points[i];
				if (metaData.NumberColumns >= 1)
					point += pt.Val1.ToString(System.Globalization.CultureInfo.InvariantCulture) + commaStr;
				if (metaData.NumberColumns >= 2)
					point += pt.Val2.ToString(System.Globalization.CultureInfo.InvariantCulture) + commaStr;
				if (metaData.NumberColumns >= 3)
					point += pt.Val3.ToString(System.Globalization.CultureInfo.InvariantCulture) + commaStr;
				
				writer.WriteLine(point);
			}
		}

		private static Table ReadCSV(System.IO.Stream stream, ITableInformation metaData, bool allowAlternateUnits,
			out UnitsType units1, out UnitsType units2, out UnitsType units3)
		{
			units1 = units2 = units3 = UnitsType.invalid;
			// Disposing the reader also closes the caller's stream.
			System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.ASCII); 
                                                    // passes a StreamReader object
			int lineNumber = 0;		// line numbers in the file start at one, so this becomes the current line number

			using (reader)
			{
				// Read the header
				bool abs;
				int numSegments;
				ReadHeaderCSV(reader, metaData, allowAlternateUnits, ref lineNumber, out abs,
					out numSegments, out units1, out units2, out units3);

				// Read each segment
				ISegment[] segments = new ISegment[numSegments];
				for (int i = 0; i < numSegments; i++)
				{
					// ReadSegmentCSV never returns null. A short file fails inside it with a
					// LoadException carrying the line number.
					segments[i] = ReadSegmentCSV(reader, metaData, ref lineNumber, i);
					if (segments[i] == null)
						throw new LoadException("NumSegs in header does not match number of segments", lineNumber);
				}

				ISegment lastSegment = null;
				try
				{
					// A further segment is read to detect surplus data. Any failure, including end
					// of file, is treated as "no extra segment". Only a complete, valid extra
					// segment triggers the error.
					lastSegment = ReadSegmentCSV(reader, metaData, ref lineNumber, 0);
				}
				catch
				{
				}
				if (lastSegment != null)
					throw new LoadException("There are more segments in the file than indicated in the header", lineNumber);

				return new Table(segments, abs);
			}
		}

		private static void ReadHeaderCSV(System.IO.StreamReader reader, ITableInformation metaData, bool allowAlternateUnits,
			ref int lineNumber, out bool abs, out int numSegments, out UnitsType units1, out UnitsType units2, out UnitsType units3)
		{
			abs = true;
			numSegments = 0;
			units1 = units2 = units3 = UnitsType.invalid;

			// First line contains various header information
			string line = ReadLineCSV(reader, ref lineNumber);
			if (line == null)
				throw new LoadException("Problem reading header", lineNumber);

			string[] sep = null;
			sep = line.Split(comma);
			// Field count is checked before indexing. Units fields are checked after NumPerPoint
			// is known.
			if (sep.Length < 3)
				throw new LoadException("Problem with header line", lineNumber);

			abs = absFromString(sep[0], lineNumber);
			if (!abs && !metaData.SupportRelative)
				throw new LoadException("Relative table is not supported", lineNumber);
			// Convert.ToInt32 throws a FormatException without a line number for non-numeric text.
			int numPerPoint = Convert.ToInt32(sep[1]);
			if (numPerPoint != metaData.NumberColumns)
				throw new LoadException("NumPerPoint value is invalid; should be " + metaData.NumberColumns, lineNumber);
			numSegments = Convert.ToInt32(sep[2]);
			// Only an upper bound is checked. A negative NumSegs makes the segment array
			// allocation fail.
			if (numSegments > metaData.MaxNumberSegments)
				throw new LoadException("NumSegs greater than the maximum of " + metaData.MaxNumberSegments, lineNumber);
			// One units field per column is required. For example, with 2 columns the header needs
			// at least 5 fields.
			if (sep.Length < 3 + numPerPoint)
				throw new LoadException("At least one units field is missing in header", lineNumber);
			// Units are read by position: fields 3, 4 and 5 hold columns 1, 2 and 3.
			if (numPerPoint >= 1)
				checkUnits(sep[3], metaData.Val1Information.Units, allowAlternateUnits, lineNumber, out units1);
			if (numPerPoint >= 2)
				checkUnits(sep[4], metaData.Val2Information.Units, allowAlternateUnits, lineNumber, out units2);
			if (numPerPoint >= 3)
				checkUnits(sep[5], metaData.Val3Information.Units, allowAlternateUnits, lineNumber, out units3);
		}
		
		private static ISegment ReadSegmentCSV(System.IO.StreamReader reader, ITableInformation metaData, ref int lineNumber, int n)
		{
			// each Segment starts with some information about the points, including their type (LL or UL) and how many
			WhichLimit type;
			int numPoints;
            ReadSegmentHeaderCSV(reader, metaData, ref lineNumber, out type, out numPoints);

			Triplet[] points = null;
			ReadPointsCSV(reader, metaData, numPoints, ref lineNumber, out points);
			// The segment number is its position in the file, starting at 0.
			return new Segment(n, type, points);
		}
		
        /// <summary>
        /// Read from the file the header for a given segment. This will grab the type and number of Points.
        /// Passes 2 parameters per call
        /// </summary>
        /// <param name="reader">Reader to extract a line from.</param>
        /// <param name="metaData">Meta data holding information about the format</param>
        /// <param name="lineNumber">The line number in the file</param>
        /// <param name="type">Type as defined in the WhichLimit structure</param>
        /// <param name="numPoints">Number of points to update in the object as the table that will be created</param>
        private static void ReadSegmentHeaderCSV(System.IO.StreamReader reader, ITableInformation metaData,
            ref int lineNumber, out WhichLimit type, out int numPoints)
		{
			type = WhichLimit.NA;
			numPoints = 0;

			string line = ReadLineCSV(reader, ref lineNumber);
			if (line == null)
                throw new LoadException("Cant read segment header", lineNumber);

			string[] sep = null;
			sep = line.Split(comma);
			if (sep.Length < 2)
				throw new LoadException("Missing fields in segment header", lineNumber);

            // Read the type
            try
            {
                // Enum.Parse also accepts numeric text and any defined name, including NA.
                type = (WhichLimit)Enum.Parse(typeof(WhichLimit), sep[0], true);
            }
            catch
            {
                throw new LoadException("Invalid value for type in segment header", lineNumber);
            }

            // Read how many points there are
            numPoints = Convert.ToInt32(sep[1]);
            // Point count limits are checked before any points are read, so an oversized count
            // fails before allocation.
            if (numPoints < metaData.MinNumberPoints)
                throw new LoadException("Segment has too few points; minimum is " + metaData.MinNumberPoints, lineNumber);
			if (numPoints > metaData.MaxNumberPoints) 
				throw new LoadException("Segment has too many points; maximum is " + metaData.MaxNumberPoints, lineNumber);
		}

		private static void ReadPointsCSV(System.IO.StreamReader reader, ITableInformation metaData, int numPoints,
			ref int lineNumber, out Triplet[] points)
		{
			points = new Triplet[numPoints];
			for (int i = 0; i < numPoints; i++)
			{
				// each point is a separate line
				string line = ReadLineCSV(reader, ref lineNumber);
				if (line == null)
					throw new LoadException("Not enough points are found in segment", lineNumber);

				// are there enough fields in the line?
				string[] sep = null;
				sep = line.Split(comma);
				// Extra fields after NumberColumns are ignored. These include the trailing empty
				// field the writer produces.
				if (sep.Length < metaData.NumberColumns)
					throw new LoadException("Not enough fields in point line", lineNumber);

				// read each field in the line
				points[i] = new Triplet();
				if (metaData.NumberColumns >= 1)
					points[i].Val1 = convert(sep[0], lineNumber);
				if (metaData.NumberColumns >= 2)
					points[i].Val2 = convert(sep[1], lineNumber);
				if (metaData.NumberColumns >= 3)
					points[i].Val3 = convert(sep[2], lineNumber);
			}
		}
		
		private static string ReadLineCSV(System.IO.StreamReader reader, ref int lineNumber)
		{
			string line = null; // the current line being read from the file
			// Keeps reading until a line that is non-empty and not a comment. Returns null at end
			// of file. lineNumber counts skipped lines too, so reported numbers match the file.
			while (true)
			{
				// increment the line count for each new line
				lineNumber++;
				line = reader.ReadLine();
				
				// end of file
				if (line == null)
					break;

				// Remove all whitespace
				line = line.Trim();

				// We skip any comment lines
				if (line.Length > 0 && line[0] != comment)
					break;
			}

			return line;
		}

		private static void checkUnits(string units, UnitsType unitsExpected, bool allowAlternateUnits, int lineNumber,
			out UnitsType unitsFromString)
		{
            // In alternate mode, any UnitsType name is accepted, matched with case. In strict
            // mode, only the expected unit is accepted, matched without case. Both paths fall
            // through to the same exception.
            if (allowAlternateUnits)
            {
                try
                {
                    unitsFromString = (UnitsType)Enum.Parse(typeof(UnitsType), units);
                    return;
                }
                catch
                {
                }
            }
            else
            {
                // Any name of the expected unit counts (UnitsType has several names per value).
                if (Array.Exists(Enum.GetNames(typeof(UnitsType)), name => string.Compare(name, units, true) == 0
                    && (UnitsType)Enum.Parse(typeof(UnitsType), name) == unitsExpected))
                {
                    unitsFromString = unitsExpected;
                    return;
                }
            }

			// Only get here if the units were not recognized above.
			unitsFromString = UnitsType.invalid;
			throw new LoadException("Units not supported: " + units, lineNumber);
		}

		private static double convert(string val, int lineNumber)
		{
			double tmp = 0.0;
			try
			{
				tmp = Convert.ToDouble(val, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
				throw new LoadException("Invalid point field format", lineNumber);
			}
			return tmp;
		}

		private static void checkPointLimit(double val, IValueInformation valInfo)
		{
			// Bounds are inclusive: a value equal to Minimum or Maximum passes. A NaN value passes
			// both comparisons.
			if (val < valInfo.Minimum)
			{
				string tmpStr = getFormattedString(val, valInfo);
				string limitstr = getFormattedString(valInfo.Minimum, valInfo);
				// These exceptions carry no line number, because range checks run on a finished
				// table.
				throw new LoadException("Point value " + tmpStr + " is below the minimum of " + limitstr);
			}

			if (val > valInfo.Maximum)
			{
				string tmpStr = getFormattedString(val, valInfo);
				string limitstr = getFormattedString(valInfo.Maximum, valInfo);
				throw new LoadException("Point value " + tmpStr + " is above the maximum of " + limitstr);
			}
		}

		private static string getFormattedString(double val, IValueInformation valInfo)
		{
            FormattedDoubleNumber numUtils = new FormattedDoubleNumber(valInfo.Units);
            string[] numberStrings = numUtils.GetNumberString(val);
            // Assumes the formatter returns at least two strings: a number and a prefix placed
            // before the unit.
            return numberStrings[0] + " " + numberStrings[1] + valInfo.Units;
        }
		#endregion

		#region Generic private functions
		private static void Load(System.IO.Stream stream, ITableInformation metaData, Format format,
			bool allowAlternateUnits, out Table table, out UnitsType units1, out UnitsType units2, out UnitsType units3)
		{
			table = null;
			units1 = units2 = units3 = UnitsType.invalid;

			if (stream == null || !stream.CanRead)
			{
				throw new System.ArgumentException("Stream not open for reading");
			}

			if (metaData == null)
			{
				throw new System.ArgumentException("Null parameters passed to Load");
			}

			switch (format)
			{
				case Format.CSV:
					table = ReadCSV(stream, metaData, allowAlternateUnits, out units1, out units2, out units3);
					break;

				default:
					throw new System.ArgumentException("Format not supported: " + format);
			}

			// Duplicate checks run on every load, including the alternate-units path. Range checks
			// do not.
			CheckDuplicates(metaData, table);
		}

		/// <summary>
		/// String representation of the booming value of abs/rel
		/// </summary>
		/// <param name="abs">True for Absolute Limits. False for relative limits.</param>
		/// <returns>If absolute, it returns "abs" other wise "rel"</returns>
		private static string absString(bool abs)
		{
			if (abs)
				return "abs";
			else
				return "rel";
		}

		private static bool absFromString(string str, int lineNumber)
		{
			// Matching ignores case, so "ABS" and "Rel" are accepted.
			if (str.ToLower() == absString(false).ToLower())
				return false;
			if (str.ToLower() == absString(true).ToLower())
				return true;
			throw new LoadException("Invalid value for abs/rel", lineNumber);
		}

        /// <summary>
        /// Make sure the table doesn't have too many segments or points, and doesn't allow/disallow relative
        /// </summary>
        /// <param name="metaData">Meta data holding information about the Table's format</param>
        /// <param name="table">Table to examine to make sure it is workable.</param>
		private static void CheckConsistency(ITableInformation metaData, Table table)
		{
			// Writing applies the same count and relative rules that loading does, so a stored
			// file can be loaded back.
			if (table.Segments.Length > metaData.MaxNumberSegments)
				throw new System.ArgumentException("Too many segments in table");
			if (!table.Absolute && !metaData.SupportRelative)
				throw new System.ArgumentException("Relative not supported");

			for (int s = 0; s < table.Segments.Length; s++)
			{
                if (table.Segments[s].Points.Length > metaData.MaxNumberPoints)
                    throw new System.ArgumentException("Too many points in segment: " + s);

				if( table.Segments[s].Points.Length < metaData.MinNumberPoints)
					throw new System.ArgumentException("Too few points in segment: " + s);
			}
		}

        /// <summary>
        /// Check the table for duplicate points for all segments.
        /// </summary>
        /// <param name="metaData">Meta data holding information about the Table's format</param>
        /// <param name="table">Limit table to check for duplicates</param>
        private static void CheckDuplicates(ITableInformation metaData, Table table)
		{
			// Check duplicates in each segment
			for (int s = 0; s < table.Segments.Length; s++)
			{
				// The copying overload checks every column on a copy, so the segment's own points
				// keep their order.
				CheckDuplicates(metaData, table.Segments[s].Points);
			}
		}

		private static void CheckDuplicates(int which, string name, Triplet[] points)
		{
			// After sorting, equal values sit next to each other, so one pass comparing neighbours
			// finds any duplicate. NaN values compare equal to everything in TripletComparer.
			System.Array.Sort(points, new TripletComparer(which));

			double? lastValue = null;
			for (int i = 0; i < points.Length; i++)
			{
				double val = 0;
				switch (which)
				{
					case 1:
						val = points[i].Val1;
						break;
					case 2:
						val = points[i].Val2;
						break;
					case 3:
						val = points[i].Val3;
						break;
					default:
						throw new System.ArgumentException("Invalid which argument");
				}

				if (lastValue.HasValue && val == lastValue.Value)
					throw new LoadException("Duplicate " + name + " values found");

				lastValue = val;
			}

		}
		#endregion

		#region Private class Segment
		// This class is used internally as we're reading and writing CSV file
		private class Segment : ISegment
		{
			private int n;
			private WhichLimit type;
			private List<Triplet> pointsList;
			private Triplet[] pointsArray;

			public Segment(int num, WhichLimit type)
			{
				n = num;
				this.type = type;
			}

			public Segment(int num, WhichLimit type, Triplet[] points)
			{
				n = num;
				this.type = type;
				pointsArray = points;
			}

			public void AddPoint(Triplet point)
			{
				if (pointsList == null)
					pointsList = new List<Triplet>();
				pointsList.Add(point);
			}

			#region ISegment Members
			public int Number
			{
				get { return n; }
			}

			public WhichLimit LimitType
			{
				get { return type; }
			}

			public Triplet[] Points
			{
				get
				{
					if (pointsArray != null)
						return pointsArray;
					else if (pointsList != null)
						return pointsList.ToArray();
					else
						return null;
				}
			}

			#endregion
		}
		#endregion

        #region class TripletComparer

        private class TripletComparer : IComparer<Triplet>
        {
            private int which;

            public TripletComparer(int i)
            {
                which = i;
            }

            public int Compare(Triplet x, Triplet y)
            {
                double dx = 0;
                double dy = 0;
                switch (which)
                {
                    case 1:
                        dx = x.Val1;
                        dy = y.Val1;
                        break;
                    case 2:
                        dx = x.Val2;
                        dy = y.Val2;
                        break;
                    case 3:
                        dx = x.Val3;
                        dy = y.Val3;
                        break;
                    default:
                        throw new System.ArgumentException("Invalid constructor argument");
                }

                if (dx < dy)
                    return -1;
                else if (dx > dy)
                    return 1;
                else
                    return 0;
            }
        }

        #endregion

	}

	/// <summary>
	/// The exception thrown by TableLoader, which indicates the line number at which the exception occurred
	/// </summary>
	public class LoadException : System.Exception
	{
		public int? LineNumber;
		public LoadException(string message, int lineNumber) : base(message) { LineNumber = lineNumber; }
		public LoadException(string message) : base(message) { }
		public override string Message
		{
			get
			{
				// Line numbers are added only by the constructor that takes one. Point-limit and
				// duplicate errors therefore have none.
				if (LineNumber != null)
					return base.Message + ", at line number " + LineNumber.Value;
				else
					return base.Message;
			}
		}
	}
}
