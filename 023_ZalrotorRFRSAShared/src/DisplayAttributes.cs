using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// How a value is named and shown: its short and long names, its base units, the metric
	/// prefix it is scaled to, and how it is rounded (mode and number of digits).
	/// A constructor given one name uses it as both the short and the long name.
	/// </summary>
	[Serializable]
	public class DisplayAttributes
	{
		private string m_shortName;
		private string m_longName;
		private UnitsType m_baseUnits = UnitsType.None;
		private MetricPrefix m_unitsPrefix = MetricPrefix.Auto;
		private RoundMode m_roundingMode = RoundMode.Significant;
		private int m_numberRoundingDigits = 3;

		public DisplayAttributes(string name)
			: this(name, name)
		{
		}

		public DisplayAttributes(string shortName, string longName)
		{
			m_shortName = shortName;
			m_longName = longName;
		}

		public DisplayAttributes(string name, UnitsType baseUnits)
			: this(name, name, baseUnits)
		{
		}

		/// <summary>
		/// Names and units, with the default prefix and rounding for those units.
		/// </summary>
		public DisplayAttributes(string shortName, string longName, UnitsType baseUnits)
			: this(shortName, longName)
		{
			m_baseUnits = baseUnits;
			FormattedDoubleNumber defaults = new FormattedDoubleNumber(baseUnits);
			m_unitsPrefix = defaults.UnitsPrefix;
			m_roundingMode = defaults.RoundingMode;
			m_numberRoundingDigits = defaults.NumberDigits;
		}

		public DisplayAttributes(string name, UnitsType baseUnits, MetricPrefix unitsPrefix)
			: this(name, name, baseUnits, unitsPrefix)
		{
		}

		public DisplayAttributes(string shortName, string longName, UnitsType baseUnits, MetricPrefix unitsPrefix)
			: this(shortName, longName, baseUnits)
		{
			m_unitsPrefix = unitsPrefix;
		}

		public DisplayAttributes(string name, UnitsType baseUnits, MetricPrefix unitsPrefix, RoundMode roundingMode, int numberRoundingDigits)
			: this(name, name, baseUnits, unitsPrefix, roundingMode, numberRoundingDigits)
		{
		}

		public DisplayAttributes(string shortName, string longName, UnitsType baseUnits, MetricPrefix unitsPrefix, RoundMode roundingMode, int numberRoundingDigits)
			: this(shortName, longName)
		{
			m_baseUnits = baseUnits;
			m_unitsPrefix = unitsPrefix;
			m_roundingMode = roundingMode;
			m_numberRoundingDigits = numberRoundingDigits;
		}

		public DisplayAttributes(string name, UnitsType baseUnits, MetricPrefix unitsPrefix, RoundMode roundingMode, DisplayMethod displayMethod)
			: this(name, name, baseUnits, unitsPrefix, roundingMode, displayMethod)
		{
		}

		/// <summary>
		/// Names, units, prefix and rounding mode; the number of rounding digits is the default for
		/// the units (the only display method there is).
		/// </summary>
		public DisplayAttributes(string shortName, string longName, UnitsType baseUnits, MetricPrefix unitsPrefix, RoundMode roundingMode, DisplayMethod displayMethod)
			: this(shortName, longName, baseUnits, unitsPrefix)
		{
			m_roundingMode = roundingMode;
		}

		/// <summary>
		/// The attributes of a value in the given units, with their default prefix and rounding.
		/// </summary>
		public static DisplayAttributes GetDefault(string name, UnitsType baseUnits)
		{
			return new DisplayAttributes(name, baseUnits);
		}

		/// <summary>
		/// The attributes of a value in the given units, with their default prefix and rounding
		/// mode, rounded to the given number of digits.
		/// </summary>
		public static DisplayAttributes GetDefault(string name, UnitsType baseUnits, int numberRoundingDigits)
		{
			DisplayAttributes attributes = new DisplayAttributes(name, baseUnits);
			attributes.m_numberRoundingDigits = numberRoundingDigits;
			return attributes;
		}

		/// <summary>
		/// A new set of attributes for logarithmic units: no prefix, two decimal places.
		/// </summary>
		public static DisplayAttributes LogUnitsAttributes
		{
			get { return new DisplayAttributes(string.Empty, string.Empty, UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 2); }
		}

		/// <summary>
		/// A new set of attributes for linear units: automatic prefix, three significant digits.
		/// </summary>
		public static DisplayAttributes NonLogUnitsAttributes
		{
			get { return new DisplayAttributes(string.Empty, string.Empty, UnitsType.None, MetricPrefix.Auto, RoundMode.Significant, 3); }
		}

		public string ShortName
		{
			get { return m_shortName; }
			set { m_shortName = value; }
		}

		public string LongName
		{
			get { return m_longName; }
			set { m_longName = value; }
		}

		public UnitsType BaseUnits
		{
			get { return m_baseUnits; }
			set { m_baseUnits = value; }
		}

		public MetricPrefix UnitsPrefix
		{
			get { return m_unitsPrefix; }
			set { m_unitsPrefix = value; }
		}

		public RoundMode RoundingMode
		{
			get { return m_roundingMode; }
			set { m_roundingMode = value; }
		}

		public int NumberRoundingDigits
		{
			get { return m_numberRoundingDigits; }
			set { m_numberRoundingDigits = value; }
		}
	}
}
