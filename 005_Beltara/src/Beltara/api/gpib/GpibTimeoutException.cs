/*
 * Exception for a detected GPIB timeout; code in the assembly can raise it with a fixed message,
 * while other callers must supply their own.
 */
#region Using directives

using System;
using System.Security.Permissions;

#endregion

namespace beltara.api.gpib
{
	[Serializable()]
	public class GpibTimeoutException : System.SystemException
	{
		internal GpibTimeoutException() : base("GPIB timeout detected") {}
		public GpibTimeoutException(String s) : base(s) {}
	}
}
