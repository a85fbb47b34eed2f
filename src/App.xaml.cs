/*
 * The program's start: sets the UI language, builds the shared AppStatus with its option lists
 * and defaults in that language, and shows the wizard.
 */
using System.Globalization;
using System.Windows;
using WPFLocalization;

namespace mileto
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            LocalizationManager.UICulture = CultureInfo.CurrentUICulture;

            AppStatus status = new AppStatus();
            status.ciUILanguage = LocalizationManager.UICulture;
            // The lists must be filled before the defaults, which scan them.
            status.FillOptionsListsWithTranslatedStrings();
            status.SetDefaultFolderForConvertedFiles();
            status.SetDefaultOCRLanguage();
            status.SetDefaultAnnotationLanguage();

            status.mainWindow = new MainWindow(status);
            status.mainWindow.Show();
        }
    }
}
