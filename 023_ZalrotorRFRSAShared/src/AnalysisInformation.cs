/*
 * Serializable data holders describing analysis types and measurement views, read through
 * interfaces. AnalysisInformation holds a type, a display name, an icon, compatible and default
 * source types, and diagnostics and default flags. AnalysisMeasurementsInformation adds an array
 * of measurement view descriptions. MeasurementViewInformation describes one view by measurement
 * identifier, view number, name, icon, category and default flag. The copy constructors and
 * SetInfo store the references the source returns rather than cloning them, so arrays and icons
 * end up shared with the source. The public setters let a caller fill in sources, diagnostics and
 * defaults step by step after construction.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    [Serializable]
    public class AnalysisInformation : IAnalysisInformation
    {
        public AnalysisInformation()
        {
        }

        /// <summary>
        /// Sets only type, name and icon; the source arrays stay null and both flags stay false
        /// until the setters below are called.
        /// </summary>
        public AnalysisInformation(string type, string name, System.Drawing.Icon icon)
        {
            this.SetInfo(type, name, icon);
        }

        /// <summary>
        /// Copies all seven values through SetInfo; a null info throws NullReferenceException on
        /// the first property read.
        /// </summary>
        public AnalysisInformation(IAnalysisInformation info)
        {
            this.SetInfo(info);
        }

        #region public properties
        public System.Drawing.Icon DisplayIcon
        {
            get { return _icon; }
        }

        public string[] CompatibleSourceTypes
        {
            get { return _sources; }
            // Goes through SetCompatibleSources, so both routes write the same field.
            set { this.SetCompatibleSources(value); }
        }

        public string DisplayName
        {
            get { return _name; }
        }

        public string AnalysisType
        {
            get { return _type; }
        }

        /// <summary>
        /// Has no setter; only SetDiagnostics or copying from another instance with SetInfo can
        /// make it true.
        /// </summary>
        public bool Diagnostics
        {
            get { return _diags; }
        }

        /// <summary>
        /// Setting this alone leaves DefaultSourceTypes unchanged, whereas SetDefault writes both
        /// at once.
        /// </summary>
        public bool Default
        {
            get { return _def; }
            set { _def = value; }
        }

        public string[] DefaultSourceTypes
        {
            get { return _defSrc; }
            set { _defSrc = value; }
        }
        #endregion

        /// <summary>
        /// Overwrites only these three fields; sources, flags and default sources keep their
        /// earlier values.
        /// </summary>
        public void SetInfo(string type, string name, System.Drawing.Icon icon)
        {
            this._type = type;
            this._name = name;
            this._icon = icon;
        }

        /// <summary>
        /// Takes the array references as returned, so later changes to the source's arrays are seen
        /// through this instance too.
        /// </summary>
        public void SetInfo(IAnalysisInformation info)
        {
            this._type = info.AnalysisType;
            this._name = info.DisplayName;
            this._icon = info.DisplayIcon;
            this._sources = info.CompatibleSourceTypes;
            this._diags = info.Diagnostics;
            this._def = info.Default;
            this._defSrc = info.DefaultSourceTypes;
        }

        public void SetCompatibleSources(string[] srces)
        {
            this._sources = srces;
        }

        public void SetDiagnostics()
        {
            _diags = true;
        }

        /// <summary>
        /// Marks the analysis as default and records the source types it is default for in one
        /// step.
        /// </summary>
        public void SetDefault(string[] defaultSourceTypes)
        {
            _def = true;
            _defSrc = defaultSourceTypes;
        }

        private System.Drawing.Icon _icon;
        private string[] _sources;
        private bool _diags;
        private bool _def;
        private string[] _defSrc;

        /// <summary>
        /// Type and name start as empty strings, while the icon and both arrays start null.
        /// </summary>
        private string _type = string.Empty;
        private string _name = string.Empty;
    }

    [Serializable]
    public class AnalysisMeasurementsInformation : AnalysisInformation, IAnalysisMeasurementsInformation
    {
        public AnalysisMeasurementsInformation()
        {
        }

        public AnalysisMeasurementsInformation(string type, string name, System.Drawing.Icon icon,
            IMeasurementViewInformation[] measurements)
            : base(type, name, icon)
        {
            _measurements = measurements;
        }

        /// <summary>
        /// Copies the base values and the view array reference from the source.
        /// </summary>
        public AnalysisMeasurementsInformation(IAnalysisMeasurementsInformation info)
            : base(info)
        {
            _measurements = info.MeasurementViews;
        }

        /// <summary>
        /// Chosen by overload resolution when the argument's static type is only
        /// IAnalysisInformation, so MeasurementViews stays null until SetMeasurementViews is
        /// called.
        /// </summary>
        public AnalysisMeasurementsInformation(IAnalysisInformation info)
        {
            this.SetInfo(info);
        }

        public void SetMeasurementViews(IMeasurementViewInformation[] infos)
        {
            _measurements = infos;
        }

        #region IAnalysisMeasurementInformation interface
        public IMeasurementViewInformation[] MeasurementViews
        {
            get { return _measurements; }
        }
        #endregion

        #region members
        private IMeasurementViewInformation[] _measurements;
        #endregion
    }
	
    /// <summary>
    /// Class for dealing with measurement view information.
    /// </summary>
    [Serializable]
    public class MeasurementViewInformation : Zalrotor.RF.RSA.Shared.IMeasurementViewInformation
    {
        #region constructors
        /// <summary>
        /// Default flag is false.
        /// </summary>
        public MeasurementViewInformation(string measurementIdentifier, int viewIdentifier, string displayName, System.Drawing.Icon icon, string category)
        {
            this.SetInfo(measurementIdentifier, viewIdentifier, displayName, icon, category, false);
        }

        public MeasurementViewInformation(string measurementIdentifier, int viewIdentifier, string displayName, System.Drawing.Icon icon, string category, bool def)
        {
            this.SetInfo(measurementIdentifier, viewIdentifier, displayName, icon, category, def);
        }

        public MeasurementViewInformation(string measurementIdentifier, int viewIdentifier, string displayName, System.Drawing.Icon icon, bool unused)
        {
            this.SetInfo(measurementIdentifier, viewIdentifier, displayName, icon, category, false);
        }

        /// <summary>
        /// Category is an empty string and the default flag is false.
        /// </summary>
        public MeasurementViewInformation(string measurementIdentifier, int viewIdentifier, string displayName, System.Drawing.Icon icon)
        {
            this.SetInfo(measurementIdentifier, viewIdentifier, displayName, icon, string.Empty, false);
        }

        public MeasurementViewInformation(IMeasurementViewInformation info)
        {
            this.SetInfo(info.MeasurementIdentifier, info.ViewIdentifier, info.DisplayName, info.DisplayIcon, info.Category, info.Default);
        }
        #endregion

        #region IMeasurementViewInformation interface
        /// <summary>
        /// The measurement view category.
        /// </summary>
        public string Category { get { return category; } }

        /// <summary>
        /// The measurement identifier.
        /// </summary>
        public string MeasurementIdentifier { get { return id; } }

        /// <summary>
        /// A variable used by views to identify their individual measurement type.
        /// </summary>
        public int ViewIdentifier { get { return viewId; } }

        /// <summary>
        /// The human friendly description of the measurement view
        /// </summary>
        public string DisplayName { get { return name; } }

        /// <summary>
        /// The icon representing the measurement view visually.
        /// </summary>
        public System.Drawing.Icon DisplayIcon { get { return icon; } }

        /// <summary>
        /// returns true if the production should have default views.
        /// </summary>
        public bool Default { get { return def; } }
        #endregion

        #region methods
        /// <summary>
        /// Every constructor funnels through here; values are stored as given, with no check for
        /// null.
        /// </summary>
        private void SetInfo(string measId, int viewId, string name, System.Drawing.Icon icon, string category,
            bool def)
        {
            this.id = measId;
            this.viewId = viewId;
            this.name = name;
            this.icon = icon;
            this.category = category;
            this.def = def;
        }
        #endregion

        #region local members
        private string id;
        private int viewId;
        private string name;
        private System.Drawing.Icon icon;
        private string category;
        private bool def;
        #endregion
    }
}
