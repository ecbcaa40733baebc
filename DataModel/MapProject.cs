using System.Collections.ObjectModel;
using System.Xml.Serialization;
using DataModel.Utilities;

namespace DataModel
{
    /// <summary>
    /// One site's geometry, kept as an XML file at ProjectPath.
    /// </summary>
    public class MapProject : ModelBase
    {
        private MapProvider m_mapProvider = MapProvider.GOOGLE_HYBRID;

        public MapProject()
        {
            ApplicationSite = new Site();
            Buildings = new ObservableCollection<Building>();
            DiscreteReceptors = new CoordinateList();
            SiteBoundary = new CoordinateList { ConnectCoordinates = true };
            Sources = new ObservableCollection<Source>();
            FineGrid = new Grid();
            PointExclusionGrid = new Grid();
        }

        public string Name { get; set; }

        /// <summary>
        /// Where the project was loaded from or is saved to; set by the caller, not stored.
        /// </summary>
        [XmlIgnore]
        public string ProjectPath { get; set; }

        public Site ApplicationSite { get; set; }

        public ObservableCollection<Building> Buildings { get; set; }

        public CoordinateList DiscreteReceptors { get; set; }

        public CoordinateList SiteBoundary { get; set; }

        public ObservableCollection<Source> Sources { get; set; }

        public Grid FineGrid { get; set; }

        public Grid PointExclusionGrid { get; set; }

        public MapProvider MapProvider
        {
            get { return m_mapProvider; }
            set
            {
                if (m_mapProvider == value)
                    return;

                m_mapProvider = value;
                OnPropertyChanged("MapProvider");
            }
        }

        public static MapProject CreateNew(string name)
        {
            return new MapProject { Name = name };
        }

        /// <summary>
        /// Throws when the file is missing or does not hold a project.
        /// </summary>
        public static MapProject LoadFromXml(string filename)
        {
            return SerializeHelper.DeserializeFromXml<MapProject>(filename);
        }

        public void SaveToXml(string filename)
        {
            SerializeHelper.SerializeToXml(this, filename);
        }
    }
}
