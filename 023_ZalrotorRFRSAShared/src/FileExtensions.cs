using System.IO;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Static class provides the ability to determine filter and extensions for use in File dialog boxes.
    /// </summary>
    public class FileExtensions
    {
        #region EXT constants

        private static string Setup
        {
            get { return "Setup"; }
        }

        private static string SetupExport
        {
            get { return "txt"; }
        }

        private static string Results
        {
            get { return "csv"; }
        }

        private static string ScreenPNG
        {
            get { return "png"; }
        }

        private static string ScreenJPG
        {
            get { return "jpg"; }
        }

        private static string ScreenBMP
        {
            get { return "bmp"; }
        }

        private static string TraceDescription
        {
            get { return "Selected trace"; }
        }
        #endregion

        /// <summary>
        /// Returns the save filter description based on the given action (save string).
        /// </summary>
        /// <param name="system">current IRSASystem</param>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <param name="action">SaveAction to convert</param>
        /// <param name="fileExtension">File extension.</param>
        public static string GetFilterDescription(IRSASystem system, Identifier idChain, SaveAction action, string fileExtension)
        {
            // Only the two acquisition-data actions and SaveTrace have a description; every other
            // action falls through and returns null.
            if (action == SaveAction.SaveAcquisitionData ||             // get source description
                action == SaveAction.SaveAcquisitionDataExport)
            {
                string[] saveDesc;
                string[] exportDesc;
                string[] recallDesc;
                string[] saveExt;
                string[] exportExt;
                string[] recallExt;

                // A null source info, when the primary source cannot save data, also ends in a
                // null description.
                IAcquisitionSourceInformation sinfo = GetPrimarySourceInfo(system, idChain);
                if (sinfo != null)
                {
                    GetSourceFileDescription(sinfo, out saveDesc, out exportDesc, out recallDesc);
                    GetSourceFileExtension(sinfo, out saveExt, out exportExt, out recallExt);
                    if(action == SaveAction.SaveAcquisitionData)
                    {                        
                        // Both the extension and description arrays must be present; either one
                        // missing gives null.
                        if (saveExt != null)
                        {
                            if (saveDesc != null)
                            {
                                // Descriptions and extensions are parallel arrays split from '|'
                                // lists, so index i of one pairs with index i of the other. The
                                // extension list must be at least as long as the description list,
                                // or saveExt[i] throws.
                                for (int i = 0; i < saveDesc.Length; ++i)
                                {
                                    // Case-insensitive compare, so "CSV" and "csv" select the same
                                    // description.
                                    if (saveExt[i].ToUpper() == fileExtension.ToUpper())
                                    {
                                        return saveDesc[i];
                                    }
                                }
                            }
                        }
                    }
                    else // export
                    {
                        if (exportExt != null)
                        {
                            if (exportDesc != null)
                            {
                                // Same pairing rule as the save branch, applied to the export
                                // lists.
                                for (int i = 0; i < exportDesc.Length; ++i)
                                {
                                    if (exportExt[i].ToUpper() == fileExtension.ToUpper())
                                    {
                                        return exportDesc[i];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (action == SaveAction.SaveTrace)
            {
                // The trace description is fixed and does not depend on the active source.
                return TraceDescription;
            }
            return null;
        }

        /// <summary>
        /// Determines if the given filter name is a valid save as file type.
        /// </summary>
        public static bool ConvertFilterToAction(IRSASystem system, Identifier idChain, string filterName, ref SaveAction action)
        {
            string[] saveDesc;
            string[] exportDesc;
            string[] recallDesc;
            // Check acquisition source filter names match save as file type
            IAcquisitionSourceInformation sinfo = GetPrimarySourceInfo(system, idChain);
            // The source descriptions are checked before the fixed trace name. So if a source ever
            // names a filter "Selected trace", that source's save or export action wins.
            if (sinfo != null)
            {
                GetSourceFileDescription(sinfo, out saveDesc, out exportDesc, out recallDesc);

                // Save descriptions come before export descriptions, so a description listed in
                // both maps to SaveAcquisitionData.
                if (saveDesc != null)
                {
                    foreach (string saveDescIter in saveDesc)
                    {
                        if (saveDescIter.ToUpper() == filterName.ToUpper())
                        {
                            // The caller's action is changed only on a match; on a false return it
                            // keeps whatever value it had.
                            action = SaveAction.SaveAcquisitionData;
                            return true;
                        }
                    }
                }
                if (exportDesc != null)
                {
                    foreach (string exportDescIter in exportDesc)
                    {
                        if (exportDescIter.ToUpper() == filterName.ToUpper())
                        {
                            action = SaveAction.SaveAcquisitionDataExport;
                            return true;
                        }
                    }
                }
            }

            // Hard coded filter name checks are next
            if (filterName.ToUpper() == TraceDescription.ToUpper())
            {
                action = SaveAction.SaveTrace;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the type of file given in the filename.
        /// </summary>
        /// <returns>Return 'false' if filename has no extension</returns>
        public static bool ConvertExtensionToAction(IRSASystem system, Identifier idChain, string filename, bool recall, out SaveAction action)
        {
            // SaveSetup is only a placeholder for the out parameter; it is meaningful only when
            // the method returns true.
            action = SaveAction.SaveSetup;
            if (null == filename || 0 == filename.Length)
            {
                return false;
            }

            // FileInfo throws on characters that are not valid in a path, so filenames here must
            // already be valid paths.
            FileInfo info = new FileInfo(filename);
            if (0 == info.Extension.Length)
            {
                return false;
            }
            // Extension includes the leading dot, e.g. "scan.CSV" gives ".CSV", which becomes
            // "CSV" for comparison.
            string ext = info.Extension.Substring(1).ToUpper();

            // Check acquisiton source extensions match
            string[] saveExt;
            string[] exportExt;
            string[] recallExt;
            // The arrays stay null when the chain or its first source is missing; each null list
            // is skipped below.
            GetPrimarySourceExtension(system, idChain, out saveExt, out exportExt, out recallExt);

            // Order matters. Source save extensions, then recall, then export, then trace, then
            // the fixed defaults. A source extension such as "csv" shadows the default results
            // file.
            if (saveExt != null && !recall)
            {
                foreach (string saveExtIter in saveExt)
                {
                    if (saveExtIter.ToUpper() == ext)
                    {
                        action = SaveAction.SaveAcquisitionData;
                        return true;
                    }
                }
            }
            if (recallExt != null)
            {
                // During recall only recall extensions count as acquisition data, and save and
                // export lists are ignored. Outside recall the recall list is ignored.
                if (recall)
                {
                    foreach (string recallExtIter in recallExt)
                    {
                        if (recallExtIter.ToUpper() == ext)
                        {
                            action = SaveAction.SaveAcquisitionData;
                            return true;
                        }
                    }
                }
            }
            if (exportExt != null && !recall)
            {
                foreach (string exportExtIter in exportExt)
                {
                    if (exportExtIter.ToUpper() == ext)
                    {
                        action = SaveAction.SaveAcquisitionDataExport;
                        return true;
                    }
                }
            }

            // Trace files
            if (ext == (recall ? GetRecallTraceExtension(system, idChain) : GetSaveTraceExtension(system, idChain)).ToUpper())
            {
                action = SaveAction.SaveTrace;
                return true;
            }

            // Default setup file
            if (ext == Setup.ToUpper())
            {
                action = SaveAction.SaveSetup;
                return true;
            }

            // Default result file
            if (ext == Results.ToUpper())
            {
                action = SaveAction.ExportResults;
                return true;
            }

            // Default screen dump file
            if (ext == ScreenPNG.ToUpper())
            {
                action = SaveAction.ExportScreenDump;
                return true;
            }

            if (ext == ScreenJPG.ToUpper())
            {
                action = SaveAction.ExportScreenDump;
                return true;
            }

            if (ext == ScreenBMP.ToUpper())
            {
                action = SaveAction.ExportScreenDump;
                return true;
            }

            // Default export setup file
            if (ext == SetupExport.ToUpper())
            {
                action = SaveAction.ExportSetup;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Return the ImageFormat from the filename extension.
        /// </summary>
        /// <param name="filename">Image filename</param>
        /// <param name="format">The image format (out)</param>
        /// <returns>False means "filename" didn't resolve to any of the the known formats</returns>
        public static bool DetermineImageFormat(string filename, out ImageFileFormat format)
        {
            // A name with no extension leaves ext empty, so it matches no known format.
            FileInfo info = new FileInfo(filename);
            string ext = info.Extension.ToUpper();
            ext = ext.Length > 0 ? ext.Substring(1) : ext;
            // Bmp is assigned before any match only because an out parameter must be set; a false
            // return means it carries no meaning.
            format = ImageFileFormat.Bmp;
            bool found = false;
            if (ext == ScreenPNG.ToUpper())
            {
                format = ImageFileFormat.Png;
                found = true;
            }
            if (ext == ScreenJPG.ToUpper())
            {
                format = ImageFileFormat.Jpg;
                found = true;
            }
            if (ext == ScreenBMP.ToUpper())
            {
                format = ImageFileFormat.Bmp;
                found = true;
            }
            return found;
        }

        /// <summary>
        /// Returns a file extension for the next file to be ""Save as"" based on the last action.
        /// </summary>
        /// <param name="system">current IRSASystem</param>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <param name="action">File action instance, e.g  Save, SaveActionExportAscii etc.</param>
        /// <param name="format">Image format to save as UF=B - 
        /// 0:BMP, 1:PNG, 2:JPG, 3:GIF, 4:TIF, 5:WMF, 6:EMF, 7:EPS, 8:PDF</param>
        public static string ConvertActionToExtension(IRSASystem system, Identifier idChain, SaveAction action, ImageFileFormat format)
        {
            // Passes null for both measurement id and suggested extension, so acquisition data
            // gets the source's first listed extension.
            return ConvertActionToExtension(system, idChain, action, format, null, null);
        }

        /// <summary>
        /// Returns a file extension for the next file to be ""Save as"" based on the last action.
        /// </summary>
        /// <param name="system">current IRSASystem</param>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <param name="action">File action instance, e.g  Save, SaveActionExportAscii etc.</param>
        /// <param name="format">Image format to save as UF=B - 
        /// 0:BMP, 1:PNG, 2:JPG, 3:GIF, 4:TIF, 5:WMF, 6:EMF, 7:EPS, 8:PDF</param>
        /// <param name="measurementId">Measurement Id</param>
        public static string ConvertActionToExtension(IRSASystem system, Identifier idChain, SaveAction action, ImageFileFormat format, string measurementId)
        {
            return ConvertActionToExtension(system, idChain, action, format, measurementId, null);
        }

        /// <summary>
        /// Returns a file extension for the next file to be ""Save as"" based on the last action.
        /// The string passed in "suggestedExtension" will be selected if it is associated with the
        /// acquisition source as either a save or export extension. The first element of these arrays
        /// will be the preferred file extension for the selected acquisition source as supplied from
        /// the acquisition data definition.
        /// </summary>
        /// <param name="system">Current IRSASystem</param>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <param name="action">File action instance, e.g  Save, SaveActionExportAscii etc.</param>
        /// <param name="format">Image format to save as UF=B - 
        /// 0:BMP, 1:PNG, 2:JPG, 3:GIF, 4:TIF, 5:WMF, 6:EMF, 7:EPS, 8:PDF</param>        
        /// <param name="measurementId">Measurement Id</param>
        /// <param name="suggestedExtension">File extension suggested to be used</param>
        public static string ConvertActionToExtension(IRSASystem system,
            Identifier idChain, 
            SaveAction action, 
            ImageFileFormat format, 
            string measurementId,
            string suggestedExtension
            )
        {

            // Stays null when the action has no mapping or the source lists no extensions. Callers
            // building a file name would then get a trailing dot.
            string extension = null;

            // Return the file extension for the given action
            string[] arrayOfSaveExts;
            string[] arrayOfExportExts;
            string[] arrayOfRecallExts;
            switch (action)
            {
                case SaveAction.SaveAcquisitionData:
                    {
                        GetPrimarySourceExtension (system, idChain,
                            out arrayOfSaveExts,
                            out arrayOfExportExts,
                            out arrayOfRecallExts);
                         
                        // An empty array is rejected, so index 0 below always exists.
                        if (arrayOfSaveExts != null && arrayOfSaveExts.Length > 0)
                        {
                            if (null != suggestedExtension)
                            {
                                foreach (string ext in arrayOfSaveExts)
                                {
                                    if (ext.ToUpper() == suggestedExtension.ToUpper())
                                    {
                                        // The suggested string is returned with the caller's
                                        // casing, not the casing from the source list.
                                        extension = suggestedExtension;
                                        break;
                                    }
                                }
                            }
                            if (null == extension)
                            {
                                // The first entry in a source's list is its preferred extension.
                                extension = arrayOfSaveExts[0];
                            }
                        }
                        break;
                    }
                case SaveAction.SaveAcquisitionDataExport:
                    {                        
                        GetPrimarySourceExtension(system, idChain,
                            out arrayOfSaveExts,
                            out arrayOfExportExts,
                            out arrayOfRecallExts);
                        if (arrayOfExportExts != null && arrayOfExportExts.Length > 0)
                        {
                            if (null != suggestedExtension)
                            {
                                foreach (string ext in arrayOfExportExts)
                                {
                                    if (ext.ToUpper() == suggestedExtension.ToUpper())
                                    {
                                        extension = suggestedExtension;
                                        break;
                                    }
                                }
                            }
                            if (null == extension)
                            {
                                extension = arrayOfExportExts[0];
                            }
                        }
                        break;
                    }
                case SaveAction.SaveSetup:
                    extension = Setup;
                    break;
                case SaveAction.SaveTrace:
                    // Only this case reaches system.Analyses, so system must be non-null here. The
                    // measurement id can narrow which extension the analysis returns.
                    extension = system.Analyses.GetSaveTraceFileExtension(idChain, measurementId);
                    break;
                case SaveAction.ExportResults:
                    extension = Results;
                    break;
                case SaveAction.ExportScreenDump:
                    // Only Png, Jpg and Bmp have extensions; any other image format leaves
                    // extension null.
                    switch (format)
                    {
                        case ImageFileFormat.Png:
                            extension = ScreenPNG;
                            break;
                        case ImageFileFormat.Jpg:
                            extension = ScreenJPG;
                            break;
                        case ImageFileFormat.Bmp:
                            extension = ScreenBMP;
                            break;
                    }
                    break;
                case SaveAction.ExportSetup:
                    extension = SetupExport;
                    break;
            }
            return extension;
        }

        /// <summary>
        /// Get filter for active analysis source only.
        /// </summary>
        public static string GetPrimarySourceFilter(IRSASystem system, Identifier idChain, bool recall)
        {
            // An empty string, not null, means no filter, so callers can concatenate it without
            // checks.
            string strFilter = string.Empty;

            // Get info for the first source of the given analysis chain
            IAcquisitionSourceInformation info = GetPrimarySourceInfo(system, idChain);
            if (null != info)
            {
                // Get filter for given source information
                strFilter = GetSourceFilter(info, recall);
            }
            return strFilter;
        }

        /// <summary>
        /// Get source information for first source of given analysis chain.
        /// </summary>
        /// <param name="system">current IRSASystem</param>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <returns>Source information for current primary source.</returns>
        private static IAcquisitionSourceInformation GetPrimarySourceInfo(IRSASystem system, Identifier idChain)
        {
            IAcquisitionSourceInformation info = null;

            // Get the first source of the given analysis chain
            // Get the analysis chain
            IAnalysisChainParameter analysisChain = system.AnalysisChains.GetAnalysisChain(idChain);
            AcquisitionSourceInformation primarySourceInfo = analysisChain.Sources[0];

            // Find the associated IAcquisitionSourceInformation from the source type
            foreach (IAcquisitionSourceInformation availableSourceIter in system.Sources.AvailableSources)
            {
                // The match needs both the same source type and a primary source that can save
                // data. If the first type match cannot save, the loop keeps going but every
                // candidate fails the same CanSaveData test, so the result is null.
                if (primarySourceInfo.AcquisitionSourceType == availableSourceIter.SourceType && 
                    system.Sources.CanSaveData(primarySourceInfo.Identifier))
                {
                    info = availableSourceIter;
                    break;
                }
            }
            return info;
        }

        /// <summary>
        /// Get formatted string of source information.
        /// </summary>
        /// <returns>Filter (formatted) for current primary source.</returns>
        private static string GetSourceFilter(IAcquisitionSourceInformation info, bool recall)
        {
            string stringFilter = string.Empty;
            string[] saveExt;
            string[] exportExt;
            string[] recallExt;
            string[] saveDesc;
            string[] exportDesc;
            string[] recallDesc;
            GetSourceFileDescription(info, out saveDesc, out exportDesc, out recallDesc);
            GetSourceFileExtension(info, out saveExt, out exportExt, out recallExt);
            // Save and export filters are built only for a save dialog; recall filters only for an
            // open dialog.
            if (!recall && (saveDesc != null) && (saveExt != null))
            {
                // Iterates over the descriptions, so a description list longer than the extension
                // list throws.
                for (int i = 0; i < saveDesc.Length; ++i)
                {
                    stringFilter += MakeFilter(saveDesc[i], saveExt[i]);
                }
            }
            if (!recall && (exportDesc != null) && (exportExt != null))
            {
                for (int i = 0; i < exportDesc.Length; ++i)
                {
                    stringFilter += MakeFilter(exportDesc[i], exportExt[i]);
                }
            }
            if (recall && (recallDesc != null) && (recallExt != null))
            {
                for (int i = 0; i < recallDesc.Length; ++i)
                {
                    stringFilter += MakeFilter(recallDesc[i], recallExt[i]);
                }
            }
            return stringFilter;
        }

        /// <summary>
        /// Matches the description with respective extension.
        /// </summary>
        private static string MakeFilter(string description, string extension)
        {
            // Each entry starts with '|', so concatenated filters look like
            // "|Data|*.dat|Text|*.txt". The caller must supply or trim the leading separator.
            return "|" + description + "|*." + extension;
        }

        /// <summary>
        /// Retrieve the available save and recall file extension information.
        /// </summary>
        /// <param name="system">current IRSASystem</param>
        /// <param name="idChain">Identifier of active analysis</param>
        /// <param name="saveExtensions">Array of save extensions</param>
        /// <param name="exportExtensions">Array of export extensions</param>
        /// <param name="recallExtensions">Array of recall extensions</param>
        private static void GetPrimarySourceExtension(IRSASystem system, 
            Identifier idChain, 
            out string[] saveExtensions, 
            out string[] exportExtensions, 
            out string[] recallExtensions)
        {
            saveExtensions = null;
            exportExtensions = null;
            recallExtensions = null;

            // A missing chain or first source leaves all three arrays null rather than throwing.
            IAnalysisChainParameter analysisChain = system.AnalysisChains.GetAnalysisChain(idChain);
            if (null == analysisChain)
            {
                return;
            }
            AcquisitionSourceInformation primarySourceInfo = analysisChain.Sources[0];
            if (null == primarySourceInfo)
            {
                return;
            }

            // Find the associated IAcquisitionSourceInformation from the source type
            foreach (IAcquisitionSourceInformation availableSourceIter in system.Sources.AvailableSources)
            {
                // There is no break, so when several available sources share the type, the last
                // one's extensions win. There is also no CanSaveData check, unlike
                // GetPrimarySourceInfo.
                if (primarySourceInfo.AcquisitionSourceType == availableSourceIter.SourceType)
                {
                    GetSourceFileExtension(availableSourceIter, 
                        out saveExtensions, 
                        out exportExtensions, 
                        out recallExtensions);
                }
            }
        }

        /// <summary>
        /// Return the save trace filter.
        /// </summary>
        public static string GetSaveTraceFilter(IRSASystem system, Identifier idChain)
        {
            string ext = GetSaveTraceExtension(system, idChain);
            // GetSaveTraceExtension turns null into empty, so this test covers the "no trace
            // extension" case.
            if (ext != string.Empty)
            {
                return MakeFilter(TraceDescription, ext);
            }
            return string.Empty;
        }

        /// <summary>
        /// Return the recall trace filter.
        /// </summary>
        public static string GetRecallTraceFilter(IRSASystem system, Identifier idChain)
        {
            string ext = GetRecallTraceExtension(system, idChain);
            if (ext != string.Empty)
            {
                return MakeFilter(TraceDescription, ext);
            }
            return string.Empty;
        }

        /// <summary>
        /// Return the save trace file extension.
        /// </summary>
        private static string GetSaveTraceExtension(IRSASystem system, Identifier idChain)
        {
            // A null or empty id falls back to the active analysis.
            if (null == idChain || Identifier.Empty == idChain)
            {
                idChain = system.Analyses.ActiveAnalysis;
            }
            string ext = system.Analyses.GetSaveTraceFileExtension(idChain, null);
            if (null == ext)
            {
                ext = string.Empty;
            }
            return ext;
        }

        /// <summary>
        /// Return the recall trace file extension.
        /// </summary>
        private static string GetRecallTraceExtension(IRSASystem system, Identifier idChain)
        {
            if (null == idChain || Identifier.Empty == idChain)
            {
                idChain = system.Analyses.ActiveAnalysis;
            }
            string ext = system.Analyses.GetRecallTraceFileExtension(idChain);
            if (null == ext)
            {
                ext = string.Empty;
            }
            return ext;
        }

        /// <summary>
        /// Fill string arrays of state, data and setup filter descriptions.
        /// </summary>
        private static void GetSourceFileDescription(IAcquisitionSourceInformation iasi, 
            out string[] saveDescription,
            out string[] exportDescription,
            out string[] recallDescription)
        {
            saveDescription = null;
            exportDescription = null;
            recallDescription = null;

            // Fill the arrays with appropriate descriptions 
            if (null != iasi.SavedDataFileDescription)
            {
                // Splitting on '|' means a single entry has no '|', e.g. "A|B" gives two
                // descriptions. Each must line up by position with the matching extension list.
                saveDescription = iasi.SavedDataFileDescription.Split('|');
            }
            if (null != iasi.ExportDataFileDescription)
            {
                exportDescription = iasi.ExportDataFileDescription.Split('|');
            }
            if (null != iasi.RestoreDataFileDescription)
            {
                recallDescription = iasi.RestoreDataFileDescription.Split('|');
            }
        }

        /// <summary>
        /// Fill string arrays of save and recall file extension filters.
        /// </summary>
        private static void GetSourceFileExtension(IAcquisitionSourceInformation iasi, 
            out string[] saveExt, 
            out string[] exportExt, 
            out string[] recallExt)
        {
            saveExt = null;
            exportExt = null;
            recallExt = null;

            if (null != iasi.SavedDataFileExtension)
            {
                // The same '|' layout as the descriptions, e.g. "dat|iq" gives ["dat","iq"].
                saveExt = iasi.SavedDataFileExtension.Split('|');
            }
            if (null != iasi.ExportDataFileExtension)
            {
                exportExt = iasi.ExportDataFileExtension.Split('|');
            }
            if (null != iasi.RestoreDataFileExtension)
            {
                recallExt = iasi.RestoreDataFileExtension.Split('|');
            }
        }
    }
}
