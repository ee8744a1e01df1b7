/*
 * Models a single-choice rating. Each option's SelectCommand passes that option to
 * OnOptionSelected, which sets SelectedOption. The setter flags only that option and raises
 * IsAnswered. Unlike the radio question, no option listeners exist, so IsAnswered notifications
 * come only from the SelectedOption setter.
 */
using System.Collections.ObjectModel;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.Survey;

public class RatingQuestionViewModel : QuestionViewModel
{
    public ObservableCollection<SurveyOptionViewModel> Options { get; }
    public IUIDispatcher UiDispatcher { get; }

    private SurveyOptionViewModel selectedOption;
    public SurveyOptionViewModel SelectedOption
    {
        get => selectedOption;
        set
        {
            // With a null UiDispatcher the whole body is skipped, so nothing is stored or flagged.
            UiDispatcher?.SafeAction(() =>
            {
                SetProperty(ref selectedOption, value);

                // sync flags defensively
                foreach (var opt in Options)
                    opt.IsSelected = ReferenceEquals(opt, selectedOption);

                OnPropertyChanged(nameof(IsAnswered));
            });
        }
    }

    public override bool IsAnswered => Options.Any(o => o.IsSelected);

    public RatingQuestionViewModel(SurveyQuestionModel model, IUIDispatcher uIDispatcher) : base(model)
    {
        UiDispatcher = uIDispatcher;

        Options = new ObservableCollection<SurveyOptionViewModel>(
            model.Options.Select(opt => new SurveyOptionViewModel(opt, uIDispatcher, OnOptionSelected)));
    }

    private void OnOptionSelected(SurveyOptionViewModel option)
    {
        SelectedOption = option;
    }
}
