
/*
 * A plain data holder for one limit segment: a number, a limit type and an array of Triplet
 * points, stored without checks. Points returns the stored array itself.
 */
namespace Zalrotor.RF.RSA.Shared
{
	public class TableEditor_ISegment : ISegment
	{
		int m_number;
		WhichLimit m_limitType;
		Triplet [] m_points;
		#region ISegment Members
		public TableEditor_ISegment()
		{
		}
		public int Number
		{
			get
			{
				return m_number;
			}
			set
			{
				m_number = value;
			}
		}

		public WhichLimit LimitType
		{
			get
			{
				return m_limitType;
			}
			set
			{
				m_limitType = value;
			}
		}

		public Triplet[] Points
		{
			get
			{
				return m_points;
			}
			set
			{
				m_points = value;
			}
		}
		#endregion
	}
}
