/*
 * Holds the application's settings as plain properties with defaults. Each section starts as a new
 * instance, so a new AppSettings has no null sections.
 */
using System.Collections.Generic;

namespace Cymevio.Database.Main.Data.Settings
{
    public class AppSettings
    {
        public GeneralSettings GeneralSettings { get; set; } = new GeneralSettings();
        public ProjectSettings ProjectSettings { get; set; } = new ProjectSettings();
    }

    public class GeneralSettings
    {
        /// <summary>
        /// Defaults to true, so a new settings object asks for the last project to be reopened.
        /// </summary>
        public bool OpenLastProject { get; set; } = true;
    }

    public class ProjectSettings
    {
        /// <summary>
        /// The last entry is the most recently used project.
        /// </summary>
        public List<RecentFile> RecentFiles { get; set; } = new List<RecentFile>();
    }

    public class RecentFile
    {
        public string FilePath { get; set; }
    }
}
