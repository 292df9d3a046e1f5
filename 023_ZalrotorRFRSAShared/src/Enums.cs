using System;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// State of adding or editing a point.
   /// </summary>
   public enum AddPointStateMode
   {
      /// <summary>
      /// The Start/Done pairs per axis encode the editing sequence. Insert new states next to their
      /// axis to keep the grouping.
      /// </summary>
      Start,
      AddPointDone,
      EditXStart,
      MoveIndexToEditX,
      FocusedIndexToEditX,
      EditXDone,
      EditYStart,
      MoveIndexToEditY,
      FocusedIndexToEditY,
      EditYDone,
      EditZStart,
      MoveIndexToEditZ,
      FocusedIndexToEditZ,
      EditZDone,
      Complete,
      None,
   }

   /// <summary>
   /// Comparison of an array against a mask limit.
   /// </summary>
   [Serializable]
   public enum ArrayLimitComparison
   {
      [ValueDescription("is inside mask")]
      InsideMask,
      [ValueDescription("is outside mask")]
      OutsideMask,
   }

   /// <summary>
   /// Kind of array limit.
   /// </summary>
   [Serializable]
   public enum ArrayLimitType
   {
      Upper,
      Lower,
      LowerAndUpper,
      Mask,
      All,
      // Other names that callers use for the values above.
      TraceSpecific = Mask,
      PowerVsFrequency = Mask,
   }

   /// <summary>
   /// Marker capabilities available.
   /// </summary>
   [Serializable]
   [Flags]
   public enum AvailableMarkerCapabilities
   {
      /// <summary>
      /// Flags values; All = 15 is 1|2|4|8.
      /// </summary>
      MinimumMaximum = 1,
      NextRightLeft = 2,
      NextSmallerLarger = 4,
      MarkerToCenter = 8,
      /// <summary>
      /// None is bit 16, not zero, so None &amp; All == 0. Test for None explicitly rather than
      /// comparing with 0.
      /// </summary>
      None = 16,
      All = 15,
      // Values that no member above stands for.
      DisableMarker = 32,
      AllowsReferenceEntry = 64,
      Delta = 512,
   }

   /// <summary>
   /// Attribute of a Boolean parameter.
   /// </summary>
   [Serializable]
   public enum BooleanAttribute
   {
      Value,
      Default,
      // Other names that callers use for the values above.
      DefaultValue = Default,
   }

   /// <summary>
   /// Kind of client.
   /// </summary>
   [Serializable]
   public enum ClientType
   {
      HI,
      PI,
      System,
      Native,
      Default = HI,
      Local = HI,
      PIClient = PI,
      Remote = PI,
      OpenVxic = Native,
   }

   /// <summary>
   /// Format of saved or restored data.
   /// </summary>
   [Serializable]
   public enum DataFormat
   {
      Internal,
      Legacy,
      Export,
   }

   /// <summary>
   /// Reason why data is ready.
   /// </summary>
   [Flags]
   public enum DataReadyReason
   {
      /// <summary>
      /// Flags, so both reasons can arrive together as the value 3.
      /// </summary>
      NewRecord = 1,
      RecordSetComplete = 2,
   }

   /// <summary>
   /// Where a message is shown.
   /// </summary>
   [Serializable]
   public enum DestinationGroup
   {
      /// <summary>
      /// Explicit values: -1 means status bar only, 0 means both, 1 means measurement only. Code
      /// may rely on sign, so keep these numbers.
      /// </summary>
      MeasurementAndStatusBar = 0,
      StatusBarOnly = -1,
      MeasurementOnly = 1,
   }

   /// <summary>
   /// State of the on-board diagnostics.
   /// </summary>
   [Serializable]
   public enum DiagnosticsState
   {
      /// <summary>
      /// Order follows the diagnostics sequence reported through SetDiagnosticsState.
      /// </summary>
      PreparingToRun,
      HasCompleted,
      POSTSucceeded,
      // Values that no member above stands for.
      ALLOW,
      INHIBIT,
      // Other names that callers use for the values above.
      Complete = HasCompleted,
   }

   /// <summary>
   /// Axis of a domain.
   /// </summary>
   [Serializable]
   public enum DomainAxis
   {
      x,
      y,
      z,
      // Other names that callers use for the values above.
      X = x,
      Xaxis = x,
      Y = y,
      Yaxis = y,
   }

   /// <summary>
   /// Attribute of an enum parameter.
   /// </summary>
   [Serializable]
   public enum EnumParameterAttribute
   {
      Value,
      Default,
   }

   /// <summary>
   /// Format of exported files.
   /// </summary>
   [Serializable]
   public enum ExportFormat
   {
      CSV,
      TXT,
      /// <summary>
      /// Not a file format; it tells the exporter to choose CSV or TXT from the file name.
      /// </summary>
      DetermineFromFileExtension,
      // Other names that callers use for the values above.
      ASCII = TXT,
   }

   /// <summary>
   /// What is exported.
   /// </summary>
   public enum ExportWhat
   {
      Results,
      Setup,
   }

   /// <summary>
   /// Attribute of an extended marker result.
   /// </summary>
   [Serializable]
   public enum ExtendedMarkerResultAttribute
   {
      Value,
      DeltaValue,
      // Other names that callers use for the values above.
      Normal = Value,
      Current = Value,
      Delta = DeltaValue,
   }
}
