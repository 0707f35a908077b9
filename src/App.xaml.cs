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

        #endregion Methods region
    }
}
