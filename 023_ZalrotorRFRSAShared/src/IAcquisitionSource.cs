using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// API that is a handle to an acquisition source.
   /// </summary>
   public interface IAcquisitionSource
   {
      /// <summary>
      /// Unique identifier for this acquisition source.
      /// </summary>
      Identifier ID { get;}

      /// <summary>
      /// Information about the type of this acquisition source.
      /// </summary>
      IAcquisitionSourceInformation Info { get; }
   } // interface IAcquisitionSource

   /// <summary>
   /// Internal API for an acquisition source.
   /// </summary>
   public interface IAcquisitionSourceInternal : IAcquisitionSource, IDisposable
   {
      /// <summary>
      /// Called after object creation, prior to any other method being called, to
      /// assign a unique identifier to the source.
      /// </summary>
      /// <param name="sourceId"></param>
      void SetIdentifier(Identifier sourceId);

      /// <summary>
      /// 
      /// Series of slices deep are maintained to ease legacy save state and when
      /// more pieces of the save and restore state are being done.  The first 
      /// Initialize() method is called after the source is created allow initial
      /// start-up.  After this, the initialization and things are done based on
      /// the specific analysis.
      /// </summary>
      void Initialize();

      /// <summary>
      /// Call this for each source when controlling hardware. Calling with "false" gets control back.
      /// </summary>
      /// <param name="control"></param>
      void SetControlHardware(bool control);

      /// <summary>
      /// Register this source in an analysis despite there being no need for data.
      /// </summary>
      /// <param name="analysis"></param>
      void RegisterAnalysis(IAnalysisInternal analysis);
      /// <summary>
      /// Unregister this source in an analysis.
      /// </summary>
      /// <param name="analysisId"></param>
      void UnRegisterAnalysis(Identifier analysisId);

      /// <summary>
      /// Called by the analysis registration manager to match a requested data source type
      /// and instance with an instantiated object. This happens after a source has been
      /// run during registration for the first time.
      /// </summary>
      /// <param name="type">Data source type.</param>
      /// <param name="index">Index of sources of same type.</param>
      /// <returns>Reference to the data source, or null if not found.</returns>
      IDataSource GetDataSourceObject(string type, int index);

      /// <summary>
      /// Called to get the source settings based on analysis identifier.
      /// </summary>
      /// <param name="analysisId"> analysis identifier</param>
      /// <returns>reference to the source settings</returns>
      ISourceSettings GetSourceSettingsObject(Identifier analysisId);

      /// <summary>
      /// Called to determine if source has control of hardware.
      /// </summary>
      /// <returns></returns>
      bool GetControlHardware();

      #region Save and Restore methods
      /// <summary>
      /// Called to persist a source's states to a Xml writer, which will save
      /// it setting at only specific analysis ID level or save all analyses' setting.
      /// </summary>
      /// <param name="analysisId">analysis ID</param>
      /// <param name="writer"> Xml writer</param>
      /// <param name="saveWhat">describe what data needs to be saved.</param>
      void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat);

      /// <summary>
      /// Called to restore a source's states to a Xml reader.
      /// For legacy save states where a single source restore didn't exist,
      /// the settings must stay in the local object for the duration until the
      /// restore analysis method is called.  The restore analysis method,
      /// is not supposed to be called for a single acquisition source.
      /// </summary>
      /// <param name="analysisId">analysis ID</param>
      /// <param name="reader">Xml reader</param>
      /// <param name="restoreWhat">describe what data needs to be restored.</param>
      void Restore(Identifier analysisId, XmlReader reader, SaveSubset restoreWhat);

      /// <summary>
      /// Called to set default for a specified analysis
      /// </summary>
      /// <param name="analysisId">analysis ID</param>
      void Default(Identifier analysisId);
      #endregion

      /// <summary>
      /// Called to start acquiring data for a given analysis  where a specific
      /// analysis or all analyses could be run.
      /// </summary>
      /// <param name="ID">Unique identifier for analysis.</param>
      /// <param name="resume">Tell source to resume acquisition if it was stopped</param>
      /// <returns>Success or failure</returns>
      bool Run(Identifier ID, bool resume);
      /// <summary>
      /// Called to stop acquiring data for a given analysis where a specific
      /// analysis or all analyses could be stopped.
      /// </summary>
      /// <param name="analysisId">analysis ID</param>
      /// <param name="abort">abort immediately or finish the acquisition first</param>
      /// <returns>value indicating success</returns>
      bool Stop(Identifier analysisId, bool abort);

      /// <summary>
      /// Indicates whether this source is running.
      /// </summary>
      bool Running { get;}
      /// <summary>
      /// Returns the physical identifier of the hardware associated with this acquisition source.
      /// </summary>
      string HardwareIdentifier { get;}

      /// <summary>
      /// Event raised when a run is started.
      /// </summary>
      event EventHandler RunStarted;
      /// <summary>
      /// Event raised when all analysis are stopped.
      /// </summary>
      event EventHandler RunStopped;
   } // interface IAcquisitionSourceInternal
}
