/*
 * Holds one editable coordinate list and its selected coordinate, and relays changes through
 * OnCoordinateListChanged, which passes the current list to listeners. A list is swapped in
 * through CoordinateList or LoadCoordinates, and both drop the selection. When constructed with an
 * area source, deletions keep at least one polygon corner, and deleting all keeps the south-west
 * corner; without one, any coordinate may be removed. Selection changes also call
 * CommandManager.InvalidateRequerySuggested so WPF re-evaluates the delete commands' CanExecute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DataModel;
using belteFen.Commands;

namespace belteFen.ViewModels
{
    public class CoordinateViewModel : ModelBase
    {
        /// <summary>
        /// Null when editing plain coordinate lists, as BuildingViewModel does; non-null switches
        /// the delete commands to area-source rules.
        /// </summary>
        private readonly AreaSource m_areaSource;
        private CoordinateList m_coordinateList;
        private Coordinate m_selectedCoordinate;

        private ICommand m_deleteCoordinateCommand;
        private ICommand m_deleteAllCoordinatesCommand;

        public event Action<CoordinateList> OnCoordinateListChanged;

        public CoordinateList CoordinateList
        {
            get { return m_coordinateList; }
            set
            {
                if (m_coordinateList != value)
                {
                    m_coordinateList = value;
                    OnPropertyChanged("CoordinateList");
                    // Resetting the selection avoids keeping a coordinate that belongs to the
                    // previous list.
                    SelectedCoordinate = null;

                    InvokeCoordinateListChanged();
                }
            }
        }

        public Coordinate SelectedCoordinate
        {
            get { return m_selectedCoordinate; }
            set
            {
                if (m_selectedCoordinate != value)
                {
                    m_selectedCoordinate = value;
                    OnPropertyChanged("SelectedCoordinate");

                    InvokeCoordinateListChanged();

                    // The delete commands' CanExecute depends on the selection, so WPF is asked to
                    // query them again.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public ICommand DeleteCoordinateCommand
        {
            get { return m_deleteCoordinateCommand ?? (m_deleteCoordinateCommand = new RelayCommand(p => DeleteCoordinate(), p => CanDeleteCoordinate())); }
        }

        public ICommand DeleteAllCoordinatesCommand
        {
            get { return m_deleteAllCoordinatesCommand ?? (m_deleteAllCoordinatesCommand = new RelayCommand(p => DeleteAllCoordinates(), p => CanDeleteAllCoordinates())); }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="areaSource">Only applicable for area sources</param>
        public CoordinateViewModel(AreaSource areaSource = null)
        {
            m_areaSource = areaSource;

            // Only load coordinates if for a new area source (otherwise, area source corners will be saved as CoordinateList at file load stage and not read in from coordinates list)
            if (areaSource != null)
            {
                CoordinateList = areaSource.PolygonCorners;
            }
        }

        public void LoadCoordinates(CoordinateList coordinateList)
        {
            // Only the selection is cleared before switching; the previously loaded list keeps its
            // coordinates.
            SelectedCoordinate = null;
            CoordinateList = coordinateList;
        }
        
        public void AddCoordinate(double latitude, double longitude)
        {
            if (m_coordinateList == null)
            {
                return;
            }

            // With no selection the new point goes to the front. Otherwise it goes right after the
            // selected one, e.g. a selection at index 2 inserts at index 3. The new point then
            // becomes the selection, so consecutive adds follow one another.
            var coordIndex = 0;

            if (m_selectedCoordinate != null)
            {
                // Add coordinate after selected coordinate (if exists)
                coordIndex = m_coordinateList.Coordinates.IndexOf(m_selectedCoordinate) + 1;
            }

            var coordinate = new Coordinate(latitude, longitude);

            m_coordinateList.AddCoordinate(coordinate, coordIndex);
            SelectedCoordinate = coordinate;

            InvokeCoordinateListChanged();
        }

        private bool CanDeleteCoordinate()
        {
            // In area mode the last remaining corner cannot be deleted; the count is only checked
            // in that mode.
            if (m_areaSource == null)
            {
                return m_selectedCoordinate != null;
            }
            else
            {
                // Ensure that at least one coordinate always remains for an area source
                return m_coordinateList.Coordinates.Count > 1 && m_selectedCoordinate != null;
            }
        }

        private void DeleteCoordinate()
        {
            // The index is read before deleting so the coordinate that moves into that slot is
            // selected next. If the deleted one was last, the new last one is chosen, or null once
            // the list is empty.
            var index = m_coordinateList.Coordinates.IndexOf(m_selectedCoordinate);

            m_coordinateList.DeleteCoordinate(SelectedCoordinate);

            if (index < m_coordinateList.Coordinates.Count)
            {
                SelectedCoordinate = m_coordinateList.Coordinates[index];
            }
            else
            {
                SelectedCoordinate = m_coordinateList.Coordinates.LastOrDefault();
            }

            InvokeCoordinateListChanged();
        }

        private bool CanDeleteAllCoordinates()
        {
            if (m_coordinateList == null)
            {
                return false;
            }

            if (m_areaSource == null)
            {
                return m_coordinateList.Coordinates.Count > 0;
            }
            else
            {
                // In area mode, deleting all is enabled only when there is more than the single
                // corner that would be kept.
                return m_coordinateList.Coordinates.Count > 1;
            }
        }

        private void DeleteAllCoordinates()
        {
            if (m_areaSource == null)
            {
                Clear();
                return;
            }
            
            // Do not delete south-west area source corner or it may not be possible to save change back to areasource (capability would need to be added to areasource class)...
            var swCorner = m_areaSource.GetAreaSourceSouthWestCorner();

            // Targets are gathered first and removed in a second loop, so the list is not modified
            // while it is being enumerated. Every coordinate that compares unequal (!=) to the
            // south-west corner is removed.
            var coordinatesToDelete = new List<Coordinate>();

            foreach (var coordinate in CoordinateList.Coordinates)
            {
                if (coordinate != swCorner)
                {
                    coordinatesToDelete.Add(coordinate);
                }
            }

            // Delete all coordinates except for SW corner
            foreach (var coordinateToDelete in coordinatesToDelete)
            {
                CoordinateList.DeleteCoordinate(coordinateToDelete);
            }

            // The kept corner becomes the selection.
            SelectedCoordinate = swCorner;

            InvokeCoordinateListChanged();
        }

        public void InvokeCoordinateListChanged()
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // handler unsubscribes in between.
            var handler = OnCoordinateListChanged;
            if (handler != null)
            {
                handler(CoordinateList);
            }
        }

        /// <summary>
        /// Empties the current list in place and clears the selection, applying no area-source
        /// rule; it does not call InvokeCoordinateListChanged itself.
        /// </summary>
        public void Clear()
        {
            SelectedCoordinate = null;
            if (m_coordinateList != null)
            {
                m_coordinateList.Coordinates.Clear();
            }
        }
    }
}
