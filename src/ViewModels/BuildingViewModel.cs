/*
 * Edits the project's list of buildings and exports their outlines to a CSV file. Assigning
 * CurrentProject always leaves a building selected, either the first existing one or a newly added
 * one. Every change of SelectedBuilding is pushed into the owned CoordinateViewModel, so the
 * coordinate editor shows the selected building's outline. Add, delete and save are exposed as
 * RelayCommands created on first use. New IDs come from NextId, which increments the digits of
 * existing IDs rather than counting buildings, so deleting a building never changes IDs already
 * written to CSV.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using DataModel;
using DataModel.Utilities;
using belteFen.Commands;
using belteFen.Utilities;
using Microsoft.Win32;

namespace belteFen.ViewModels
{
    public class BuildingViewModel : ViewModelBase
    {
        private MapProject m_currentProject;
        private Building m_selectedBuilding;
        /// <summary>
        /// Created once in the constructor and reused for every building; only its CoordinateList
        /// is swapped.
        /// </summary>
        private readonly CoordinateViewModel m_coordinateViewModel;

        private ICommand m_addBuildingCommand;
        private ICommand m_deleteBuildingCommand;
        private ICommand m_saveBuildingsCommand;

        public MapProject CurrentProject
        {
            get { return m_currentProject; }
            set
            {
                if (m_currentProject != value)
                {
                    m_currentProject = value;
                    OnPropertyChanged("CurrentProject");

                    // Create default building if no buildings existed
                    if (m_currentProject != null)
                    {
                        // AddBuilding reads CurrentProject, which is why the field is assigned
                        // before this check.
                        if (m_currentProject.Buildings.Count == 0)
                        {
                            AddBuilding();
                        }
                        else
                        {
                            SelectedBuilding = m_currentProject.Buildings[0];
                        }
                    }
                }
            }
        }

        public Building SelectedBuilding
        {
            get { return m_selectedBuilding; }
            set
            {
                if (m_selectedBuilding != value)
                {
                    m_selectedBuilding = value;
                    OnPropertyChanged("SelectedBuilding");

                    // The Building itself is handed over as the coordinate list, so coordinate
                    // edits change the building directly; a null selection empties the editor.
                    m_coordinateViewModel.CoordinateList = m_selectedBuilding;
                }
            }
        }

        public CoordinateViewModel CoordinateViewModel
        {
            get { return m_coordinateViewModel; }
        }

        public ICommand AddBuildingCommand
        {
            // Built on first read and then cached; CanAddBuilding always returns true.
            get { return m_addBuildingCommand ?? (m_addBuildingCommand = new RelayCommand(p => AddBuilding(), p => CanAddBuilding())); }
        }

        public ICommand DeleteBuildingCommand
        {
            get { return m_deleteBuildingCommand ?? (m_deleteBuildingCommand = new RelayCommand(p => DeleteBuilding(), p => CanDeleteBuilding())); }
        }

        public ICommand SaveBuildingsCommand
        {
            get { return m_saveBuildingsCommand ?? (m_saveBuildingsCommand = new RelayCommand(p => SaveBuildings(), p => CanSaveBuildings())); }
        }

        public BuildingViewModel()
        {
            // No area source because we are editing buildings
            m_coordinateViewModel = new CoordinateViewModel();
        }

        private bool CanAddBuilding()
        {
            return true;
        }

        public void AddBuilding()
        {
            var building = new Building();
            // NextId runs before the Add, so the new building is not yet among the IDs it compares
            // against.
            building.ID = NextId();
            CurrentProject.Buildings.Add(building);
            SelectedBuilding = building;
        }

        private bool CanDeleteBuilding()
        {
            return m_selectedBuilding != null;
        }

        private void DeleteBuilding()
        {
            // The index is captured before removal so the building that slides into the same
            // position becomes the selection. For example, deleting index 1 of three selects the
            // former index 2. Deleting index 2 of three leaves two buildings, so the new last one
            // is selected. When the list empties, LastOrDefault gives null and nothing is
            // selected.
            var indexToDelete = CurrentProject.Buildings.IndexOf(m_selectedBuilding);

            CurrentProject.Buildings.Remove(m_selectedBuilding);

            if (CurrentProject.Buildings.Count > indexToDelete)
            {
                SelectedBuilding = CurrentProject.Buildings[indexToDelete];
            }
            else
            {
                SelectedBuilding = CurrentProject.Buildings.LastOrDefault();
            }

            // Do not renumber buildings automatically as value of IDs is important for mapping to CSV file
        }

        private void RenumberBuildings()
        {
            for (int i = 0; i < CurrentProject.Buildings.Count; i++)
            {
                CurrentProject.Buildings[i].ID = "BLD" + (i + 1);
            }
        }

        private bool CanSaveBuildings()
        {
            return CurrentProject != null && CurrentProject.Buildings != null && CurrentProject.Buildings.Count > 0;
        }

        private void SaveBuildings()
        {
            // Ensure all building ids are unique
            if (CurrentProject.Buildings.GroupBy(p => p.ID).Any(c => c.Count() > 1))
            {
                MessageBoxHelper.ShowError("Cannot save buildings as there are duplicate building IDs.");
                return;
            }

            // The dialog opens in the project's folder with BLD.csv proposed; a cancelled dialog
            // returns false or null and nothing is written.
            var dialog = new SaveFileDialog();
            dialog.InitialDirectory = Path.GetDirectoryName(CurrentProject.ProjectPath);
            dialog.Filter = "CSV Files|*.csv";
            dialog.FileName = "BLD.csv";

            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                string exportPath = dialog.FileName;

                // Each coordinate becomes one row repeating its building's ID, so a building with
                // four corners gives four rows and one without coordinates gives none.
                var dataTable = new DataTable();
                dataTable.Columns.Add("BuildingID");
                dataTable.Columns.Add("Easting");
                dataTable.Columns.Add("Northing");

                foreach (var building in CurrentProject.Buildings)
                {
                    foreach (var coordinate in building.Coordinates)
                    {
                        var dataRow = dataTable.NewRow();
                        dataRow[0] = building.ID;
                        // The "#.00" format rounds to two decimals, e.g. 1234.567 becomes
                        // "1234.57".
                        dataRow[1] = coordinate.Easting.ToString("#.00");
                        dataRow[2] = coordinate.Northing.ToString("#.00");
                        dataTable.Rows.Add(dataRow);
                    }
                }

                DataWriter.WriteDataTable(dataTable, exportPath);
            }
        }

        public void Clear()
        {
            // The selection is cleared first, detaching the coordinate editor before the buildings
            // are removed; the building added afterwards gets BLD1 because the list is then empty.
            SelectedBuilding = null;
            if (CurrentProject != null)
            {
                CurrentProject.Buildings.Clear();

                AddBuilding();
            }
        }

        /// <summary>
        /// Derives a new ID from existing ones instead of from the count. If no ID has a digit, "1"
        /// is appended to the last ID, e.g. "Shed" gives "Shed1". Otherwise buildings are tried
        /// from last to first, incrementing every run of digits while keeping its width as a
        /// minimum: "BLD007" gives "BLD008" and "BLD09" gives "BLD10". The first candidate not
        /// already used is returned; if every candidate is taken, InvalidOperationException is
        /// thrown.
        /// </summary>
        private string NextId()
        {
            // Note: Want incrementing IDs even if buildings are renumbered...

            if (CurrentProject.Buildings.Count == 0)
            {
                return "BLD1";
            }

            var buildingsHaveNumbers = CurrentProject.Buildings.Any(p => HasNumber(p.ID));

            if (!buildingsHaveNumbers)
            {
                return CurrentProject.Buildings.Last().ID + "1";
            }
            else
            {
                // Increment final ID
                foreach (var building in CurrentProject.Buildings.Reverse())
                {
                    // Get new ID by incrementing old ID value and keeping its leading zeros
                    string newId = Regex.Replace(building.ID, "\\d+", m => (int.Parse(m.Value) + 1).ToString(new string('0', m.Value.Length)));

                    if (!CurrentProject.Buildings.Any(p => p.ID.Equals(newId)))
                    {
                        return newId;
                    }
                }
            }

            throw new InvalidOperationException();
        }

        private bool HasNumber(string input)
        {
            // True when at least one character counts as a digit under Char.IsDigit.
            return input.Where(x => Char.IsDigit(x)).Any();
        }
    }
}
