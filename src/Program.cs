using System;
using System.Windows.Forms;

namespace BackgroundStatusIntervalSettingProgram
{
    /// <summary>
    /// Program is the entry point; it starts the main form.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// That is the main entry point for the program 
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Must come before any window is created, so that the controls use visual styles.
            Application.EnableVisualStyles();
            // This must also be called before the first window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the main form closes.
            Application.Run(new MainForm());
        }
    }
}
