/*
 * Carries a DataReady event for one analysis identifier. FireDataReady raises it with this object
 * as sender and does nothing when no handler is attached.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    public class DataSourceEvents : IDataSourceEvents
    {
        DataSource parent;
        Identifier analysisId;

        public DataSourceEvents(DataSource parent, Identifier analysisId)
        {
            this.parent = parent;
            this.analysisId = analysisId;
        }

        public event System.EventHandler DataReady;

        public Identifier AnalysisId
        {
            get { return analysisId; }
        }

        public void FireDataReady(SrcDataReadyEventArgs args)
        {
            if (DataReady != null)
                DataReady(this, args);
        }
    }
}
