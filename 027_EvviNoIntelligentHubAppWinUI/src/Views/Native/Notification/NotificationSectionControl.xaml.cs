/*
 * Exposes a section's header text, unread count and list of notification card view models as
 * dependency properties, so the control's markup and its host can bind to them. Each property is a
 * thin CLR wrapper over GetValue and SetValue on its registered property, with no change
 * callbacks.
 */
using System.Collections.ObjectModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Notification;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification;

public sealed partial class NotificationSectionControl : UserControl
{
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(string), typeof(NotificationSectionControl),
            new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty UnreadCountProperty =
        DependencyProperty.Register(nameof(UnreadCount), typeof(int), typeof(NotificationSectionControl),
            new PropertyMetadata(0));

    /// <summary>
    /// Defaults to null, so bindings in the markup see no collection until the host assigns one;
    /// items added to that collection later raise change notifications because it is observable.
    /// </summary>
    public static readonly DependencyProperty ItemsProperty =
        DependencyProperty.Register(nameof(Items), typeof(ObservableCollection<NotificationShortCardControlViewModel>),
            typeof(NotificationSectionControl), new PropertyMetadata(null));

    public NotificationSectionControl()
    {
        InitializeComponent();
    }

    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public int UnreadCount
    {
        get => (int)GetValue(UnreadCountProperty);
        set => SetValue(UnreadCountProperty, value);
    }

    public ObservableCollection<NotificationShortCardControlViewModel> Items
    {
        get => (ObservableCollection<NotificationShortCardControlViewModel>)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }
}
