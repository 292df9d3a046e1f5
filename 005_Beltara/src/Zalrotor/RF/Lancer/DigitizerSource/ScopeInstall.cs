/*
 * Copies two files embedded in this assembly into a destination folder: the batch file first, then
 * an XML setup file. The XML file's placeholders are filled with a version string and the batch
 * file's full installed path. Failures are written to the console rather than thrown.
 */
using System;
using System.IO;
using System.Reflection;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Installs the SignalVu batch file and the SignalVu Setup.xml file on a scope.
    /// </summary>
    public class ScopeInstall
    {
        /// <summary>
        /// Installs the SignalVu batch file and the SignalVu Setup.xml file on a scope.
        /// </summary>
        public static void Install(string destDir)
        {
            CopyResource("SignalVu.bat", destDir, null);            
            CopyResource("SRM.xml", destDir, "SignalVu.bat");
        }


        private static void CopyResource(string fileName, string destDir, string batchFile)
        {
            StreamReader reader = null;
            StreamWriter writer = null;
            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                // The resource name is the fixed namespace prefix plus fileName. A missing
                // resource gives a null stream, and the StreamReader then throws into the catch
                // below.
                Stream strm = asm.GetManifestResourceStream("Zalrotor.RF.Lancer.DigitizerSource.Scope.install." + fileName);
                reader = new StreamReader(strm);
                string contents = reader.ReadToEnd();

                // Stick in stuff
                if (batchFile != null)
                {
                    string xmlVersion = "1.3.576";
                    contents = contents.Replace("__version__", xmlVersion);
                    // The placeholder receives destDir combined with the batch file name, which is
                    // where the first copy was written.
                    contents = contents.Replace("__batchFile__", Path.Combine(destDir, batchFile));
                }
                
                Directory.CreateDirectory(destDir);
                // Passing false means an existing file is overwritten rather than appended to.
                writer = new StreamWriter(Path.Combine(destDir, fileName), false);
                writer.Write(contents);
            
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (writer != null)
                    writer.Close();
            }            
        }
    }
}
