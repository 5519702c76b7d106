/*
 * Opens the main window at startup and, when the first command-line argument is exactly "-u",
 * starts the update at once as if its button had been clicked.
 */
using System.Windows;

namespace Telvidor.Web.Updater
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            MainWindow mw = new MainWindow();
            mw.Show();

            if (ManuallyUpdate(e.Args))
                mw.Update_Click(null,null);
        }

        private bool ManuallyUpdate(string[] args)
        {
            if (args.Length==0) return false;
            return args[0] == "-u";
        }
    }
}
