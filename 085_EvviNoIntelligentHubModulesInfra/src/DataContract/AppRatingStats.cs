/*
 * Like and dislike counts of an app as a bindable object; each setter goes through SetProperty,
 * which raises change notices only when the new count differs.
 */
using System.Runtime.Serialization;
using Microsoft.Toolkit.Mvvm.ComponentModel;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    [DataContract]
    public class AppRatingStats : ObservableObject
    {
        private int likes;
        [DataMember(Name = "likes")]
        public int Likes
        {
            get => likes;
            set => SetProperty(ref likes, value);
        }

        private int dislikes;
        [DataMember(Name = "dislikes")]
        public int Dislikes
        {
            get => dislikes;
            set => SetProperty(ref dislikes, value);
        }
    }
}
