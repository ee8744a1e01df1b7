/*
 * Holds a free-text answer and decides completeness from IsRequired and MinLength. Setting
 * AnswerText also raises IsAnswered, since that value is computed.
 */
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.Survey;

public class TextQuestionViewModel : QuestionViewModel
{
    private string answerText;
    public IUIDispatcher UiDispatcher { get; }
    public string AnswerText
    {
        get => answerText;
        set
        {
            UiDispatcher?.SafeAction(() =>
            {
                SetProperty(ref answerText, value);
                OnPropertyChanged(nameof(IsAnswered));
            });
        }
    }

    public int MinLength { get; }
    public int MaxLength { get; }

    /// <summary>
    /// An optional question always counts as answered. A required question needs non-whitespace
    /// text, and when MinLength is above zero it also needs Length ≥ MinLength. Whitespace counts
    /// toward length, so with MinLength 3 the answer "  a" passes while "ab" fails.
    /// </summary>
    public override bool IsAnswered
        => IsRequired
           ? (MinLength > 0
                ? !string.IsNullOrWhiteSpace(AnswerText) && AnswerText.Length >= MinLength
                : !string.IsNullOrWhiteSpace(AnswerText))
           : true;

    public TextQuestionViewModel(SurveyQuestionModel model, IUIDispatcher uIDispatcher) : base(model)
    {
        MinLength = model.MinLength;
        MaxLength = model.MaxLength;
        UiDispatcher = uIDispatcher;
    }
}
