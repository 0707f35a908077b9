using System;
using System.Windows;

namespace AlienFXGUI
{
    /// <summary>
    /// Application
    /// </summary>
    public class App : Application
    {
        #region Methods region

        /// <summary>
        /// Main function
        /// </summary>
        [STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            // Run returns only when the application shuts down.
            App app = new App();
            app.Run();
        }

        /// <summary>
        /// Opens MainForm from the command line: pluginId, device names and zone names, the names
        /// separated by ';'. The exit code is 0 when OK was pressed and 1 otherwise.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Otherwise closing the dialog ends the application with 0 before Shutdown is called.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            MainForm mainForm = new MainForm(int.Parse(e.Args[0]), e.Args[1].Split(';'), e.Args[2].Split(';'));
            Shutdown(mainForm.ShowDialog() == true ? 0 : 1);
        }

        #endregion Methods region
    }
}
