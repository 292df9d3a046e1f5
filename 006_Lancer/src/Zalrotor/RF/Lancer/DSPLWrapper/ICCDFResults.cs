/*
 * Declares two void methods that take a caller's CCDF block and Gaussian-reference block.
 */
namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	public interface ICCDFResults
	{
		void GetCCDFResults(CCDFResultsBlk results);
		void GetGaussRefResults(CCDFGaussRefBlk results);
	}
}
