using System.Collections.ObjectModel;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.Survey;

/// <summary>
/// Multi-select question; any number of options may be checked, and the answered state follows the
/// IsChecked flags only.
/// </summary>
public class CheckboxQuestionViewModel : QuestionViewModel
{
    public ObservableCollection<SurveyOptionViewModel> Options { get; }

    /// <summary>
    /// Expose the currently checked options (can be useful when binding a presenter).
    /// </summary>
    public IEnumerable<SurveyOptionViewModel> SelectedOptions => Options.Where(x => x.IsChecked);

    /// <summary>
    /// Question is considered answered if at least one checkbox is selected.
    /// </summary>
    public override bool IsAnswered => Options.Any(o => o.IsChecked);

    public CheckboxQuestionViewModel(SurveyQuestionModel model, IUIDispatcher uIDispatcher)
        : base(model)
    {
        Options = new ObservableCollection<SurveyOptionViewModel>(
            model.Options.Select(opt => new SurveyOptionViewModel(opt, uIDispatcher)));

        // Raise the IsAnswered change whenever any checkbox toggles
        foreach (var vm in Options)
        {
            // One handler per option, attached once here, so options added to Options later never
            // raise IsAnswered.
            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SurveyOptionViewModel.IsChecked))
                {
                    // IsAnswered is computed, so it needs an explicit notification; a null
                    // dispatcher silently skips it.
                    uIDispatcher?.SafeAction(() => OnPropertyChanged(nameof(IsAnswered)));
                }
            };
        }
    }
}
