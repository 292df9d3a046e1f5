/*
 * Finds plugin assemblies in a folder and returns, for each requested base type, the public types
 * that derive from it or implement it. LoadPluginTypes builds a temporary AppDomain, creates a
 * PluginManager there and has it scan every DLL with DiscoverPluginAssembliesHelper, getting back
 * only file paths. It then loads the matching files in the calling domain with
 * LoadPluginTypesHelper and unloads the temporary domain. Both helpers report failure through a
 * two-string errorInformation array, which LoadPluginTypes turns into a single Exception thrown
 * after the unload. The search folder comes from the static PluginPath, which defaults to the
 * Plugins folder under the RSA directory.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Plugin manager.
    /// Used by the systems to load plugins.
    /// </summary>
    public class PluginManager : RemotableObject
    {
        /// <summary>
        /// internal member variables
        /// </summary>
        private static string s_pluginPath;

        /// <summary>
        /// DefaultPluginPath is the plugin path when RSA is installed.
        /// </summary>
        /// <returns>Plugin relative path</returns>
        public static string DefaultPluginPathRelRSA
        {
            get
            {
                return s_defaultPathRelRSA;
            }
        }

        /// <summary>
        /// Returns the plugin path below the RSA directory.
        /// </summary>
        /// <returns>Plugin path when RSA is install-ed.</returns>
        public static string DefaultPluginPath
        {
            get
            {
                // Plain string concatenation with no separator added between the two parts; the
                // relative part is "Plugins" followed by the platform separator, for example
                // "Plugins\" on Windows.
                return RSASystem.RSADirectoryRelative + DefaultPluginPathRelRSA;
            }
        }


        /// <summary>
        /// PluginPath is where the plugins are located.
        /// </summary>
        /// <returns>Plugin path</returns>
        public static string PluginPath
        {
            get
            {
                return s_pluginPath;
            }
            set
            {
                // A change affects only later LoadPluginTypes calls, because each call reads this
                // value once at entry.
                s_pluginPath = value;
            }
        }
        
        private static string s_basePath = null;
        /// <summary>
        /// Field initializers run before the static constructor body, so this value is already set
        /// when the static constructor reads DefaultPluginPath.
        /// </summary>
        private static string s_defaultPathRelRSA = "Plugins" + Path.DirectorySeparatorChar;
        
        static PluginManager()
        {
            s_pluginPath = DefaultPluginPath;
        }

        /// <summary>
        /// The main method used for loading plugins.
        /// It will proper marshal the errors from the plugin loading domain session.
        /// </summary>
        /// <param name="criteriaType">Type of plugins to load.</param>
        /// <returns>Formed plugin type object.</returns>
        public static Type[][] LoadPluginTypes(Type[] criteriaTypes)
        {
            // Read once here, so a change to PluginPath during the call does not affect it.
            string path = PluginPath;

            AppDomain domain1;
            string[][] assemblies1;

            // Get the domain path for the loaded DLLs
            AppDomainSetup loaderSetup = new AppDomainSetup();
            // The loader domain probes the same base directory and private bin path as the caller,
            // so it resolves this assembly and its dependencies the same way.
            loaderSetup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            loaderSetup.PrivateBinPath = AppDomain.CurrentDomain.RelativeSearchPath;
            // A shadow-copying host (a test runner) has its core types from the shadow copies; the
            // plug-in domain must see the same ones, or no plug-in type matches the criteria.
            loaderSetup.ShadowCopyFiles = AppDomain.CurrentDomain.SetupInformation.ShadowCopyFiles;

            // Create domain to host the plugins
            domain1 = AppDomain.CreateDomain(
                "TempDom" + Guid.NewGuid().ToString(), null, loaderSetup);

            // Loads this assembly into domain1 by its full name so that CreateInstance can find
            // PluginManager there by type name; a new GUID in the domain name keeps each call's
            // domain distinct.
            string fullName = Assembly.GetExecutingAssembly().FullName;
            domain1.Load(fullName);

            BindingFlags flags = BindingFlags.CreateInstance | BindingFlags.Instance
                | BindingFlags.Public;

            // It is important to create the manager object in the plugin domain.
            System.Runtime.Remoting.ObjectHandle handle = domain1.CreateInstance(
                fullName, typeof(PluginManager).ToString(), false, flags, null, null, null, null, null);

            // remotePM is the instance created in domain1; discovery runs against it and returns
            // only string arrays of file paths.
            PluginManager remotePM = (PluginManager)handle.Unwrap();

            string[] errorInformation = null;
            Type[][] retval;
            Exception ex = null;
            try
            {
                // Now discover all assemblies
                assemblies1 = remotePM.DiscoverPluginAssembliesHelper(path, criteriaTypes, out errorInformation);
                // The plain Exception only leaves the try block. It is not a
                // ReflectionTypeLoadException, so the catch does not take it, and the finally
                // below replaces it with an exception built from errorInformation.
                if (errorInformation != null)
                {
                    throw new Exception();
                }

                // Let's pass among domains
                retval = LoadPluginTypesHelper(assemblies1, criteriaTypes, out errorInformation);
            }
            catch (ReflectionTypeLoadException)
            {
                // This result has zero entries, not one per criteria type, so callers that index
                // by criterion must check Length.
                retval = new Type[0][];
            }
            finally
            {
                // Handle errors generated while discovering and loading the assemblies
                // into something that will be handled by the host application. If the
                // domain is not unloaded, the plugins will remain in memory, and
                // will cause rediscovery. Also, exceptions generated in the plugin's
                // domain will prevent the domain from being unloaded. So, it's
                // critical to package up the error conditions and re-throw from the
                // plugin domain.
                if (errorInformation != null)
                {
                    /* First, the exception object itself */
                    ex = new Exception(errorInformation[0]);

                    /* And then, the exception's source */
                    ex.Source = errorInformation[1];
                }

                // Unloaded on every path, success or error, before any exception is rethrown.
                AppDomain.Unload(domain1);

                if (ex != null)
                {
                    // Because this is thrown from finally, it replaces any exception already in
                    // flight, including the plain one raised after discovery.
                    throw ex;
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns one array per criteria type, in the same order. matches[k] stays null when
        /// assemblies[k] is null, for example when the plugin folder was missing, and is an empty
        /// array when the listed assemblies export nothing that matches.
        /// </summary>
        private static Type[][] LoadPluginTypesHelper(string[][] assemblies, Type[] criteriaTypes, 
            out string[] errorInformation)
        {
            string lastAssemblyLoaded = null;
            errorInformation = null;
            
            Type[][] matches = new Type[criteriaTypes.Length][];
            Type lastCriteriaTypeChecked = null;

            try
            {
                for (int k = 0; k < criteriaTypes.Length; k++)
                {
                    lastCriteriaTypeChecked = criteriaTypes[k];
                    ArrayList types = new ArrayList();

                    if (assemblies[k] != null)
                    {
                        foreach (string assemblyName in assemblies[k])
                        {
                            lastAssemblyLoaded = assemblyName;

                            // Load the assembly into the domain
                            Assembly assembly = Assembly.LoadFrom(assemblyName);

                            // Now, for each class within the assembly, determine
                            // if it contains the type being searched for.
                            if (assembly != null)
                            {
                                // Only public types are checked here, while discovery matched
                                // against all types, so an assembly that was found through a
                                // non-public type adds nothing to matches[k].
                                Type[] exportedTypes = assembly.GetExportedTypes();
                                foreach (Type t in exportedTypes)
                                {
                                    // attempt to load
                                    if (IncludeType(t, lastCriteriaTypeChecked))
                                    {
                                        // It's a match!!!
                                        types.Add(t);
                                    }
                                }
                            }
                        }

                        // The ArrayList holds the types as objects; CopyTo into a typed array
                        // produces the Type[] result.
                        matches[k] = new Type[types.Count];
                        types.CopyTo(matches[k]);
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure, the partly filled matches array is still returned, with
                // errorInformation set so that the caller throws.
                string message = "LoadPluginTypesHelper(.. , " + lastCriteriaTypeChecked.ToString() + ")\n";

                // Stuff a string array with the most important information about
                // the exception in the plugin domain (where it can be serialized),
                // to be handled later by the host domain.
                errorInformation = new string[2];
                // When an assembly name is known, entry 0 holds the method, criteria type, message
                // and that assembly's path; otherwise it holds the message alone. Entry 1 is the
                // exception's Source.
                if (lastAssemblyLoaded != null)
                {
                    errorInformation[0] = message + ex.Message.ToString() +
                            "\n" + lastAssemblyLoaded + ";" + lastCriteriaTypeChecked.ToString();
                }
                else
                {
                    errorInformation[0] = ex.Message.ToString() + "\n";
                }
                /* the Source property contains the DLL name that
                     caused the exception. */
                errorInformation[1] = ex.Source.ToString();
            }

            return matches;
        }


        /// <summary>
        /// Discover plugin source assemblies in the specified path.
        /// </summary>
        /// <param name="path">Path to search for assemblies.</param>
        /// <param name="criteriaType">How to determine if an assembly is a plugin (what type it should contain)</param>
        /// <param name="errorInformation">Error informaiton.</param>
        /// <returns>All assemblies in the specified folder.</returns>
        public string[][] DiscoverPluginAssembliesHelper(string path, Type[] criteriaTypes, out string[] errorInformation)
        {
            errorInformation = null;
            
            string[] assemblies;
            string lastAssemblyLoaded = null;
            // result starts as all nulls, one slot per criteria type, and the slots are filled
            // only when the folder exists and holds at least one DLL; a missing or empty folder
            // returns all nulls.
            string[][] result = new string[criteriaTypes.Length][];
            ArrayList[] resultList = new ArrayList[criteriaTypes.Length];
            for (int k = 0; k < resultList.Length; k++)
            {
                resultList[k] = new ArrayList();
            }
            
            try
            {
                // Change the dll path.
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);

                // path was combined with the domain's base directory just above, and Path.Combine
                // returns path unchanged when it is already rooted.
                if(Directory.Exists(path))
                {
                    // Only the top folder is searched for *.dll files; subfolders are not visited.
                    assemblies = Directory.GetFiles(path, "*.dll");
                    if (assemblies.Length > 0)
                    {
                        foreach (string assName in assemblies)
                        {
                            lastAssemblyLoaded = assName;
                            Assembly assembly = null;
                            try
                            {
                                // A file that fails to load, such as a native DLL, is skipped
                                // without recording an error.
                                assembly = Assembly.LoadFrom(assName);
                            }
                            catch (Exception)
                            {
                                // Possible that the assembly is bad.
                                continue;
                            }

                            // Now, see if the assembly type matches the criteria type,
                            // and if so, add it to the resulting array to be returned.
                            Type[] exportedTypes;
                            try
                            {
                                // GetTypes includes non-public types; if any type fails to load,
                                // the whole assembly is skipped.
                                exportedTypes = assembly.GetTypes();
                            }
                            catch (ReflectionTypeLoadException)
                            {
                                // Some types could not be loaded; skip the assembly.
                                continue;
                            }
                            // Each assembly is tested against every criteria type, and break stops
                            // at the first match, so a path is listed at most once per criterion
                            // but can appear under several. Example: with criteria IA and IB, a
                            // DLL holding one class that implements both lands in resultList[0]
                            // and in resultList[1].
                            for (int k = 0; k < criteriaTypes.Length; k++)
                            {
                                foreach (Type foundType in exportedTypes)
                                {
                                    // IncludeType throws for a criteria type that is neither a
                                    // class nor an interface; the outer catch turns that into
                                    // errorInformation.
                                    if (IncludeType(foundType, criteriaTypes[k]))
                                    {
                                        resultList[k].Add(lastAssemblyLoaded);
                                        break;
                                    }
                                }
                            }

                        }

                        for (int k = 0; k < criteriaTypes.Length; k++)
                        {
                            result[k] = new string[resultList[k].Count];
                            resultList[k].CopyTo(result[k]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = "DiscoverPluginAssembliesHelper(" + path.ToString() + ")\n";

                // Stuff a string array with the most important information about
                // the exception in the plugin domain (where it can be serialized),
                // to be handled later by the host domain.
                errorInformation = new string[2];
                if(lastAssemblyLoaded != null)
                {
                    errorInformation[0] = message + ex.Message.ToString() + "\n" + lastAssemblyLoaded;
                }
                else
                {
                    errorInformation[0] = ex.Message.ToString() + "\n";
                }
                errorInformation[1] = ex.Source.ToString();
            }

            return result;
        }

        /// <summary>
        /// Match types
        /// </summary>
        private static bool IncludeType(Type type, Type criteriaType)
        {
            // Check if criteria type is an interface or a class
            if (!criteriaType.IsInterface && !criteriaType.IsClass)
            {
                // Criteria type must be interface or class
                throw new ArgumentException("Criteria type must be interface or class.");
            }
            return criteriaType.IsAssignableFrom(type);
        }
        

        /// <summary>
        /// Create instance
        /// </summary>
        /// <param name="type">Type to create instance</param>
        /// <returns>Constructed object</returns>
        public static object CreateInstance(Type type, object[] args)
        {
            // Uses the public constructor whose parameters fit args; an exception thrown inside
            // that constructor reaches the caller wrapped in a TargetInvocationException.
            return Activator.CreateInstance(type, args);
        }

        public static object CreateInstance(Type type)
        {
            // A null args array selects the parameterless constructor.
            return CreateInstance(type, null);
        }
    }
}
