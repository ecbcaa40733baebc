namespace belteFen.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Properties/Resources.resx, in the form that ResXFileCodeGenerator
    /// writes.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager s_resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return s_resourceManager ?? (s_resourceManager = new ResourceManager("belteFen.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The application's name, for window titles and message box captions.
        /// </summary>
        internal static string ApplicationName
        {
            get { return ResourceManager.GetString("ApplicationName", Culture); }
        }

        /// <summary>
        /// The application data file (licence and recent projects), in the working folder.
        /// </summary>
        internal static string ApplicationDataFilename
        {
            get { return ResourceManager.GetString("ApplicationDataFilename", Culture); }
        }

        /// <summary>
        /// The help file, in the Help folder under the working folder.
        /// </summary>
        internal static string HelpFilename
        {
            get { return ResourceManager.GetString("HelpFilename", Culture); }
        }
    }
}
