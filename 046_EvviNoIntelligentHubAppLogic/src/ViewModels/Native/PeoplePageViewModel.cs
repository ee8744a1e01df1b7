using Microsoft.Toolkit.Mvvm.ComponentModel;



namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
/// <summary>
/// People Page VM
/// </summary>
public class PeoplePageViewModel : ObservableObject
{
    /// <summary>
    /// Initializes a new instance of <see cref="PeoplePageViewModel"/> class.
    /// </summary>
    public PeoplePageViewModel()
    {
       
    }
}
