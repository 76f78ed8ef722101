using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Cymevio.Framework.Data;

namespace Cymevio.Database.Main.Data.Project
{
    /// <summary>
    /// The content of a project file: its name and its connections.
    /// </summary>
    public class ProjectData
    {
        public string ProjectName { get; set; } = string.Empty;
        public string ProjectFullPath { get; set; } = string.Empty;

        [XmlIgnore]
        public bool IsChanged { get; set; }

        public ObservableCollection<ConnectionData> Connections { get; } = new ObservableCollection<ConnectionData>();
    }
}
