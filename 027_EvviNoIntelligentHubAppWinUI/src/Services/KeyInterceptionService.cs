/*
 * Forwards each key-interception request to a matching static method on App, so this service keeps
 * no state of its own. The allowed key combination text and the detection callback are passed
 * through unchanged.
 */
using Microsoft.UI.Xaml.Interop;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.WinUI;
using static EvviNo.IntelligentHub.App.WinUI.App;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class KeyInterceptionService : IKeyInterceptionService
    {
        public void EnableBlockInput(string allowedKeyCombo)
        {
            App.EnableKeyInterceptionWithAllowedCombo(allowedKeyCombo);      
        }

        public void DisableBlockInput()
        {
            App.DisableKeyInterception();
        }

        public void SetAllowedComboCallback(Action comboDetectedCallback)
        {
            App.SetComboDetectedCallback(comboDetectedCallback);
        }

        public void EnableNumericOnlyInput()
        {
            App.EnableNumericOnlyInput();
        }
    }
}
