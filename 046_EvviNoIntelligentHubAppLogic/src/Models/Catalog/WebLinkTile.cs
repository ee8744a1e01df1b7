/*
 * Holds a web link shown as a tile with a thumbnail letter and color. Every property except AppId
 * notifies through SetProperty, so later AppId changes stay invisible to bindings.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;

namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    public class WebLinkTile : ObservableObject
    {
        string _name;
        string _linkUrl;
        string _thumbnailLetter;
        string _thumbnailColor;

        public string AppId { get; set; }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string LinkUrl { get => _linkUrl; set => SetProperty(ref _linkUrl, value); }
        public string ThumbnailLetter { get => _thumbnailLetter; set => SetProperty(ref _thumbnailLetter, value); }
        public string ThumbnailColor { get => _thumbnailColor; set => SetProperty(ref _thumbnailColor, value); }
    }
}
