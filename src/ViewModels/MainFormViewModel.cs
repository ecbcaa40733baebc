/*
 * Main window view model that opens, creates, saves and closes map projects and hands the current
 * project to six child view models: buildings, discrete receptors, site boundary, sources, grid
 * and grid-point exclusion. Every project change goes through the CurrentProject setter. It
 * geocodes the site address, passes the project on, updates the title and the recent-files list,
 * and allows navigation only while a project is open and the serial is valid and unexpired.
 * Commands are built lazily as RelayCommands that pair an action with an enabling check. At
 * startup it loads application data, checks registration, and may open or create a project from
 * three command-line arguments.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DataModel;
using Google.Api.Maps.Service;
using Google.Api.Maps.Service.Geocoding;
using belteFen.Models;
using belteFen.Properties;
using belteFen.Commands;
using belteFen.Utilities;
using belteFen.Views;
using System.Windows.Forms;

namespace belteFen.ViewModels
{
    /// <summary>
    /// Needs the MainForm it is given to switch tabs, so it must be built with a live form.
    /// </summary>
    public class MainFormViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Used only to switch tabs: tab 0 on close, tab 1 when a project becomes navigable, the
        /// site tab from the command line, and the last tab while unregistered.
        /// </summary>
        private readonly MainForm m_mainForm;
        private bool m_canNavigate;
        private bool m_isSerialValid;
        private string m_currentAddress;
        private string m_newProjectName;
        private string m_newProjectLocation;
        private string m_existingProjectPath;
        private string m_selectedRecentProject;
        private string m_title = Resources.ApplicationName;
        /// <summary>
        /// Command fields start null and are filled on the first read of their properties, so every
        /// binding gets the same cached instance.
        /// </summary>
        private ICommand m_updateRegistrationCommand;
        private ICommand m_browseNewProjectLocationCommand;
        private ICommand m_createProjectCommand;
        private ICommand m_browseExistingProjectLocationCommand;
        private ICommand m_openExistingProjectCommand;
        private ICommand m_saveProjectCommand;
        private ICommand m_closeProjectCommand;
        private ICommand m_contactCommand;
        private ICommand m_helpCommand;
        private ICommand m_updateMapCommand;
        /// <summary>
        /// Loaded once in the constructor. Its PropertyChanged keeps registration state current,
        /// and it is saved after each recent-files change.
        /// </summary>
        private ApplicationData m_appData;
        private MapProject m_currentProject;
        /// <summary>
        /// The four child view models below are built first because both grid view models are given
        /// them. All six receive every new CurrentProject and are cleared after a successful
        /// geocode.
        /// </summary>
        private BuildingViewModel m_buildingViewModel;
        private DiscreteReceptorsViewModel m_discreteReceptorViewModel;
        private SiteBoundaryViewModel m_siteBoundaryViewModel;
        private SourcesViewModel m_sourcesViewModel;
        private GridViewModel m_gridViewModel;
        /// <summary>
        /// Same type as the grid view model, but built with true as its first argument.
        /// </summary>
        private GridViewModel m_gridPointExclusionViewModel;

        public MapProject CurrentProject
        {
            get { return m_currentProject; }
            // Assigning the same project does nothing. Otherwise the project is passed to the
            // children before CanNavigate is recomputed, and the view moves to tab 1 whenever
            // navigation is allowed afterwards. Null or an invalid serial leaves CanNavigate false
            // and does not change the tab.
            set
            {
                if (m_currentProject == value)
                    return;

                m_currentProject = value;
                OnPropertyChanged("CurrentProject");
                OnCurrentProjectChanged(value);

                CanNavigate = m_currentProject != null && IsSerialValid;
                if (CanNavigate)
                    m_mainForm.SelectTab(1);
            }
        }

        public ApplicationData AppData
        {
            get { return m_appData; }
        }

        public BuildingViewModel BuildingViewModel
        {
            get { return m_buildingViewModel; }
        }

        public DiscreteReceptorsViewModel DiscreteReceptorViewModel
        {
            get { return m_discreteReceptorViewModel; }
        }

        public SiteBoundaryViewModel SiteBoundaryViewModel
        {
            get { return m_siteBoundaryViewModel; }
        }

        public SourcesViewModel SourcesViewModel
        {
            get { return m_sourcesViewModel; }
        }

        public GridViewModel GridViewModel
        {
            get { return m_gridViewModel; }
        }

        public GridViewModel GridPointExclusionViewModel
        {
            get { return m_gridPointExclusionViewModel; }
        }

        public string Title
        {
            get { return m_title; }
            set
            {
                if (m_title == value)
                    return;

                m_title = value;
                OnPropertyChanged("Title");
            }
        }

        public bool CanNavigate
        {
            get { return m_canNavigate; }
            set
            {
                if (m_canNavigate == value)
                    return;

                m_canNavigate = value;
                OnPropertyChanged("CanNavigate");
            }
        }

        public bool IsSerialValid
        {
            get { return m_isSerialValid; }
            set
            {
                if (m_isSerialValid == value)
                    return;

                m_isSerialValid = value;
                OnPropertyChanged("IsSerialValid");
            }
        }

        public string CurrentAddress
        {
            get { return m_currentAddress; }
            set
            {
                if (m_currentAddress == value)
                    return;

                m_currentAddress = value;
                OnPropertyChanged("CurrentAddress");
            }
        }

        public string NewProjectName
        {
            get { return m_newProjectName; }
            set
            {
                if (m_newProjectName == value)
                    return;

                m_newProjectName = value;
                OnPropertyChanged("NewProjectName");
            }
        }

        public string NewProjectLocation
        {
            get { return m_newProjectLocation; }
            set
            {
                if (m_newProjectLocation == value)
                    return;

                m_newProjectLocation = value;
                OnPropertyChanged("NewProjectLocation");
            }
        }

        public string ExistingProjectPath
        {
            get { return m_existingProjectPath; }
            set
            {
                if (m_existingProjectPath == value)
                    return;

                m_existingProjectPath = value;
                OnPropertyChanged("ExistingProjectPath");
            }
        }

        public string SelectedRecentProject
        {
            get { return m_selectedRecentProject; }
            // Choosing a recent project copies it into ExistingProjectPath, which enables the open
            // command if that file exists. Clearing the selection keeps the last path.
            set
            {
                if (m_selectedRecentProject == value)
                    return;

                m_selectedRecentProject = value;
                OnPropertyChanged("SelectedRecentProject");

                if (m_selectedRecentProject != null)
                    ExistingProjectPath = m_selectedRecentProject;
            }
        }

        public ICommand UpdateRegistrationCommand
        {
            // Registration can be saved only while the serial is already valid and unexpired.
            get { return m_updateRegistrationCommand ?? (m_updateRegistrationCommand = new RelayCommand(p => UpdateRegistration(), p => CanUpdateRegistration())); }
        }

        public ICommand BrowseNewProjectLocationCommand
        {
            get { return m_browseNewProjectLocationCommand ?? (m_browseNewProjectLocationCommand = new RelayCommand(p => BrowseNewProjectLocation(), p => CanBrowseNewProjectLocation())); }
        }

        public ICommand CreateProjectCommand
        {
            get { return m_createProjectCommand ?? (m_createProjectCommand = new RelayCommand(p => CreateProject(), p => CanCreateProject())); }
        }

        public ICommand BrowseExistingProjectLocationCommand
        {
            get { return m_browseExistingProjectLocationCommand ?? (m_browseExistingProjectLocationCommand = new RelayCommand(p => BrowseExistingProjectLocation(), p => CanBrowseExistingProjectLocation())); }
        }

        public ICommand OpenExistingProjectCommand
        {
            get { return m_openExistingProjectCommand ?? (m_openExistingProjectCommand = new RelayCommand(p => OpenExistingProject(), p => CanOpenExistingProject())); }
        }

        public ICommand SaveProjectCommand
        {
            get { return m_saveProjectCommand ?? (m_saveProjectCommand = new RelayCommand(p => SaveProject(), p => CanSaveProject())); }
        }

        public ICommand CloseProjectCommand
        {
            get { return m_closeProjectCommand ?? (m_closeProjectCommand = new RelayCommand(p => CloseProject(), p => CanCloseProject())); }
        }

        public ICommand ContactCommand
        {
            get { return m_contactCommand ?? (m_contactCommand = new RelayCommand(p => Contact(), p => CanContact())); }
        }

        public ICommand HelpCommand
        {
            get { return m_helpCommand ?? (m_helpCommand = new RelayCommand(p => Help(), p => CanHelp())); }
        }

        public ICommand UpdateMapCommand
        {
            // Geocodes whatever text is in CurrentAddress. It is enabled only while a project is
            // open because the result is written into that project.
            get { return m_updateMapCommand ?? (m_updateMapCommand = new RelayCommand(p => UpdateAddress(), p => CanUpdateAddress())); }
        }

        /// <summary>
        /// Order matters. The grids need the other four child view models, and the form must be set
        /// before any tab switch. AppData must be loaded before the serial check, which must come
        /// before command-line loading so a project opened there can already allow navigation.
        /// </summary>
        public MainFormViewModel(MainForm mainForm)
        {
            m_buildingViewModel = new BuildingViewModel();
            m_discreteReceptorViewModel = new DiscreteReceptorsViewModel();
            m_siteBoundaryViewModel = new SiteBoundaryViewModel();
            m_sourcesViewModel = new SourcesViewModel();
            m_gridViewModel = new GridViewModel(false, m_buildingViewModel, m_discreteReceptorViewModel, m_siteBoundaryViewModel, m_sourcesViewModel);
            m_gridPointExclusionViewModel = new GridViewModel(true, m_buildingViewModel, m_discreteReceptorViewModel, m_siteBoundaryViewModel, m_sourcesViewModel);
            m_mainForm = mainForm;
            LoadApplicationData();
            IsSerialValid = AppData.IsSerialValid() && !AppData.IsSerialExpired();
            LoadUsingCommandLineArgs();
            // Unregistered or expired copies start on the last tab. This runs after command-line
            // loading, so it overrides the site tab chosen there.
            if (!IsSerialValid) m_mainForm.SelectLastTab();
        }

        private void LoadUsingCommandLineArgs()
        {
            var args = Environment.GetCommandLineArgs();
            // args[0] is the executable, so exactly three user arguments are expected: project
            // file path, site address and site tab index, for example proj.xml, an address and 2.
            // Any other count is ignored without a message.
            if (args.Length == 4)
            {
                try
                {
                    var fileName = args[1];
                    var address = args[2];
                    // A non-numeric index such as abc throws here and is reported by the outer
                    // catch, which lists every argument. No project is loaded in that case.
                    var siteIndex = Convert.ToInt32(args[3]);

                    var loadedFile = false;
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            var project = MapProject.LoadFromXml(fileName);
                            project.ProjectPath = fileName;
                            // The address match ignores case. A null stored address throws, and
                            // is reported like an unreadable file.
                            if (project.ApplicationSite.Address.ToLower() == address.ToLower())
                            {
                                // Assigning through the property geocodes the project and passes
                                // it on, as with any other open.
                                CurrentProject = project;
                                loadedFile = true;
                            }
                        }
                        catch (Exception e)
                        {
                            // Load below
                            MessageBoxHelper.ShowError("Unable to open existing project: " + e.Message);
                        }
                    }

                    // A missing file, an unreadable file or a different address all create a new
                    // project at the same path, named from the file name. It is saved at once only
                    // where no file exists, so an existing file is replaced only by a later save.
                    if (!loadedFile)
                    {
                        // Create a new project otherwise
                        var project = MapProject.CreateNew(Path.GetFileNameWithoutExtension(fileName));
                        project.ProjectPath = fileName;
                        project.ApplicationSite.Address = address;
                        CurrentProject = project;

                        if (!File.Exists(fileName))
                            project.SaveToXml(project.ProjectPath);
                    }

                    // The site tab is chosen after either branch, so it applies to loaded and
                    // newly created projects alike.
                    m_mainForm.SelectSiteTab(siteIndex);
                    if (this.CurrentProject.Buildings.Count > 0)
                    {
                        // If the project has buildings, the first building's coordinate list is
                        // shown in the building view model's coordinate view.
                        this.BuildingViewModel.CoordinateViewModel.CoordinateList = this.CurrentProject.Buildings[0];
                    }

                }
                catch (Exception)
                {
                    MessageBoxHelper.ShowError("Invalid command line arguments: " + String.Join(Environment.NewLine, args));
                }
            }
        }

        private void LoadApplicationData()
        {
            // The handler is attached straight after loading, so later registration edits update
            // IsSerialValid.
            m_appData = ApplicationData.LoadFromXml(Resources.ApplicationDataFilename);
            m_appData.PropertyChanged += AppDataPropertyChanged;

            // Remove files that do not exist
            foreach (var recentProject in AppData.RecentFiles.Where(p => !File.Exists(p)).ToList())
            {
                AppData.RecentFiles.Remove(recentProject);
            }
            AppData.SaveToXml(Resources.ApplicationDataFilename);
        }

        private void AppDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any AppData property change recomputes both flags, so a serial entered later allows
            // navigation for an open project without reopening it. No tab is switched here.
            IsSerialValid = AppData.IsSerialValid() && !AppData.IsSerialExpired();
            CanNavigate = m_currentProject != null && IsSerialValid;
        }

        private bool CanUpdateRegistration()
        {
            return IsSerialValid;
        }

        private void UpdateRegistration()
        {
            // Saves whatever registration values are bound into AppData.
            AppData.SaveToXml(Resources.ApplicationDataFilename);
            MessageBoxHelper.ShowInformation("Registration details updated");
        }

        private bool CanContact()
        {
            return true;
        }

        private void Contact()
        {
            // Passes a mailto URI to Process.Start, so the system's mail handler opens a message
            // with a preset subject and an empty body.
            var processStartInfo = new ProcessStartInfo
            {
                FileName = "mailto:support@mapping.example?subject=Update Ausmet&body="
            };

            var process = new Process { StartInfo = processStartInfo };
            process.Start();
        }

        private bool CanHelp()
        {
            return true;
        }

        private void Help()
        {
            try
            {
                // The help file is found from the executable's folder, whatever the working
                // directory. If it cannot be opened, the exception message is shown.
                Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", Resources.HelpFilename));
            }
            catch (Exception e)
            {
                MessageBoxHelper.ShowError(e.Message);
            }
        }

        private bool CanBrowseNewProjectLocation()
        {
            return true;
        }

        private void BrowseNewProjectLocation()
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            // The dialog opens at the chosen folder only if it still exists, otherwise at the
            // working directory. Cancelling leaves NewProjectLocation unchanged.
            if (String.IsNullOrEmpty(NewProjectLocation) || !Directory.Exists(NewProjectLocation))
                folderBrowserDialog.SelectedPath = Environment.CurrentDirectory;
            else
                folderBrowserDialog.SelectedPath = NewProjectLocation;

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                NewProjectLocation = folderBrowserDialog.SelectedPath;
        }

        private bool CanCreateProject()
        {
            // Enabled only while a name is given and the chosen folder exists.
            return !String.IsNullOrEmpty(m_newProjectName) && Directory.Exists(m_newProjectLocation);
        }

        /// <summary>
        /// The file is named after the project: name Plant in folder C:\Work gives
        /// C:\Work\Plant.xml. It is saved only after becoming current, so the default address and
        /// any geocoded coordinates set during the switch are in the first saved copy.
        /// </summary>
        private void CreateProject()
        {
            // Runs first so the project about to be replaced can still be saved.
            PromptSave();

            var project = MapProject.CreateNew(m_newProjectName);
            project.ProjectPath = Path.Combine(m_newProjectLocation, m_newProjectName + ".xml");
            CurrentProject = project;
            project.SaveToXml(project.ProjectPath);
        }

        private bool CanBrowseExistingProjectLocation()
        {
            return true;
        }

        private void BrowseExistingProjectLocation()
        {
            var openFileDialog = new OpenFileDialog();
            // A null path gives a null directory and falls back to the working directory, as does
            // a folder that no longer exists.
            var directory = Path.GetDirectoryName(ExistingProjectPath);
            if (String.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                openFileDialog.InitialDirectory = Environment.CurrentDirectory;
            else
                openFileDialog.InitialDirectory = directory;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
                ExistingProjectPath = openFileDialog.FileName;
        }

        private bool CanOpenExistingProject()
        {
            // A null or empty path gives false, so the command stays disabled until a real file is
            // chosen.
            return File.Exists(m_existingProjectPath);
        }

        private void OpenExistingProject()
        {
            // As for a new project, the current one is offered for saving before it is replaced.
            PromptSave();

            // If loading fails, the previous project stays current, though the prompt above may
            // already have saved it.
            try
            {
                var project = MapProject.LoadFromXml(m_existingProjectPath);
                project.ProjectPath = m_existingProjectPath;
                CurrentProject = project;
            }
            catch (Exception e)
            {
                MessageBoxHelper.ShowError("Unable to open existing project: " + e.Message);
            }
        }

        private bool CanCloseProject()
        {
            return CurrentProject != null;
        }

        private void CloseProject()
        {
            // Setting null resets the title, hands null to every child view model and turns off
            // navigation before the form returns to tab 0.
            CurrentProject = null;
            m_mainForm.SelectTab(0);
        }

        private bool CanSaveProject()
        {
            return CurrentProject != null;
        }

        private void SaveProject()
        {
            try
            {
                // Both messages name the path. The exception detail of a failed save is not shown.
                CurrentProject.SaveToXml(CurrentProject.ProjectPath);
                MessageBoxHelper.ShowInformation("Successfully saved project: " + CurrentProject.ProjectPath);
            }
            catch (Exception)
            {
                MessageBoxHelper.ShowError("Unable to save project: " + CurrentProject.ProjectPath);
            }
        }

        private void OnCurrentProjectChanged(MapProject currentProject)
        {
            if (currentProject != null)
            {
                // An empty address gets a fixed default so geocoding has something to resolve. The
                // default is written into the project and saved with it later.
                if (string.IsNullOrEmpty(m_currentProject.ApplicationSite.Address))
                {
                    m_currentProject.ApplicationSite.Address = "Melbourne";
                }
                CurrentAddress = m_currentProject.ApplicationSite.Address;
                // Geocodes the address just copied into CurrentAddress, so the coordinates match
                // the project's own address. A failure only shows an error, and the switch goes
                // on.
                UpdateAddress();
            }

            // Each child view model gets the same project, or null when closing.
            GridViewModel.CurrentProject = currentProject;
            GridPointExclusionViewModel.CurrentProject = currentProject;
            BuildingViewModel.CurrentProject = currentProject;
            DiscreteReceptorViewModel.CurrentProject = currentProject;
            SiteBoundaryViewModel.CurrentProject = currentProject;
            SourcesViewModel.CurrentProject = currentProject;
            
            if (currentProject != null)
            {
                Title = Resources.ApplicationName + " - " + currentProject.ProjectPath;

                // Keeps the list most-recent-first without duplicates. With A, B, C listed,
                // opening C gives C, A, B, and a new D gives D, A, B, C. The list is saved on
                // every switch.
                if (AppData.RecentFiles.Contains(currentProject.ProjectPath))
                {
                    AppData.RecentFiles.Remove(currentProject.ProjectPath);
                    AppData.RecentFiles.Insert(0, currentProject.ProjectPath);
                }
                else
                {
                    AppData.RecentFiles.Insert(0, currentProject.ProjectPath);
                }

                AppData.SaveToXml(Resources.ApplicationDataFilename);
            }
            else
            {
                Title = Resources.ApplicationName;
            }
        }

        private bool CanUpdateAddress()
        {
            return m_currentProject != null;
        }

        private void UpdateAddress()
        {
            // On an Ok status, the project takes the address plus the first result's latitude and
            // longitude, and all six child view models are cleared. Any other status, a thrown
            // error, or an Ok response with no results (First throws) shows the same error and
            // leaves the project unchanged.
            var geocodingRequest = new GeocodingRequest();
            geocodingRequest.Address = CurrentAddress;
            geocodingRequest.Sensor = "false";

            try
            {
                var result = GeocodingService.GetResponse(geocodingRequest);
                if (result.Status == ServiceResponseStatus.Ok)
                {
                    m_currentProject.ApplicationSite.Address = CurrentAddress;
                    var location = result.Results.First().Geometry.Location;
                    m_currentProject.ApplicationSite.Latitude = (double)location.Latitude;
                    m_currentProject.ApplicationSite.Longitude = (double)location.Longitude;
                    m_buildingViewModel.Clear();
                    m_discreteReceptorViewModel.Clear();
                    m_siteBoundaryViewModel.Clear();
                    m_gridViewModel.Clear();
                    m_gridPointExclusionViewModel.Clear();
                    m_sourcesViewModel.Clear();
                }
                else
                {
                    MessageBoxHelper.ShowError("Unable to locate address");
                }
            }
            catch (Exception)
            {
                MessageBoxHelper.ShowError("Unable to locate address");
            }
        }

        private void PromptSave()
        {
            // Asks only when a project is open. Answering No, or a failed save, still lets the
            // caller go on to replace the project.
            if (CurrentProject != null && MessageBoxHelper.ShowQuestion("Do you want to save any changes to the current project?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                SaveProject();
            }
        }
    }
}
