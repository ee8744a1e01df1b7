/*
 * Blocks keyboard input except one allowed combo, whose detection fires a registered callback;
 * also offers numeric-only input.
 */
using System;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    public interface IKeyInterceptionService
    {
        void EnableBlockInput(string allowedKeyCombo);
        void DisableBlockInput();
        void SetAllowedComboCallback(Action comboDetectedCallback);
        void EnableNumericOnlyInput();
    }
}
