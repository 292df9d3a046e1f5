using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Base class for AudioDemod class. It implements the ISourceSettingsBase.
    /// </summary>
    public class SettingsBase : CompositeCell, ISourceSettingsBase
    {
        public event EventHandler SettingsChanged;
        public event EventHandler InternalSettingsChanged;
        private string m_type;
        private IAcqSource m_parent;
        private bool m_childChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsBase(InstrumentStateDatabase db, string name, string type, IAcqSource parent)
            : base(db, name)
        {
            // Initialize members
            m_parent = parent;
            m_type = type;

            // Initialize cell
            this.SaveSubsetMembership = SaveSubset.RtSpectrumAnalysisSource;
            // Children keep their own save-subset membership instead of taking this cell's.
            this.ChildrenInheritSaveSubsetMembership = false;
            using (db.BeginImplicitTransaction())
            {
                // The cell depends on itself, so its own changes reach its Update.
                this.MakeDependentOn(this);
            }
        }

        /// <summary>
        /// Implementation to ISourceSettingsBase.
        /// </summary>
        public string Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// Implementation to ISourceSettingsBase.
        /// </summary>
        public int UpdateSettings()
        {
            // Reports accumulated child changes at most once per call: the flag is cleared before
            // SettingsChanged fires. The parent's settings version is returned whether or not
            // anything changed.
            if (m_childChanged)
            {
                m_childChanged = false;
                if (SettingsChanged != null)
                    SettingsChanged(this, EventArgs.Empty);
            }
            return m_parent.SettingsVersion;
        }

        /// <summary>
        /// Implementation to ISourceSettingsBase.
        /// </summary>
        public IAcqSource Parent
        {
            get { return m_parent; }
        }

        /// <summary>
        /// Implementation of ISourceSettingsBase interface.
        /// </summary>
        public void AppearChanged()
        {
            // Only marks the settings as changed. SettingsChanged fires on the next UpdateSettings
            // call.
            m_childChanged = true;
        }

        /// <summary>
        /// Implementation to ISourceSettingsBase.
        /// </summary>
        protected virtual void FireInternalSettingsChanged()
        {
            // The changed flag is set only when someone subscribes to InternalSettingsChanged.
            if (InternalSettingsChanged != null)
            {
                AppearChanged();
                InternalSettingsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Implementation to ISourceSettingsBase.
        /// </summary>
        public bool SettingsHaveChanged
        {
            get { return m_childChanged; }
        }

        /// <summary>
        /// Create the internal cell dependencies.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Each handler is called right after subscribing so subclasses pick up the current
            // digitizer values. Overrides must therefore accept a null sender.
            Parent.AcqControl.BandwidthChanged += OnDigitizerBandwidthChanged;
            OnDigitizerBandwidthChanged(null, EventArgs.Empty);
            Parent.AcqControl.MaxBandwidthChanged += OnDigitizerMaxBandwidthChanged;
            OnDigitizerMaxBandwidthChanged(null, EventArgs.Empty);
            Parent.AcqControl.MaxSamplingFrequencyChanged += OnDigitizerMaxSamplingFrequencyChanged;
            OnDigitizerMaxSamplingFrequencyChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Implementation for every cell to update its settings.
        /// </summary>
        public override void Update()
        {
            // Child changes are recorded here and then reported by UpdateSettings.
            if (ISDB.CellChangeReasonIncludes(this, ChangeReason.Child))
            {
                m_childChanged = true;
            }

            base.Update();
        }

        /// <summary>
        /// Implementation to IDispose.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Removes the three handlers added in CreateDependencies, so the acquisition control
            // no longer holds this object.
            if (Parent != null)
            {
                Parent.AcqControl.BandwidthChanged -= OnDigitizerBandwidthChanged;
                Parent.AcqControl.MaxBandwidthChanged -= OnDigitizerMaxBandwidthChanged;
                Parent.AcqControl.MaxSamplingFrequencyChanged -= OnDigitizerMaxSamplingFrequencyChanged;
            }
        }

        /// <summary>
        /// Update the internal parameter for the base class(es).
        /// </summary>
        /// <param name="_this">This cell.</param>
        protected void UpdateInternalParameter(Cell _this)
        {
             // Fires only when the given cell changed for a Settings reason.
             if (ISDB.CellChangeReasonIncludes(_this, ChangeReason.Settings))
            {
                FireInternalSettingsChanged();
            }
        }

        /// <summary>
        /// Every class that inherits from SettingsBase can override this member
        /// to handle this event.
        /// </summary>
        protected virtual void OnDigitizerBandwidthChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Every class that inherits from SettingsBase can override this member
        /// to handle this event.
        /// </summary>
        protected virtual void OnDigitizerMaxBandwidthChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Every class that inherits from SettingsBase can override this member
        /// to handle this event.
        /// </summary>
        protected virtual void OnDigitizerMaxSamplingFrequencyChanged(object sender, EventArgs e)
        {
        }
    }
}
