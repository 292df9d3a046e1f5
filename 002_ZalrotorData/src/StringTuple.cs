/*
 * Holds one product specific entry: an element name and its text value, both fixed at
 * construction, and units that can be changed afterwards.
 */
namespace Zalrotor.Data
{
	/// <summary>
	/// Summary description for StringTuple.
	/// </summary>
	public class StringTuple
	{
		public StringTuple(string key, string val, Units units)
		{
			m_s1 = key;
			m_s2 = val;
			m_units = units;
		}

		//********************
		// Public properties
		public string Key
		{
			get{return m_s1;}
		}

		public string Value
		{
			get{return m_s2;}
		}

		public Units ValueUnits
		{
			get{return m_units;}
			set{m_units = value;}
		}
		//**********************
		private string m_s1;
		private string m_s2;
		private Units m_units;
	}
}
