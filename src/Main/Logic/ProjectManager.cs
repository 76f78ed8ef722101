/*
 * Holds a single project in a static field, so every ProjectManager instance sees and replaces the
 * same one, and stores it as an encrypted, serialized blob in an archive entry named "data".
 * Reading extracts that entry and decrypts it with the key field. Saving encrypts into memory and
 * writes the result back into the archive. A handler on the project's Connections collection sets
 * IsChanged; each replacement detaches it from the old project first and attaches it to the new
 * one afterwards. Creating a project first offers to save unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cymevio.Framework.Services;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Cymevio.Database.Main.Data.Project;
using Cymevio.Database.Monitoring;
using Cymevio.Common.Framework;
using Cymevio.Framework.Compress;
using System.IO;
using System.Security.Cryptography;
using DevComponents.DotNetBar;
namespace Cymevio.Database.Main.Logic
{
    [Serializable()]
    public class ProjectManager : IDisposable
    {
        /// <summary>
        /// The per-user application data folder with a fixed subfolder, joined with a backslash.
        /// </summary>
        public static string ApplicationDataFolder =
             Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Cymevio Software\\Database Manager";
        public static String DefaultProjectFile = Path.Combine(ApplicationDataFolder, "Default.dmproj");
        #region Variables
        private MonitorFrame mainFrame;
        private IMessageService ims;
        bool disposed;
        /// <summary>
        /// Static, so constructing another ProjectManager replaces the project that earlier
        /// instances were working on.
        /// </summary>
        private static ProjectData currentProject;
        /// <summary>
        /// The same key is passed to encryption and decryption, so a file opens only with the key
        /// it was written with.
        /// </summary>
        private string projectFileKey = "<PROJECT_FILE_KEY>";

        RijndaelHelper encHelper = RijndaelHelper.Create();
        #endregion
        #region Constructor
        /// <summary>
        /// No handler is attached here, so connection changes mark nothing until CreateNewProject
        /// or ReadProject calls AddEvents.
        /// </summary>
        public ProjectManager(MonitorFrame mainFrame, IMessageService ims)
        {
            CurrentProject = new ProjectData();
            this.mainFrame = mainFrame;
            this.ims = ims;
        }
        #endregion
        #region Dispose
        public void Dispose()
        {
            // The flag makes a second Dispose call a no-op.
            if (!disposed)
            {
                //Clean up resources
                RemoveEvents();
            }
            disposed = true;
        }
        #endregion

        #region Properties
        public static ProjectData CurrentProject
        {
            get
            {
                return currentProject;
            }
            set
            {
                currentProject = value;
            }
        }
        #endregion
        #region Methods
        private void AddEvents()
        {
            CurrentProject.Connections.CollectionChanged += Connections_CollectionChanged;
        }
        private void Connections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of collection change sets the flag, not only Add and Remove.
            CurrentProject.IsChanged = true;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                object addItem = e.NewItems[0];
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                object removeItem = e.OldItems[0];
            }
        }
        private void RemoveEvents()
        {
            CurrentProject.Connections.CollectionChanged -= Connections_CollectionChanged;
        }
        /// <summary>
        /// Only a changed project triggers the prompt, and Cancel leaves it in place. The new
        /// project is saved at once, so the file exists afterwards unless projectFile is empty, in
        /// which case SaveProject writes nothing.
        /// </summary>
        public void CreateNewProject(String projectFile)
        {
            if (currentProject != null)
            {
                if (currentProject.IsChanged)
                {
                    DialogResult dr = CheckProjectStatus();
                    if (dr == DialogResult.Cancel)
                    {
                        return;
                    }
                }
            }
            // The handler is detached while CurrentProject is still the old project; after the
            // swap this call would target the new collection and leave the old one attached.
            RemoveEvents();
            CurrentProject = new ProjectData();

            CurrentProject.ProjectFullPath = projectFile;
            CurrentProject.ProjectName = "Default";
            AddEvents();
            SaveProject();
        }
        /// <summary>
        /// Returns false for a missing file, with a warning and the current project kept but no
        /// handler attached. It also returns false for an unreadable file, with an error and an
        /// empty project replacing the current one.
        /// </summary>
        public bool ReadProject(String projectFile)
        {
            bool readOk = true;

            ProjectData tempProject;
            RemoveEvents();
            if (File.Exists(projectFile))
            {

                tempProject = null;
                try
                {
                    ICompress compress = new IonicZip();
                    // Extracts the archive entry "data" as a stream for decryption.
                    Stream str = compress.ExractFile(projectFile, "data", "");

                    tempProject = encHelper.DeserializeAndDecryptFile<ProjectData>(str, projectFileKey);
                    // Points later saves back at the file that was just opened.
                    tempProject.ProjectFullPath = projectFile;
                  
                }
                catch (Exception)
                {
                    // Any failure in extraction, decryption or deserialization ends up here with
                    // the same message.
                    ims.ShowErrorDialog("Could not open the project file or it is not a project file.");
                    tempProject = new ProjectData();
                    readOk = false;
                }
                CurrentProject = tempProject;
            }
            else
            {
                ims.ShowWarningDialog("Coould not find the project file:" + projectFile);
                return false;
            }
            AddEvents();
            return readOk;
        }

        public void SaveProject()
        {
            // An empty path skips saving entirely and leaves IsChanged as it was.
            if (CurrentProject.ProjectFullPath.Length > 0)
            {
                try
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        encHelper.SerializeAndEncryptFile(CurrentProject, memoryStream, projectFileKey);
                        // Serializing leaves the position at the end; rewinding lets the archive
                        // read the bytes from the start.
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        ICompress compress = new IonicZip();
                        compress.SaveFile(CurrentProject.ProjectFullPath, "data", string.Empty, memoryStream);
                        // Cleared only after SaveFile returns, so a failed save leaves the project
                        // marked changed.
                        CurrentProject.IsChanged = false;
                    }
                }
                catch (Exception ex)
                {
                    ims.ShowErrorDialog(ex);
                }
            }
           
        }
        public void SaveProject(string newFileName)
        {
            // An empty name keeps the current path, making this the same as SaveProject().
            if (newFileName.Length > 0)
            {
                CurrentProject.ProjectFullPath = newFileName;
            }
            SaveProject();
        }
        /// <summary>
        /// Returns None when nothing changed, otherwise the user's choice; Yes saves before
        /// returning, and callers treat only Cancel as an abort.
        /// </summary>
        public DialogResult CheckProjectStatus()
        {
            DialogResult dr = DialogResult.None;
            if (currentProject.IsChanged)
            {
                dr = MessageBoxEx.Show("Project file was modified. Do you want to save current project?", "Save Project",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    SaveProject();
                }
            }
            return dr;
        }
        #endregion
    }
}
