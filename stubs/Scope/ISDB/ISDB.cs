// Stand-in for the oscilloscope: the client side of its instrument state database (ISDB), which
// connects to the scope (stubs/Scope/Instrument.cs) and finds its parameters by name.
namespace Beltara.Scope.ISDB
{
	/// <summary>
	/// A connection to the scope's instrument state database.
	/// </summary>
	public class ISDB
	{
		internal Instrument Scope { get; private set; }

		public ISDB()
		{
			Scope = Instrument.Scope;
		}
	}

	/// <summary>
	/// Finds the parameters of a connected database by name.
	/// </summary>
	public class ISDBReflection
	{
		private ISDB m_isdb;

		public void Reflect(ISDB isdb)
		{
			m_isdb = isdb;
		}

		/// <summary>
		/// Every parameter of that name as an object array, one per index; an array holding one
		/// null when there is none.
		/// </summary>
		public object Lookup(string name)
		{
			System.Collections.Generic.IList<ParameterBase> list = m_isdb.Scope.Parameters(name);
			object[] found = new object[System.Math.Max(1, list.Count)];
			for (int i = 0; i < list.Count; i++)
				found[i] = list[i];
			return found;
		}

		/// <summary>
		/// The parameter of that name at that index (a channel or a list entry), or null.
		/// </summary>
		public object Lookup(string name, long index)
		{
			System.Collections.Generic.IList<ParameterBase> list = m_isdb.Scope.Parameters(name);
			return (index >= 0 && index < list.Count) ? list[(int)index] : null;
		}
	}
}
