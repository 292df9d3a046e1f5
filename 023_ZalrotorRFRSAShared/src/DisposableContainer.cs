using System;
using System.Collections;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Holds a set of disposable objects and disposes them all together.
	/// </summary>
	public class DisposableContainer : IDisposable
	{
		/// <summary>
		/// Dispose disposes each item once; later calls do nothing.
		/// </summary>
		private bool m_disposed = false;
		private ArrayList m_collection = new ArrayList();

		public void Add(IDisposable d)
		{
			m_collection.Add(d);
		}

		public void Remove(IDisposable d)
		{
			// Remove of an absent item is ignored.
			if (m_collection.Contains(d))
			{
				m_collection.Remove(d);
			}
		}

		public void Dispose()
		{
			if (!m_disposed)
			{
				foreach (IDisposable d in m_collection)
				{
					d.Dispose();
				}
				m_disposed = true;
			}
		}
	}
}
