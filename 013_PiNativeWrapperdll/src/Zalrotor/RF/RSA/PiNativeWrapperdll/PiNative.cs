using System.Runtime.InteropServices;
using System;
using System.Reflection;
using Zalrotor.RF.RSA.Shared;
using System.Collections.Specialized;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
	/// <summary>
	/// An indexed, unsorted collection of key/value pairs.
	/// </summary>
	[DefaultMember("Item")]
	public class StringMapping : ListDictionary
	{
		/// <summary>Adds a key/value pair.</summary>
		/// <param name="key">
		/// The key of the element to add. The key cannot be a null reference (Nothing in
		/// Visual Basic).
		/// </param>
		/// <param name="value">The value of the element to add.</param>
		public void Add(string key, string value)
		{
			base.Add(key, value);
		}

		/// <summary>Gets the value for the element based on the passed partial or full </summary>
		/// <param name="subString">The partial string to look for</param>
		public string GetItem(string subString)
		{
			string fullString = null;
			return GetItem(subString, out fullString);
		}

		/// <summary>Gets the value for the element based on the passed partial or full </summary>
		/// <param name="subString">The partial string to look for</param>
		/// <param name="fullString">The full string.</param>
		public string GetItem(string subString, out string fullString)
		{
			string Val = null;
			string[] keys = null;
			Val = null;
			fullString = null;
			bool found = false;

			//Get the Keys as a string array
			int itemcount = Count;

			keys = new string[itemcount];
			Keys.CopyTo(keys, 0);

			found = false;
			int i;
			for (i = 0; i < itemcount; i++)
			{
				// Matches when the key starts with subString, ignoring case, so an abbreviation
				// such as "FREQ" finds "FREQuency". The first match in insertion order wins, and
				// an empty subString matches the first key.
				if (0 == string.Compare(subString, 0, keys[i], 0, subString.Length, true))
				{
					found = true;
					break;
				}
			}
			if (found)
			{
				// The loop exits with i at the match, so it indexes the matching key.
				fullString = keys[i];
				// This is null if the stored value is not a string.
				Val = this[fullString] as string;
			}
			return Val;
		}

		/// <summary>Gets the key for the element based on the passed value.</summary>
		/// <param name="value">The value of the element to get.</param>
		public string GetKey(string value, [MarshalAs(UnmanagedType.U1)] bool shortVersion)
		{
			string key = null;
			string[] values = null;
			key = null;
			bool found = false;

			//Get the Values as a string array
			int itemcount = Count;

			values = new string[itemcount];
			Values.CopyTo(values, 0);
			found = false;
			int i;
			for (i = 0; i < itemcount; i++)
			{
				// This is a case-sensitive exact comparison. On duplicate values, the first one
				// added wins.
				if (0 == string.Compare(value, values[i]))
				{
					found = true;
					break;
				}
			}

			if (found)
			{
				//Get the Keys as a string array
				Keys.CopyTo(values, 0);
				key = values[i];
			}

			// If requested, return the short version
			if (shortVersion)
				key = GetShortVersion(key);

			return key;
		}

		private string GetShortVersion(string val)
		{
			int i = 0;
			string result = null;
			result = null;

			if (val != null)
			{
				// Find the index of the first lower case character
				for (i = 0; i < val.Length; i++)
				{
					// The short form is the leading run of upper-case letters, e.g. "FREQuency"
					// gives "FREQ". If there is no lower-case letter, the whole string is
					// returned, and a leading lower-case letter gives "".
					if (char.IsLower(val[i]))
						break;
				}

				// return a substring up to that character
				result = val.Substring(0, i);
			}
			return result;
		}
	}

	/// <remarks>
	/// This class is not really needed.  The generated structures could be created inline.  This
	/// class just centralizes all the enum structures in one place.
	/// 
	/// All PI native functions for parsing enum values follow the same model:
	/// When called, call IPI_GetKeyword(enumList) to HvParse the SCPI string.  If the string isn't
	/// legal, an error will occur.  myEnum will always be zero on error condition.
	/// </remarks>
	public partial class EnumMappings
	{
		/// <summary>Native enum list built from the mapping.</summary>
		public unsafe EnumListSrun* EnumList;

		/// <summary>Maps SCPI strings to enum string representations.</summary>
		public StringMapping Map;

		public EnumMappings()
		{
			Map = new StringMapping();
		}

		public void Add(string scpiString, string enumStringRep)
		{
			Map.Add(scpiString, enumStringRep);
		}

		/// <summary>
		/// Call this after the last Add. Entries added later are not in EnumList.
		/// </summary>
		public unsafe void FinishedAdds()
		{
			EnumList = CreateFromStringMapping(Map);
		}
	}
}
