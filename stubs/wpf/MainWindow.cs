/*
 * STAND-IN for the wizard window, for the test build only: WPF does not run on this machine, and
 * AppStatus only holds a reference to the window.
 */
namespace mileto
{
    public class MainWindow
    {
    }
}
