using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.VisualStudio.Threading;
using System;
using Windows.Storage;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Converter from resource uri string to the image including fallback native image (w1 logo).
    /// </summary>
    public class EntitlementResourceToImageConverter : IValueConverter
    {
        /// <summary>
        /// Localized path to the native (w1 logo) image.
        /// </summary>
        private const string NativeImage = "ms-appx:///Assets/Native.png";

        // Runs the asynchronous file lookup synchronously, as conversion can't be asynchronous.
        private readonly JoinableTaskFactory joinableTaskFactory = 
            new JoinableTaskFactory(new JoinableTaskContext());

        /// <summary>
        /// Convert from resource uri string to the image.
        /// </summary>
        /// <param name="value">Should be Uri string.</param>
        /// <param name="targetType">Ignored.</param>
        /// <param name="parameter">Ignored.</param>
        /// <param name="language">Ignored.</param>
        /// <returns>Image or native (w1 logo) image if fails.</returns>
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            string language)
        {
            // Checking whether the URI is Absolute or Relative URI instead of any other URI.
            if (value is string && Uri.IsWellFormedUriString(value as string, System.UriKind.RelativeOrAbsolute))
            {
                // Any failure to resolve the cached file, including a missing file, falls back to
                // the native image.
                try
                {
                    // The value is treated as a path relative to the app's local images folder, so
                    // the icon must already be cached there.
                    var path = $"ms-appdata:///local/images/{value}";
                    // Blocks the calling thread until the file lookup finishes, to confirm the
                    // file exists before pointing the image at it.
                    if (joinableTaskFactory.Run<StorageFile>(
                    () => StorageFile.GetFileFromApplicationUriAsync(new Uri(path)).AsTask()) is StorageFile)
                    {
                        // A new Uri is built here; the image loads lazily from it.
                        return new BitmapImage { UriSource = new Uri(path) };
                    }
                }
                catch
                {
                    // A bare catch also covers a malformed path that the earlier well-formed check
                    // let through.
                    return new BitmapImage { UriSource = new Uri(NativeImage) };
                }
            }

            // Reached for non-string values and for strings that are not well-formed URIs.
            return new BitmapImage { UriSource = new Uri(NativeImage) };
        }

        /// <inheritdoc />
        /// <exception cref="NotImplementedException">Conversion back is not supported.</exception>
        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            string language)
        {
            // Only supports one-way bindings.
            throw new NotImplementedException();
        }
    }
}
