/*
 * Reports the current record and record set through out parameters, and each call also returns a
 * bool.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IRecordInformation
    {
        bool GetRecordInformation(out int recordSetId, out int recordId, out bool reanalysisMultiAcq,
            out bool cantGetRecordset, out bool firstOfAnalysisSet, out bool lastOfAnalysisSet);

        bool GetRecordSetInformation(out int recordSetId, out bool reanalysisMultiAcq, out bool cantGetRecordset);
    }
}
