/*
 * Holds a string setting in the instrument state database, keeping the current and default text in
 * StringBuilders. Reads and writes are wrapped in an implicit database transaction. Each write
 * passes through the optional ProposedNewValue handler, which may substitute a corrected string.
 * The result is reported as a SetVal, and a ValueChanged notification is raised when the stored
 * text changes. Save writes the current value to an archive element, and Restore reads it back.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.Remoting;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.RSA.Server
{
	public class StringCell : Cell, IStringParameter, IReadOnlyStringSetting
	{
		/// <summary>
		/// The handler returns the string to store. Returning something other than the proposed
		/// value corrects or rejects it.
		/// </summary>
		public delegate string ValidateNewValue(StringCell cell, string newValue);
		public event ValidateNewValue ProposedNewValue;

		// data members
		private StringBuilder m_value;
		private StringBuilder m_defaultValue;
		private const string s_changingValue = "Changing {0} from {1} to {2}";
		private const string s_cellTypeName = "StringParameter";

		//// construction and destruction ////
		public StringCell(InstrumentStateDatabase db, string name, string initialValue, string defaultValue, NotifyPriority priority)
			: base(db, name)
		{
			Initialize(initialValue, defaultValue, priority);
		}

		public StringCell(InstrumentStateDatabase db, string name, string initialValue, string defaultValue)
			: base(db, name)
		{
			Initialize(initialValue, defaultValue, NotifyPriority.StatePriority);
		}

		//// externally available functionality ////
		public string Value
		{
			get
			{
				return (stringGet(StringAttribute.Value));
			}

			set
			{
				SetValue(value);
			}
		}

		public string DefaultValue
		{
			get
			{
				return (stringGet(StringAttribute.Default));
			}
		}

		public event EventHandler ValueChanged
		{
			add { addEvent(value, ChangeReason.ValueChanged); }
			remove { removeEvent(value, ChangeReason.ValueChanged); }
		}

		/// <summary>
		/// Refused when ReadOnly. InternalSetValue performs the same write without this check.
		/// </summary>
		public SetVal SetValue(string val)
		{
			if (ReadOnly)
				return SetVal.ReadOnly;

			return stringSet(StringAttribute.Value, val);
		}

		public string ToString(StringAttribute whichAttribute)
		{
			string s;
			using (ISDB.BeginImplicitTransaction())
			{
				s = stringGet(whichAttribute);
			}
			return s;
		}

		public override string ToString()
		{
			return ToString(StringAttribute.Value);
		}

		//// Cell interface (inherited)
		public override void MakeDefaultCurrent()
		{
			// Calls setValue directly, so the default still passes the validation handler but
			// skips the ReadOnly check.
			if (Defaultable)
				setValue(m_defaultValue.ToString());
		}

		/// <summary>
		/// Raises DefaultChanged even when the default already equals the current value.
		/// </summary>
		public override void MakeCurrentDefault()
		{
			m_defaultValue.Length = 0;
			m_defaultValue.Append(m_value);
			Changed(ChangeReason.DefaultChanged);
		}

		public override void Save(CellArchive archive, SaveSubset saveWhat)
		{
			base.Save (archive, saveWhat);
			archive.Writer.WriteElementString(ValueElementName, m_value.ToString());
		}

		/// <summary>
		/// Writes the archived text straight into m_value, bypassing ReadOnly and the validation
		/// handler. ValueChanged is raised only when the text differs, and the default is left
		/// untouched.
		/// </summary>
		public override void Restore(CellArchive archive, SaveSubset restoreWhat)
		{
			string newValue = archive.Reader.ReadElementString(ValueElementName);
			if (newValue != m_value.ToString())
			{
				m_value.Length = 0;
				m_value.Append(newValue);
				Changed(ChangeReason.ValueChanged);
			}
		}

		public override void Dump(StreamWriter o, DumpReason reason, int level)
		{
			if (reason == DumpReason.DumpContents)
				o.WriteLine("Value = {0} Default = {1}", m_value.ToString(), m_defaultValue.ToString());
			base.Dump (o, reason, level);
		}

		public override string SaveValue()
		{
			return this.Value;
		}

		/// <summary>
		/// Goes through the Value property, so ReadOnly and validation both apply.
		/// </summary>
		public override void RestoreValue(string val)
		{
			this.Value = val;
		}

		public SetVal InternalSetValue(string str)
		{
			return stringSet(StringAttribute.Value, str);
		}

		//// internal functionality ////
		protected SetVal setValue(string val)
		{
			SetVal retVal = SetVal.NoChange;
			if (val == null)
				val = string.Empty;

			string oldValue = m_value.ToString();
			string validVal;

			if (ProposedNewValue != null)
				validVal = ProposedNewValue(this, val);
			else
				validVal = val;

			// With AlwaysChanged set, the value is rewritten and ValueChanged is raised even when
			// the text is the same. A rejected value can therefore report Failed after Changed was
			// raised.
			if (validVal != oldValue || AlwaysChanged)
			{
				m_value.Length = 0;
				m_value.Append(validVal);
				Changed(ChangeReason.ValueChanged);
				retVal = SetVal.Changed;
			}

			if (val != validVal)
			{
				if (validVal != oldValue)
					retVal = SetVal.Corrected;			// if different, but valid
				else
					retVal = SetVal.Failed;				// no change because invalid value.
			}

			return retVal;
		}

		private void Initialize(string initialValue, string defaultValue, NotifyPriority priority)
		{
			m_cellType = s_cellTypeName;
			ConstraintPriority = priority;
			m_value = new StringBuilder(initialValue);
			m_defaultValue = new StringBuilder(defaultValue);
		}

		/// <summary>
		/// Any attribute other than Value or Default yields an empty string.
		/// </summary>
		private string stringGet(StringAttribute attr)
		{
			string str;

			using (ISDB.BeginImplicitTransaction())
			{
				switch (attr)
				{
					case StringAttribute.Value:  str = m_value.ToString();   break;
					case StringAttribute.Default:str = m_defaultValue.ToString();   break;
					default:                  return string.Empty;
				}
			}

			return str;
		}

		/// <summary>
		/// Only the Value attribute is writable. Any other attribute returns SetVal.Unknown with no
		/// change.
		/// </summary>
		private SetVal stringSet(StringAttribute attr, string newVal)
		{
			SetVal setValue = SetVal.Unknown;

			using (ISDB.BeginImplicitTransaction())
			{
				switch (attr)
				{
					case StringAttribute.Value: setValue = this.setValue(newVal); break;
				}
			}

			return setValue;
		}
	}
}
