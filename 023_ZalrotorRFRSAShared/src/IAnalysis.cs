using System;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// External API for an analysis.
   /// </summary>
   public interface IAnalysis
   {
      /// <summary>
      /// Unique analysis identifier for this analysis.
      /// </summary>
      Identifier ID { get;}
      /// <summary>
      /// Information about the plug-in for this analysis.
      /// </summary>
      IAnalysisInformation Info { get;}
      /// <summary>
      /// Zero-based index into the analysis's list.
      /// </summary>
      int Index { get; }
      /// <summary>
      /// Gets the system parameters.
      /// </summary>
      IAnalysisParameters SystemParameters { get; }
   } // interface IAnalysis
}
