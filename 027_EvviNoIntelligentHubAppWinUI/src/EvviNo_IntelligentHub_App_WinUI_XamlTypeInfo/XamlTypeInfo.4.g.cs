namespace EvviNo.IntelligentHub.App.WinUI.EvviNo_IntelligentHub_App_WinUI_XamlTypeInfo
{
    internal delegate object Activator();
    internal delegate void Setter(object instance, object value);
    internal delegate object Getter(object instance);
    internal delegate void AddToCollection(object instance, object item);
    internal delegate void AddToDictionary(object instance, object key, object item);
    internal delegate object BoxInstanceMethod(object instance);
    internal delegate object CreateFromStringMethod(string args);
}
