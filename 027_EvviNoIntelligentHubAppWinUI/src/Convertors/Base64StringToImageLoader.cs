/*
 * Decodes a base64 string into a BitmapImage for binding to an image source. It returns null for
 * null input, or when decoding or loading throws.
 */
using System;
using System.IO;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Streams;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class Base64StringToImageLoader : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            { 
                return null;
            }

            try
            {
                // FromBase64String throws FormatException on malformed text, which the catch below
                // turns into a null result.
                byte[] bytes = System.Convert.FromBase64String(value?.ToString());
                var bitmapImage = new BitmapImage();

                using (var ms = new MemoryStream())
                {
                    ms.Write(bytes, 0, bytes.Length);
                    // Rewinding to 0 is needed because Write leaves the position at the end, and
                    // reading would otherwise start past the last byte.
                    ms.Position = 0;
                    bitmapImage.SetSource(ms.AsRandomAccessStream());
                    return bitmapImage;
                }   
            }
            catch
            {
                // Wrong base64 string format.
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
