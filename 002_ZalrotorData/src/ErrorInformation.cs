/*
 * Pairs an integer error identifier with its message text, both fixed at construction;
 * DataSetsHeader writes them as ID and Message elements.
 */
namespace Zalrotor.Data
{
	/// <summary>
	/// Summary description for ErrorInformation.
	/// </summary>
	public class ErrorInformation
	{
		public ErrorInformation(int id, string message)
		{
			m_id = id;
			m_message = message;
		}

		public int Identifier
		{
			get
			{
				return m_id;
			}
		}

		public string Message
		{
			get
			{
				return m_message;
			}
		}
		//**********************
		private int m_id;
		private string m_message;
	}
}
