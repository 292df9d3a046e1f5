namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
  /// <summary>
  /// Utility class to aid in evaluating LimitType
  /// </summary>
	public class LimitTypeHelper
  {
    // Do the pass/fail criteria include absolute values?
    public static bool IncludesAbsolute(LimitType limitType)
    {
      // AbsAndRel and AbsOrRel count as both absolute and relative.
      return (limitType == LimitType.AbsAndRel) || (limitType == LimitType.Absolute) ||
        (limitType == LimitType.AbsOrRel);
    }

    // Do the pass/fail criteria include relative values?
    public static bool IncludesRelative(LimitType limitType)
    {
      return (limitType == LimitType.AbsAndRel) || (limitType == LimitType.Relative) ||
        (limitType == LimitType.AbsOrRel);
    }
  }
}
