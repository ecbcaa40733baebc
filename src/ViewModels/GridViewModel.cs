/*
 * Builds a rectangular grid of latitude and longitude lines from two clicked corners and two metre
 * spacings, keeps a list of excluded grid intersections, and writes the result into the project
 * and to CSV. A readonly flag chosen at construction decides whether the project's
 * PointExclusionGrid or its FineGrid is used, and which CSV layout SaveGrid writes. Map clicks go
 * to CoordinateClicked, which places or moves corners and calls DrawGrid. DrawGrid rebuilds the
 * line lists, copies corners, spacings and excluded points back into the project grid through
 * UpdateGrid, and raises OnGridChanged. Picking one horizontal and one vertical line selects their
 * intersection, which the add and remove commands toggle in the excluded list. The four other view
 * models passed in are only stored and exposed as properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DataModel;
using DataModel.Utilities;
using Google.Api.Maps.Service;
using belteFen.Commands;
using belteFen.Utilities;
using System.ComponentModel;
using Microsoft.Win32;

namespace belteFen.ViewModels
{
    public class GridViewModel : ViewModelBase
    {
        #region Fields

        private MapProject m_currentProject;
        /// <summary>
        /// Both spacings start at 50 and are replaced by the project's values in LoadGrid. DrawGrid
        /// treats them as metres on a sphere of radius 6378137.
        /// </summary>
        private double m_spacingVertical = 50d;
        private double m_spacingHorizontal = 50d;
        private BindingList<Coordinate> m_corners;
        private Coordinate m_selectedCorner;
        private BindingList<Tuple<Coordinate, Coordinate>> m_horizontalGridLines;
        private BindingList<Tuple<Coordinate, Coordinate>> m_verticalGridLines;
        private bool m_showBuildings = true;
        private bool m_showDiscreteReceptors = true;
        private bool m_showSources = true;
        private bool m_showSiteBoundary = true;
        private Tuple<Coordinate, Coordinate> m_selectedVerticalGridLine;
        private Tuple<Coordinate, Coordinate> m_selectedHorizontalGridLine;
        /// <summary>
        /// Readonly, so the choice of project grid and export format is fixed for the object's
        /// lifetime.
        /// </summary>
        private readonly bool m_showExcludedPoints;
        private readonly BindingList<Coordinate> m_excludedGridPoints;
        private Coordinate m_selectedGridPoint;
        private ICommand m_saveGridCommand;
        private ICommand m_clearGridCommand;
        private ICommand m_addGridPointCommand;
        private ICommand m_removeGridPointCommand;
        /// <summary>
        /// Bounds of the grid in degrees as snapped by the last DrawGrid. Only DrawGrid writes
        /// them.
        /// </summary>
        private double m_latStart;
        private double m_longStart;
        private double m_latEnd;
        private double m_longEnd;
        /// <summary>
        /// These hold interval counts, which are one less than the number of lines drawn.
        /// </summary>
        private int m_numLatLines;
        private int m_numLongLines;

        #endregion

        public GridViewModel(
            bool showExcludedGridPoints,
            BuildingViewModel buildingViewModel,
            DiscreteReceptorsViewModel discreteReceptorViewModel,
            SiteBoundaryViewModel siteBoundaryViewModel,
            SourcesViewModel sourcesViewModel)
        {
            this.m_showExcludedPoints = showExcludedGridPoints;
            this.m_corners = new BindingList<Coordinate>();
            this.m_horizontalGridLines = new BindingList<Tuple<Coordinate, Coordinate>>();
            this.m_verticalGridLines = new BindingList<Tuple<Coordinate, Coordinate>>();
            this.m_excludedGridPoints = new BindingList<Coordinate>();

            this.BuildingViewModel = buildingViewModel;
            this.DiscreteReceptorViewModel = discreteReceptorViewModel;
            this.SiteBoundaryViewModel = siteBoundaryViewModel;
            this.SourcesViewModel = sourcesViewModel;
        }

        #region Properties

        public BuildingViewModel BuildingViewModel { get; private set; }

        public DiscreteReceptorsViewModel DiscreteReceptorViewModel { get; private set; }

        public SiteBoundaryViewModel SiteBoundaryViewModel { get; private set; }

        public SourcesViewModel SourcesViewModel { get; private set; }

        public MapProject CurrentProject
        {
            get
            {
                return this.m_currentProject;
            }

            set
            {
                if (this.m_currentProject == value)
                {
                    return;
                }

                this.m_currentProject = value;
                this.OnPropertyChanged("CurrentProject");
                // Each change of project reloads corners, spacings and excluded points from the
                // new project.
                this.LoadGrid();
            }
        }

        public BindingList<Coordinate> Corners
        {
            get
            {
                return this.m_corners;
            }
        }

        public Coordinate SelectedCorner
        {
            get
            {
                return this.m_selectedCorner;
            }

            set
            {
                if (this.m_selectedCorner == value)
                {
                    return;
                }

                this.m_selectedCorner = value;
                this.OnPropertyChanged("SelectedCorner");
                // Only raises OnGridChanged for the map's highlight; the grid is not rebuilt.
                this.InvokeGridChanged();
            }
        }

        public double SpacingVertical
        {
            get
            {
                return this.m_spacingVertical;
            }

            set
            {
                if (this.m_spacingVertical == value)
                {
                    return;
                }

                this.m_spacingVertical = value;
                this.OnPropertyChanged("SpacingVertical");
                // Redrawing through the property uses DrawGrid's default, so with two corners
                // present every excluded point is discarded when the spacing changes.
                this.DrawGrid();
            }
        }

        public double SpacingHorizontal
        {
            get
            {
                return this.m_spacingHorizontal;
            }

            set
            {
                if (this.m_spacingHorizontal == value)
                {
                    return;
                }

                this.m_spacingHorizontal = value;
                this.OnPropertyChanged("SpacingHorizontal");
                this.DrawGrid();
            }
        }

        public BindingList<Tuple<Coordinate, Coordinate>> HorizontalGridLines
        {
            get { return m_horizontalGridLines; }
        }

        public BindingList<Tuple<Coordinate, Coordinate>> VerticalGridLines
        {
            get { return m_verticalGridLines; }
        }

        /// <summary>
        /// These setters have no equality check and raise no PropertyChanged; they only raise
        /// OnGridChanged.
        /// </summary>
        public bool ShowBuildings
        {
            get { return m_showBuildings; }
            set
            {
                m_showBuildings = value;
                this.InvokeGridChanged();
            }
        }

        public bool ShowDiscreteReceptors
        {
            get { return m_showDiscreteReceptors; }
            set
            {
                m_showDiscreteReceptors = value;
                this.InvokeGridChanged();
            }
        }

        public bool ShowSources
        {
            get { return m_showSources; }
            set
            {
                m_showSources = value;
                this.InvokeGridChanged();
            }
        }
       
        public bool ShowSiteBoundary
        {
            get { return m_showSiteBoundary; }
            set
            {
                m_showSiteBoundary = value;
                this.InvokeGridChanged();
            }
        }
        
        public Tuple<Coordinate, Coordinate> SelectedVerticalGridLine
        {
            get
            {
                return m_selectedVerticalGridLine;
            }
            set
            {
                if (m_selectedVerticalGridLine == value)
                {
                    return;
                }

                m_selectedVerticalGridLine = value;
                this.OnPropertyChanged("SelectedVerticalGridLine");
                // The selected point is recomputed from the new line pair before the map is told
                // to redraw. Requerying commands refreshes the enabled state of add and remove.
                this.UpdateSelectedGridPoint();
                this.InvokeGridChanged();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public Tuple<Coordinate, Coordinate> SelectedHorizontalGridLine
        {
            get { return m_selectedHorizontalGridLine; }
            set
            {
                if (m_selectedHorizontalGridLine == value)
                {
                    return;
                }

                m_selectedHorizontalGridLine = value;
                this.OnPropertyChanged("SelectedHorizontalGridLine");
                this.UpdateSelectedGridPoint();
                this.InvokeGridChanged();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public bool ShowExcludedPoints
        {
            get { return m_showExcludedPoints; }
        }

        public BindingList<Coordinate> ExcludedGridPoints
        {
            get { return m_excludedGridPoints; }
        }

        public Coordinate SelectedGridPoint
        {
            get
            {
                return m_selectedGridPoint;
            }

            set
            {
                if (m_selectedGridPoint == value)
                {
                    return;
                }

                m_selectedGridPoint = value;
                this.OnPropertyChanged("SelectedGridPoint");
                // Setting a point moves the selected lines to match it; see
                // SelectedGridPointUpdated.
                this.SelectedGridPointUpdated();
            }
        }

        public ICommand SaveGridCommand
        {
            get
            {
                return m_saveGridCommand ?? (m_saveGridCommand = new RelayCommand(
                    p => this.SaveGrid(),
                    p => this.CanSaveGrid()));
            }
        }

        public ICommand ClearGridCommand
        {
            get
            {
                return m_clearGridCommand ?? (m_clearGridCommand = new RelayCommand(
                    p => this.ClearGrid(),
                    p => this.CanClearGrid()));
            }
        }

        public ICommand AddGridPointCommand
        {
            get
            {
                return m_addGridPointCommand ?? (m_addGridPointCommand = new RelayCommand(
                    p => this.AddGridPoint(),
                    p => this.CanAddGridPoint()));
            }
        }

        public ICommand RemoveGridPointCommand
        {
            get
            {
                return m_removeGridPointCommand ?? (m_removeGridPointCommand = new RelayCommand(
                    p => this.RemoveGridPoint(),
                    p => this.CanRemoveGridPoint()));
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// A parameterless signal raised after almost every visible change, including selection and
        /// display-flag changes.
        /// </summary>
        public event Action OnGridChanged;

        #endregion

        #region Functions

        private void LoadGrid()
        {
            // Remove existing content...
            this.ClearGrid(false);

            // ClearGrid was called with false just before this, so the empty lists are not written
            // over the new project's grid before it is read here.
            if (this.m_currentProject != null)
            {
                Grid grid = this.m_showExcludedPoints ? this.m_currentProject.PointExclusionGrid : this.m_currentProject.FineGrid;
                // Writes the fields directly instead of the properties, because the setters would
                // call DrawGrid and clear excluded points before the corners were loaded.
                // PropertyChanged is raised at the end instead.
                this.m_spacingVertical = grid.SpacingVertical;
                this.m_spacingHorizontal = grid.SpacingHorizontal;

                //Load the grid...
                foreach (Coordinate coordinate in grid.Corners)
                {
                    this.m_corners.Add(coordinate);
                }

                foreach (Coordinate coordinate in grid.ExcludedGridPoints)
                {
                    this.m_excludedGridPoints.Add(coordinate);
                }
            }

            // Passing false keeps the excluded points just loaded. With fewer than two corners no
            // lines are built, but UpdateGrid and OnGridChanged still run.
            this.DrawGrid(false);
            this.OnPropertyChanged("SpacingHorizontal");
            this.OnPropertyChanged("SpacingVertical");
        }

        private void UpdateGrid()
        {
            if (this.m_currentProject != null)
            {
                Grid grid = this.m_showExcludedPoints ? this.m_currentProject.PointExclusionGrid : this.m_currentProject.FineGrid;
                // ToList puts new List copies of the binding lists into the project grid, although
                // the Coordinate objects inside them are shared.
                grid.Corners = this.Corners.ToList();
                grid.ExcludedGridPoints = this.ExcludedGridPoints.ToList();
                grid.SpacingHorizontal = this.SpacingHorizontal;
                grid.SpacingVertical = this.SpacingVertical;
            }
        }

        /// <summary>
        /// The first click sets corner 0. The second sets corner 1 and selects it. Later clicks
        /// replace whichever corner is selected, at the same index. With neither corner selected, a
        /// third click is ignored. For example, clicks A, B, C give corners A and C, with C
        /// selected.
        /// </summary>
        public void CoordinateClicked(Coordinate coordinate)
        {
            if (this.m_corners.Count == 0)
            {
                this.m_corners.Add(coordinate);
            }
            else if (this.m_corners.Count == 1)
            {
                this.m_corners.Add(coordinate);
                this.SelectedCorner = coordinate;
            }
            else
            {
                if (this.SelectedCorner == this.m_corners[0])
                {
                    this.m_corners.RemoveAt(0);
                    // RemoveAt followed by Insert keeps the replaced corner at its index, so the
                    // other corner's position in the list does not change.
                    this.m_corners.Insert(0, coordinate);
                    this.SelectedCorner = coordinate;
                }
                else if (this.SelectedCorner == this.m_corners[1])
                {
                    this.m_corners.RemoveAt(1);
                    this.m_corners.Insert(1, coordinate);
                    this.SelectedCorner = coordinate;
                }
                else
                {
                    // Nothing moved, so the grid and its excluded points stay as they are.
                    return;
                }
            }

            this.DrawGrid();
        }

        /// <summary>
        /// Lines are built only when exactly two corners exist, and the corners may be clicked in
        /// any order.
        /// </summary>
        private void DrawGrid(bool clearExcludedGridPoints = true)
        {
            // With fewer than two corners, the line lists are left untouched and only the project
            // sync and events run.
            if (this.m_corners.Count == 2)
            {
                this.VerticalGridLines.Clear();
                this.HorizontalGridLines.Clear();
                // Going through the properties resets the selected grid point and raises the
                // change notifications.
                this.SelectedHorizontalGridLine = null;
                this.SelectedVerticalGridLine = null;

                // Excluded points are matched to lines by exact coordinates, so after a rebuild
                // they would no longer line up. LoadGrid passes false to keep them.
                if (clearExcludedGridPoints)
                {
                    this.m_excludedGridPoints.Clear();
                }

                // The corners can be clicked in any order, because the bounds are taken as min and
                // max of the pair.
                this.m_latStart = this.m_corners.Min(p => p.Latitude);
                this.m_latEnd = this.m_corners.Max(p => p.Latitude);
                this.m_longStart = this.m_corners.Min(p => p.Longitude);
                this.m_longEnd = this.m_corners.Max(p => p.Longitude);

                //Horizontal Gridlines...              
                double hSpacing = this.SpacingHorizontal / 6378137.0 * 180 / Math.PI; //Define grid spacing in degrees...
                // Turns metres into degrees: 50 m gives about 0.000449 degrees of latitude. The
                // longitude step is divided by cos(latStart), so at 60 degrees it doubles to about
                // 0.000898. SpacingHorizontal sets the gap between horizontal lines, and
                // SpacingVertical sets the gap between vertical lines.
                double vSpacing = this.SpacingVertical / (6378137.0 * Math.Cos(Math.PI * this.m_latStart/180)) * 180 / Math.PI; //Define grid spacing in degrees...

                // The cast truncates to whole intervals, and the far edge is pulled back to match.
                // A latitude span of 0.002 at 0.000449 gives 4.45, which becomes 4 intervals (5
                // lines), and latEnd moves to latStart + 0.0018. A span shorter than one step
                // leaves 0 intervals and a single line.
                this.m_numLatLines = (int)((this.m_latEnd - this.m_latStart) / hSpacing);
                this.m_latEnd = this.m_latStart + this.m_numLatLines * hSpacing;
                this.m_numLongLines = (int)((this.m_longEnd - this.m_longStart) / vSpacing);
                this.m_longEnd = this.m_longStart + this.m_numLongLines * vSpacing;

                for (int i = 0; i <= this.m_numLatLines; i++)
                {
                    double newLat = this.m_latStart + i * hSpacing;
                    // Each horizontal line runs west to east across the snapped bounds, so Item1
                    // is its west end. The loop runs numLatLines + 1 times.
                    var line = new Tuple<Coordinate,Coordinate>(new Coordinate(newLat, this.m_longStart), new Coordinate(newLat, this.m_longEnd));
                    this.HorizontalGridLines.Add(line);
                }

                for (int i = 0; i <= this.m_numLongLines; i++)
                {
                    double newLong = this.m_longStart + i * vSpacing;
                    // Vertical lines run south to north, so Item1 is the south end.
                    // VerticalGridLines[0].Item1 is therefore the grid's south-west corner.
                    var line = new Tuple<Coordinate, Coordinate>(new Coordinate(this.m_latStart, newLong), new Coordinate(this.m_latEnd, newLong));
                    this.VerticalGridLines.Add(line);
                }
            }

            // The project grid is updated whether or not the lines were rebuilt.
            this.UpdateGrid();
            this.InvokeGridChanged();
            CommandManager.InvalidateRequerySuggested();
        }

        private bool CanSaveGrid()
        {
            // Whenever DrawGrid ran with two corners, each list has at least one line, so this
            // also tests whether a grid exists.
            return this.m_horizontalGridLines.Count > 0  && this.m_verticalGridLines.Count > 0;
        }

        private void SaveGrid()
        {
            // The excluded-points layout writes one row per intersection that is not excluded. The
            // outer loop runs over vertical lines (west to east) and the inner loop over
            // horizontal lines (south to north).
            if (this.ShowExcludedPoints)
            {
                var dialog = new SaveFileDialog();
                dialog.InitialDirectory = Path.GetDirectoryName(this.m_currentProject.ProjectPath);
                dialog.Filter = "CSV Files|*.csv";
                dialog.FileName = "RDR.csv";
                dialog.Title = "Save Refined Discrete Receptors";

                if (dialog.ShowDialog() == true)
                {
                    var filePath = dialog.FileName;

                    var table = new DataTable();
                    table.Columns.Add("RDR_ID");
                    table.Columns.Add("X");
                    table.Columns.Add("Y");

                    int numPoints = 0;
                    for (int i = 0; i < this.VerticalGridLines.Count; i++)
                    {
                        for (int j = 0; j < this.HorizontalGridLines.Count; j++)
                        {
                            var gridPoint = new Coordinate(
                                this.HorizontalGridLines[j].Item1.Latitude,
                                this.VerticalGridLines[i].Item1.Longitude);
                            // Uses exact floating-point equality. This matches because
                            // AddGridPoint builds excluded points from the same line coordinates.
                            if (!this.ExcludedGridPoints.Any(
                                    p => p.Latitude == gridPoint.Latitude && p.Longitude == gridPoint.Longitude))
                            {
                                DataRow row = table.NewRow();
                                // The counter only advances for written rows, so the IDs have no
                                // gaps. For example, 3 vertical by 2 horizontal lines with one
                                // excluded point give RDR1 to RDR5.
                                row["RDR_ID"] = "RDR" + (++numPoints);
                                // X comes from the Easting of the vertical line's south end, and Y
                                // from the Northing of the horizontal line's west end.
                                row["X"] = this.VerticalGridLines[i].Item1.Easting.ToString("#.00");
                                row["Y"] = this.HorizontalGridLines[j].Item1.Northing.ToString("#.00");
                                table.Rows.Add(row);
                            }
                        }
                    }

                    DataWriter.WriteDataTable(table, filePath);
                }
            }
            else
            {
                var dialog = new SaveFileDialog();
                dialog.InitialDirectory = Path.GetDirectoryName(this.m_currentProject.ProjectPath);
                dialog.Filter = "CSV Files|*.csv";
                dialog.FileName = "NESTEDGRID.csv";
                dialog.Title = "Save Nested Grid";

                if (dialog.ShowDialog() == true)
                {
                    var filePath = dialog.FileName;

                    // The nested-grid layout writes a single row describing the whole grid instead
                    // of listing its points.
                    var table = new DataTable
                    {
                        Columns = { "MinX", "SpacingX", "NumLinesX", "MinY", "SpacingY", "NumLinesY" }
                    };

                    DataRow row = table.NewRow();
                    // MinX and MinY both come from the south-west corner,
                    // VerticalGridLines[0].Item1.
                    row["MinX"] = this.VerticalGridLines[0].Item1.Easting.ToString("#.00");
                    row["SpacingX"] = this.SpacingVertical;
                    // NumLines holds interval counts, so 5 vertical lines give NumLinesX = 4.
                    // SpacingX is the SpacingVertical value in metres.
                    row["NumLinesX"] = this.VerticalGridLines.Count - 1;
                    row["MinY"] = this.VerticalGridLines[0].Item1.Northing.ToString("#.00");
                    row["SpacingY"] = this.SpacingHorizontal;
                    row["NumLinesY"] = this.HorizontalGridLines.Count - 1;
                    table.Rows.Add(row);

                    DataWriter.WriteDataTable(table, filePath);
                }
            }
        }

        public void InvokeGridChanged()
        {
            // The delegate is copied into a local, so a handler removed between the null check and
            // the call cannot cause a null invocation.
            Action gridChanged = this.OnGridChanged;
            if (gridChanged != null)
            {
                gridChanged();
            }
        }

        private bool CanClearGrid()
        {
            return this.m_corners.Count > 0;
        }

        /// <summary>
        /// LoadGrid passes false so that clearing does not erase the project grid it is about to
        /// read.
        /// </summary>
        private void ClearGrid(bool updateGrid = true)
        {
            // SelectedCorner is set through the property, which raises PropertyChanged and
            // OnGridChanged before the lists are emptied.
            this.SelectedCorner = null;
            this.m_corners.Clear();
            this.m_horizontalGridLines.Clear();
            this.m_verticalGridLines.Clear();
            this.m_excludedGridPoints.Clear();
            // The selected lines are reset after the lists are emptied. Each setter recomputes the
            // selected point and raises OnGridChanged.
            this.SelectedHorizontalGridLine = null;
            this.SelectedVerticalGridLine = null;
            this.SelectedGridPoint = null;

            if (updateGrid)
            {
                this.UpdateGrid();
            }

            this.InvokeGridChanged();
            CommandManager.InvalidateRequerySuggested();
        }

        public void Clear()
        {
            this.ClearGrid();
        }

        private void UpdateSelectedGridPoint()
        {
            // A point is selected only when both lines are selected and their intersection is in
            // the excluded list, so a non-null SelectedGridPoint always means an excluded point.
            // That drives CanAddGridPoint and CanRemoveGridPoint.
            if (this.m_selectedVerticalGridLine == null || this.m_selectedHorizontalGridLine == null)
            {
                this.SelectedGridPoint = null;
            }
            else
            {
                // SingleOrDefault would throw if two excluded points sat on the same intersection.
                // CanAddGridPoint keeps the add command from creating such a pair.
                this.SelectedGridPoint = this.m_excludedGridPoints.SingleOrDefault(
                    p => p.Latitude == this.SelectedHorizontalGridLine.Item1.Latitude &&
                         p.Longitude == this.SelectedVerticalGridLine.Item1.Longitude);
            }

            this.InvokeGridChanged();
        }

        private void SelectedGridPointUpdated()
        {
            // Clearing the point to null leaves the selected lines unchanged.
            if (this.SelectedGridPoint != null)
            {
                // Writes the fields instead of the properties, so the setters do not call
                // UpdateSelectedGridPoint and feed back into SelectedGridPoint. A point that is on
                // no line leaves that selection null.
                m_selectedVerticalGridLine = m_verticalGridLines.SingleOrDefault(p => p.Item1.Longitude == this.SelectedGridPoint.Longitude);
                m_selectedHorizontalGridLine = m_horizontalGridLines.SingleOrDefault(p => p.Item1.Latitude == this.SelectedGridPoint.Latitude);
                this.OnPropertyChanged("SelectedHorizontalGridLine");
                this.OnPropertyChanged("SelectedVerticalGridLine");
                this.InvokeGridChanged();
            }
        }

        private bool CanRemoveGridPoint()
        {
            return this.SelectedGridPoint != null;
        }

        private void RemoveGridPoint()
        {
            // After removal the remaining points are renumbered P1 to Pn by position, so removing
            // P2 from P1, P2, P3 leaves P1, P2.
            this.m_excludedGridPoints.Remove(this.SelectedGridPoint);

            for (int i = 0; i < this.m_excludedGridPoints.Count; i++)
            {
                this.m_excludedGridPoints[i].ID = "P" + (i + 1);
            }

            // The removed point no longer matches, so SelectedGridPoint becomes null and the add
            // command is enabled again. UpdateGrid then stores the list in the project.
            this.UpdateSelectedGridPoint();
            this.InvokeGridChanged();
            this.UpdateGrid();
        }

        private bool CanAddGridPoint()
        {
            // Adding requires both lines to be selected and their intersection not already
            // excluded.
            return this.SelectedGridPoint == null && this.SelectedHorizontalGridLine != null && this.m_selectedVerticalGridLine != null;
        }

        private void AddGridPoint()
        {
            // The point takes its coordinates exactly from the selected lines, so the
            // exact-equality lookups in UpdateSelectedGridPoint and SaveGrid find it.
            var coordinate = new Coordinate(this.SelectedHorizontalGridLine.Item1.Latitude, this.SelectedVerticalGridLine.Item1.Longitude);
            this.m_excludedGridPoints.Add(coordinate);

            for (int i = 0; i < this.m_excludedGridPoints.Count; i++)
            {
                this.m_excludedGridPoints[i].ID = "P" + (i + 1);
            }

            // The new point now matches the selected lines and becomes SelectedGridPoint, which
            // turns on remove and turns off add.
            this.UpdateSelectedGridPoint();
            this.InvokeGridChanged();
            this.UpdateGrid();
        }
        #endregion

    }
}
