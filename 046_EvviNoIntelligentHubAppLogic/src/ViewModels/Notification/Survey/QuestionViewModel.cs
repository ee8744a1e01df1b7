using Microsoft.Toolkit.Mvvm.ComponentModel;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.Survey;

/// <summary>
/// Base for every survey question; the identity fields are copied once from the model and never
/// change.
/// </summary>
public abstract class QuestionViewModel : ObservableObject
{
    public string Id { get; }
    public string Label { get; }
    public bool IsRequired { get; }
    public SurveyQuestionType Type { get; }

    /// <summary>
    /// Implement this in concrete VMs to report whether the user has answered this question.
    /// </summary>
    public abstract bool IsAnswered { get; }

    protected QuestionViewModel(SurveyQuestionModel model)
    {
        Id = model.Id;
        Label = model.Label;
        IsRequired = model.IsRequired;
        Type = model.Type;
    }
}
