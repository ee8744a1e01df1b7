/*
 * A WinUI list item control that shows one entitlement and lets the user toggle its favorite flag.
 * When loaded, it copies the entitlement's favorite flag into Favorite and shows the favorite
 * button only when the feature flag is on and the entitlement is not a thinappPackage. A pointer
 * handler raises ToggleFavoriteClicked with the entitlement, then queues a flip of Favorite, which
 * writes the entitlement and raises PropertyChanged for bindings.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class AppSearchListItem : UserControl, INotifyPropertyChanged
    {
        private readonly DispatcherQueue dispatcherQueue;
        private bool favorite = false;
        private bool showFavoriteButton = false;
        public AppSearchListItem()
        {
            InitializeComponent();
            // Captured at construction so the toggle handler can queue work on the thread that
            // created the control.
            dispatcherQueue = DispatcherQueue.GetForCurrentThread();
            Loaded += AppSearchListItem_Loaded;
        }

        private void AppSearchListItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Evaluated on Loaded, after Entitlement may have been assigned; a null entitlement
            // gives false for both values.
            Favorite = Entitlement?.favorite ?? false;
            ShowFavoriteButton = FeatureConstants.FavoriteEnabled && !(Entitlement?.thinappPackage ?? false);
        }

        public EntitlementWeb Entitlement
        {
            get { return (EntitlementWeb)GetValue(EntitlementProperty); }
            set { SetValue(EntitlementProperty, value); }
        }

        public static readonly DependencyProperty EntitlementProperty =
            DependencyProperty.Register(nameof(Entitlement), typeof(EntitlementWeb), typeof(AppSearchListItem), new PropertyMetadata(null));

        public bool Favorite { 
            // The getter reads the entitlement, not the backing field; the field only lets
            // SetProperty detect a change and notify.
            get => Entitlement?.favorite ?? false;
            set 
            {
                if (Entitlement != null)
                {
                    Entitlement.favorite = value;
                }
                SetProperty(ref favorite, value);
            } 
        }
        public bool ShowFavoriteButton
        {
            get => showFavoriteButton;
            set => SetProperty(ref showFavoriteButton, value);
        }

        public event EventHandler<EntitlementWeb> ToggleFavoriteClicked;

        private void ToggleFavoriteButton(object sender, PointerRoutedEventArgs e)
        {
            // Marking the pointer event handled stops it from bubbling to ancestor elements.
            e.Handled = true;
            ToggleFavoriteClicked?.Invoke(this, Entitlement);
            // Runs after the ToggleFavoriteClicked subscribers have returned; a favorite of true
            // becomes false.
            dispatcherQueue.TryEnqueue(() => {
                Favorite = !Entitlement.favorite;
            });
        }

        private void SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // An unchanged value raises no PropertyChanged.
            if (object.Equals(storage, value)) return;
            storage = value;
            OnPropertyChanged(propertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
