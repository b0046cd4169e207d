// Stand-in for the third-party Infralution.Localization.Wpf library, which NuGet does not serve.
// It holds only what GALRERA Configure calls: CultureManager.UICulture.
using System.Globalization;
using System.Threading;

namespace Infralution.Localization.Wpf
{
    /// <summary>
    /// Holds the culture the user interface is shown in.
    /// </summary>
    public static class CultureManager
    {
        private static CultureInfo s_uiCulture;

        /// <summary>
        /// The user interface culture; setting it also sets the current thread's CurrentUICulture.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return s_uiCulture ?? Thread.CurrentThread.CurrentUICulture; }
            set
            {
                s_uiCulture = value;
                Thread.CurrentThread.CurrentUICulture = value;
            }
        }
    }
}
