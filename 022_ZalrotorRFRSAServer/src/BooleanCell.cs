/*
 * A boolean cell in the instrument state database. Reads go through boolGet and writes through
 * boolSet, each inside an implicit transaction, and writes end in the virtual setValue, which
 * stores the value and raises ValueChanged. Save/Restore and SaveValue/RestoreValue carry the
 * value as XML boolean text. MakeDefaultCurrent and MakeCurrentDefault copy between the value and
 * the default. TriggerCell overrides setValue so that true raises a change each time, while false
 * only clears the stored value.
 */
using System;
using System.IO;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// A boolean parameter cell
	/// </summary>
	public class BooleanCell : Cell, IBooleanParameter, IReadOnlyBooleanParameter, IParameter, IDisposed2, IDefaultable, IBooleanSetting, IReadOnlyBooleanSetting
	{
		private const string s_changingValue = "Changing {0} from {1} to {2}";
		private const string s_cellTypeName = "BooleanParameter";
		protected bool m_value;
		protected bool m_defaultValue;
		private string[] m_trueFalseText;
		private bool m_includeValue;

		#region public methods
		public BooleanCell(InstrumentStateDatabase db, string name, bool initialValue, bool defaultValue, NotifyPriority priority) : base(db, name)
		{
			Initialize(initialValue, defaultValue, priority);
		}

		public BooleanCell(InstrumentStateDatabase db, string name, bool initialValue, bool defaultValue) : base(db, name)
		{
			Initialize(initialValue, defaultValue, NotifyPriority.StatePriority);
		}

		/// <summary>
		/// Allows you to set text for display of this Cell
		/// Client can ask us for "Name true" or "Name false"
		/// rather than the normal, "Name true", "Name 1" 
		/// (This was added to support specan SpecAn:Off)
		/// </summary>
		/// <param name="formattedText"> Two strings separated by a '|' (ex. "true|false")
		/// </param>
		public void SetDisplayText(string formattedText)
		{
			// The split makes at most two parts, so "On|Off|x" gives "On" and "Off|x". Index 0 is
			// shown for true and index 1 for false.
			m_trueFalseText = formattedText.Split("|".ToCharArray(), 2);
		}

		public bool IncludeValueWhenChanged {set {m_includeValue = value;} }
		public bool Value { get { return boolGet(BooleanAttribute.Value); } set { SetValue(value); } }
		public bool DefaultValue { get { return boolGet(BooleanAttribute.DefaultValue); } }
		public event EventHandler ValueChanged
		{
			add { addEvent(value, ChangeReason.ValueChanged); }
			remove { removeEvent(value, ChangeReason.ValueChanged);}
		}

		public SetVal SetValue(bool val) { return boolSet(BooleanAttribute.Value, val); }


		public string ToString(BooleanAttribute whichAttribute)
		{
			string retVal;

			ITransaction explicitDB = ISDB.BeginImplicitTransaction();
			try
			{
				bool val = boolGet(whichAttribute);

				if (m_trueFalseText != null)
					retVal = (val) ? m_trueFalseText[0] : m_trueFalseText[1];
				else
					retVal = val.ToString();
			}
			finally
			{
				// Disposing in finally ends the transaction even when reading the value throws.
				if (explicitDB != null)
					explicitDB.Dispose();
			}

			return retVal;
		}
		#endregion
		public override string ToString()  { return ToString(BooleanAttribute.Value); }

		public override void MakeDefaultCurrent()
		{
			// This goes straight to setValue, so it skips the ReadOnly check in boolSet but still
			// raises a change notice.
			if(Defaultable)
				setValue(m_defaultValue);
		}

		public override void MakeCurrentDefault()
		{
			// DefaultChanged is raised even when the default already equals the value.
			m_defaultValue = m_value;
			Changed(ChangeReason.DefaultChanged);
		}

		public override void Save(CellArchive archive, SaveSubset saveWhat)
		{
			base.Save(archive, saveWhat);
			archive.Writer.WriteElementString(ValueElementName, System.Xml.XmlConvert.ToString(m_value));
		}

		public override void Restore(CellArchive archive, SaveSubset restoreWhat)
		{
			bool newValue = System.Xml.XmlConvert.ToBoolean(archive.Reader.ReadElementString(ValueElementName));
			// The field is written directly, which skips ReadOnly and IncludeValueWhenChanged. A
			// notice is raised only when the restored value differs.
			if (newValue != m_value)
			{
				m_value = newValue;
				Changed(ChangeReason.ValueChanged);
			}
		}

		public override void Dump(StreamWriter o, DumpReason reason, int level)
		{
			if (reason == DumpReason.DumpContents)
			{
				o.WriteLine("Value = {0} Default = {1}", m_value.ToString(), m_defaultValue.ToString());
			}

			base.Dump(o, reason, level);
		}

		public override void RestoreValue(string val)
		{
			// XmlConvert.ToBoolean accepts only lowercase words, so "True" must become "true"
			// first. Unlike Restore, this goes through SetValue, where ReadOnly applies.
			bool newValue = System.Xml.XmlConvert.ToBoolean(val.ToLower());
			SetValue(newValue);
		}

		public override string SaveValue()
		{
			return System.Xml.XmlConvert.ToString(m_value);
		}

		#region private methods
		protected virtual SetVal setValue(bool val)
		{
			SetVal retVal = SetVal.ConstrainedValueUnchanged;
			// AlwaysChanged forces a notice even when the value is equal. Otherwise an equal value
			// returns ConstrainedValueUnchanged.
			if(m_value != val || AlwaysChanged)
			{
				m_value = val;

				ChangeReason cr = ChangeReason.ValueChanged;
				if (m_includeValue)
					Changed(val, cr);
				else
					Changed(cr);

				retVal = SetVal.Changed;
			}

			return retVal;
		}

		private void Initialize(bool initialValue, bool defaultValue, NotifyPriority priority)
		{
			m_cellType = s_cellTypeName;
			ConstraintPriority = priority;
			m_value = initialValue;
			m_defaultValue = defaultValue;
		}

		private bool boolGet(BooleanAttribute attr)
		{
			bool val = false;

			using (ISDB.BeginImplicitTransaction())
			{
				switch (attr) 
				{
					case BooleanAttribute.Value:
						val = m_value;
						break;
					case BooleanAttribute.DefaultValue:
						val = m_defaultValue;
						break;
				}
			}
			return val;
		}

		private SetVal boolSet(BooleanAttribute attr, bool newVal)
		{
			// Only Value is writable, so asking to set DefaultValue falls through and returns
			// ArgumentOutOfRange. ReadOnly is checked before any transaction opens.
			SetVal retVal = SetVal.ArgumentOutOfRange;
			if (ReadOnly) return SetVal.ReadOnly;

			using (ISDB.BeginImplicitTransaction())
			{
				switch (attr) 
				{
					case BooleanAttribute.Value:
						retVal = this.setValue(newVal);
						break;
				}
			}
			return retVal;
		}
		#endregion
	}

	/// <summary>
	/// An IBooleanCell that triggers a PropertyChange 
	/// but doesn't hold the value it was sent, that is
	/// it always returns false
	/// </summary>
	public class TriggerCell : BooleanCell
	{
		public TriggerCell(InstrumentStateDatabase db, String name) : base(db, name, false, false)
		{
			// Savable is false, so a trigger's value is not meant to be archived.
			Savable = false;
			AlwaysChanged = true;
		}

		override protected SetVal setValue(bool val)
		{
			// With AlwaysChanged set, true notifies on every call even when repeated. False just
			// clears the value without a notice, yet still reports Changed.
			if (val == true)
				return base.setValue(val);
			else
				m_value = false;

			return SetVal.Changed;	
		}
	}
}
