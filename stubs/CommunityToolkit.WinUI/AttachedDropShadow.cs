// Stand-in for CommunityToolkit.WinUI's AttachedDropShadow (not served): the shadow the app's markup
// attaches; no C# member of it is called, so it draws nothing.
namespace CommunityToolkit.WinUI.UI
{
    public class AttachedDropShadow
    {
    }
}
