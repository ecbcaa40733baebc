using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DataModel;
using belteFen.Commands;

namespace belteFen.ViewModels
{
    /// <summary>
    /// Places and edits the sources of CurrentProject. A map click places a source of
    /// SelectedSourceType, takes one end of a line, or adds a corner to the selected polygon area
    /// source.
    /// </summary>
    public class SourcesViewModel : ViewModelBase
    {
        #region Fields

        private MapProject m_currentProject;
        private SourceType m_selectedSourceType = SourceType.Point;
        private Source m_selectedSource;
        private CoordinateViewModel m_polygonCoordinateViewModel;
        private Coordinate m_lastLineSourceCoordinate;
        private ICommand m_deleteSourceCommand;

        #endregion

        #region Properties

        public MapProject CurrentProject
        {
            get { return m_currentProject; }
            set
            {
                if (m_currentProject == value)
                    return;

                m_currentProject = value;
                SelectedSource = null;
                LastLineSourceCoordinate = null;
                OnPropertyChanged("CurrentProject");
            }
        }

        /// <summary>
        /// The kind of source that the next map click places. A change drops a half-placed line.
        /// </summary>
        public SourceType SelectedSourceType
        {
            get { return m_selectedSourceType; }
            set
            {
                if (m_selectedSourceType == value)
                    return;

                m_selectedSourceType = value;
                LastLineSourceCoordinate = null;
                OnPropertyChanged("SelectedSourceType");
            }
        }

        /// <summary>
        /// A selected area source gets its corners edited through PolygonCoordinateViewModel. A
        /// change of the source itself (its area type or radius) is raised as a change of the
        /// selection, so the map redraws.
        /// </summary>
        public Source SelectedSource
        {
            get { return m_selectedSource; }
            set
            {
                if (m_selectedSource == value)
                    return;

                if (m_selectedSource != null)
                    m_selectedSource.PropertyChanged -= SelectedSource_PropertyChanged;

                m_selectedSource = value;

                if (m_selectedSource != null)
                    m_selectedSource.PropertyChanged += SelectedSource_PropertyChanged;

                var areaSource = m_selectedSource as AreaSource;
                PolygonCoordinateViewModel = areaSource != null ? new CoordinateViewModel(areaSource) : null;
                OnPropertyChanged("SelectedSource");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public CoordinateViewModel PolygonCoordinateViewModel
        {
            get { return m_polygonCoordinateViewModel; }
            private set
            {
                m_polygonCoordinateViewModel = value;
                if (m_polygonCoordinateViewModel != null)
                    m_polygonCoordinateViewModel.OnCoordinateListChanged += coordinateList => OnPropertyChanged("PolygonCoordinateViewModel");

                OnPropertyChanged("PolygonCoordinateViewModel");
            }
        }

        /// <summary>
        /// The first end of a line source whose second end is not yet placed.
        /// </summary>
        public Coordinate LastLineSourceCoordinate
        {
            get { return m_lastLineSourceCoordinate; }
            private set
            {
                if (m_lastLineSourceCoordinate == value)
                    return;

                m_lastLineSourceCoordinate = value;
                OnPropertyChanged("LastLineSourceCoordinate");
            }
        }

        public ICommand DeleteSourceCommand
        {
            get { return m_deleteSourceCommand ?? (m_deleteSourceCommand = new RelayCommand(p => DeleteSource(), p => CanDeleteSource())); }
        }

        #endregion

        #region Functions

        public void CoordinateSelected(double latitude, double longitude)
        {
            if (m_currentProject == null)
                return;

            var coordinate = new Coordinate(latitude, longitude);
            var areaSource = m_selectedSource as AreaSource;

            switch (m_selectedSourceType)
            {
                case SourceType.Line:
                    if (m_lastLineSourceCoordinate == null)
                    {
                        LastLineSourceCoordinate = coordinate;
                    }
                    else
                    {
                        var lineStart = m_lastLineSourceCoordinate;
                        LastLineSourceCoordinate = null;
                        AddSource(new LineSource(lineStart, coordinate));
                    }
                    break;
                case SourceType.Area:
                    if (areaSource != null && areaSource.AreaSourceType == AreaSourceType.Polygon)
                        m_polygonCoordinateViewModel.AddCoordinate(latitude, longitude);
                    else
                        AddSource(new AreaSource(coordinate));
                    break;
                default:
                    AddSource(new Source(m_selectedSourceType, coordinate));
                    break;
            }
        }

        /// <summary>
        /// Gives the source the first ID "S1", "S2", ... not yet used, adds it and selects it.
        /// </summary>
        private void AddSource(Source source)
        {
            int number = m_currentProject.Sources.Count + 1;
            while (m_currentProject.Sources.Any(p => p.ID == "S" + number))
                number++;

            source.ID = "S" + number;
            m_currentProject.Sources.Add(source);
            SelectedSource = source;
        }

        private void SelectedSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("SelectedSource");
        }

        private bool CanDeleteSource()
        {
            return m_selectedSource != null;
        }

        private void DeleteSource()
        {
            m_currentProject.Sources.Remove(m_selectedSource);
            SelectedSource = null;
        }

        public void Clear()
        {
            if (m_currentProject != null)
                m_currentProject.Sources.Clear();

            SelectedSource = null;
            LastLineSourceCoordinate = null;
        }

        #endregion
    }
}
