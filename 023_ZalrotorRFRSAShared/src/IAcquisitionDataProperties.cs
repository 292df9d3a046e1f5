using System;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// API for reading data measured by an acquisition source.
   /// </summary>
   public interface IAcquisitionDataProperties
   {
      /// <summary>
      /// Returns a string that represents the current object.
      /// </summary>
      /// <returns>String version of this instance.</returns>
      string ToString();
   } // interface IAcquisitionDataProperties

} // namespace Zalrotor.RF.RSA.Shared
