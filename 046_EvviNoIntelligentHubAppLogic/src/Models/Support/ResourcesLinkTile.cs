namespace EvviNo.IntelligentHub.App.Logic.Models.Support
{
    using Microsoft.Toolkit.Mvvm.ComponentModel;

    /// <summary>
    /// Resources Link Tile.
    /// </summary>
    public class ResourcesLinkTile : ObservableObject
    {
        private string title;
        private string webLink;

        /// <summary>
        /// Gets or sets the Title.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.SetProperty(ref this.title, value);
            }
        }

        /// <summary>
        /// Gets or sets the Web Link.
        /// </summary>
        public string WebLink
        {
            get
            {
                return this.webLink;
            }

            set
            {
                this.SetProperty(ref this.webLink, value);
            }
        }
    }
}
