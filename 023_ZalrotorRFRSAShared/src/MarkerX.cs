/*
 * Supplies three shared x-domain descriptions, for time, frequency and amplitude, each built from
 * units, a description and number formatting settings. XDomain formats a value through its
 * FormattedDoubleNumber and appends the units text. It counts as equal to any IXDomainDescription
 * with the same DomainID.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
	public class MarkerX
	{
		/// <summary>
		/// The constructor is private, so the class is used only through its static members.
		/// </summary>
		private MarkerX()
		{
		}

		#region	Marker X Domain Descriptions

		public class XDomain : RemotableObject, IXDomainDescription
		{
			UnitsType units;
			string descr;
			int id;
			FormattedDoubleNumber formatter;

			public UnitsType Units { get { return units; } }
			public string Description { get { return descr; } }
			public int DomainID { get { return id; } }
			public double DefaultValue { get { return 0; } }

			public string[] ToStrings(double val)
			{
				string[] ret = formatter.GetNumberString(val);
				// This writes the units text into the second string, so the formatter must return
				// at least two.
				ret[1] += AttributedEnum.ToString(units);
				return ret;
			}

			public override string ToString()
			{
				return Description;
			}

			public override bool Equals(object obj)
			{
				IXDomainDescription xDomObj = obj as IXDomainDescription;
				if (xDomObj != null)
					return (xDomObj.DomainID == DomainID);
				return false;
			}

			public override int GetHashCode()
			{
				return DomainID.GetHashCode();
			}

			public XDomain(UnitsType units, string descr, MetricPrefix prefix, RoundMode roundMode, int numDigits)
			{
				this.units = units;
				this.descr = descr;
				// The id is the description's hash code, so two domains with equal descriptions
				// compare equal and share a hash.
				this.id = descr.GetHashCode();
				
				formatter = new FormattedDoubleNumber();
				formatter.UnitsPrefix = prefix;
				formatter.RoundingMode = roundMode;
				formatter.NumberDigits = numDigits;
			}
		}

		public static IXDomainDescription Time = new XDomain(UnitsType.s, "Time", MetricPrefix.Auto, RoundMode.Significant, 4);
		public static IXDomainDescription Frequency = new XDomain(UnitsType.Hz, "Frequency", MetricPrefix.Auto, RoundMode.Significant, 6);
		public static IXDomainDescription Amplitude = new XDomain(UnitsType.dBm, "Amplitude", MetricPrefix.None, RoundMode.Decimal, 2);
		#endregion
	}
}
