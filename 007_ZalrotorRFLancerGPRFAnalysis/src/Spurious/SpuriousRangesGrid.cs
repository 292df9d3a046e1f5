namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Read-only grid of the spurious ranges' properties, one column per range.
    /// </summary>
    public class SpuriousRangesGrid : RangesGrid<ISpuriousMeasurementRange>
    {
    }
}
