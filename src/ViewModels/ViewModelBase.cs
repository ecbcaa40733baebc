/*
 * A base for view models that adds nothing to ModelBase's PropertyChanged raising.
 */
using DataModel;

namespace belteFen.ViewModels
{
    public abstract class ViewModelBase : ModelBase
    {
    }
}
