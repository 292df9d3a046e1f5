/*
 * Names the two units a time value may use: seconds or symbols.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    public enum TimeUnits
    {
        Seconds = 0,
        Symbols = 1
    }
}
