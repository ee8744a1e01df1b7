/*
 * Bindable contract for an app's screenshot links: AppDetailsLinks holds a list of ScreenshotLink
 * objects, each carrying one href, and both are serialized under the lowercase DataMember names.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Toolkit.Mvvm.ComponentModel;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    [DataContract]
    public class AppDetailsLinks : ObservableObject
    {
        private List<ScreenshotLink> screenshots;
        [DataMember(Name = "screenshots")]
        public List<ScreenshotLink> Screenshots
        {
            get => screenshots;
            // Only assigning a different list raises PropertyChanged, because SetProperty compares
            // a list by reference; adding items to the same list raises nothing.
            set => SetProperty(ref screenshots, value);
        }
    }

    [DataContract]
    public class ScreenshotLink : ObservableObject
    {
        private string href;
        [DataMember(Name = "href")]
        public string Href
        {
            get => href;
            set => SetProperty(ref href, value);
        }
    }
}
