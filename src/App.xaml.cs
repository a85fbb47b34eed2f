/*
 * The program's start: sets the UI language, builds the shared AppStatus with its option lists
 * and defaults in that language, and shows the wizard.
 */
using System.Globalization;
using System.Windows;

namespace mileto
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            AppStatus status = new AppStatus();
            status.Start(CultureInfo.CurrentUICulture);

            status.mainWindow = new MainWindow(status);
            status.mainWindow.Show();
        }
    }
}
