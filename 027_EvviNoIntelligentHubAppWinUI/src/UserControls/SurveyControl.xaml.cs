namespace EvviNo.IntelligentHub.App.WinUI.UserControls;

using System.Windows.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

/// <summary>
/// Survey component control.
/// </summary>
public partial class SurveyControl : UserControl
{
    /// <summary>
    /// Identifies the <see cref="SurveyVisibility"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SurveyVisibilityProperty = DependencyProperty.Register(
        nameof(SurveyVisibility),
        typeof(Visibility),
        typeof(SurveyControl),
        new PropertyMetadata(Visibility.Visible));

    /// <summary>
    /// Identifies the <see cref="IsCloseIconVisible"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsCloseIconVisibleProperty = DependencyProperty.Register(
        nameof(IsCloseIconVisible),
        typeof(bool),
        typeof(SurveyControl),
        new PropertyMetadata(false));

    /// <summary>
    /// Identifies the <see cref="CloseCommand"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(
        nameof(CloseCommand),
        typeof(ICommand),
        typeof(SurveyControl),
        new PropertyMetadata(null));

    /// <summary>
    /// Initializes a new instance of the <see cref="SurveyControl"/> class.
    /// </summary>
    public SurveyControl()
    {
        // Loads the XAML tree, including the root Grid whose Visibility and close Button bindings
        // find this control through its x:Name, so it must run before those bindings can resolve.
        this.InitializeComponent();
    }

    /// <summary>
    /// Gets or sets a value indicating whether the survey is visible.
    /// </summary>
    public Visibility SurveyVisibility
    {
        // The cast cannot fail because the property is registered as Visibility, with Visible as
        // the default.
        get => (Visibility)this.GetValue(SurveyVisibilityProperty);
        // Keep this a plain SetValue; XAML bindings and styles write the dependency property
        // directly and never call this setter, so added logic here would be skipped.
        set => this.SetValue(SurveyVisibilityProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the close icon is visible.
    /// </summary>
    public bool IsCloseIconVisible
    {
        get => (bool)this.GetValue(IsCloseIconVisibleProperty);
        set => this.SetValue(IsCloseIconVisibleProperty, value);
    }

    /// <summary>
    /// Gets or sets the close command.
    /// </summary>
    public ICommand CloseCommand
    {
        // Null unless the host sets it; with no command, the close button does nothing.
        get => (ICommand)this.GetValue(CloseCommandProperty);
        set => this.SetValue(CloseCommandProperty, value);
    }
}
