using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.ApplicationModel;
using Windows.Storage.Streams;
using Microsoft.UI.Xaml.Media;
using System.Threading;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    /// <summary>
    /// Shows an svg image from the package, recolored with <see cref="ImageColor"/>.
    /// </summary>
    public sealed partial class SvgImageResourceControl : UserControl
    {
        /// <summary>
        /// Only a change of ImagePath reloads the image; changing ImageColor alone keeps the old
        /// colors until the path is set again.
        /// </summary>
        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register(nameof(ImagePath), typeof(string), typeof(SvgImageResourceControl), new PropertyMetadata("", new PropertyChangedCallback(OnSvgImageSourceChange)));
        public static readonly DependencyProperty ImageColorProperty = DependencyProperty.Register(nameof(ImageColor), typeof(SolidColorBrush), typeof(SvgImageResourceControl), new PropertyMetadata(new SolidColorBrush(Microsoft.UI.Colors.Gray)));

        /// <summary>
        /// Allows one load at a time, so rapid path changes apply in the order they acquire it
        /// rather than interleaving their writes to the image source.
        /// </summary>
        private SemaphoreSlim SvgIconSemaphore { get; } = new (1, 1);

        public SvgImageResourceControl()
        {
            InitializeComponent();
        }

        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set { SetValue(ImagePathProperty, value); }
        }
        
        public SolidColorBrush ImageColor
        {
            get { return (SolidColorBrush)GetValue(ImageColorProperty); }
            set { SetValue(ImageColorProperty, value); }
        }

        /// <summary>
        /// Async void because property-changed callbacks cannot return a task;
        /// GetSvgImageSourceAsync catches everything inside its try, so nothing escapes from there.
        /// </summary>
        private static async void OnSvgImageSourceChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var svgImageControl = d as SvgImageResourceControl;
            var newActiveIconPath = e.NewValue?.ToString();
            await svgImageControl.GetSvgImageSourceAsync(newActiveIconPath);
        }

        private async Task GetSvgImageSourceAsync(string activeIconPath)
        {
            await SvgIconSemaphore.WaitAsync();
            try
            {
                // NOTE: We are only handling images that are stored in files - svgs that are stored or downloaded
                //       as a stream are not currently being handled.
                var packageFilePath = Path.Combine(Windows.ApplicationModel.Package.Current.InstalledLocation.Path, activeIconPath);
                var doc = new XmlDocument();
                doc.Load(packageFilePath);

                // NOTE: We are only handling svgs that use the 'fill' attribute for coloring - some svgs
                //       use a 'style' element and/or a different attribute, which are not currently being handled.
                var color = "#" + ImageColor.Color.R.ToString("X2") + ImageColor.Color.G.ToString("X2") + ImageColor.Color.B.ToString("X2");
                // Only the first fill="#..." match is captured, but Replace swaps every identical
                // occurrence; fills with other colors keep their original value. With no match,
                // Value is empty.
                var existingColor = Regex.Match(doc.InnerXml, "fill=\"#(.*?)\"").Value;
                var replacementColor = "fill=\"" + color + "\"";
                var outerXml = existingColor.Length > 0 ? doc.InnerXml.Replace(existingColor, replacementColor) : doc.InnerXml;

                // UTF-8 encoding keeps any non-ASCII character in the svg text intact before the
                // image is parsed.
                byte[] byteArray = Encoding.UTF8.GetBytes(outerXml);
                using Stream adjustedSvgStream = new MemoryStream(byteArray);

                SvgImageSource svgImageSource = new SvgImageSource();
                await svgImageSource.SetSourceAsync(adjustedSvgStream.AsRandomAccessStream());
                mySvgImage.Source = svgImageSource;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Released in finally so a failed load cannot leave later path changes waiting
                // forever.
                SvgIconSemaphore.Release();
            }
        }
    }
}
