using System.Diagnostics;
using System.Reflection;
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Shell
{
    /// <summary>
    /// The About window: the product name and the program's version.
    /// </summary>
    public class AboutViewModel : Screen
    {
        public AboutViewModel()
        {
            DisplayName = "About";
        }

        /// <summary>
        /// The product version of this assembly, read the same way as the menu's Version.
        /// </summary>
        public string Version
        {
            get
            {
                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                return "Version: " + fileVersion.ProductMajorPart + "." + fileVersion.ProductMinorPart + "." + fileVersion.ProductBuildPart + "." + fileVersion.ProductPrivatePart;
            }
        }

        public void Close()
        {
            TryClose();
        }
    }
}
