/*
 * A WinUI user control that lets the user pick a sort order from a flyout menu, enter and leave a
 * reorder mode with save and cancel buttons, and switch between grid and list display with two
 * toggle buttons. The sort choice lives in a dependency property, while IsCustomSort and
 * IsReorderEnabled are plain fields that raise PropertyChanged for bindings. Display changes go
 * out through AppDisplayOrderChangedEvent. The isHandled flag mutes the toggle handlers while the
 * control sets IsChecked itself, so the two buttons act as a pair where one always stays checked.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;


namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class SortingDropdown : UserControl, INotifyPropertyChanged
    {
        private bool isCustomSort = false;
        private bool isReorderEnabled = false;

        /// <summary>
        /// True only while the control changes toggle states itself; every click and uncheck
        /// handler returns early while it is set.
        /// </summary>
        private bool isHandled = false;
        public SortingDropdown()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes this startup step run once, even if the control is loaded into
            // the tree again.
            Loaded -= OnLoaded;
            // RequestedOrder None acts as a query: a subscriber may fill SelectedAppsOrder, which
            // is read back after the synchronous call. If none does, the default value is passed
            // on, and anything other than List checks the grid button.
            var displayOrderArgs = new AppDisplayOrderChangedEventArgs()
            {
                RequestedOrder = EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.AppDisplayOrder.None
            };
            AppDisplayOrderChangedEvent(this, displayOrderArgs);
            // This call is guarded by isHandled, so checking a button here does not raise
            // AppDisplayOrderChangedEvent again.
            isHandled = true;
            ToggleSelectedAppOrder(displayOrderArgs.SelectedAppsOrder);
            isHandled = false;
        }

        /// <summary>
        /// Starts as an empty handler, so it can be invoked without a null check, unlike the other
        /// events here.
        /// </summary>
        public event EventHandler<AppDisplayOrderChangedEventArgs> AppDisplayOrderChangedEvent = (_, _) => { };

        public static readonly DependencyProperty SelectedSortValueProperty 
            = DependencyProperty.Register("SelectedSortValue", typeof(SortOrder), typeof(SortingDropdown), new PropertyMetadata(default(SortOrder)));
        public static readonly DependencyProperty ShowCustomSortInMenuProperty
            = DependencyProperty.Register("ShowCustomSortInMenu", typeof(bool), typeof(SortingDropdown), new PropertyMetadata(false));
        
        public SortOrder SelectedSortValue
        {
            get => (SortOrder)GetValue(SelectedSortValueProperty);
            set
            {
                SetValue(SelectedSortValueProperty, value);
                IsCustomSort = value == SortOrder.Custom;
                // A value other than Custom clears IsCustomSort and with it IsReorderEnabled,
                // while Custom keeps the current reorder state. Bindings that call SetValue
                // directly skip this setter.
                IsReorderEnabled = IsCustomSort && IsReorderEnabled;
            }
        }

        public bool ShowCustomSortInMenu
        {
            get => (bool)GetValue(ShowCustomSortInMenuProperty);
            set
            {
                SetValue(ShowCustomSortInMenuProperty, value);
            }
        }

        public bool IsCustomSort
        {
            get => isCustomSort;
            set => SetProperty(ref isCustomSort, value);
        }
        public bool IsReorderEnabled
        {
            get => isReorderEnabled;
            set => SetProperty(ref isReorderEnabled, value);
        }

        public event EventHandler SortOptionChangedEvent;

        private void MenuFlyoutItem_Click(object sender, RoutedEventArgs e)
        {
            // If the Tag is missing from SortOrder or fails to parse, newSortValue is
            // default(SortOrder).
            _ = Enum.TryParse((string)(sender as MenuFlyoutItem).Tag, out SortOrder newSortValue);

            // Choosing the item that is already selected raises no event.
            if(SelectedSortValue != newSortValue)
            {
                SelectedSortValue = newSortValue;

                SortOptionChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ReorderClicked;

        private void ReorderButton_Click(object sender, RoutedEventArgs e)
        {
            // IsCustomSort stays false while reordering. Save and Cancel both restore it and leave
            // reorder mode, and they differ only in the event they raise.
            IsReorderEnabled = true;
            IsCustomSort = false;
            ReorderClicked?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SaveReordering;


        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            IsReorderEnabled = false;
            IsCustomSort = true;
            SaveReordering?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler CancelReordering;


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            IsReorderEnabled = false;
            IsCustomSort = true;
            CancelReordering?.Invoke(this, EventArgs.Empty);
        }



        #region PropertyChangedEvent

        public event PropertyChangedEventHandler PropertyChanged;

        private bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // When the value is equal, nothing is stored, no notification is raised, and the
            // method returns false. CallerMemberName supplies the name, for example
            // "IsReorderEnabled".
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion

        private void GridView_Click(object sender, RoutedEventArgs e)
        {
            if (isHandled)
            {
                return;
            }
            // The event goes out first, and then both buttons are set under isHandled, so the
            // Click and Unchecked callbacks this triggers return early.
            AppDisplayOrderChangedEvent(this, new AppDisplayOrderChangedEventArgs()
            {
                RequestedOrder = EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.AppDisplayOrder.Grid
            });
            isHandled = true;
            ToggleSelectedAppOrder(EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.AppDisplayOrder.Grid);
            isHandled = false;
        }

        private void ListView_Click(object sender, RoutedEventArgs e)
        {
            if (isHandled)
            {
                return;
            }
            // Mirrors GridView_Click for the list button.
            AppDisplayOrderChangedEvent(this, new AppDisplayOrderChangedEventArgs()
            {
                RequestedOrder = EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.AppDisplayOrder.List
            });
            isHandled = true;
            ToggleSelectedAppOrder(EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.AppDisplayOrder.List);
            isHandled = false;
        }

        private void ListView_Uncheck(object sender, RoutedEventArgs e)
        {
            if (isHandled)
            {
                return;
            }
            // Clicking the already checked list button unchecks it, and this re-checks it, so the
            // display mode cannot be left unselected.
            ListViewToggleButton.IsChecked = true;
        }

        private void GridView_Uncheck(object sender, RoutedEventArgs e)
        {
            if (isHandled)
            {
                return;
            }
            // Same rule as ListView_Uncheck, for the grid button.
            GridViewToggleButton.IsChecked = true;

        }

        private void ToggleSelectedAppOrder(AppDisplayOrder orderType)
        {
            // Only List selects the list button; Grid, None and any other value select the grid
            // button. The other button is cleared before this one is checked.
            if (orderType == AppDisplayOrder.List)
            {
                GridViewToggleButton.IsChecked = false;
                ListViewToggleButton.IsChecked = true;
            }
            else
            {
                ListViewToggleButton.IsChecked = false;
                GridViewToggleButton.IsChecked = true;
            }
        }
    }

}
