/*
 * Backs a WinUI page header that shows a title, an optional refresh button and a search
 * AutoSuggestBox, and reports what the user does through public events. Typing is debounced by 500
 * ms and then raised as SearchTextChanged. The host answers by assigning ItemsSource, which runs
 * UpdateSuggestionAsync to put either the host's items or a placeholder control into
 * SearchResults; a one-slot semaphore lets only one such update run at a time. Submitting a query
 * raises TriggerSearch, picking a suggestion raises SelectedItem, and Dispose releases the
 * semaphore.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.App.WinUI.Legacy.Views;
using CommunityToolkit.WinUI.UI;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
  public sealed partial class PageHeader : UserControl, IDisposable, INotifyPropertyChanged
  {
    /// <summary>
    /// Registered under the name "PageTitle", which matches the PageTitle wrapper below rather than
    /// this field's name.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        "PageTitle", typeof(string), typeof(PageHeader), new PropertyMetadata(default));

    public static readonly DependencyProperty DisplaySearchBoxProperty = DependencyProperty.Register(
        "DisplaySearchBox", typeof(bool), typeof(PageHeader), new PropertyMetadata(false));

    public static readonly DependencyProperty RefreshInProgressProperty = DependencyProperty.Register(
        nameof(RefreshInProgress), typeof(bool), typeof(PageHeader), new PropertyMetadata(false));

    public static readonly DependencyProperty DisplayRefreshButtonProperty = DependencyProperty.Register(
        nameof(DisplayRefreshButton), typeof(bool), typeof(PageHeader), new PropertyMetadata(true));

    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
      nameof(ItemsSource), typeof(ObservableCollection<object>), typeof(PageHeader), new PropertyMetadata(default));

    public static readonly DependencyProperty SearchTypeProperty = DependencyProperty.Register(
      nameof(SearchType), typeof(SearchType?), typeof(PageHeader), new PropertyMetadata(default));

    /// <summary>
    /// Plain field behind SearchResults; changes are reported through INotifyPropertyChanged, not
    /// the dependency property system.
    /// </summary>
    private ObservableCollection<object> searchResults;
    /// <summary>
    /// Created from the dispatcher of the constructing thread, so the debounced callback runs on
    /// that UI thread and may touch the AutoSuggestBox.
    /// </summary>
    private readonly DispatcherQueueTimer dispatcherQueueTimer;
    /// <summary>
    /// Initial and maximum count of one, so overlapping calls to UpdateSuggestionAsync wait for
    /// each other.
    /// </summary>
    private readonly SemaphoreSlim updateSuggestionSemaphoreSlim = new SemaphoreSlim(1, 1);
    private bool disposedValue;

    public PageHeader()
    {
      this.InitializeComponent();
      SearchResults = new ObservableCollection<object>();
      // DispatcherQueue.GetForCurrentThread needs a UI thread, so the control must be constructed
      // on one.
      dispatcherQueueTimer = DispatcherQueue.GetForCurrentThread().CreateTimer();
    }

    public string PageTitle
    {
      get => (string)GetValue(TitleProperty);
      set => SetValue(TitleProperty, value);
    }

    public bool DisplaySearchBox
    {
      get => (bool)GetValue(DisplaySearchBoxProperty);
      set => SetValue(DisplaySearchBoxProperty, value);
    }

    public bool RefreshInProgress
    {
      get => (bool)GetValue(RefreshInProgressProperty);
      set => SetValue(RefreshInProgressProperty, value);
    }

    public bool DisplayRefreshButton
    {
      get => (bool)GetValue(DisplayRefreshButtonProperty);
      set => SetValue(DisplayRefreshButtonProperty, value);
    }

    public ObservableCollection<object> ItemsSource
    {
      get => (ObservableCollection<object>)GetValue(ItemsSourceProperty);
      set
      {
        SetValue(ItemsSourceProperty, value);
        // Fire-and-forget refresh of the suggestions. It runs only when code assigns this
        // property; a XAML binding writes through SetValue and does not reach this setter.
        _ = UpdateSuggestionAsync(value);
      }
    }

    public ObservableCollection<object> SearchResults
    {
      get => searchResults;
      set => SetProperty(ref searchResults, value);
    }

    /// <summary>
    /// Skips both the store and the notification when the value is equal, so reassigning the same
    /// collection raises no PropertyChanged.
    /// </summary>
    private void SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      if (Equals(storage, value))
      {
        return;
      }

      storage = value;
      OnPropertyChanged(propertyName);
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Chooses what SearchResults holds from the items and the current box text. Empty or null
    /// items with empty text give AppNotFoundControl; null items with text "ab" give
    /// AppErrorControl; an empty list with "ab" gives AppEmptyResultControl; items with "ab" are
    /// used directly; items with empty text leave SearchResults unchanged.
    /// </summary>
    private async Task UpdateSuggestionAsync(ObservableCollection<object> itemsSource)
    {
      await updateSuggestionSemaphoreSlim.WaitAsync();
      try
      {
        if ((itemsSource == null || itemsSource.Count == 0) && string.IsNullOrEmpty(SearchBox.Text))
        {
          SearchResults = new ObservableCollection<object> { new AppNotFoundControl(true) };
        }
        else if (itemsSource == null && !string.IsNullOrEmpty(SearchBox.Text))
        {
          SearchResults = new ObservableCollection<object> { new AppErrorControl(true) };
        }
        else if (itemsSource.Count == 0 && !string.IsNullOrEmpty(SearchBox.Text))
        {
          SearchResults = new ObservableCollection<object> { new AppEmptyResultControl(true) };
        }
        else if (!string.IsNullOrEmpty(SearchBox.Text))
        {
          // Shares the host's collection instance rather than copying it, so later changes to
          // either are seen by both.
          SearchResults = itemsSource;
        }
        // Hack to fix flyout automatic scroll to element when second item is appended to SearchResults
        SearchBox.UpdateLayout();
      }
      finally
      {
        // Released in finally so an exception in the body does not block every later update.
        updateSuggestionSemaphoreSlim.Release();
      }
    }

    public event EventHandler<SearchParameters> TriggerSearch;

    private async void SearchBox_QuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
    {
      // A picked suggestion was already reported by SuggestionChosen, so no text search is raised
      // for it.
      if (args.ChosenSuggestion != null)
      {
        return;
      }
      sender.IsSuggestionListOpen = false;
      TriggerSearch?.Invoke(this, new SearchParameters { SearchText = SearchBox.Text });

      // To address trigger focus on input box after trigger search
      sender.IsEnabled = false;
      await Task.Delay(50);
      sender.IsEnabled = true;
    }

    /// <summary>
    /// With SearchType null this yields "Search"; otherwise the enum value's name is appended
    /// directly.
    /// </summary>
    public string PlaceHolderText => $"Search{SearchType}";

    public SearchType? SearchType
    {
      get => (SearchType?)GetValue(SearchTypeProperty);
      set => SetValue(SearchTypeProperty, value);
    }

    /// <summary>
    /// Raised only once the box is loaded; any exception thrown by a subscriber is caught and
    /// discarded, so it does not escape the timer callback.
    /// </summary>
    private void RaiseSearchTextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
      try
      {
        if (sender != null && sender.IsLoaded)
        {
          SearchTextChanged?.Invoke(sender, sender.Text);
        }
      }
      catch
      {
      }
    }

    private void SearchBoxTextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
      // Each keystroke restarts the 500 ms timer, so fast typing raises a single SearchTextChanged
      // after the last key.
      dispatcherQueueTimer.Debounce(() =>
          {
            RaiseSearchTextChanged(sender, args);
          }, TimeSpan.FromMilliseconds(500));
    }

    private async void GotFocusAsync(object sender, RoutedEventArgs e)
    {
      // Runs only when the list is closed, so refocusing while it is already open does not request
      // results again.
      if (!SearchBox.IsSuggestionListOpen)
      {
        if (!string.IsNullOrEmpty(SearchBox.Text))
        {
          SearchTextChanged?.Invoke(sender, SearchBox.Text);
        }
        else
        {
          // Clear suggestion list.
          await UpdateSuggestionAsync(new ObservableCollection<object>());
        }
        SearchBox.IsSuggestionListOpen = true;
      }
    }

    private void SearchBox_LostFocus(object sender, RoutedEventArgs e)
    {
      // Clears the current collection in place; if that is the host's ItemsSource instance, the
      // host's items are emptied too.
      SearchResults.Clear();
    }

    public event TypedEventHandler<object, string> SearchTextChanged;

    private void SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
    {
      SelectedItem?.Invoke(sender, args.SelectedItem);
    }

    public event TypedEventHandler<object, object> SelectedItem;

    private void OnRefreshClicked(object sender, RoutedEventArgs e)
    {
      RefreshClicked?.Invoke(sender, e);
    }

    public event TypedEventHandler<object, RoutedEventArgs> RefreshClicked;

    private void OnToggleFavoriteClicked(object sender, object e)
    {
      ToggleFavoriteClicked?.Invoke(sender, e);
    }

    public event TypedEventHandler<object, object> ToggleFavoriteClicked;

    private void Dispose(bool disposing)
    {
      // The flag makes repeated Dispose calls do nothing after the first.
      if (!disposedValue)
      {
        if (disposing)
        {
          // dispose managed state (managed objects)
          this.updateSuggestionSemaphoreSlim.Dispose();
        }

        disposedValue = true;
      }
    }

    public void Dispose()
    {
      Dispose(disposing: true);
      GC.SuppressFinalize(this);
    }
  }
}
