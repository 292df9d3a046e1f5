namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Summary description for IUnsynchronizedTrigger.
    /// </summary>
    public interface IUnsynchronizedTrigger
    {
    	/// <summary>
    	/// Fractional part of the trigger position, kept as decimal to avoid binary rounding.
    	/// </summary>
    	decimal TriggerPositionSubsampleRemainder { get;}
    }
}
