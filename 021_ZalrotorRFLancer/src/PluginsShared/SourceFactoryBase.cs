/*
 * Gives acquisition source factories a default base. SupportedSources is empty, and the
 * analysis-registration, diagnostics and Dispose hooks do nothing. Initialize, CreateSource, the
 * save/restore/default methods and GetHWInventoryVersion throw until a derived factory overrides
 * them. The hardware-inventory strings and CanSaveData cannot be overridden.
 */
using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
   public abstract class SourceFactoryBase : IAcquisitionSourceFactory, IDisposable
   {
      #region Public properties
      public virtual IAcquisitionSourceInformation[] SupportedSources 
      {
         // A new zero-length array is built on each call, so callers get an empty list rather than
         // null when a derived factory adds no sources.
         get { return new IAcquisitionSourceInformation[0]; }
      }
      #endregion

      #region Public methods

      /// <summary>
      /// A derived factory must override this, because the base version throws on every call.
      /// </summary>
      public virtual void Initialize(IRSASystem system) 
      { 
         throw new Exception("The method or operation is not implemented."); 
      }
      public virtual void RegisterAnalysis(Identifier analysisId) { }
      public virtual void UnregisterAnalysis(Identifier analysisId) { }
      /// <summary>
      /// Must be overridden before any source can be created; the base version always throws.
      /// </summary>
      public virtual IAcquisitionSourceInternal CreateSource(string type, Identifier identifier, string initializationParameter) 
      {
         throw new Exception("The method or operation is not implemented.");
      }

      public virtual void SetDiagnosticsState(DiagnosticsState state) { }
      public virtual void Save(string type, System.Xml.XmlWriter writer, SaveSubset saveWhat) { throw new Exception("The method or operation is not implemented."); }
      public virtual void Restore(string type, System.Xml.XmlReader reader, SaveSubset restoreWhat) { throw new Exception("The method or operation is not implemented."); }
      public virtual void Default(string type) { throw new Exception("The method or operation is not implemented."); }
      public virtual void SaveData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources) { throw new Exception("The method or operation is not implemented."); }
      public virtual void RestoreData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources) { throw new Exception("The method or operation is not implemented."); }

      public virtual object[] GetHWInventoryVersion()
      {
         throw new Exception("The method or operation is not implemented.");
      }

      /// <summary>
      /// This method is not virtual, so every factory built on this base returns null here,
      /// whatever GetHWInventoryVersion reports.
      /// </summary>
      public string[] GetHWInventoryVersionStrings()
      {
          return null;
      }

      /// <summary>
      /// This method is not virtual, so every derived factory reports true for any source
      /// identifier.
      /// </summary>
      public bool CanSaveData(Identifier idSource)
      {
          return true;
      }

      #endregion

      #region IDisposable Members

      public virtual void Dispose()
      {
      }

      #endregion

   }
}
