// Stand-in for the oscilloscope: the parameters of its instrument state database (ISDB), as the
// digitizer source (005 ScopeAcqControl) reads, sets and watches them. Only the parameter types,
// members and enumeration values the program uses are here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Beltara.Scope.ISDB
{
	/// <summary>
	/// Called with the list of parameters that changed.
	/// </summary>
	public delegate void NotifyOnEvent(ArrayList changed);

	/// <summary>
	/// One value of an enumerated parameter and whether the instrument offers it now.
	/// </summary>
	public interface IEnumerationItem
	{
		object Value { get; }
		bool Enabled { get; }
	}

	/// <summary>
	/// A named instrument parameter with change notification. Handlers are called on the thread
	/// that changed the value, after the change.
	/// </summary>
	public abstract class ParameterBase
	{
		private readonly List<NotifyOnEvent> m_handlers = new List<NotifyOnEvent>();

		protected ParameterBase(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public void AddNotify(NotifyOnEvent handler)
		{
			lock (m_handlers)
				m_handlers.Add(handler);
		}

		public void RemoveNotify(NotifyOnEvent handler)
		{
			lock (m_handlers)
				m_handlers.Remove(handler);
		}

		protected void Notify()
		{
			NotifyOnEvent[] handlers;
			lock (m_handlers)
				handlers = m_handlers.ToArray();
			foreach (NotifyOnEvent handler in handlers)
				handler(new ArrayList { this });
		}
	}

	/// <summary>
	/// A parameter holding one value. Setting it runs the instrument's reaction (Changing may
	/// adjust the value, Set acts on it) and notifies when the value changed.
	/// </summary>
	public class Parameter<T> : ParameterBase
	{
		private T m_value;

		internal Func<T, T> Changing;
		internal Action<T> Set;

		internal Parameter(string name, T value) : base(name)
		{
			m_value = value;
		}

		public T Value
		{
			get { lock (this) return m_value; }
			set
			{
				if (Changing != null)
					value = Changing(value);
				bool changed;
				lock (this)
				{
					changed = !EqualityComparer<T>.Default.Equals(m_value, value);
					m_value = value;
				}
				if (Set != null)
					Set(value);
				if (changed)
					Notify();
			}
		}
	}

	/// <summary>
	/// A numeric parameter with the range the instrument allows; a value set outside it is clamped.
	/// </summary>
	public class RangeParameter<T> : Parameter<T> where T : IComparable<T>
	{
		internal RangeParameter(string name, T value, T min, T max) : base(name, value)
		{
			MinRange = min;
			MaxRange = max;
			Changing = v => v.CompareTo(MinRange) < 0 ? MinRange : (v.CompareTo(MaxRange) > 0 ? MaxRange : v);
		}

		public T MinRange { get; internal set; }
		public T MaxRange { get; internal set; }
	}

	/// <summary>
	/// An enumerated parameter; EnumItems lists every value with whether it is offered.
	/// </summary>
	public class EnumParameter<T> : Parameter<T> where T : struct
	{
		private readonly List<IEnumerationItem> m_items = new List<IEnumerationItem>();

		internal EnumParameter(string name, T value, params T[] disabled) : base(name, value)
		{
			foreach (T item in Enum.GetValues(typeof(T)))
				m_items.Add(new EnumerationItem(item, Array.IndexOf(disabled, item) < 0));
		}

		public IEnumerable EnumItems
		{
			get { return m_items; }
		}

		private class EnumerationItem : IEnumerationItem
		{
			public EnumerationItem(object value, bool enabled)
			{
				Value = value;
				Enabled = enabled;
			}

			public object Value { get; private set; }
			public bool Enabled { get; private set; }
		}
	}

	public class StringParameter : Parameter<string>
	{
		internal StringParameter(string name, string value) : base(name, value) { }
	}

	public class DoubleParameter : RangeParameter<double>
	{
		internal DoubleParameter(string name, double value, double min, double max) : base(name, value, min, max) { }
	}

	public class DoubleListParameter : RangeParameter<double>
	{
		internal DoubleListParameter(string name, double value, double min, double max) : base(name, value, min, max) { }
	}

	public class FloatParameter : RangeParameter<float>
	{
		internal FloatParameter(string name, float value, float min, float max) : base(name, value, min, max) { }
	}

	public class LongParameter : RangeParameter<int>
	{
		internal LongParameter(string name, int value, int min, int max) : base(name, value, min, max) { }
	}

	public class LongListParameter : RangeParameter<int>
	{
		internal LongListParameter(string name, int value, int min, int max) : base(name, value, min, max) { }
	}

	public class ShortParameter : Parameter<short>
	{
		internal ShortParameter(string name, short value) : base(name, value) { }
	}

	public enum EnumUtilityMgrScopePowerupComplete { ScopePowerupComplete }
	public class UtilityMgrScopePowerupComplete : EnumParameter<EnumUtilityMgrScopePowerupComplete>
	{
		internal UtilityMgrScopePowerupComplete(string name, EnumUtilityMgrScopePowerupComplete value) : base(name, value) { }
	}

	public enum EnumAcqMgrDpoState { Off, On }
	public class AcqMgrDpoState : EnumParameter<EnumAcqMgrDpoState>
	{
		internal AcqMgrDpoState(string name, EnumAcqMgrDpoState value) : base(name, value) { }
	}

	public enum EnumAcqMgrUIrepet { ManualRepetitive }
	public class AcqMgrUIrepet : EnumParameter<EnumAcqMgrUIrepet>
	{
		internal AcqMgrUIrepet(string name, EnumAcqMgrUIrepet value) : base(name, value) { }
	}

	public enum EnumHorzCmdrHorzModel { Spectral_XY }
	public class HorzCmdrHorzModel : EnumParameter<EnumHorzCmdrHorzModel>
	{
		internal HorzCmdrHorzModel(string name, EnumHorzCmdrHorzModel value) : base(name, value) { }
	}

	public enum EnumAcqMgrRunStop { Stop, Run }
	public class AcqMgrRunStop : EnumParameter<EnumAcqMgrRunStop>
	{
		internal AcqMgrRunStop(string name, EnumAcqMgrRunStop value) : base(name, value) { }
	}

	public enum EnumAcqMgrRunStopIndicator { Stopped, Runs }
	public class AcqMgrRunStopIndicator : EnumParameter<EnumAcqMgrRunStopIndicator>
	{
		internal AcqMgrRunStopIndicator(string name, EnumAcqMgrRunStopIndicator value) : base(name, value) { }
	}

	public enum EnumAcqMgrStopAfter { RunStop }
	public class AcqMgrStopAfter : EnumParameter<EnumAcqMgrStopAfter>
	{
		internal AcqMgrStopAfter(string name, EnumAcqMgrStopAfter value) : base(name, value) { }
	}

	public enum EnumSetupMgrFactoryInit { InitFactory }
	public class SetupMgrFactoryInit : EnumParameter<EnumSetupMgrFactoryInit>
	{
		internal SetupMgrFactoryInit(string name, EnumSetupMgrFactoryInit value) : base(name, value) { }
	}

	public enum EnumHorzCmdrAcqMode { MaxPrecision }
	public class HorzCmdrAcqMode : EnumParameter<EnumHorzCmdrAcqMode>
	{
		internal HorzCmdrAcqMode(string name, EnumHorzCmdrAcqMode value) : base(name, value) { }
	}

	public enum EnumAcqMgrFastFrameMode { Off }
	public class AcqMgrFastFrameMode : EnumParameter<EnumAcqMgrFastFrameMode>
	{
		internal AcqMgrFastFrameMode(string name, EnumAcqMgrFastFrameMode value) : base(name, value) { }
	}

	public enum EnumWfmMgrState { Off, On }
	public class WfmMgrState : EnumParameter<EnumWfmMgrState>
	{
		internal WfmMgrState(string name, EnumWfmMgrState value) : base(name, value) { }
	}

	public enum EnumCalFilterAllowed { Allowed }
	public class CalFilterAllowed : EnumParameter<EnumCalFilterAllowed>
	{
		internal CalFilterAllowed(string name, EnumCalFilterAllowed value) : base(name, value) { }
	}

	public enum EnumSignalPathMgrTermination { Term50, Term1Meg, Term75 }
	public class SignalPathMgrTermination : EnumParameter<EnumSignalPathMgrTermination>
	{
		internal SignalPathMgrTermination(string name, EnumSignalPathMgrTermination value, params EnumSignalPathMgrTermination[] disabled) : base(name, value, disabled) { }
	}

	public enum EnumSignalPathMgrTerminationReq { Term50, Term1Meg, Term75 }
	public class SignalPathMgrTerminationReq : EnumParameter<EnumSignalPathMgrTerminationReq>
	{
		internal SignalPathMgrTerminationReq(string name, EnumSignalPathMgrTerminationReq value) : base(name, value) { }
	}

	public enum EnumSignalPathMgrCoupling { Ac, Dc, Gnd, DcReject }
	public class SignalPathMgrCoupling : EnumParameter<EnumSignalPathMgrCoupling>
	{
		internal SignalPathMgrCoupling(string name, EnumSignalPathMgrCoupling value) : base(name, value) { }
	}
}
