/*
 * Holds an enum-valued parameter with a current value, a default, and an allowed range that starts
 * as every value of T. Writes go through SetAttribute, which fits the value to the range with
 * Quantize and reports Success, Coerced, Ignored or NoChange. Setting a new range runs the current
 * value through that same path again. Display strings come from an optional per-value table, or
 * else from AttributedEnum. Save and restore use the plain enum name parsed back with Enum.Parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server {
  public class EnumCell<T> : Cell, IEnumParameter<T> {
    /// <summary>
    /// Uses the one value as both the initial value and the default.
    /// </summary>
    public EnumCell(InstrumentStateDatabase db, string name, T value)
        : this(db, name, value, value) {
    }
    public EnumCell(InstrumentStateDatabase db, string name, T initialValue, T defaultValue)
        : base(db, name) {
      Initialize(initialValue, defaultValue, NotifyPriority.StatePriority);
    }
    public EnumCell(InstrumentStateDatabase db, string name, T initialValue, T defaultValue, NotifyPriority priority)
        : base(db, name) {
      Initialize(initialValue, defaultValue, priority);
    }

    public void SetAlternateStringRep(T val, string rep) {
      if (m_alternateStringReps == null) {
        m_alternateStringReps = 
          new Dictionary<T, string>();
      }
      // Dictionary.Add throws ArgumentException if val already has an alternate string.
      m_alternateStringReps.Add(val, rep);
    }

    public T Value {
      get { return GetAttribute(EnumParameterAttribute.Value); }
      set { SetAttribute(EnumParameterAttribute.Value, value); }
    }

    public T DefaultValue {
      get { return GetAttribute(EnumParameterAttribute.Default); }
    }

    /// <summary>
    /// The getter returns a copy, so editing the returned array leaves the range unchanged.
    /// </summary>
    public T[] Range {
      get { using(ISDB.BeginImplicitTransaction()) {
        return getRange();
      } }
      set { using(ISDB.BeginImplicitTransaction()) {
        setRange(value);
      } }
    }

    public SetVal SetValue(T val) {
      return SetAttribute(EnumParameterAttribute.Value, val);
    }

    public string ToString(EnumParameterAttribute attr) {
      return ToString(GetAttribute(attr));
    }

    public override string ToString() {
      return ToString(EnumParameterAttribute.Value);
    }

    public string ToString(T val) {
      return GetStringRep(val, false);
    }

    public string ToString(T val, bool abbreviation) {
      return GetStringRep(val, abbreviation);
    }

	/// <summary>
	/// The getter gives the plain ToString name rather than the alternate or AttributedEnum form.
	/// The setter parses that name.
	/// </summary>
	public string ValueString{
		get { return GetValueString(GetAttribute(EnumParameterAttribute.Value)); }
		set { SetValueString(value); }
	}
					  
	public SetVal SetValueString(string val) {
		T tValue = GetEnumFromString(val);
		return SetAttribute(EnumParameterAttribute.Value, tValue);
	}

	// Event inplementation
	public event EventHandler ValueChanged {
      add { addEvent(value, ChangeReason.ValueChanged); }
      	remove { removeEvent(value, ChangeReason.ValueChanged); }
    }
    public event EventHandler RangeChanged {
      add { addEvent(value, ChangeReason.Change1); }
      remove { removeEvent(value, ChangeReason.Change1); }
    }


	    public override void MakeDefaultCurrent() {
      if (Defaultable) {
        SetValue(m_defaultValue);
      }
    }

    public override void MakeCurrentDefault() {
      // Takes the current value as the default and reports DefaultChanged.
      m_defaultValue = m_value;
      Changed(ChangeReason.DefaultChanged);
    }

	    public override void Save(CellArchive archive, SaveSubset saveWhat) {
      base.Save(archive, saveWhat);
      // A flags value combining several names is written as a comma-separated list, which
      // Enum.Parse accepts on Restore.
      archive.Writer.WriteElementString(ValueElementName, m_value.ToString());
    }

    public override void Restore(CellArchive archive, SaveSubset restoreWhat) {
      // A name that GetEnumFromString cannot parse throws, and the catch below keeps the value.
      string s = archive.Reader.ReadElementString(ValueElementName);
      T v;
       try
      {

          v = GetEnumFromString(s);
      }
      catch (Exception)
      {
          return;  // just ignore the error
      }
      // This assigns directly, without Quantize, ReadOnly or the range, and notifies only when the
      // value differs.
      if (!m_value.Equals(v)) {
        m_value = v;
        Changed(ChangeReason.ValueChanged);
      }
    }

    public override void Dump(StreamWriter o, DumpReason reason, int level) {
      if (reason == DumpReason.DumpContents) {

        o.WriteLine("Value = {0} Default = {1}", m_value.ToString(), m_defaultValue.ToString());
      }
      base.Dump(o, reason, level);
    }

	   public override void RestoreValue(string val) {
      T v;
      try
      {

          v = GetEnumFromString(val);
      }
      catch (Exception)
      {
          return;  // just ignore the error
      }

        // Unlike Restore, this goes through SetValue, so the value is quantized and ReadOnly
        // applies.
        SetValue(v);
    
    }

    public override string SaveValue() {
      return m_value.ToString();
    }
    



	
	private void Initialize(T initialValue, T defaultValue, NotifyPriority priority) {
      m_tType = m_value.GetType();
      // Strips the namespace and its dot from the full name, so a nested enum Ns.Outer+Mode yields
      // "Outer+ModeParameter".
      string cellName = m_tType.FullName.Substring(m_tType.Namespace.Length + 1);
      m_cellType = cellName + "Parameter";
      m_value = initialValue;
      m_defaultValue = defaultValue;
      ConstraintPriority = priority;
      // FlagsAttribute on T switches Quantize to bitwise matching.
      object[] a = m_tType.GetCustomAttributes(typeof(FlagsAttribute), false);
      m_flags = (a.Length > 0);
      // The range starts as every defined value, in Enum.GetValues order.
      m_range = Enum.GetValues(typeof(T)) as T[];
    }

	T GetAttribute(EnumParameterAttribute attr) {
      T value;
      using(ISDB.BeginImplicitTransaction()) {
        switch(attr) {
          case EnumParameterAttribute.Value:
            value = m_value;
            break;
          case EnumParameterAttribute.Default:
            value = m_defaultValue;
            break;
          default:
            value = m_value;
            break;
        }
      }
      return value;
    }

	/// <summary>
	/// Take range {A, C} with current value A. Setting C returns Success. Setting B quantizes back
	/// to A and returns Ignored. Setting A returns NoChange unless AlwaysChanged is set. On a
	/// ReadOnly cell the value is kept, but Coerced or Ignored is still reported when quantizing
	/// alters the input.
	/// </summary>
	SetVal SetAttribute(EnumParameterAttribute attr, T val) {
      if(attr != EnumParameterAttribute.Value) return SetVal.Ignored;
      SetVal setVal = SetVal.NoChange;
      T oldval, newval;
      using(ISDB.BeginImplicitTransaction()) {
        oldval = m_value;
        newval = Quantize(val);
        if(!ReadOnly) {
          if(!newval.Equals(oldval) || AlwaysChanged) {
            m_value = newval;
            Changed(ChangeReason.ValueChanged);
            setVal = SetVal.Success;
          }
        }
        if(!newval.Equals(val)) {
          if(!newval.Equals(oldval)) {
            setVal = SetVal.Coerced;
          }
          else {
            setVal = SetVal.Ignored;
          }
        }
      }
      return setVal;
    }

	void setRange(T[] range) {
      m_range = new T[range.Length];
      range.CopyTo(m_range, 0);
      Changed(ChangeReason.Change1);
      // If the current value has left the range, Quantize sees it equals m_value and falls back to
      // the first range entry, and reports Coerced. With an empty range, m_range[0] throws here.
      SetAttribute(EnumParameterAttribute.Value, m_value);
    }

	T[] getRange() {
      T[] result = new T[m_range.Length];
      m_range.CopyTo(result, 0);
      return result;
    }

	string GetStringRep(Object enumValue, bool abbreviation) {
      string stringRep = null;
      // The alternate table takes precedence; abbreviation only affects the AttributedEnum
      // fallback.
      if (m_alternateStringReps != null) {
        T value = (T) enumValue;
        if (m_alternateStringReps.ContainsKey(value)) {
          stringRep = m_alternateStringReps[value];
        }
      }
      if (stringRep == null) {
        if (abbreviation) {
          stringRep = AttributedEnum.ToStringAbbreviated(enumValue);
        }
        else {
          stringRep = AttributedEnum.ToString(enumValue);
        }
      }
      return stringRep;
    }

    T GetEnumFromString(String val) {       
      // A null or unknown name throws: Restore and RestoreValue then keep the value they had.
      return (T)Enum.Parse(typeof(T), val);
    }

    string GetValueString(Object enumValue) {
        return enumValue.ToString();
    }

    T Quantize(T newval) {
      T result = newval;
      bool foundMatch = true;
      // this section handles quantizing for an enum or flags type
      if(m_flags) {
        int newBits = 0;
        foundMatch = false;
        int testval = (int)Enum.Parse(m_tType, newval.ToString());
        foreach(T t in m_range) {
          int rangeValue = (int) Enum.Parse(m_tType, t.ToString());
          if((rangeValue & testval) == rangeValue) {
            newBits |= rangeValue;
            foundMatch = true;
          }
        }
        result = (T)Enum.ToObject(m_tType, newBits);
      }
      else if(Array.IndexOf(m_range, newval) < 0) {
        foundMatch = false;
      }
      // When nothing matches, the old value is kept. If the input already equals the current
      // value, the first range entry is used instead.
      if(!foundMatch) {
        if(newval.Equals(m_value)) {
          result = m_range[0];
        } else {
          result = m_value; // revert to old value
        }
      }
      return result;
    }

    protected enum changeReason {
      RangeChanged = 32,
    };

    T m_value;
    T[] m_range;
    T m_defaultValue;
    Type m_tType;
    bool m_flags;
    Dictionary<T, string> m_alternateStringReps;
  }
}
