using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.Sources
{
   /// <summary>
   /// Used by each RF source implementation
   /// </summary>
   public class SourceProxy
   {
      protected IRSASystem system;

      // Protected member variables.
      protected NumericCell cellSpan;
      protected NumericCell cellCenterFrequency;
      protected NumericCell cellNextCenterFrequencyHint;
      protected NumericCell cellReferenceLevel;

      // Private fields
      private IMeasurementInternal measurement;
      private IStatusConditions measurementConditions;
      private bool m_spanValid = true;

      public SourceProxy(IRSASystem system)
      {
         this.system = system;
      }

      public IMeasurementInternal Measurement
      {
         get { return measurement; }
         set
         {
            measurement = value;
            // Setting Measurement dereferences value, so it must not be null; the status interface
            // is looked up once here and cached for later status calls.
            measurementConditions = measurement.Analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(measurement.Type.MeasurementIdentifier);
         }
      }

      // Public properties.
      public INumericSetting Span { get { return cellSpan; } }
      public INumericSetting CenterFrequency { get { return cellCenterFrequency; } }
      public INumericSetting NextCenterFrequencyHint { get { return cellNextCenterFrequencyHint; } }
      public INumericSetting ReferenceLevel { get { return null; } }

      public bool SpanValid
      {
         get { return m_spanValid; }
         set
         {
            m_spanValid = value;
            // While span is invalid the cell reports a change on every evaluation, so it is
            // recomputed whenever center frequency changes.
            cellSpan.AlwaysChanged = !m_spanValid; // Span is recomputed whenever center frequency changes.
         }
      }

      /// <summary>
      /// Send a status condition and additional message to the status manager for transmission to the UI.
      /// 
      /// Add or clear an occurrence of the status condition (and possibly an additional message)
      /// to the status manager, for transmission to the UI for display to the user.  The
      /// error number must be one of the constants defined in DefErrorNumbers.cs.
      /// Additional text embedded in the error message must be supplied.
      /// </summary>
      /// <param name="id">One of the constant error numbers defined in DefErrorNumbers.cs</param>
      /// <param name="add">If true, add the occurrence of the status condition.  If false,
      /// remove any previous occurrences.</param>
      /// <param name="additionalMessage">User-supplied string to be embedded in the status condition's
      /// error message.</param>
      public void StatusCondition(int id, bool add, string additionalMessage)
      {
         SetMeasurmentStatusCondition(id, add, additionalMessage);
      }

      /// <summary>
      /// This method also exists in the SourceBase class, but SourceProxy can't inherit from it.
      /// </summary>
      /// <param name="piErrorNumber"></param>
      /// <param name="add"></param>
      /// <param name="additionalMessage"></param>
      public void SetMeasurmentStatusCondition(int piErrorNumber, bool add, string additionalMessage)
      {
         // Calls before Measurement is set, or with error number zero, are ignored.
         if (null != measurementConditions && 0 != piErrorNumber)
         {
            if(add)
               measurementConditions.AddStatusCondition(piErrorNumber,additionalMessage);
            else
               measurementConditions.RemoveStatusCondition(piErrorNumber);
         }
      }
   }
}
