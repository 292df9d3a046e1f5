using System;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// External interface for identifier value for an analysis mode.
   /// </summary>
   public interface IAnalysisConfiguration
   {
      #region Analysis Information

      /// <summary>
      /// Returns a list of IMeasurementViewInformation which describe the Measurement views
      /// which have been added to an analysis in a previuos call to IAnalysisBase.AddMeasurement.
      /// </summary>
      IMeasurementViewInformation[] AssignedMeasurementViews { get; }

      /// <summary>
      /// Retrieves a Boolean reflecting the Default attrubute for the analysis type.
      /// </summary>
      bool DefaultAnalysis { get; }
      #endregion  Analysis Information

      #region Analysis DataStream Information

      #region Acq Source Types
      /// <summary>
      /// Retrieves a list of supported data source types.
      /// </summary>
      string[] AcqSourceTypes { get; }
      #endregion  Acq Source Types

      #region Data Source Types
      /// <summary>
      /// Retrieves a list of supported data source types.
      /// </summary>
      string[] DataSourceTypes { get; }
      #endregion  Data Source Types

      #region Analysis DataStreams

      /// <summary>
      /// A collection of all the supported DataStreams for an Analysis
      /// </summary>
      DataStream[] DataStreams { get; }

      /// <summary>
      /// Max Data Source number. Such as our supported sources can have 3
      /// instances: DPX, Main, and GSM. The return value is 3.
      /// </summary>
      int MaxDataSourceInstances { get; }

      #endregion Analysis DataStreams

      #region  Datsource Type List

      /// <summary>
      /// This is the list of the default DataSource types exposed by the
      /// DataSource resource manager for a specific Analysis.  Use this list when adding
      /// Measurements to the view.  It may not be a subset of the the list of supported
      /// data streams for a given analysis, but it it guaranteed that the data source types
      /// in this list are supported by the analysis configuration.
      /// </summary>
      string[] DefaultSourceTypes { get; }
      #endregion

      #region Datastream utility methods
      /// <summary>
      /// Returns the index of a DataSource within an Analysis.DataStreams array based on the DataSource's Type and Instance
      /// </summary>
      /// <param name="dataSourceType"> The type of the source</param>
      /// <param name="instance">The source instance number. 0 for Main IF, 1 for DPX</param>
      /// <returns>Index of the requested datastream, or -1 if no match.</returns>
      /// <remarks>
      /// This function is useful when you want to know which dataSource a measurement is
      /// being acquired from. 
      /// </remarks>
      int GetDataStreamIndexForDataSource(string dataSourceType, int instance);

      /// <summary>
      /// Returns the indices of DataStreams associated with a given measurement type
      /// </summary>
      /// <param name="measurementId">The Measurement type you are interested in </param>
      /// <returns>An array of indices of DataStreams which match the provided Measurement type.  NULL if none are found </returns>
      /// <remarks>
      /// This function can be used to determine which data streams are being used for a
      /// measurement type.  This is useful in determining which results record types will be
      /// associated with a given measurement view.  The associated Result Record types are
      /// the names of the resources associated with the DataStream.  
      /// </remarks>
      int[] GetDataStreamIndicesForMeasurement(string measurementId);


      /// <summary>
      /// Get the Datasource Resource Id and Instance of the DataStream at the index.
      /// A typical use would be to determine the dataSourceType and instance of
      /// a datastream resource that a measurement is requesting in the analysis chain DataStreams array.
      /// </summary>
      /// <param name="dataStreamIndex">The index into the analysis chain DataStreams array to get info about</param>
      /// <param name="dataSourceType">the source type in the analysis chain DataStreams array that is associated with this DataStream</param>
      /// <param name="instance">the source instance in the analysis chain DataStreams array that is associated with this DataSource</param>
      /// <returns>Indicates success of the operation.  If index is invalid return is false and out parameters are garbage. </returns>
      bool GetDataStreamInformation(int dataStreamIndex, out string dataSourceType, out int instance);


      /// <summary>
      /// This method retrieves the datastream that will be used for establishing the timing for measurements.
      /// For most analyses we will want to use the DataStream that has the largest sample rate or narrowest span.
      /// </summary>
      /// <param name="dataSourceType">The selected Datastream</param>
      /// <remarks>
      /// If there is only one datastream every measurements will run as soon as the data is available
      /// and the result records will become available/dependent when all measurements are complete.
      /// If there are more than one datasteam, the datastream returned by this function will be 
      /// the time base of an analysis.
      /// 
      /// All the method needs to do is return the basestream and the system figures out the 
      /// analysis's timing.
      /// </remarks>
      void GetDataStreamForAnalysisTiming(out string dataSourceType);
      #endregion Datastream utility methods

      #endregion Analysis DataStream Information
   } // end public interface IAnalysisConfiguration
}
