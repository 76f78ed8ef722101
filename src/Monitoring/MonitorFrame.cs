/*
 * The main window ties the project, the settings and the monitors together. ProjectManager reads,
 * creates and saves project files and keeps the open project in the static
 * ProjectManager.CurrentProject. ConfigManager records each file that is read or saved
 * successfully as a recent file. The connection list shows that project's connections. Selecting
 * one goes through Monitor, which tears down the previous MonitorContainerControl before building
 * a new one. Loading, closing and every project change call Monitor(null) first, so monitors never
 * keep running against a connection that is no longer listed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Database.Main.Logic;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using Cymevio.Framework.Data;
using Cymevio.Framework.Win;

namespace Cymevio.Database.Monitoring
{
    /// <summary>
    /// The main window: the project's connections on the left, the monitors of the chosen one on
    /// the right.
    /// </summary>
    public class MonitorFrame : Form
    {
        ProjectManager projectManager;
        ConfigManager configManager = new ConfigManager();
        ListBox connectionList = new ListBox();
        Panel monitorPanel = new Panel();
        /// <summary>
        /// At most one container exists at a time, and Monitor is the only place that creates or
        /// disposes it.
        /// </summary>
        MonitorContainerControl monitorContainer;

        public MonitorFrame()
        {
            Text = "Database Monitor";
            Icon = Properties.Resources.DatabaseMonitor;
            Size = new System.Drawing.Size(1200, 760);
            // If Program.appSettings is null, a new AppSettings with its defaults is used.
            configManager.AppSettings = Program.appSettings ?? new AppSettings();
            projectManager = new ProjectManager(this, new MessageService());

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("New Project", null, (s, e) => NewProject());
            file.DropDownItems.Add("Open Project", null, (s, e) => OpenProject());
            file.DropDownItems.Add("Save Project", null, (s, e) => SaveProject());
            file.DropDownItems.Add("Save Project As", null, (s, e) => SaveProjectAs());
            file.DropDownItems.Add("Exit", null, (s, e) => Close());
            ToolStripMenuItem connection = new ToolStripMenuItem("Connection");
            connection.DropDownItems.Add("Add Connection", null, (s, e) => AddConnection());
            menu.Items.Add(file);
            menu.Items.Add(connection);

            connectionList.Dock = DockStyle.Left;
            connectionList.Width = 200;
            // A selection that is not a ConnectionData, including none after the list is cleared,
            // arrives as null and only stops the current monitors.
            connectionList.SelectedIndexChanged += (s, e) => Monitor(connectionList.SelectedItem as ConnectionData);
            monitorPanel.Dock = DockStyle.Fill;
            // The Fill panel is added first so that the list and menu added after it dock to their
            // edges first. The panel then takes the remaining area.
            Controls.Add(monitorPanel);
            Controls.Add(connectionList);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        /// <summary>
        /// An empty value means the default project file in the application data folder is used.
        /// </summary>
        public string ProjectFile { get; set; } = string.Empty;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string file = ProjectFile;
            if (string.IsNullOrEmpty(file))
            {
                // When no file is given, the data folder is created, and a default project is
                // created too if its file does not exist yet. ReadProject therefore always gets a
                // file to read.
                Directory.CreateDirectory(ProjectManager.ApplicationDataFolder);
                file = ProjectManager.DefaultProjectFile;
                if (!File.Exists(file))
                {
                    projectManager.CreateNewProject(file);
                }
            }
            ReadProject(file);
        }

        void ReadProject(string file)
        {
            // A file becomes a recent file only if it was read. ShowProject runs either way and
            // shows whatever CurrentProject holds.
            if (projectManager.ReadProject(file))
            {
                configManager.AddRecentFile(file);
            }
            ShowProject();
        }

        void ShowProject()
        {
            // The running monitors are stopped before the list is refilled, because they belong to
            // the previous project's connections.
            Monitor(null);
            Text = "Database Monitor - " + ProjectManager.CurrentProject.ProjectFullPath;
            connectionList.Items.Clear();
            connectionList.Items.AddRange(ProjectManager.CurrentProject.Connections.ToArray());
        }

        void NewProject()
        {
            string file = AskFileName(new SaveFileDialog());
            if (file != null)
            {
                projectManager.CreateNewProject(file);
                configManager.AddRecentFile(file);
                ShowProject();
            }
        }

        void OpenProject()
        {
            string file = AskFileName(new OpenFileDialog());
            // The file is asked for first. A Cancel from CheckProjectStatus then leaves the
            // current project open.
            if (file != null && projectManager.CheckProjectStatus() != DialogResult.Cancel)
            {
                ReadProject(file);
            }
        }

        void SaveProject()
        {
            // An empty path means the project was never saved, so the user is asked for a file
            // name.
            if (ProjectManager.CurrentProject.ProjectFullPath.Length == 0)
            {
                SaveProjectAs();
                return;
            }
            projectManager.SaveProject();
            configManager.AddRecentFile(ProjectManager.CurrentProject.ProjectFullPath);
        }

        void SaveProjectAs()
        {
            string file = AskFileName(new SaveFileDialog());
            if (file != null)
            {
                projectManager.SaveProject(file);
                configManager.AddRecentFile(file);
                // Only the title is updated. The connection list and the running monitors stay as
                // they are, because the project content has not changed.
                Text = "Database Monitor - " + file;
            }
        }

        static string AskFileName(FileDialog dialog)
        {
            // The dialog passed in is disposed here, so callers pass a new one each time.
            using (dialog)
            {
                dialog.Filter = "Database Monitor project (*.dmproj)|*.dmproj";
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }

        void AddConnection()
        {
            using (Form dialog = new Form())
            {
                TextBox name = new TextBox { Dock = DockStyle.Top };
                ComboBox engine = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
                // None is left out, and the first engine is preselected, so SelectedItem is never
                // null when the cast below runs.
                engine.Items.AddRange(Enum.GetValues(typeof(ProviderType)).Cast<object>().Where(t => (ProviderType)t != ProviderType.None).ToArray());
                engine.SelectedIndex = 0;
                TextBox connectionString = new TextBox { Dock = DockStyle.Top };
                Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                dialog.Text = "Add Connection";
                dialog.Size = new System.Drawing.Size(500, 220);
                dialog.AcceptButton = ok;
                // Top-docked controls are added in reverse, because the last one added docks first
                // at the top. The dialog therefore shows Name, Engine and Connection string from
                // top to bottom, with OK at the bottom.
                dialog.Controls.AddRange(new Control[] { ok, connectionString, new Label { Text = "Connection string", Dock = DockStyle.Top },
                    engine, new Label { Text = "Engine", Dock = DockStyle.Top }, name, new Label { Text = "Name", Dock = DockStyle.Top } });
                // An empty name silently discards the input. The connection string is not checked
                // and is first used when the connection is monitored.
                if (dialog.ShowDialog(this) == DialogResult.OK && name.Text.Length > 0)
                {
                    ConnectionData cd = new ConnectionData { Name = name.Text, ProviderType = (ProviderType)engine.SelectedItem, ConnectionString = connectionString.Text };
                    ProjectManager.CurrentProject.Connections.Add(cd);
                    connectionList.Items.Add(cd);
                    // Selecting the new item raises SelectedIndexChanged, which starts monitoring
                    // it right away.
                    connectionList.SelectedItem = cd;
                }
            }
        }

        /// <summary>
        /// Stops the monitors of the previous connection, then shows those of this one.
        /// </summary>
        void Monitor(ConnectionData cd)
        {
            if (monitorContainer != null)
            {
                // The order is stop, remove from the panel, dispose. Stopping comes first so no
                // timer fires on a control that is already gone.
                monitorContainer.Stop();
                monitorPanel.Controls.Remove(monitorContainer);
                monitorContainer.Dispose();
                monitorContainer = null;
            }
            if (cd == null)
            {
                return;
            }
            // A new DatabaseMonitor is built for each selection, and InitMonitors must run before
            // the container for the engine is fetched.
            DatabaseMonitor databaseMonitor = new DatabaseMonitor();
            databaseMonitor.InitMonitors();
            MonitorDataContainer container = databaseMonitor.GetMonitorContainer(cd.ProviderType);
            monitorContainer = new MonitorContainerControl();
            monitorContainer.Init(cd, container);
            monitorPanel.Controls.Add(monitorContainer);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A Cancel keeps the window open with everything still running. Otherwise the monitors
            // are stopped before the form closes.
            if (projectManager.CheckProjectStatus() == DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
            Monitor(null);
            base.OnFormClosing(e);
        }
    }
}
