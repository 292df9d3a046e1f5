using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Required internal operations.
	/// </summary>
	public interface IMaskSearchOperation : ISearchOperationInternal, ISearchOperation, IDisposable
	{
		/// <summary>
		/// Corresponds to SCPI: DetRunMode (POS | NEG | EPOS | ENEG | VERify).
		/// </summary>
		Nullable<ArrayLimitComparison> LimitComparison { get;}

		/// <summary>
		/// Corresponds to SCPI: CONFigure:LINE:LIMit.
		/// </summary>
		ILimitMask LimitValue { get;}
	}
}
