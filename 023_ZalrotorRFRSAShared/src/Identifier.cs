using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Identifies an object (analysis, source, measurement, view, client ...) across the system
	/// and across remoting. Identifiers are compared by value, so a restored identifier equals the
	/// one that was saved; a new identifier is unique.
	/// </summary>
	[Serializable]
	public class Identifier
	{
		private readonly string m_id;

		/// <summary>
		/// The identifier that identifies nothing.
		/// </summary>
		public static readonly Identifier Empty = new Identifier(string.Empty);

		/// <summary>
		/// Creates a new, unique identifier.
		/// </summary>
		public Identifier()
		{
			m_id = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Creates the identifier with the given string form (e.g. read back from a file).
		/// </summary>
		public Identifier(string id)
		{
			m_id = (id == null) ? string.Empty : id;
		}

		public static Identifier NewIdentifier()
		{
			return new Identifier();
		}

		public override bool Equals(object obj)
		{
			Identifier other = obj as Identifier;
			return !ReferenceEquals(other, null) && m_id == other.m_id;
		}

		public override int GetHashCode()
		{
			return m_id.GetHashCode();
		}

		public override string ToString()
		{
			return m_id;
		}

		public static bool operator ==(Identifier a, Identifier b)
		{
			if (ReferenceEquals(a, null))
				return ReferenceEquals(b, null);
			return a.Equals(b);
		}

		public static bool operator !=(Identifier a, Identifier b)
		{
			return !(a == b);
		}
	}
}
