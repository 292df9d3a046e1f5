/*
 * Extends the shared acquisition source record with an InternallyAdded flag; it is built from an
 * identifier and type or from an existing record, and the flag starts false unless given.
 */
using System;

namespace Zalrotor.RF.RSA.Server
{
	[Serializable()]
	internal class _AcquisitionSourceInformation : Shared.AcquisitionSourceInformation
	{
		public _AcquisitionSourceInformation(Shared.Identifier identifier, string type)
			: base(identifier, type)
		{
			InternallyAdded = false;
		}

		/// <summary>
		/// Only this constructor can set InternallyAdded to true; the other two always leave it
		/// false.
		/// </summary>
		public _AcquisitionSourceInformation(Shared.AcquisitionSourceInformation info, bool internallyAdded)
			: base(info)
		{
			InternallyAdded = internallyAdded;
		}

		public _AcquisitionSourceInformation(Shared.AcquisitionSourceInformation info)
			: base(info)
		{
			InternallyAdded = false;
		}

		public bool InternallyAdded;
	}
}
