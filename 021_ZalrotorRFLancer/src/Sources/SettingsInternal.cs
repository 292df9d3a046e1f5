using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Provide common settings/timsettings lock behaviors.
    /// </summary>
    public abstract class SettingsInternal : RemotableObject, ISettingsInternal, IDisposable
    {
        bool connected = false;

        public SettingsInternal()
        {
        }

        /// <summary>
        /// A list of all cells persisted to the instrument states file.
        /// </summary>
        public CompositeCell PersistentCells
        {
            get 
            {
                CompositeCell cell = GetPersistentCells();
                return cell;
            }
        }
        /// <summary>
        /// Create all internal settings cells.
        /// </summary>
        /// <remarks>
        /// Use this method to break the build order dependency due to CreateHashedName cells requiring 
        /// more cells to be created first.
        /// </remarks>
        public virtual void CreateSettingsCells()
        {
        }

        public bool Connected 
        { 
            get { return connected; } 
        }

        public void DisconnectSettings()
        {
            connected = false;
        }

        public void ConnectSettings(Registration reg)
        {
            connected = true;
        }

        public ISourceSettingsBase GetAcquisitionParameters()
        {
            return GetAcqParameters();
        }

        public ISourceSettingsBase GetTriggerParameters()
        {
            return GetTrigParameters();
        }

        /// <summary>
        /// Locks on this so the version is not read while InternalUpdateSettings is partly done.
        /// </summary>
        public int GetCurrentSettingsVersion()
        {
            lock (this)
            {
                return GetDerivedCurrentSettingsVersion();
            }
        }

        /// <summary>
        /// Used for remote settings. When remoted client side this returns the ISettingsInternal's
        /// CurrentVersion.
        /// </summary>
        /// <returns></returns>
        public int GetNewSettingsVersion()
        {
            lock (this)
            {
                return GetDerivedNewSettingsVersion();
            }
        }

        public int UpdateSettings(bool controllingHW) 
        {
            return InternalUpdateSettings(null, null, controllingHW);
        }

        override public void Dispose() 
        {
            base.Dispose();

            DisposeSettings();
        }

        /// <summary>
        /// Returns the current version when nothing is dirty, -1 when not connected, and otherwise
        /// a new version. The driver cache is written only when the client controls the hardware.
        /// </summary>
        public int InternalUpdateSettings(SettingsChangedCell settingsChanged, SettingsChangedCell acqSetupChanged, bool controllingHW)
        {
            lock (this)
            {
                // If dirty settings are being tracked...
                if (settingsChanged != null)
                {
                    // If nothing to do (no pending settings updates), return the current settings version
                    if (!settingsChanged.Value)
                    {
                        // The lock is re-entrant, so this nested call on the same thread does not
                        // block.
                        return GetCurrentSettingsVersion();
                    }

                    // Else, reset update counter
                    settingsChanged.Value = false;
                }

                // If dirty acq setup settings are being tracked...
                bool calSetupChanged = true;
                if (acqSetupChanged != null)
                {
                    // Capture acqSetupChanged state
                    calSetupChanged = acqSetupChanged.Value;

                    // Reset update counter
                    acqSetupChanged.Value = false;
                }

                // If not connected to any data consumers...
                if (!this.Connected)
                {
                    // Exit without pushing settings to current (internal cache)
                    return -1;
                }

                // Else, if connected to data consumers, but client is not controlling hardware configuration...
                if (this.Connected && !controllingHW)
                {
                    // New settings version will be remoted to consumers, but will not be pushed to current (internal cache)
                    return GetNewSettingsVersion();
                }

                // Else, if connected to data consumers and client is controlling hardware configuration...
                int settingsVersion = GetNewSettingsVersion();

                // Remote new settings version to consumers
                CacheCurrentSettingsToDriver(settingsVersion, calSetupChanged);

                return settingsVersion;
            }
            
        }

        #region HOOKS

        protected abstract CompositeCell GetPersistentCells();

        protected abstract void DisposeSettings();

        protected abstract ISourceSettingsBase GetAcqParameters();

        protected abstract ISourceSettingsBase GetTrigParameters();

        protected abstract void CacheCurrentSettingsToDriver(int nsv, bool acqSetupChanged);

        protected abstract int GetDerivedCurrentSettingsVersion();

        protected abstract int GetDerivedNewSettingsVersion();

        #endregion
    };

    /// <summary>
    /// Make a make the cell its named fire an event, too.
    /// </summary>
    public class SettingsChangedCell : BooleanCell
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="db"></param>
        /// <param name="name"></param>
        /// <param name="initialValue"></param>
        /// <param name="defaultValue"></param>
        public SettingsChangedCell(InstrumentStateDatabase db, string name, bool initialValue, bool defaultValue)
            : base(db, name, initialValue, defaultValue)
        {
        }

        public override void Update()
        {
            // An update always sets this to true. InternalUpdateSettings clears it after reading
            // it, so it acts as a dirty flag.
            Value = true; // need a value that's always true to key off of...
        }
    }
}
