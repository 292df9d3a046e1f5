// Stand-in for the oscilloscope: its acquisition store (DataStore), through which a client waits
// for each acquisition of the scope (stubs/Scope/Instrument.cs) and opens it as a normalized
// vector (005 WaveformIO) with its sample spacing and trigger position.
using System;
using Beltara.Scope;
using Beltara.Scope.WaveformIO;

namespace Beltara.ManagedLib
{
	public enum ClientRole
	{
		ReadOnly
	}

	/// <summary>
	/// An opened view of an acquisition; disposing it releases the view.
	/// </summary>
	public interface IDataWrapper : IDisposable
	{
	}

	/// <summary>
	/// TOC changes with every acquisition, so a client can tell a new record from one it has seen.
	/// </summary>
	public interface IDataStatus
	{
		long TOC { get; }
	}

	/// <summary>
	/// A registered client of the scope's acquisitions.
	/// </summary>
	public class DataStore : IDisposable
	{
		private static int s_memorySiteSize = int.MaxValue;

		private readonly Instrument m_scope;
		private volatile bool m_registered = true;

		private DataStore(Instrument scope)
		{
			m_scope = scope;
		}

		public static void InitializeDDI()
		{
			Instrument scope = Instrument.Scope;
		}

		/// <summary>
		/// Reserves the memory that views are made in; no view holds more samples than it.
		/// </summary>
		public static void InitializeMemorySite(int siteId, int size)
		{
			s_memorySiteSize = size;
		}

		public static DataStore Register(string clientName, ClientRole role)
		{
			return new DataStore(Instrument.Scope);
		}

		/// <summary>
		/// Ends the acquisition sequence under way, so that waiting clients go on.
		/// </summary>
		public static void StartSequence()
		{
			Instrument.Scope.EndSequence();
		}

		/// <summary>
		/// Blocks until the next acquisition sequence ends; false once the client is unregistered.
		/// </summary>
		public bool WaitForSequence()
		{
			return m_scope.WaitForSequence(() => m_registered);
		}

		/// <summary>
		/// The last acquisition of the input, at most viewSize samples; null when the input has
		/// none.
		/// </summary>
		public IDataWrapper Open(string inputId, int viewSize)
		{
			double zeroIndex, spacing;
			long toc;
			double[] record = m_scope.Record(inputId, Math.Min(viewSize, s_memorySiteSize), out zeroIndex, out spacing, out toc);
			if (record == null)
				return null;
			View view = new View(record, toc);
			view.Horizontal.Spacing = spacing;
			view.Horizontal.ZeroIndex = zeroIndex;
			view.Horizontal.Units = "s";
			view.Vertical.Units = m_scope.VerticalUnits;
			view.SourceName = inputId;
			return view;
		}

		// Each view holds its own copy of the record, so there is nothing to hand back to the
		// scope when the client is done with a sequence or its views.
		public void FinishedWithSequence(bool keep)
		{
		}

		public void DeleteViews(int siteId)
		{
		}

		public void UnRegister()
		{
			m_registered = false;
			m_scope.Wake();
		}

		public void Dispose()
		{
			UnRegister();
		}

		private class View : NormalizedVector, IDataWrapper, IDataStatus
		{
			private readonly long m_toc;

			public View(double[] record, long toc) : base(record)
			{
				m_toc = toc;
			}

			public long TOC
			{
				get { return m_toc; }
			}
		}
	}
}
