using System.Text.RegularExpressions;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using EvviNo.IntelligentHub.App.WinUI.Convertors;

namespace EvviNo.IntelligentHub.App.WinUI.Extensions
{
    /// <summary>
    /// Fills a RichTextBlock with a message whose web addresses become clickable links.
    /// </summary>
    public static class RichTextBlockExtensions
    {
        private static readonly Regex WebAddress = new Regex(@"https?://[^\s<>""]+", RegexOptions.IgnoreCase);

        /// <summary>
        /// Replaces the block's content with the message; each http(s) address in it is a link, in
        /// the given hex colour when there is one.
        /// </summary>
        public static void SetMessageBodyWithHyperlinks(this RichTextBlock richTextBlock, string message, string linkColor = null)
        {
            var paragraph = new Paragraph();
            var text = message ?? string.Empty;
            var position = 0;
            foreach (Match match in WebAddress.Matches(text))
            {
                paragraph.Inlines.Add(new Run { Text = text.Substring(position, match.Index - position) });
                var hyperlink = new Hyperlink { NavigateUri = new Uri(match.Value) };
                hyperlink.Inlines.Add(new Run { Text = match.Value });
                if (!string.IsNullOrWhiteSpace(linkColor))
                {
                    hyperlink.Foreground = (Brush)new HexToColorConverter().Convert(linkColor, typeof(Brush), null, null);
                }

                paragraph.Inlines.Add(hyperlink);
                position = match.Index + match.Length;
            }

            paragraph.Inlines.Add(new Run { Text = text.Substring(position) });
            richTextBlock.Blocks.Clear();
            richTextBlock.Blocks.Add(paragraph);
        }
    }
}
