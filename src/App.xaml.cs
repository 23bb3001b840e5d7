/*
 * Starts the program: OnStartup builds the main window, hands it to a new AppController, and only
 * then shows the window.
 */
using System.Windows;

namespace Vitesse
{
    public partial class App : Application
    {
        //--------------------------------------------------------------------------
        protected override void OnStartup(StartupEventArgs e)
        //--------------------------------------------------------------------------
        {
            base.OnStartup(e);

            UI.MainWindow window = new UI.MainWindow();
            new AppController(window);
            window.Show();
        }
    }
}
