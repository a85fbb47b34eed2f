/*
 * Gives the windows and the options one place to look up their translated strings: the resource
 * manager of the project's resources, read with the current UI culture, which UICulture sets for
 * the whole program.
 */
using System.Globalization;
using System.Resources;
using System.Threading;

namespace WPFLocalization
{
    public static class LocalizationManager
    {
        public static ResourceManager ResourceManager
        {
            get { return mileto.Properties.Resources.ResourceManager; }
        }

        /// <summary>
        /// Setting it changes the UI culture of the calling thread and of threads started later,
        /// so lookups made on a worker thread use the same language.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
            }
        }
    }
}
