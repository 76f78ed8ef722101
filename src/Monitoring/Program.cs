/*
 * Starts the Windows Forms application: it reads the settings, picks a project file from the
 * arguments or the recent list, and gives it to the main frame before the message loop runs.
 */
using System;
using System.Windows.Forms;
using Cymevio.Database.Main.Data.Project;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Database.Main.Data;
using Cymevio.Database.Provider;
using Cymevio.Database.Monitor;
namespace Cymevio.Database.Monitoring
{
    static class Program
    {
        static MonitorFrame monFrame;
        /// <summary>
        /// Filled by GetProjectFile, so it is only set after Main has called that method.
        /// </summary>
        public static Cymevio.Database.Main.Data.Settings.AppSettings appSettings =null;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string projectFile = GetProjectFile(args);
            monFrame = new MonitorFrame();
            // Set before Run, so the frame already has the path when it is first shown.
            monFrame.ProjectFile = projectFile;
            Application.DoEvents();
            Application.Run(monFrame);
            Application.DoEvents();
        
        }

        /// <summary>
        /// The project named on the command line, else the last recent file when OpenLastProject
        /// is set, else an empty string.
        /// </summary>
        internal static string GetProjectFile(string[] args)
        {
            string projectFile="";
            if (args.Length > 0)
            {
                projectFile = args[0];
            }
            // Settings must be loaded before OpenLastProject and RecentFiles are checked.
            configManager.ReadSetting();
            appSettings = configManager.AppSettings;
            if (projectFile.Length == 0 && configManager.AppSettings.GeneralSettings.OpenLastProject)
            {
                Int32 recentFileCount = configManager.AppSettings.ProjectSettings.RecentFiles.Count;
                if (recentFileCount > 0)
                {
                    // The last entry counts as the most recent, so three recent files give index
                    // 2.
                    projectFile = configManager.AppSettings.ProjectSettings.RecentFiles[recentFileCount - 1].FilePath;
                }
            }
            return projectFile;
        }
        /// <summary>
        /// Declared last but still initialized before GetProjectFile first uses it.
        /// </summary>
        private static Main.Logic.ConfigManager configManager = new Main.Logic.ConfigManager();
    }
}
