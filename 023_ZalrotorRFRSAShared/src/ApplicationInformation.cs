using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Zalrotor.RF.RSA.Shared
{
    public class ApplicationInformation : IApplicationInformation
    {
        public ApplicationInformation(string iconResourceName,
            string splashImageResourceName,
            string productType,
            string windowName,
            string productName)
        {
            // Resources come from the assembly that called the constructor, not this one; a
            // resource that is missing leaves the icon or splash null.
            m_resourceAssembly = System.Reflection.Assembly.GetCallingAssembly();
            Stream resourceStream = GetResourceStream(iconResourceName);
            if (resourceStream != null)
                m_icon = new Icon(resourceStream);
            resourceStream = GetResourceStream(splashImageResourceName);
            if (resourceStream != null)
                m_splash = new Bitmap(resourceStream);
            m_productType = productType;
            m_windowName = windowName;
            m_productName = productName;
            // The files directory is the product name plus " Files", placed under C:\ by
            // AppFilesDirectory.
            m_appDir = productName + " Files";
        }

        /// <summary>
        /// Shared singleton instance of the application information.
        /// </summary>
        /// <remarks>
        /// Security on this copes by not making the set public.
        /// </remarks>
        public static IApplicationInformation Info
        {
            get
            {
                // before we go for the resource file, ask the executable if it has an implementation and instantiate it.
                // if we find IApplicationInformation we are ok.
                if (s_info == null)
                {
                    // The entry assembly is null in some hosts, such as unmanaged ones; then the
                    // config fallback is used.
                    Assembly a = Assembly.GetEntryAssembly();
                    Type iApp = typeof (IApplicationInformation);
                    if (a != null)
                    {
                        Type appType = null;
                        foreach (Type t in a.GetTypes())
                        {
                            // The first concrete type with a parameterless constructor wins; the
                            // interface and ApplicationInformation itself are skipped.
                            if (iApp.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                            {
                                appType = t;
                                break;
                            }
                        }
                        if (appType != null)
                            s_info = Activator.CreateInstance(appType) as IApplicationInformation;
                    }

                    // Config keys that are missing give null; only the type and window name get
                    // "Unknown", so the product name can be null.
                    if (s_info == null)
                    {
                        string iconResName = ConfigurationManager.AppSettings["iconResource"];
                        string splashResName = ConfigurationManager.AppSettings["splashResource"];
                        string prodType = ConfigurationManager.AppSettings["productType"];
                        if (prodType == null)
                            prodType = "Unknown";
                        string windowName = ConfigurationManager.AppSettings["windowName"];
                        if (windowName == null)
                            windowName = "Unknown";
                        string prodName = ConfigurationManager.AppSettings["productName"];
                        s_info = new ApplicationInformation(iconResName, splashResName, prodType, windowName, prodName);
                    }
                }
                // Initialization is lazy and not locked, so calls on several threads at once may
                // each build an instance.
                return s_info;
            }
        }

        #region IApplicationInformation Members
        /// <summary>
        /// Used to retrieve the main window icon.
        /// </summary>
        public Icon AppIcon
        {
            get { return m_icon; }
        }

        /// <summary>
        /// Used to retreive the bitmap that represents the splash screen image.
        /// </summary>
        public Image SplashImage
        {
            get { return m_splash; }
        }

        /// <summary>
        /// Used to retrieve the product type.
        /// </summary>
        public string ProductType
        {
            get { return m_productType; }
        }

        /// <summary>
        /// Used to retrieve the main window's name.
        /// </summary>
        public string MainWindowName
        {
            get { return m_windowName; }
        }

        /// <summary>
        /// Used to retreive the directory of the application files.
        /// </summary>
        public string AppFilesDirectory
        {
            get { return Path.Combine(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory), m_appDir); }
        }

        /// <summary>
        /// Used to retreive the product name.
        /// </summary>
        public string ProductName
        {
            get { return m_productName; }
        }

        #endregion IApplicationInformation Members

        private Stream GetResourceStream(string resourceName)
        {
            try
            {
                // A resource name that is null throws and is caught here, giving null instead.
                return m_resourceAssembly.GetManifestResourceStream(resourceName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string m_productType;
        private string m_windowName;
        private Icon m_icon;
        private Bitmap m_splash;
        private string m_appDir;
        private string m_productName;
        private Assembly m_resourceAssembly;

        // the shared singleton
        private static IApplicationInformation s_info;
    }
}
