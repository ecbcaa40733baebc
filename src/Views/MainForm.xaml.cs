using System.Windows;
using belteFen.ViewModels;

namespace belteFen.Views
{
    /// <summary>
    /// The start window: a Project tab, a Site tab with one inner tab per editor, and a
    /// Registration tab last.
    /// </summary>
    public partial class MainForm : Window
    {
        public MainForm()
        {
            InitializeComponent();
            DataContext = new MainFormViewModel(this);
        }

        public void SelectTab(int index)
        {
            mainTabControl.SelectedIndex = index;
        }

        public void SelectLastTab()
        {
            mainTabControl.SelectedIndex = mainTabControl.Items.Count - 1;
        }

        public void SelectSiteTab(int index)
        {
            siteTabControl.SelectedIndex = index;
        }
    }
}
