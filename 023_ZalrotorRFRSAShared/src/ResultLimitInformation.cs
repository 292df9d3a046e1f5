using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Describes a measurement result that searches and limit tests can use: the measurement and
	/// the result's number within it, how the result is shown, its type, the comparisons a limit
	/// on it may make, the range and default of such a limit and, for arrays, the domains of the axes.
	/// </summary>
	[Serializable]
	public class ResultLimitInformation
	{
		private static readonly ScalarLimitComparison[] s_allScalarComparisons =
			(ScalarLimitComparison[])Enum.GetValues(typeof(ScalarLimitComparison));
		private static readonly ArrayLimitComparison[] s_allArrayComparisons =
			(ArrayLimitComparison[])Enum.GetValues(typeof(ArrayLimitComparison));

		private string m_measurementId;
		private string m_measurementName;
		private int m_id;
		private DisplayAttributes m_resultAttributes;
		private ResultType m_typeOfResult;
		private ScalarLimitComparison[] m_allowedScalarComparisons;
		private ArrayLimitComparison[] m_allowedArrayComparisons;
		private ArrayResultDomain[] m_arrayResultDomains;
		private double m_minimumLimit = double.MinValue;
		private double m_maximumLimit = double.MaxValue;
		private double m_defaultLimit;
		private bool m_searchSource = true;

		/// <summary>
		/// A scalar result; a limit may make any comparison.
		/// </summary>
		public ResultLimitInformation(string measurementId, string measurementName, int id, DisplayAttributes resultAttributes)
			: this(measurementId, measurementName, id, resultAttributes, ResultType.Scalar)
		{
		}

		public ResultLimitInformation(string measurementId, string measurementName, int id, DisplayAttributes resultAttributes, ResultType typeOfResult)
		{
			m_measurementId = measurementId;
			m_measurementName = measurementName;
			m_id = id;
			m_resultAttributes = resultAttributes;
			m_typeOfResult = typeOfResult;
			if (typeOfResult == ResultType.Scalar)
				m_allowedScalarComparisons = s_allScalarComparisons;
			else if (typeOfResult == ResultType.Waveform)
				m_allowedArrayComparisons = s_allArrayComparisons;
		}

		/// <summary>
		/// A scalar result whose limit lies within [minimum, maximum]. A lower limit is passed by
		/// greater values, an upper limit by smaller ones.
		/// </summary>
		public ResultLimitInformation(string measurementId, string measurementName, int id, DisplayAttributes resultAttributes,
			ScalarLimitType limitType, double minimum, double maximum, double defaultLimit)
			: this(measurementId, measurementName, id, resultAttributes, ResultType.Scalar)
		{
			switch (limitType)
			{
				case ScalarLimitType.Lower:
					m_allowedScalarComparisons = new ScalarLimitComparison[] { ScalarLimitComparison.GreaterThan, ScalarLimitComparison.GreaterThanOrEqual };
					break;
				case ScalarLimitType.Upper:
					m_allowedScalarComparisons = new ScalarLimitComparison[] { ScalarLimitComparison.LessThan, ScalarLimitComparison.LessThanOrEqual };
					break;
			}
			m_minimumLimit = minimum;
			m_maximumLimit = maximum;
			m_defaultLimit = defaultLimit;
		}

		/// <summary>
		/// An array (trace) result tested against a mask; the reference is the default limit level.
		/// </summary>
		public ResultLimitInformation(string measurementId, string measurementName, int id, DisplayAttributes resultAttributes,
			ArrayLimitType limitType, double minimum, double maximum, double reference, params ArrayResultDomain[] domains)
			: this(measurementId, measurementName, id, resultAttributes, ResultType.Waveform)
		{
			m_minimumLimit = minimum;
			m_maximumLimit = maximum;
			m_defaultLimit = reference;
			m_arrayResultDomains = domains;
		}

		public ResultLimitInformation(ResultLimitInformation info)
		{
			m_measurementId = info.m_measurementId;
			m_measurementName = info.m_measurementName;
			m_id = info.m_id;
			m_resultAttributes = info.m_resultAttributes;
			m_typeOfResult = info.m_typeOfResult;
			m_allowedScalarComparisons = info.m_allowedScalarComparisons;
			m_allowedArrayComparisons = info.m_allowedArrayComparisons;
			m_arrayResultDomains = info.m_arrayResultDomains;
			m_minimumLimit = info.m_minimumLimit;
			m_maximumLimit = info.m_maximumLimit;
			m_defaultLimit = info.m_defaultLimit;
			m_searchSource = info.m_searchSource;
		}

		/// <summary>
		/// Two descriptions are equal when they describe the same result of the same measurement:
		/// a search node keeps a copy of its source and compares it with the sources offered.
		/// </summary>
		public static bool operator ==(ResultLimitInformation a, ResultLimitInformation b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return false;
			return a.m_measurementId == b.m_measurementId && a.m_id == b.m_id;
		}

		public static bool operator !=(ResultLimitInformation a, ResultLimitInformation b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as ResultLimitInformation);
		}

		public override int GetHashCode()
		{
			return (m_measurementId ?? string.Empty).GetHashCode() ^ m_id;
		}

		public string MeasurementId
		{
			get { return m_measurementId; }
		}

		public string MeasurementName
		{
			get { return m_measurementName; }
		}

		/// <summary>
		/// The number of the result within its measurement.
		/// </summary>
		public int Id
		{
			get { return m_id; }
		}

		/// <summary>
		/// The result's display name.
		/// </summary>
		public string Name
		{
			get { return (m_resultAttributes != null) ? m_resultAttributes.LongName : string.Empty; }
		}

		public DisplayAttributes ResultAttributes
		{
			get { return m_resultAttributes; }
		}

		public ResultType TypeOfResult
		{
			get { return m_typeOfResult; }
		}

		public ScalarLimitComparison[] AllowedScalarComparisons
		{
			get { return m_allowedScalarComparisons; }
		}

		public ArrayLimitComparison[] AllowedArrayComparisons
		{
			get { return m_allowedArrayComparisons; }
		}

		public ArrayResultDomain[] ArrayResultDomains
		{
			get { return m_arrayResultDomains; }
		}

		public double MinimumLimit
		{
			get { return m_minimumLimit; }
		}

		public double MaximumLimit
		{
			get { return m_maximumLimit; }
		}

		public double DefaultLimit
		{
			get { return m_defaultLimit; }
		}

		/// <summary>
		/// True when the result is offered as a search source.
		/// </summary>
		public bool SearchSource
		{
			get { return m_searchSource; }
			set { m_searchSource = value; }
		}
	}
}
