/*
 * An abstract view model layer that adds no members to ViewModelBase.
 */
namespace belteFen.ViewModels
{
    public abstract class WorkspaceViewModel : ViewModelBase
    {
    }
}
