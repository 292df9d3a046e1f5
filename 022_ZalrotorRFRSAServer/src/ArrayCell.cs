/*
 * Holds an array-valued parameter with a current array and an optional default array, and raises
 * change notifications through the base Cell's Changed method. Public getters and setters pass
 * through the private helpers arrayGet, arraySet, elementGet and elementSet, and each helper runs
 * its work inside a using block from ISDB.BeginImplicitTransaction(). Whole-array writes end in
 * finishSetValue, which reports ValueChanged and adds Change1 when the length differs, and
 * CountChanged subscribers listen on Change1. Subclasses supply the per-element XML conversion and
 * the type name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server {
  public abstract class ArrayCell<T> : Cell, IArrayParameter<T> {
    public ArrayCell(InstrumentStateDatabase db, string name, 
                     RSAArray<T> initialValue, RSAArray<T> defaultValue, NotifyPriority priority)
        : base(db, name) {
      Initialize(initialValue, defaultValue, priority);
    }
    /// <summary>
    /// Uses NotifyPriority.StatePriority as the constraint priority.
    /// </summary>
    public ArrayCell(InstrumentStateDatabase db, string name, 
                     RSAArray<T> initialValue, RSAArray<T> defaultValue)
        : base(db, name) {
      Initialize(initialValue, defaultValue, NotifyPriority.StatePriority);
    }
    /// <summary>
    /// Reading or writing at an index at or past Count throws IndexOutOfRangeException. The setter
    /// discards the SetVal that elementSet returns.
    /// </summary>
    public T this[int index] { get { return elementGet(index); } set { elementSet(index, value); } }
    public int Count 
	{ 
		get { 
			using(ISDB.BeginImplicitTransaction()) {
				return m_value.Count;
			} 
		} 
		set {
			using(ISDB.BeginImplicitTransaction()) {
				// Changing the count raises a change notification when the length differs.
				int oldCount = m_value.Count;
				// The comparison reads the length back from m_value rather than using value.
				m_value.Count = value;
				if (oldCount != m_value.Count) {
					finishSetValue(oldCount);
				}
			} 
		}
	}

    //Event inplementation
    public event EventHandler ValueChanged {
      add { addEvent(value, ChangeReason.ValueChanged); }
      remove { removeEvent(value, ChangeReason.ValueChanged); }
    }
    public event EventHandler CountChanged {
      // Length changes are reported as ChangeReason.Change1, which finishSetValue, Restore and
      // arrayClear add whenever the element count differs.
      add { addEvent(value, ChangeReason.Change1); }
      remove { removeEvent(value, ChangeReason.Change1); }
    }

    public SetVal SetValue(RSAArray<T> val) {
      return arraySet(arrayAttribute.Value, val);
    }

    public SetVal SetValue(T[] val) {
      return arraySet(arrayAttribute.Value, val);
    }

    /// <summary>
    /// Unlike the indexer setter, an index past the end returns SetVal.Ignored instead of throwing.
    /// </summary>
    public SetVal SetValueElement(int index, T val) {
      try {
        return elementSet(index, val);
      } catch(IndexOutOfRangeException) {
        return SetVal.Ignored;
      }
    }

    public void Clear() {
      arrayClear();
    }

	public RSAArray<T> GetValue() {
		// A null ref makes arrayGet return a new array instead of filling an existing one.
		RSAArray<T> noCopy = null;
		return arrayGet(arrayAttribute.Value, ref noCopy);
	}

    public void GetValue(ref RSAArray<T> val) {
      // A non-null val is filled in place with CopyFrom.
      arrayGet(arrayAttribute.Value, ref val);
    }

	/// <summary>
	/// Returns null when no default array has been set.
	/// </summary>
	public RSAArray<T> GetDefault() {
		RSAArray<T> noCopy = null;
		return arrayGet(arrayAttribute.Default, ref noCopy);
	}

    public void GetDefault(ref RSAArray<T> val) {
      arrayGet(arrayAttribute.Default, ref val);
    }

    public override void MakeDefaultCurrent() {
      // Goes through setValue, so ValueChanged fires, with Change1 added if the default's length
      // differs from the current length.
      if(Defaultable) {
        setValue(m_defaultValue);
      }
    }

    public override void MakeCurrentDefault() {
      // Builds the default from m_value on first use and afterwards refreshes the existing default
      // with CopyFrom. It then reports DefaultChanged.
      if(m_defaultValue == null) {
        m_defaultValue = new RSAArray<T>(m_value);
      } else {
        m_defaultValue.CopyFrom(m_value);
      }
      Changed(ChangeReason.DefaultChanged);
    }

    public override void Save(CellArchive archive, SaveSubset saveWhat) {
      // Base data is written first, then one ArrayItemElementName element per item in index order,
      // which is the sequence Restore reads back.
      base.Save(archive, saveWhat);
      foreach(T v in m_value) {
        SaveElement(archive.Writer, ArrayItemElementName, v);
      }
    }

    public override void Restore(CellArchive archive, SaveSubset restoreWhat) {
      // If no item element is found, the array and notifications are left alone. Otherwise all
      // items are read into a list first and copied into m_value in one step. For example,
      // restoring 3 items into a 5-element array raises ValueChanged | Change1.
      if (archive.SkipToElement(ArrayItemElementName))
      {
          T v;
          int oldCount = m_value.Count;
          List<T> lt = new List<T>();
          while (archive.AtElement(ArrayItemElementName))
          {
              RestoreElement(archive.Reader, ArrayItemElementName, out v);
              lt.Add(v);
          }
          m_value.CopyFrom(lt);
          ChangeReason reason = ChangeReason.ValueChanged;
          if (oldCount != m_value.Count)
          {
              reason |= ChangeReason.Change1;
          }
          Changed(reason);
      }
    }

    public override void Dispose() {
      base.Dispose();
      // The array is cleared only after base.Dispose has run.
      using(ISDB.BeginImplicitTransaction()) {
        m_value.Clear();
      }
    }


    /// <summary>
    /// Writes four values per line, each line headed by the index of its first value. For example,
    /// 6 elements give "Value[0] = a, b, c, d, " and then "Value[4] = e, f, ". base.Dump is called
    /// only for DumpContents.
    /// </summary>
    public override void Dump(StreamWriter o, DumpReason reason, int level) {
      if (reason == DumpReason.DumpContents) {
        // i advances inside the inner loop, not here.
        for (int i = 0; i < m_value.Count; ) {
          if (i != 0) {
            o.Write(o.NewLine);
          }
          o.Write(s_dumpLineHeader, i);
          for (int j = 0; j < 4 && i < m_value.Count; ++j, ++i) {
            o.Write(s_dumpValue, m_value[i].ToString());
          }
        }
        base.Dump(o, reason, level);
      }
    }
        
    protected abstract void SaveElement(XmlWriter writer, string name, T element);

    protected abstract void RestoreElement(XmlReader reader, string name, out T element);

    protected abstract string ArrayCellTypeName { get; }
    

    enum arrayAttribute {
      Value,
      Default,
    };

    /// <summary>
    /// For Value, this returns a new array when val is null, and otherwise fills val and returns
    /// null. For Default, it does the same only when a default exists; if none exists it returns
    /// null and leaves val unchanged.
    /// </summary>
    RSAArray<T> arrayGet(arrayAttribute attr, ref RSAArray<T> val) {
      using(ISDB.BeginImplicitTransaction()) {
        switch(attr) {
          case arrayAttribute.Value:
            if(val == null) {
              return new RSAArray<T>(m_value);
            } else {
              val.CopyFrom(m_value);
            }
            break;
          case arrayAttribute.Default:
            if(m_defaultValue != null) {
              if(val == null) {
                return new RSAArray<T>(m_defaultValue);
              } else {
                val.CopyFrom(m_defaultValue);
              }
            }
            break;
        }
      }
      return null;
    }

    protected SetVal setValue(RSAArray<T> val) {
      // Assigning the cell's own backing array is reported as NoChange, with no copy and no
      // notification.
      if(object.ReferenceEquals(m_value, val)) return SetVal.NoChange;
      int oldCount = m_value.Count;
      m_value.CopyFrom(val);
      return finishSetValue(oldCount);
    }

    protected SetVal setValue(T[] val) {
      // This overload has no identity check, so equal contents still raise ValueChanged.
      int oldCount = m_value.Count;
      m_value.CopyFrom(val);
      return finishSetValue(oldCount);
    }

    /// <summary>
    /// Always reports ValueChanged and returns Success. For example, an old count of 3 and a new
    /// count of 5 give ValueChanged | Change1.
    /// </summary>
    protected SetVal finishSetValue(int oldCount) {
      ChangeReason reason = ChangeReason.ValueChanged;
      if (oldCount != m_value.Count)
      {
          reason   |= ChangeReason.Change1;
      }
	    Changed( reason );
      return SetVal.Success;
    }

    SetVal arraySet(arrayAttribute attr, RSAArray<T> newVal) {
      // Only the Value attribute is handled; any other attr returns default(SetVal).
      SetVal result = default(SetVal);
      using(ISDB.BeginImplicitTransaction()) {
        switch(attr) {
          case arrayAttribute.Value:
            result = setValue(newVal);
            break;
        }
      }
      return result;
    }

    SetVal arraySet(arrayAttribute attr, T[] newVal) {
      SetVal result = default(SetVal);
      using(ISDB.BeginImplicitTransaction()) {
        switch(attr) {
          case arrayAttribute.Value:
            result = setValue(newVal);
            break;
        }
      }
      return result;
    }


    /// <summary>
    /// Both constructors call this virtual method, so an override runs before the derived
    /// constructor body. ArrayCellTypeName is likewise read from the derived override at that
    /// point.
    /// </summary>
    protected virtual void Initialize(RSAArray<T> initialValue, RSAArray<T>defaultValue,
        NotifyPriority priority) {
	  m_cellType = ArrayCellTypeName;
      ConstraintPriority = priority;
      // A null initial value gives an empty array. A null default stays null, which GetDefault
      // reports as null and which MakeCurrentDefault later replaces.
      if (initialValue != null) {
        m_value = new RSAArray<T>(initialValue);
      } else {
        m_value = new RSAArray<T>();
      }
      if (defaultValue != null) {
        m_defaultValue = new RSAArray<T>(defaultValue);
      } else {
        m_defaultValue = null;
      }
    }

    T elementGet(int index) {
      using(ISDB.BeginImplicitTransaction()) {
        // Only the upper bound is checked here.
        if(index < m_value.Count) {
          return m_value[index];
        } else {
          throw new IndexOutOfRangeException();
        }
      }
    }

    SetVal elementSet(int index, T newVal) {
      SetVal result = default(SetVal);
      using(ISDB.BeginImplicitTransaction()) {
        if(index < m_value.Count) {
          T oldVal = m_value[index];
          // A null old element always counts as a change; otherwise Equals decides. An equal value
          // returns Ignored and sends no notification.
          if(oldVal == null || !oldVal.Equals(newVal)) {
            m_value[index] = newVal;
            result = SetVal.Success;
            Changed(ChangeReason.ValueChanged);
          } else {
            result = SetVal.Ignored;
          }
        } else {
          throw new IndexOutOfRangeException();
        }
      }
      return result;
    }

    void arrayClear() {
      using(ISDB.BeginImplicitTransaction()) {
        // Clearing an array that is already empty raises nothing.
        if(m_value.Count > 0) {
          m_value.Clear();
          Changed(ChangeReason.ValueChanged | ChangeReason.Change1);
        }
      }
    }

    [Flags]
    public enum changeReason {
      ValueChanged = 2,
      DefaultChanged = 4,
      CountChanged = 32,
    };

    static string s_changingValue = "Changing {0}";
    static string s_dumpLineHeader = "Value[{0}] = ";
    static string s_dumpValue = "{0}, ";

    protected RSAArray<T> m_value; 
    protected RSAArray<T> m_defaultValue; 

  }

  public class ShortArrayCell : ArrayCell<Int16> {

    public ShortArrayCell(InstrumentStateDatabase db, string name, RSAArray<Int16> initialValue, RSAArray<Int16> defaultValue, NotifyPriority priority) : base(db, name, initialValue, defaultValue, priority) {}
    
    public ShortArrayCell(InstrumentStateDatabase db, string name, RSAArray<Int16> initialValue, RSAArray<Int16> defaultValue)
        : base(db, name, initialValue, defaultValue) {}

    protected override void SaveElement(XmlWriter writer, string name, Int16 element) {
      writer.WriteElementString(name, XmlConvert.ToString(element));
    }

    protected override void RestoreElement(XmlReader reader, string name, out Int16 element) {
      element = XmlConvert.ToInt16(reader.ReadElementString(name));
    }

    protected override string ArrayCellTypeName {
      get { return "ShortArrayParam"; }
    }
  }

  public class StringArrayCell : ArrayCell<string> {

    public StringArrayCell(InstrumentStateDatabase db, string name, RSAArray<string> initialValue, RSAArray<string> defaultValue, NotifyPriority priority) : base(db, name, initialValue, defaultValue, priority) { }
    
    public StringArrayCell(InstrumentStateDatabase db, string name, RSAArray<string> initialValue, RSAArray<string> defaultValue)
        : base(db, name, initialValue, defaultValue) {}

    protected override void SaveElement(XmlWriter writer, string name, String element) {
        // WriteElementString escapes XML special characters, and ReadElementString returns the
        // unescaped text.
        writer.WriteElementString(name, element);
    }

    protected override void RestoreElement(XmlReader reader, string name, out string  element) {
      element = reader.ReadElementString(name);
    }

    protected override string ArrayCellTypeName {
      get { return "StringArrayParam"; }
    }
  }
}
