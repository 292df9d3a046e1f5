namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// Called when a measurement is added to or removed from an analysis.
   /// </summary>
   public delegate void AddRemoveMeasurement(Identifier analysisId, IMeasurementInternal measurement, bool defaulting);

   /// <summary>
   /// Creates the parameters of an analysis plug-in.
   /// </summary>
   public delegate IAnalysisParameters AnalysisPluginStateCreateDelegate(IRSASystem sys, IAnalysisInternal analysis);

   /// <summary>
   /// Applies a table.
   /// </summary>
   public delegate void ApplyDelegate(Table table);

   /// <summary>
   /// Called when a data restore has completed.
   /// </summary>
   public delegate void DataRestoreCompleteDelegate(Identifier[] sourcesRestored);

   /// <summary>
   /// Called to report an error to the error system.
   /// </summary>
   public delegate void ErrorSystemDelegate(Error e, object errorContext);
}
