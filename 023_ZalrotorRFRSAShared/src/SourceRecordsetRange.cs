using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// The record sets of one acquisition source to save or restore. A negative record set id
	/// stands for the source's latest record set.
	/// </summary>
	[Serializable]
	public class SourceRecordsetRange
	{
		private Identifier m_sourceId;
		private int m_startRecordsetId;
		private int m_endRecordsetId;

		/// <summary>
		/// The latest record set of the source.
		/// </summary>
		public SourceRecordsetRange(Identifier sourceId)
		{
			m_sourceId = sourceId;
			m_startRecordsetId = -1;
			m_endRecordsetId = -1;
		}

		public Identifier SourceId
		{
			get { return m_sourceId; }
		}

		public int StartRecordsetId
		{
			get { return m_startRecordsetId; }
		}

		public int EndRecordsetId
		{
			get { return m_endRecordsetId; }
		}
	}
}
