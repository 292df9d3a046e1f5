/*
 * Holds shared lookups: a color-scheme mapping table filled once by the static constructor, and a
 * check that a recall file name has the data file extension.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Zalrotor.Data;

public class AppGlobals
{
    public static Zalrotor.RF.RSA.PiNativeWrapperdll.EnumMappings MapColorSchemes;

    static AppGlobals()
    {
        MapColorSchemes = new Zalrotor.RF.RSA.PiNativeWrapperdll.EnumMappings();

        MapColorSchemes.Add("THUNderstorm", "Dark");
        MapColorSchemes.Add("BLIZzard", "Light");
        MapColorSchemes.Add("CLASsic", "Classic");
        // Runs only after the last of the three pairs is added.
        MapColorSchemes.FinishedAdds();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RecallDataFileExtensionIsTIQ(string fileName)
    {
        
        bool acceptableFile = true;
        string fileExtension = null;
        fileExtension = System.IO.Path.GetExtension(fileName).TrimStart('.');

        // A name with no extension, like "capture", passes; otherwise the case-sensitive
        // comparison must match exactly.
        if (string.Compare(fileExtension,string.Empty) == 0)
        {
            acceptableFile = true;
        }
        else if (string.Compare(fileExtension,RSA6100DataFile.FileExtension) != 0)
        {
            acceptableFile = false;
        }

        return acceptableFile;
    }
}
