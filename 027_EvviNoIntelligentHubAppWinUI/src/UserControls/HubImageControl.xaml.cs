/*
 * Wraps an inner image element, forwarding height, width and horizontal alignment straight to it.
 * At construction it binds itself to a view model taken from the app's resolver.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class HubImageControl : UserControl
    {
        /// <summary>
        /// These are plain CLR properties, not dependency properties, so XAML can set them but not
        /// bind them. They read and write the inner image, which exists only after
        /// InitializeComponent has run.
        /// </summary>
        public double HubImageControlHeight
        {
            get { return image.Height; }
            set { image.Height = value; }
        }

        public double HubImageControlWidth
        {
            get { return image.Width; }
            set { image.Width = value; }
        }

        public HorizontalAlignment HubImageHorizontalAlignment
        {
            get { return image.HorizontalAlignment; }
            set { image.HorizontalAlignment = value; }
        }

        public HubImageControl()
        {
            this.InitializeComponent();

            IHubImageControlViewModel hubImageControlViewModel = ViewModelResolver.GetViewModel<IHubImageControlViewModel>();
            // If no view model is resolved, DataContext is left untouched and keeps whatever it
            // inherits from the parent.
            if (hubImageControlViewModel != null)
            {
                this.DataContext = hubImageControlViewModel;
            }
        }
    }
}
