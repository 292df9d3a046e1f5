/*
 * Declares shared limit and frequency-range types: a limit-mode enum with display descriptions, a
 * string value paired with optional units, a named range with start, stop and enable flag, and an
 * indexable range collection that reports per-range properties, loads and saves CSV, and signals
 * range changes.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    [Serializable]
	public enum LimitType
	{
		[ValueDescription("Abs")]
		Absolute = 0,
        [ValueDescription("Rel")]
		Relative,
        [ValueDescription("Abs & Rel")]
		AbsAndRel,
        [ValueDescription("Abs OR Rel")]
		AbsOrRel,
		/// <summary>
		/// Off is the last member, so its value is 4.
		/// </summary>
		Off,
	}

    [Serializable]
    public class PropertyValue
    {
        public string Value;
        public UnitsType? Units;
        public PropertyValue(string val, UnitsType? units)
        {
            Value = val;
            Units = units;
        }
    }

    /// <summary>
    /// A named measurement frequency range, defined by its start and stop frequencies in Hertz.
    /// </summary>
    public interface IMeasurementRange
    {
        string RangeName { get;}
        IBooleanParameter Enabled { get;}
        INumericParameter StartFrequency { get;}
        INumericParameter StopFrequency { get;}
    }

    public interface IMeasurementRangesParameters<T> : IParameter
    {
        int Count {get;}
        T this[int index] {get;}
        T GetRange(string rangeName);

        Dictionary<string, PropertyValue[]> GetRangesProperties();

        void LoadCSV(string filename);
        void SaveCSV(string filename);

        event EventHandler FrequencyRangeChanged;
    }
}
