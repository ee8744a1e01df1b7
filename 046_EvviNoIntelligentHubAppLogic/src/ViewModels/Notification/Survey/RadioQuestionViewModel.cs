/*
 * Models a single-choice question whose options each get a callback, so an option's SelectCommand
 * assigns SelectedOption here. The setter marks only the chosen option as selected and clears the
 * rest. IsAnswered is read from the option flags, and each option's IsSelected change also raises
 * IsAnswered.
 */
using System.Collections.ObjectModel;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.Survey;

public class RadioQuestionViewModel : QuestionViewModel
{
    public ObservableCollection<SurveyOptionViewModel> Options { get; }
    public IUIDispatcher UiDispatcher { get; }

    private SurveyOptionViewModel selectedOption;
    public SurveyOptionViewModel SelectedOption
    {
        get => selectedOption;
        set
        {
            UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref selectedOption, value);

                // Sync flags in the list (optional, for safety)
                foreach (var opt in Options)
                    opt.IsSelected = ReferenceEquals(opt, value);

                // Raised explicitly because IsAnswered is computed from the flags and has no field
                // of its own.
                OnPropertyChanged(nameof(IsAnswered));
            });
        }
    }

    /// <summary>
    /// Setting SelectedOption to null clears every flag, so this then returns false.
    /// </summary>
    public override bool IsAnswered => Options.Any(o => o.IsSelected);

    public RadioQuestionViewModel(SurveyQuestionModel model, IUIDispatcher uiDispatcher)
        : base(model)
    {
        // The callbacks run only when a SelectCommand executes, after the constructor has assigned
        // UiDispatcher below.
        Options = new ObservableCollection<SurveyOptionViewModel>(
            model.Options.Select(opt => new SurveyOptionViewModel(opt, uiDispatcher, OnOptionSelected))
        );

        UiDispatcher = uiDispatcher;

        // In case something else sets IsSelected on an option, mirror it here:
        foreach (var vm in Options)
        {
            // Picking one option can raise IsAnswered several times: once per flag that changes,
            // plus once from the setter.
            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SurveyOptionViewModel.IsSelected))
                {
                    UiDispatcher?.SafeAction(() => OnPropertyChanged(nameof(IsAnswered)));
                }
            };
        }
    }

    private void OnOptionSelected(SurveyOptionViewModel opt)
    {
        SelectedOption = opt;
    }
}
