// Stand-in for the Microsoft.Toolkit.Mvvm package, which the registry does not serve: its
// ObservableObject under the old namespace, all behaviour from the served CommunityToolkit.Mvvm.
namespace Microsoft.Toolkit.Mvvm.ComponentModel
{
    public abstract class ObservableObject : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
    }
}
