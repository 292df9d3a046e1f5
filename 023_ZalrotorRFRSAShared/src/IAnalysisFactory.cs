using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// Describes an analysis type.
   /// </summary>
   public interface IAnalysisInformation
   {
      /// <summary>
      /// Retrieves a unique ID for the analysis type.
      /// </summary>
      string AnalysisType { get;}
      /// <summary>
      /// Retrieves a user visible name for the analysis type.
      /// </summary>
      string DisplayName { get;}
      /// <summary>
      /// Retrieve the user-interface icon for the associated analysis type-object.
      /// </summary>
      Icon DisplayIcon { get;}
      /// <summary>
      /// Acquisition source types that this analysis type can be used with.
      /// </summary>
      string[] CompatibleSourceTypes { get; set; }
      /// <summary>
      /// A settable property that indicates whether this analysis type
      /// is diagnostics or not.  Usually analysis-chain types are not considered
      /// to be diagnostics.  Any other analysis type can be a
      /// diagnostics type.
      /// </summary>
      bool Diagnostics { get;}
      /// <summary>
      /// Settable property to describe whether an analysis is default or not.
      /// This must be set by the system to describe the default analysis or not, though the current analysis type
      /// is already identified as default.  It can be default only with the appropriate HW configuration.
      /// </summary>
      bool Default { get; set; }
      /// <summary>
      /// Default acquisition source types of this analysis type.
      /// </summary>
      string[] DefaultSourceTypes { get; set; }
   } // interface IAnalysisInformation

   /// <summary>
   /// Factory object creates analyses.
   /// </summary>
   public interface IAnalysisFactory : IDisposable
   {
      /// <summary>
      /// Retrieve what types of analyses are supported.
      /// </summary>
      IAnalysisInformation[] SupportedAnalyses { get;}

      /// <summary>
      /// Entry point from sys object to actually initialize the object.
      /// </summary>
      /// <param name="system">Reference to the RSASystem object.</param>
      /// <param name="availableSources">List of available acquisition sources</param>
      void Initialize(IRSASystem system, IAcquisitionSourceInformation[] availableSources);

      /// <summary>
      /// Creates an analysis chain internal object.
      /// </summary>
      /// <param name="type">Analysis unique object ID</param>
      /// <param name="initParam">Initialization parameter for the analysis.</param>
      /// <returns></returns>
      IAnalysisInternal CreateAnalysis(string type, string initParam);
   } // interface IAnalysisFactory
}
