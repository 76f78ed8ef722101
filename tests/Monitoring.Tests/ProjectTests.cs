/*
 * Checks project files and application settings through ProjectManager and ConfigManager, whose
 * state is static: CurrentProject holds the open project and ApplicationDataFolder says where data
 * goes. Each test points that folder at a fresh temporary directory, so its project and settings
 * start empty and stay apart from other tests. The tests create a project, save it, read it back
 * and look inside the zip. One test opens MonitorFrame to check that it lists the connections,
 * records the file as recent and shows the chosen connection's tiles. RecordingMessages collects
 * the errors and warnings that would otherwise appear as dialogs.
 */
using System.IO;
using System.Linq;
using System.Text;
using Cymevio.Database.Main.Logic;
using Cymevio.Database.Monitoring;
using Cymevio.Database.Provider;
using Cymevio.Framework.Data;
using DevComponents.DotNetBar.Metro;
using System.Windows.Forms;
using Ionic.Zip;
using Xunit;

namespace Monitoring.Tests
{
    public class ProjectTests
    {
        /// <summary>
        /// A random name under the temp path, so no two test instances share a folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly RecordingMessages messages = new RecordingMessages();

        public ProjectTests()
        {
            Directory.CreateDirectory(folder);
            // This value is static, so it has to be set before any manager is used. xUnit builds a
            // new instance for each test, so every test gets its own folder.
            ProjectManager.ApplicationDataFolder = folder;
        }

        [Fact]
        public void AProjectIsSavedEncryptedAndReadBack()
        {
            string file = Path.Combine(folder, "a.dmproj");
            ProjectManager manager = new ProjectManager(null, messages);
            manager.CreateNewProject(file);
            ProjectManager.CurrentProject.Connections.Add(new ConnectionData { Name = "pg", ProviderType = ProviderType.PostgreSQL, ConnectionString = "Host=127.0.0.1" });
            ProjectManager.CurrentProject.Connections.Add(new ConnectionData { Name = "fb", ProviderType = ProviderType.FireBird, ConnectionString = "DataSource=127.0.0.1" });
            // Adding connections marks the project as changed, and saving clears the flag.
            Assert.True(ProjectManager.CurrentProject.IsChanged);
            manager.SaveProject();
            Assert.False(ProjectManager.CurrentProject.IsChanged);

            // The saved file is a zip with a single entry named data.
            using (ZipFile zip = ZipFile.Read(file))
            {
                Assert.Equal(new[] { "data" }, zip.EntryFileNames.ToArray());
                MemoryStream data = new MemoryStream();
                zip["data"].Extract(data);
                // The entry must not contain the plain text ProjectData, which shows that its
                // content is stored encrypted.
                Assert.DoesNotContain("ProjectData", Encoding.UTF8.GetString(data.ToArray()));
            }

            // A new manager reads the file into CurrentProject. Both connections come back in
            // order with name, engine and connection string intact, the project reads as
            // unchanged, and no error was shown.
            Assert.True(new ProjectManager(null, messages).ReadProject(file));
            Assert.Equal(new[] { "pg:PostgreSQL:Host=127.0.0.1", "fb:FireBird:DataSource=127.0.0.1" },
                ProjectManager.CurrentProject.Connections.Select(c => c.Name + ":" + c.ProviderType + ":" + c.ConnectionString));
            Assert.False(ProjectManager.CurrentProject.IsChanged);
            Assert.Empty(messages.Errors);
        }

        [Fact]
        public void TheMainWindowListsTheConnectionsRemembersTheFileAndMonitorsTheChosenOne()
        {
            string file = Path.Combine(folder, "b.dmproj");
            ProjectManager manager = new ProjectManager(null, messages);
            manager.CreateNewProject(file);
            ProjectManager.CurrentProject.Connections.Add(Servers.PostgreSQL());
            manager.SaveProject();

            Ui.Prepare();
            // Setting ProjectFile before Show makes the frame open that project.
            MonitorFrame frame = new MonitorFrame { ProjectFile = file };
            frame.Show();
            ListBox connections = frame.Controls.OfType<ListBox>().Single();
            Assert.Equal(new[] { "pg" }, connections.Items.Cast<ConnectionData>().Select(c => c.Name));
            ConfigManager config = new ConfigManager();
            config.ReadSetting();
            // Opening the project adds its path as the last recent file.
            Assert.Equal(file, config.AppSettings.ProjectSettings.RecentFiles.Last().FilePath);

            // Choosing the connection fills the single Panel with a MonitorContainerControl. The
            // PostgreSQL container has four groups, hence four tiles.
            connections.SelectedIndex = 0;
            MonitorContainerControl monitors = frame.Controls.OfType<Panel>().Single().Controls.OfType<MonitorContainerControl>().Single();
            Assert.Equal(4, monitors.Controls.OfType<MetroTilePanel>().Single().Controls.Count);
            frame.Close();
        }

        [Fact]
        public void AMissingFileWarnsAndAFileThatIsNoProjectGivesAnEmptyOne()
        {
            ProjectManager manager = new ProjectManager(null, messages);
            // A missing file returns false with one warning and no error.
            Assert.False(manager.ReadProject(Path.Combine(folder, "missing.dmproj")));
            Assert.Single(messages.Warnings);

            string file = Path.Combine(folder, "text.dmproj");
            // Plain text is not a readable project: it returns false, records one error, and
            // leaves CurrentProject with no connections.
            File.WriteAllText(file, "not a project");
            Assert.False(manager.ReadProject(file));
            Assert.Single(messages.Errors);
            Assert.Empty(ProjectManager.CurrentProject.Connections);
        }

        [Fact]
        public void RecentFilesAreSavedAndTheLastOneIsOpenedAtStart()
        {
            ConfigManager config = new ConfigManager();
            config.AddRecentFile("a.dmproj");
            config.AddRecentFile("b.dmproj");
            // Adding a path again moves it to the end instead of duplicating it, so the list reads
            // b then a.
            config.AddRecentFile("a.dmproj");

            ConfigManager read = new ConfigManager();
            read.ReadSetting();
            Assert.Equal(new[] { "b.dmproj", "a.dmproj" }, read.AppSettings.ProjectSettings.RecentFiles.Select(f => f.FilePath));
            // With no argument and OpenLastProject on, GetProjectFile returns the last recent
            // file, and a command-line argument takes precedence over it.
            Assert.Equal("a.dmproj", Program.GetProjectFile(new string[0]));
            Assert.Equal("given.dmproj", Program.GetProjectFile(new[] { "given.dmproj" }));

            read.AppSettings.GeneralSettings.OpenLastProject = false;
            read.SaveSetting();
            // With OpenLastProject off and no argument, it returns an empty string.
            Assert.Equal("", Program.GetProjectFile(new string[0]));
        }
    }
}
