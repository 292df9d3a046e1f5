/*
 * Holds the header values for one data set: a trigger position and a timestamp offset, both fixed
 * at construction, plus a list of error entries that grows as errors are added. AddError creates
 * the list on first use. Errors copies it into a new array on each call, so callers get an empty
 * array, never null, and replacing entries in that array leaves the stored list unchanged.
 */
using System;
using System.Collections;
using System.Xml.Schema;

namespace Zalrotor.Data
{
	/// <summary>
	/// Summary description for DataSetHeader.
	/// </summary>
	public class DataSetHeader
	{
		public DataSetHeader(decimal triggerPosition, decimal timestampOffset)
		{
			m_triggerPosition = triggerPosition;
			m_timestampOffset = timestampOffset;
		}

		//****************************************************************

		public decimal TriggerPosition
		{
			get
			{
				return m_triggerPosition;
			}
		}

		public decimal TimestampOffset
		{
			get
			{
				return m_timestampOffset;
			}
		}

		public ErrorInformation[] Errors
		{
			get
			{
				int errCount = 0;
				if (m_errors != null)
					errCount = m_errors.Count;

				ErrorInformation[] retVal = new ErrorInformation[errCount];

				if (errCount > 0)
					m_errors.CopyTo(retVal);
				
				return retVal;
			}
		}
		
		//****************************************************************
		public void AddError(int id, string message)
		{
			if (m_errors == null)
				m_errors = new ArrayList();

			m_errors.Add(new ErrorInformation(id, message));
		}

		//***************************************************************

		private decimal m_triggerPosition;
		private decimal m_timestampOffset;

		/// <summary>
		/// Null until AddError first runs; the Errors getter treats null as no errors.
		/// </summary>
		private ArrayList m_errors;
	}
}
