using System.Windows;

namespace belteFen
{
    public partial class App : Application
    {
    }
}
