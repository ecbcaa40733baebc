/*
 * WPF user control whose content is defined entirely in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
namespace belteFen.Views
{
    public partial class GridView : UserControl
    {
        public GridView()
        {
            // Builds the XAML content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
