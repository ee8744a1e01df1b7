/*
 * Shared base for builders that map hub toast controls to Windows toast controls.
 * GetWindowsToastControls calls the subclass's BuildControl on each input in order. It returns the
 * built controls and hands back the bindableStrings map, which subclasses may fill.
 */
namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders
{
    using System.Collections.Generic;
    using System.Linq;

    public abstract class ControlsBuilder<_hubToastControlType, WindowsToastControlType>
    {
        protected Dictionary<string, string> bindableStrings = new Dictionary<string, string>();

        public abstract WindowsToastControlType BuildControl(_hubToastControlType hubControl);

        public IEnumerable<WindowsToastControlType> GetWindowsToastControls(IEnumerable<_hubToastControlType> hubControls, out Dictionary<string, string> bindablePropertiesMap)
        {
            bindablePropertiesMap = new Dictionary<string, string>();
            var windowsControls = new List<WindowsToastControlType>();

            // Calling ToList on a null input throws here.
            hubControls.ToList().ForEach(obj => windowsControls.Add(BuildControl(obj)));

            foreach (var str in bindableStrings)
            {
                bindablePropertiesMap.Add(str.Key, str.Value);
            }

            // The out parameter now references the builder's own field rather than the copy filled
            // above, so later changes to bindableStrings show through it.
            bindablePropertiesMap = bindableStrings;

            return windowsControls;
        }
    }
}
