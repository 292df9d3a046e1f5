using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    partial class TimeOverviewView
    {
        private TimeOverviewPlot timeOverviewPlot;
        private TimeDomainResultsTimeLine resultsTimeLine;
        private Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator triggerIndicator;
        private TimeOverviewTimeWindowsIndicator timeWindowsIndicator;
        private TimeWindowEditControl timeWindowEditControl;
        private Zalrotor.RF.Lancer.PluginsShared.PowerVerticalControl powerVerticalControl1;
    }
}
