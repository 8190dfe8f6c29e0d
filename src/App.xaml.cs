using AlviVan.Properties;
using System.Linq;
using System.Threading;
using System.Windows;

namespace AlviVan
{
    public partial class App : Application
    {
        /// <summary>
        /// Held for the app's lifetime; a second instance finds it taken.
        /// </summary>
        private static Mutex Mutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Mutex = new Mutex(true, Settings.TunnelName, out bool createdNew);
            if (!createdNew)
            {
                // The running window comes forward and installs a non-empty text as a key.
                AlviVan.MainWindow.WriteMessage(e.Args.FirstOrDefault() ?? string.Empty);
                Shutdown();
                return;
            }

            new MainWindow().Show();
        }
    }
}
