using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.Survey;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;

namespace EvviNo.IntelligentHub.App.WinUI.Selectors
{
    /// <summary>
    /// Picks a survey question's template by the type its view model holds; the survey control's
    /// resources set the four templates.
    /// </summary>
    public class SurveyQuestionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RadioTemplate { get; set; }

        public DataTemplate CheckboxTemplate { get; set; }

        public DataTemplate RatingTemplate { get; set; }

        public DataTemplate TextTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item)
        {
            // The view model drops questions of an unknown type, so every question gets one of the four.
            return (item as QuestionViewModel)?.Type switch
            {
                SurveyQuestionType.Radio => RadioTemplate,
                SurveyQuestionType.Checkbox => CheckboxTemplate,
                SurveyQuestionType.Rating => RatingTemplate,
                SurveyQuestionType.Text => TextTemplate,
                _ => base.SelectTemplateCore(item),
            };
        }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            return SelectTemplateCore(item);
        }
    }
}
