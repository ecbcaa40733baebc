/*
 * Holds the current project's site boundary points in a CoordinateViewModel and exports them to a
 * CSV file. Setting CurrentProject first clears the coordinate view model and then hands it the
 * project's SiteBoundary list. Saving is enabled only while that list has at least one point, and
 * it stops with an error when two points share an ID. ShowSources raises PropertyChanged, but
 * nothing in this class reads it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Input;
using DataModel;
using DataModel.Utilities;
using belteFen.Commands;
using belteFen.Utilities;
using Microsoft.Win32;

namespace belteFen.ViewModels
{
    public class SiteBoundaryViewModel : ViewModelBase
    {
        #region Fields

        private MapProject m_currentProject;
        private readonly CoordinateViewModel m_coordinateViewModel;
        private bool m_showSources = true;
        private ICommand m_saveSiteBoundaryCommand;

        public SiteBoundaryViewModel()
        {
            // Created once with a null argument and readonly; only its CoordinateList changes
            // between projects.
            this.m_coordinateViewModel = new CoordinateViewModel(null);
        }

        #endregion


        #region Properties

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

                //Clear the existing site boundary
                this.Clear();

                // When the project is set to null, no list is assigned, and the coordinate view
                // model stays as Clear left it.
                if (this.m_currentProject != null)
                {
                    this.CoordinateViewModel.CoordinateList = this.m_currentProject.SiteBoundary;
                }
            }
        }

        public CoordinateViewModel CoordinateViewModel
        {
            get
            {
                return this.m_coordinateViewModel;
            }
        }

        public bool ShowSources
        {
            get
            {
                return this.m_showSources;
            }

            set
            {
                if (this.m_showSources == value)
                {
                    return;
                }

                this.m_showSources = value;
                this.OnPropertyChanged("ShowSources");
            }
        }

        public ICommand SaveSiteBoundaryCommand
        {
            get
            {
                return m_saveSiteBoundaryCommand ?? (m_saveSiteBoundaryCommand = new RelayCommand(
                    p => this.SaveSiteBoundary(),
                    p => this.CanSaveSiteBoundary()));
            }
        }

        #endregion


        #region Functions

        private bool CanSaveSiteBoundary()
        {
            // Checks for a null list before counting, so Count is never read on a missing list.
            return this.m_coordinateViewModel.CoordinateList != null && this.m_coordinateViewModel.CoordinateList.Coordinates.Count > 0;
        }

        private void SaveSiteBoundary()
        {
            // Groups points by ID: boundary points named 1, 2, 2 form a group of count 2, and the
            // save stops before the dialog opens.
            if (m_coordinateViewModel.CoordinateList.Coordinates.GroupBy(p => p.ID).Any(c => c.Count() > 1))
            {
                MessageBoxHelper.ShowError("Cannot save site boundary as there are duplicate site boundary IDs.");
                return;
            }

            var dialog = new SaveFileDialog();
            // The dialog starts in the folder of the project file and suggests SB.csv.
            dialog.InitialDirectory = Path.GetDirectoryName(this.m_currentProject.ProjectPath);
            dialog.Filter = "CSV Files|*.csv";
            dialog.FileName = "SB.csv";

            // A cancelled dialog returns false and a null result fails the comparison, so in both
            // cases nothing is written.
            if (dialog.ShowDialog() == true)
            {
                var filePath = dialog.FileName;

                var table = new DataTable();
                table.Columns.Add("ID");
                table.Columns.Add("Easting");
                table.Columns.Add("Northing");

                foreach (Coordinate coordinate in this.m_coordinateViewModel.CoordinateList.Coordinates)
                {
                    DataRow row = table.NewRow();
                    row["ID"] = coordinate.ID;
                    // "#.00" gives two decimals with no leading zero, so 0.5 is written ".50" and
                    // 1234.567 is written "1234.57".
                    row["Easting"] = coordinate.Easting.ToString("#.00");
                    row["Northing"] = coordinate.Northing.ToString("#.00");
                    table.Rows.Add(row);
                }

                DataWriter.WriteDataTable(table, filePath);
            }
        }

        public void Clear()
        {
            // Clearing is left entirely to the coordinate view model.
            this.m_coordinateViewModel.Clear();
        }

        #endregion
    }
}
