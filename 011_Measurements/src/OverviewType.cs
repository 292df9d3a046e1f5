/// <summary> The overview measurement an OverviewGlobals call is about. </summary>
public enum OverviewType
{
    TimeOverview,
    FrequencyOverview
}
