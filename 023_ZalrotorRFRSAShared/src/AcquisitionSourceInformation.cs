/*
 * Holds a serializable description of an acquisition source: an identifier, a type string and an
 * initialization parameter. Both constructors set all three through initialize, and afterwards
 * only the parameter can be changed.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
	#region IacquisitionSourceInformation
	[Serializable]
	public class AcquisitionSourceInformation
	{
		public AcquisitionSourceInformation(Identifier identifier, string type)
		{
			// The parameter starts as null here until the setter assigns one.
			initialize(identifier, type, null);
		}

		public AcquisitionSourceInformation(AcquisitionSourceInformation info)
		{
			initialize(info.Identifier, info.AcquisitionSourceType, info.InitializationParameter);
		}

		private void initialize(Identifier identifier, string type, string initializationParameter)
		{
			m_id = identifier;
			m_type = type;
			m_initParam = initializationParameter;
		}

		Identifier m_id;
		string m_type;
		string m_initParam;

		public Identifier Identifier { get { return m_id; } }
		public string	AcquisitionSourceType { get { return m_type; } }
		public string	InitializationParameter { get { return m_initParam; } set { m_initParam = value; } }
	}
	#endregion

}
