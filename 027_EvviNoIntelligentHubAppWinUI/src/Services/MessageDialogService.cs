/*
 * Shows a WinRT MessageDialog parented to the current active window, with one command per supplied
 * action. It returns the chosen command's Id as a ContentMessageDialogResult.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using Windows.UI.Popups;

namespace EvviNo.IntelligentHub.App.WinUI.Services;

public class MessageDialogService : IMessageDialogService
{
    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();
    public async Task<ContentMessageDialogResult> ShowMessageDialog(string title, string message, params MessageDialogAction[] messageDialogActions)
    {
        var messageDialog = new MessageDialog(message, title);
        // A desktop WinUI app has to give the MessageDialog an owner window handle before
        // ShowAsync. The handle comes from user32's GetActiveWindow.
        WinRT.Interop.InitializeWithWindow.Initialize(messageDialog, GetActiveWindow());

        foreach (var dialogAction in messageDialogActions)
        {
            // The order of the actions sets the command indexes used just below.
            messageDialog.Commands.Add(new UICommand {Label = dialogAction.ActionText, Id = dialogAction.ActionId});
        }

        // The second action is the default for Enter, and the first action is chosen on Escape.
        messageDialog.DefaultCommandIndex = 1;
        messageDialog.CancelCommandIndex = 0;

        var command = await messageDialog.ShowAsync();
        // The cast requires each action's ActionId to hold a ContentMessageDialogResult value.
        var actionResult = (ContentMessageDialogResult) command.Id;

        return actionResult;
    }
}
