/*
 * Holds global human-interface settings as child cells: the default save action and extension,
 * generated save filenames (enable flag, base name and folder), the default image format, the
 * intensity color gradient, a hide-sensitive-information switch and the color scheme. The
 * constructor builds all children inside one transaction. Update creates the generated-save folder
 * on disk whenever its value changes. The IGlobalHIParameters properties return the cells
 * themselves.
 */
using System.IO;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer
{
	/// <summary>Class of leaf objects corresponding to remotable parameters.</summary>
	public class GlobalHICells : CompositeCell, IGlobalHIParameters
	{
		EnumCell<SaveAction> m_defaultAction;
		StringCell m_defaultExtension;

		BooleanCell m_gsfEnable;
		StringCell m_gsfBase;
		StringCell m_gsfFolder;

		EnumCell<ImageFileFormat> m_defaultFormat;

		EnumCell<IntensityColor> m_icolor;
        BooleanCell m_hideSensitiveInfo;

        EnumCell<ColorSchemeSelection> m_scheme;

		public GlobalHICells(InstrumentStateDatabase db, string name)
			: base(db, name)
		{
			CreateChildren();
		}

        #region Common Methods

        public override void CreateChildren()
		{
            using (ITransaction trans = ISDB.BeginTransaction())
            {
                base.CreateChildren();

                // Most save-related settings here are marked not defaultable and placed in the
                // Program save subset; the intensity color, hide switch and color scheme are set
                // up differently.
                m_defaultAction = new EnumCell<SaveAction>(ISDB, "defaultAction", SaveAction.ExportScreenDump, SaveAction.ExportScreenDump);
                m_defaultAction.Defaultable = false;
                m_defaultAction.SaveSubsetMembership = SaveSubset.Program;
                AddChild(m_defaultAction);

                m_defaultExtension = new StringCell(ISDB, "defaultExt", string.Empty, string.Empty);
                m_defaultExtension.Defaultable = false;
                m_defaultExtension.SaveSubsetMembership = SaveSubset.Program;
                AddChild(m_defaultExtension);

                m_gsfEnable = new BooleanCell(ISDB, "gsfEnable", false, false);
                m_gsfEnable.Defaultable = false;
                m_gsfEnable.SaveSubsetMembership = SaveSubset.Program;
                AddChild(m_gsfEnable);

                m_gsfBase = new StringCell(ISDB, "gsfBase", "SAVED", "SAVED");
                m_gsfBase.Defaultable = false;
                m_gsfBase.SaveSubsetMembership = SaveSubset.Program;
                AddChild(m_gsfBase);

                // The folder starts as the application's files directory, which is passed as both
                // constructor values.
                string defaultFolder = ApplicationInformation.Info.AppFilesDirectory;
                m_gsfFolder = new StringCell(ISDB, "gsfFolder", defaultFolder, defaultFolder);
                // Makes this cell depend on the folder, so Update can check the folder's
                // ValueChanged reason.
                MakeDependentOn(m_gsfFolder);
                m_gsfFolder.Defaultable = false;
                m_gsfFolder.SaveSubsetMembership = SaveSubset.Program;
                AddChild(m_gsfFolder);

                m_defaultFormat = new EnumCell<ImageFileFormat>(ISDB, "defaultFormat", ImageFileFormat.Bmp, ImageFileFormat.Bmp);
                m_defaultFormat.Defaultable = false;
                m_defaultFormat.SaveSubsetMembership = SaveSubset.Program;
                AddChild(m_defaultFormat);

                m_icolor = new EnumCell<IntensityColor>(ISDB, "intensityColor", IntensityColor.Temperature, IntensityColor.Temperature);
                AddChild(m_icolor);

                // Stored under the name hideSecretInfo. Unlike the other settings, it is excluded
                // from saving and is not touchable.
                m_hideSensitiveInfo = new BooleanCell(ISDB, "hideSecretInfo", false, false);
                m_hideSensitiveInfo.Savable = false;
                m_hideSensitiveInfo.Touchable = false;
                AddChild(m_hideSensitiveInfo);

                // Color Scheme setting.
                m_scheme = new EnumCell<ColorSchemeSelection>(ISDB, "colorScheme", 
                    ColorSchemeSelection.Classic, ColorSchemeSelection.Classic);
                // Not defaultable, but unlike the save settings it is not assigned to the Program
                // subset.
                m_scheme.Defaultable = false;
                AddChild(m_scheme);
            }
        }

        public override void Update()
        {
            // Only a change to the folder value causes work here. A missing directory is created,
            // and any exception from Create is swallowed, so base.Update still runs and the folder
            // value is kept.
            if (ISDB.CellChangeReasonIncludes(m_gsfFolder, ChangeReason.ValueChanged))
            {
                DirectoryInfo dir = new DirectoryInfo(m_gsfFolder.Value);
                if (!dir.Exists)
                {
                    try
                    {
                        dir.Create();
                    }
                    catch { }
                }
            }

            base.Update();
        }

        #endregion

        #region IGlobalHIParameters Members

        /// <summary>
        /// Each property returns the underlying cell, so callers read and set values through it
        /// directly.
        /// </summary>
        public IEnumParameter<SaveAction> DefaultSaveAction
        { get { return this.m_defaultAction; } }

        public IStringParameter DefaultSaveFileExtension
        { get{ return this.m_defaultExtension; } }

        public IBooleanParameter GeneratedSaveFilenameEnable
        { get{ return this.m_gsfEnable; } }

        public IStringParameter GeneratedSaveFilenameBase
        { get{ return this.m_gsfBase; } }

        public IStringParameter GeneratedSaveFilenameFolder
        { get{ return this.m_gsfFolder; } }

        public IEnumParameter<ImageFileFormat> DefaultImageFileFormat
        { get{ return this.m_defaultFormat; } }

        public IEnumParameter<IntensityColor> IntensityColorGradient
        { get{ return this.m_icolor; } }

        public IBooleanParameter HideSensitiveInformation
        { get { return m_hideSensitiveInfo; } }

        public IEnumParameter<ColorSchemeSelection> ColorScheme
        { get { return m_scheme; } }

        #endregion
	}
}
