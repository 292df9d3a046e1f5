namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// Summary description for UnitsItem.
  /// </summary>
  public struct UnitsItem
  {
    /// <summary>
    /// Display suffix and the factor to base units, for example "kHz" and 1000.
    /// </summary>
    public string suffix;
    public double multiplier;

    public UnitsItem(string suffix, double multiplier)
    {
      this.suffix = suffix;
      this.multiplier = multiplier;
    }
  }
}
