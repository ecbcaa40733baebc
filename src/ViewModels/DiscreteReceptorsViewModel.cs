/*
 * Holds the current project's discrete receptor points in a CoordinateViewModel, adds a point by
 * geocoding a typed address, and exports the points to a CSV file. Setting CurrentProject first
 * clears the coordinate view model and then hands it the project's DiscreteReceptors list. The
 * save command is enabled only while that list has at least one point. Saving stops with an error
 * when two points share an ID.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Input;
using DataModel;
using DataModel.Utilities;
using Google.Api.Maps.Service;
using Google.Api.Maps.Service.Geocoding;
using belteFen.Commands;
using belteFen.Utilities;
using Microsoft.Win32;

namespace belteFen.ViewModels
{
    public class DiscreteReceptorsViewModel : ViewModelBase
    {
        #region Fields

        private readonly CoordinateViewModel m_coordinateViewModel;
        private MapProject m_currentProject;
        private string m_address;
        private ICommand m_saveDiscreteReceptorsCommand;
        private ICommand m_addAddressCommand;

        public DiscreteReceptorsViewModel()
        {
            // Created once with a null argument and never replaced, since the field is readonly;
            // changing project only swaps its CoordinateList.
            this.m_coordinateViewModel = new CoordinateViewModel(null);
        }

        #endregion

        #region Properties

        public CoordinateViewModel CoordinateViewModel
        {
            get { return m_coordinateViewModel; }
        }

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

                //Clear the existing discrete receptors
                this.Clear();

                // When the new project is null, no list is assigned, so the coordinate view model
                // stays as Clear left it.
                if (this.m_currentProject != null)
                {
                    this.CoordinateViewModel.CoordinateList = this.m_currentProject.DiscreteReceptors;
                }
            }
        }

        public string Address
        {
            get { return this.m_address; }
            set
            {
                if (this.m_address == value)
                {
                    return;
                }

                this.m_address = value;
                this.OnPropertyChanged("Address");
            }
        }

        public ICommand SaveDiscreteReceptorsCommand
        {
            get
            {
                // Built on first read and cached, so every binding gets the same command instance.
                return m_saveDiscreteReceptorsCommand ?? (m_saveDiscreteReceptorsCommand = new RelayCommand(
                    p => this.SaveDiscreteReceptors(),
                    p => this.CanSaveDiscreteReceptors()));
            }
        }

        public ICommand AddAddressCommand
        {
            get
            {
                return m_addAddressCommand ?? (m_addAddressCommand = new RelayCommand(
                    p => this.AddAddress(),
                    p => this.CanAddAddress()));
            }
        }

        #endregion

        #region Functions

        private void AddAddress()
        {
            var request = new GeocodingRequest();
            request.Address = this.Address;
            // The geocoding request takes the sensor flag as the string "false", not as a bool.
            request.Sensor = "false";

            try
            {
                GeocodingResponse response = GeocodingService.GetResponse(request);
                if (response.Status == ServiceResponseStatus.Ok)
                {
                    // Only the first result is used; when an address matches several places, the
                    // rest are ignored.
                    GeographicPosition position = response.Results.First().Geometry.Location;
                    this.m_coordinateViewModel.AddCoordinate((double)position.Latitude, (double)position.Longitude);
                    // Emptying Address after a successful add makes CanAddAddress false until the
                    // user types again.
                    this.Address = "";
                }
                else
                {
                    MessageBoxHelper.ShowError("Unable to locate address");
                }
            }
            catch (Exception)
            {
                // Any exception shows the same message as a non-Ok status, including the one First
                // throws when an Ok response has no results.
                MessageBoxHelper.ShowError("Unable to locate address");
            }
        }

        private bool CanAddAddress()
        {
            // Null and empty disable the command; a whitespace-only address still enables it.
            return !String.IsNullOrEmpty(this.Address);
        }

        private bool CanSaveDiscreteReceptors()
        {
            return this.m_coordinateViewModel.CoordinateList != null && this.m_coordinateViewModel.CoordinateList.Coordinates.Count > 0;
        }

        private void SaveDiscreteReceptors()
        {
            // Groups points by ID, so IDs A, B, A form a group A of count 2, and the save stops
            // before any dialog is shown.
            if (this.m_coordinateViewModel.CoordinateList.Coordinates.GroupBy(p => p.ID).Any(c => c.Count() > 1))
            {
                MessageBoxHelper.ShowError("Cannot save discrete receptors as there are duplicate site discrete receptor IDs.");
                return;
            }

            var dialog = new SaveFileDialog();
            // The dialog opens in the folder that holds the project file and suggests DR.csv.
            dialog.InitialDirectory = Path.GetDirectoryName(this.m_currentProject.ProjectPath);
            dialog.Filter = "CSV Files|*.csv";
            dialog.FileName = "DR.csv";

            // ShowDialog returns a nullable bool, so cancel (false) and null both skip writing.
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
                    // The "#.00" format keeps two decimals and drops a zero integer part: 1234.567
                    // becomes "1234.57", 0.5 becomes ".50", and 0 becomes ".00".
                    row["Easting"] = coordinate.Easting.ToString("#.00");
                    row["Northing"] = coordinate.Northing.ToString("#.00");
                    table.Rows.Add(row);
                }

                DataWriter.WriteDataTable(table, filePath);
            }
        }

        public void Clear()
        {
            // Clearing is delegated entirely to the coordinate view model.
            this.m_coordinateViewModel.Clear();
        }

        #endregion
    }
}
