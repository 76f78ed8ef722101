using System.IO;
using System.Xml.Serialization;
using Cymevio.Database.Main.Data.Settings;

namespace Cymevio.Database.Main.Logic
{
    /// <summary>
    /// Reads and saves the settings in ProjectManager.ApplicationDataFolder.
    /// </summary>
    public class ConfigManager
    {
        public AppSettings AppSettings { get; set; } = new AppSettings();

        static string SettingsFile
        {
            get { return Path.Combine(ProjectManager.ApplicationDataFolder, "Settings.xml"); }
        }

        /// <summary>
        /// Keeps the defaults when there is no settings file.
        /// </summary>
        public void ReadSetting()
        {
            if (File.Exists(SettingsFile))
            {
                using (Stream stream = File.OpenRead(SettingsFile))
                {
                    AppSettings = (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(stream);
                }
            }
        }

        public void SaveSetting()
        {
            Directory.CreateDirectory(ProjectManager.ApplicationDataFolder);
            using (Stream stream = File.Create(SettingsFile))
            {
                new XmlSerializer(typeof(AppSettings)).Serialize(stream, AppSettings);
            }
        }

        /// <summary>
        /// Puts the path last in the recent files, once, and saves the settings.
        /// </summary>
        public void AddRecentFile(string filePath)
        {
            AppSettings.ProjectSettings.RecentFiles.RemoveAll(f => f.FilePath == filePath);
            AppSettings.ProjectSettings.RecentFiles.Add(new RecentFile { FilePath = filePath });
            SaveSetting();
        }
    }
}
