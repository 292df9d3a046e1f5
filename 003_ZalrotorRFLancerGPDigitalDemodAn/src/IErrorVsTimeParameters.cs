/*
 * Groups the graph settings, the vertical axis controls with their axis window, and the
 * measurement's trace. The trace can be reached both through its own traces interface and as a
 * generic collection.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Settings of an error vs time measurement.
   /// </summary>
   public interface IErrorVsTimeParameters
   {
      IGraphParameters Graph { get; }
      INumericParameter VerticalOffset { get; }
      INumericParameter TopOfGraph { get; }
      INumericParameter VerticalScale { get; }
      IBooleanParameter VerticalAutoScale { get; }
      IAxisWindow VerticalAxisWindow { get; }
      IErrorVsTimeTraces Traces { get; }
      ITraceParametersCollection GenericTraces { get; }
   }
}
