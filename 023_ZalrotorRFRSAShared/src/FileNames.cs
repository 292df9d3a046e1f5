using System;
using System.IO;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Static class provides the ability to generate file names for use in File dialog boxes.
    /// </summary>
    public class FileNames
    {
        #region Save/load static methods

        /// <summary>
        /// This method will form a file name from the global HI parameters.
        /// </summary>
        /// <returns>A fully qualified path and file name.</returns>
        public static string GenerateSaveFilename()
        {
            // Uses the stored base name, folder and default action, plus a timestamp postfix.
            return InternalGenerateSaveFilename(null, null, true, null, null);
        }

        /// <summary>
        /// This method will form a file name from the global HI parameters.
        /// </summary>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <returns>A fully qualified path and file name.</returns>
        public static string GenerateSaveFilename(Identifier idChain)
        {
            return InternalGenerateSaveFilename(idChain, null, true, null, null);
        }

        /// <summary>
        /// This method will form a file name from the global HI parameters.
        /// </summary>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <param name="measurementId">Measurement Id.</param>
        /// <returns>A fully qualified path and file name.</returns>
        public static string GenerateSaveFilename(Identifier idChain, string measurementId)
        {
            return InternalGenerateSaveFilename(idChain, measurementId, true, null, null);
        }

        /// <summary>
        /// This method will form a file name from the global HI parameters.
        /// </summary>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <param name="fileName">The filename parameter to use.</param>
        /// <param name="extension">The extension to use (overrides what HI params have).</param>
        /// <returns>A fully qualified path and file name.</returns>
        public static string GenerateSaveFilename(Identifier idChain, string measurementId, string fileName, string extension)
        {
            // An explicit name is given without a postfix, so the name is used as is apart from
            // the extension.
            return InternalGenerateSaveFilename(idChain, measurementId, false, fileName, extension);
        }

        /// <summary>
        /// This method will form a file name from the global HI parameters.
        /// </summary>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <param name="fileName">The filename parameter to use.</param>
        /// <param name="extension">The extension to use (overrides what HI params have).</param>
        /// <param name="addPostfix">Indicates whether or not to add time and date postfix to 
        /// the filename.</param>
        /// <returns>A fully qualified path and file name.</returns>
        public static string GenerateSaveFilename(Identifier idChain, string measurementId, string fileName,
            string extension, bool addPostfix)
        {
            return InternalGenerateSaveFilename(idChain, measurementId, addPostfix, fileName, extension);
        }

        /// <summary>
        /// Causes the giving filename to be saved for future save actions.
        /// Note: This function will change the base name to be used, and 
        /// the folder to be used.  It will also set the Default save action, 
        /// image format (if supported), and default extension to use for the
        /// next save.  If you don't want the save action parameter changed,
        /// then you can set <paramref name="saveAction"/> to false.
        /// </summary>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <param name="filename">File name user has chosen</param>
        /// <param name="saveWhat">SaveSubset enum containing the mode (setup or data)</param>
        /// <param name="export">true if saving export, false otherwise</param>
        /// <param name="saveAction">True if we should change the parameters across runs.
        /// This should be set to true normally.</param>
        public static void SaveFilename(Identifier idChain, string filename, SaveSubset saveWhat, bool export, bool saveAction)
        {
            // With no system there are no HI parameters to update, so the call does nothing.
            if (null == RSASystem.System)
            {
                return;
            }
            if (null == idChain || Identifier.Empty == idChain)
            {
                idChain = RSASystem.System.Analyses.ActiveAnalysis;
            }
            IGlobalHIParameters globalParameters = GetGlobalHIParameters();

            FileInfo info = new FileInfo(filename);
            // From here on, filename holds only the name part; the folder has already been taken
            // from info.
            filename = info.Name;
            // The folder is remembered only if it exists, so a mistyped path keeps the previous
            // folder.
            if (info.Directory.Exists)
            {
                globalParameters.GeneratedSaveFilenameFolder.Value =
                    info.DirectoryName;
            }
            if (saveAction)
            {
                SaveAction? action = ConvertSaveSubsetToSaveAction(saveWhat, export);
                if (action.HasValue)
                {
                    string fname = System.IO.Path.GetFileNameWithoutExtension(filename); // a4-0003.bmp returns "a4-0003"
                    // strip backward number
                    int ind = fname.LastIndexOf('-');
                    if (ind > 0)
                    {
                        fname = fname.Substring(0, ind);
                    }
                    globalParameters.GeneratedSaveFilenameBase.Value = fname;
                    globalParameters.DefaultSaveAction.Value = action.Value;

                    string ext = System.IO.Path.GetExtension(filename);
                    // GetExtension returns "" or ".x"; a length above 1 means there is at least
                    // one character after the dot.
                    if (ext.Length > 1)
                    {
                        globalParameters.DefaultSaveFileExtension.Value =
                            System.IO.Path.GetExtension(filename).Substring(1);
                    }
                    else
                    {
                        globalParameters.DefaultSaveFileExtension.Value = string.Empty;
                    }

                    // Determine format from filename
                    ImageFileFormat format;
                    // The image format is stored only for screen dumps whose extension is png, jpg
                    // or bmp.
                    if (action == SaveAction.ExportScreenDump && FileExtensions.DetermineImageFormat(filename, out format))
                    {
                        globalParameters.DefaultImageFileFormat.Value = format;
                    }
                }
            }
        }

        private static SaveAction? ConvertSaveSubsetToSaveAction(SaveSubset saveWhat, bool export)
        {
            // Flags are tested in a fixed order, so when several bits are set the first match
            // decides. Acquisition data outranks setup, screen, trace, results and setup export.
            if ((saveWhat & SaveSubset.AcquisitionDataAndSetup) != 0)
            {
                if (export)
                {
                    return SaveAction.SaveAcquisitionDataExport;
                }
                else
                {
                    return SaveAction.SaveAcquisitionData;
                }
            }
            if ((saveWhat & SaveSubset.SavedSetup) != 0 ||
                (saveWhat & SaveSubset.SavedSetupActiveWindow) != 0)
            {
                return SaveAction.SaveSetup;
            }
            if ((saveWhat & SaveSubset.Screen) != 0)
            {
                return SaveAction.ExportScreenDump;
            }
            if ((saveWhat & SaveSubset.SelectedTrace) != 0)
            {
                return SaveAction.SaveTrace;
            }
            if ((saveWhat & SaveSubset.SelectedResults) != 0)
            {
                return SaveAction.ExportResults;
            }
            if ((saveWhat & SaveSubset.SelectedSetup) != 0)
            {
                return SaveAction.ExportSetup;
            }

            // Null means no known subset bit is set; SaveFilename then leaves the base name,
            // action and extension unchanged.
            return null;
        }

        /// <summary>
        /// Gets or sets the DefaultSaveAction.
        /// </summary>
        /// <value>The DefaultSaveAction.</value>
        public static SaveAction DefaultSaveAction
        {
            get
            {
                IGlobalHIParameters globalParameters = GetGlobalHIParameters();
                if (null != globalParameters)
                {
                    return globalParameters.DefaultSaveAction.Value;
                }
                // With no system, the getters return fixed defaults and the setters do nothing.
                return SaveAction.SaveSetup;
            }
            set
            {
                IGlobalHIParameters globalParameters = GetGlobalHIParameters();
                if (null != globalParameters)
                {
                    globalParameters.DefaultSaveAction.Value = value;
                }
            }
        }

        /// <summary>
        /// Returns of the DefaultSaveFileExtension.  
        /// In normal use, the saved name will be returned, so this return
        /// value is not significant.
        /// </summary>
        /// <value>The DefaultSaveFileExtension.</value>
        public static string DefaultSaveExtension
        {
            get
            {
                IGlobalHIParameters globalParameters = GetGlobalHIParameters();
                if (null != globalParameters)
                {
                    return globalParameters.DefaultSaveFileExtension.Value;
                }
                // This fallback keeps its leading dot, unlike the stored extensions, which are
                // saved without one.
                return ".setup";
            }
        }

        /// <summary>
        /// Gets or sets the DefaultImageFormat.
        /// </summary>
        /// <value>The DefaultImageFormat.</value>
        public static ImageFileFormat DefaultImageFormat
        {
            get
            {
                IGlobalHIParameters globalParameters = GetGlobalHIParameters();
                if (null != globalParameters)
                {
                    return globalParameters.DefaultImageFileFormat.Value;
                }
                return ImageFileFormat.Png;
            }
            set
            {
                IGlobalHIParameters globalParameters = GetGlobalHIParameters();
                if (null != globalParameters)
                {
                    globalParameters.DefaultImageFileFormat.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the GeneratedSaveFilenameEnable.
        /// </summary>
        /// <value>The GeneratedSaveFilenameEnable.</value>
        public static bool GeneratedSaveFilenameEnable
        {
            get
            {
                IGlobalHIParameters globalParameters = GetGlobalHIParameters();
                return (null != globalParameters) ? globalParameters.GeneratedSaveFilenameEnable.Value : false;
            }
            set
            {
                IGlobalHIParameters globalParameters = GetGlobalHIParameters();
                if (null != globalParameters)
                {
                    globalParameters.GeneratedSaveFilenameEnable.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the GeneratedSaveFilenameFolder.
        /// </summary>
        /// <value>The GeneratedSaveFilenameFolder.</value>
        public static string GeneratedSaveFilenameFolder
        {
            get
            {
                IGlobalHIParameters globalParameters = GetGlobalHIParameters();
                if (null != globalParameters)
                {
                    return globalParameters.GeneratedSaveFilenameFolder.Value;
                }
                return string.Empty;
            }
            set
            {
                IGlobalHIParameters globalParameters = GetGlobalHIParameters();
                if (null != globalParameters)
                {
                    globalParameters.GeneratedSaveFilenameFolder.Value = value;
                }
            }
        }

        /// <summary>
        /// This method will form a file name from the global HI parameters.
        /// </summary>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <param name="measurementId">Measurement Id</param>
        /// <param name="addPostfix">Indicates whether or not to add time and date postfix to 
        /// the filename.</param>
        /// <param name="fileName">The filename parameter to use.</param>
        /// <param name="extension">The extension to use (overrides what HI params have).</param>
        /// <returns>A fully qualified path and file name.</returns>
        private static string InternalGenerateSaveFilename(Identifier idChain,
            string measurementId, bool addPostfix, string fileName, string extension)
        {
            if (null == RSASystem.System)
            {
                return string.Empty;
            }
            // Every later HI access assumes the system implements ILancerSystem; otherwise
            // lancerSystem is null and the code throws.
            ILancerSystem lancerSystem = RSASystem.System as ILancerSystem;

            IGlobalHIParameters globalParameters = GetGlobalHIParameters();
            string baseName;
            string directory;
            if (fileName != null && fileName != string.Empty)
            {
                baseName = System.IO.Path.GetFileNameWithoutExtension(fileName);
                // A rooted path makes an absolute URI; a relative name is placed under the stored
                // save folder.
                System.Uri filePath = new Uri(fileName, UriKind.RelativeOrAbsolute);
                if (filePath.IsAbsoluteUri)
                {
                    FileInfo info = new FileInfo(fileName);
                    directory = info.DirectoryName;
                }
                else
                {
                    // GetDirectory drops a leading separator so Path.Combine keeps the stored
                    // folder. A rooted second argument would replace it.
                    string relativeDir = GetDirectory(fileName);
                    directory = System.IO.Path.Combine(globalParameters.GeneratedSaveFilenameFolder.Value, relativeDir);
                }
            }
            else
            {
                baseName = globalParameters.GeneratedSaveFilenameBase.Value;
                directory = globalParameters.GeneratedSaveFilenameFolder.Value;
            }
            if (null == idChain || Identifier.Empty == idChain)
            {
                idChain = lancerSystem.Analyses.ActiveAnalysis;
            }
            // A measurement id is looked up only when the caller passes null; an empty string is
            // used as given.
            if (measurementId == null)
            {
                IAnalysisChainParameter analysisChain = lancerSystem.AnalysisChains.GetAnalysisChain(idChain);
                if (analysisChain != null)
                {
                    measurementId = MeasurementViewParser.MeasurementIdentifier(analysisChain.PrimaryMeasurementView);
                }
            }
            string ext;
            if (extension != null && extension != string.Empty)
            {
                ext = extension;
            }
            else
            {
                // The last extension the user chose is passed as the suggestion, so it is kept
                // when the source still lists it.
                string primarySourceExt = globalParameters.DefaultSaveFileExtension.Value;
                ext = FileExtensions.ConvertActionToExtension(RSASystem.System, idChain,
                    globalParameters.DefaultSaveAction.Value,
                    globalParameters.DefaultImageFileFormat.Value, measurementId, primarySourceExt);
            }
            string postfix = string.Empty;
            if (addPostfix)
            {
                // The postfix has millisecond resolution, e.g. "-2024.01.02.03.04.05.678". Only
                // saves within the same millisecond collide.
                postfix = DateTime.Now.ToString("-yyyy.MM.dd.HH.mm.ss.fff");
            }

            // A null ext produces a name ending in ".".
            string filename = System.IO.Path.Combine(directory, baseName + postfix + "." + ext);
            return filename;
        }

        private static IGlobalHIParameters GetGlobalHIParameters()
        {
            if (null == RSASystem.System)
            {
                return null;
            }

            // Returns null when the system is not an ILancerSystem? No: a failed cast makes
            // lancerSystem null, and the next line throws.
            ILancerSystem lancerSystem = RSASystem.System as ILancerSystem;
            return lancerSystem.GlobalHIParameters;
        }

        /// <summary>
        /// Return the directory portion of the filename.
        /// </summary>
        /// <param name="filename">Filename or partial path</param>
        private static string GetDirectory(string filename)
        {
            // Chomp filename
            string directory = System.IO.Path.GetDirectoryName(filename);

            // Chomp the "\" at the beginning
            if (directory.Length > 0 && directory[0] == System.IO.Path.DirectorySeparatorChar)
            {
                // "\sub\x.dat" gives "\sub", which becomes "sub", so the result is relative to the
                // save folder.
                directory = directory.Substring(1);
            }
            return directory;
        }
        #endregion
    }
}
