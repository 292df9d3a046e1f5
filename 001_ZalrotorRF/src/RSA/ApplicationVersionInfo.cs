using System;

namespace Zalrotor.RF.RSA {
   /// <summary>
   /// This file is auto generated. Please do not edit it manually!
   /// </summary>
   /// <remarks>Date Generated: 5/2/2015 4:03:58 PM</remarks>
   internal class ApplicationVersionInfo {
      #region Constants
      /// <summary>
      /// Immutable string field to hold the Application Version
      /// </summary>
      public const string Version = "1.3.576";
      #endregion
      #region Constructor
      public ApplicationVersionInfo() {
      }
      #endregion
   }
}
