/*
 * Represents one answer choice, with its Key and Value taken from the model. It carries two
 * independent flags: IsSelected is driven by single-choice questions, and IsChecked by checkbox
 * questions. SelectCommand exists only when a callback is supplied and is null otherwise.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using System.Windows.Input;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.Survey;

public class SurveyOptionViewModel : ObservableObject
{
    private bool _isSelected;
    private bool isChecked;

    public IUIDispatcher UiDispatcher { get; }

    public string Key { get; }
    public string Value { get; }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // The equality check runs before dispatch, so setting the current value raises
            // nothing.
            if (_isSelected != value)
            {
                UiDispatcher?.SafeAction(() =>
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                });
            }
        }
    }

    public bool IsChecked
    {
        get => isChecked;
        // Unlike IsSelected, this flag is set directly through SetProperty without the dispatcher.
        set => SetProperty(ref isChecked, value);
    }

    public ICommand SelectCommand { get; }

    public SurveyOptionViewModel(SurveyOptionModel model, IUIDispatcher uIDispatcher, Action<SurveyOptionViewModel> onSelected = null)
    {
        Key = model.Key;
        Value = model.Value;
        UiDispatcher = uIDispatcher;

        if (onSelected != null)
        {
            // The command hands this option to its owner, which decides how selection changes.
            SelectCommand = new RelayCommand(() => onSelected(this));
        }
    }
}
