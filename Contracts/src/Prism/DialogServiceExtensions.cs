using Prism.Dialogs;
using System;

namespace Contracts.Prism;

public static class DialogServiceExtensions
{
    /// <summary>
    /// Returns silently on a null service, so the callback never runs.
    /// </summary>
    public static void ShowNotification(this IDialogService dialogService, string message, Action<IDialogResult> callBack)
    {
        if (dialogService == null) return;

        // The dialog name must match a registered dialog. The message is passed in query form, as
        // "message=...", escaped so that '&', '%' and '=' stay in the text.
        dialogService.ShowDialog("NotificationDialogView", new DialogParameters($"message={Uri.EscapeDataString(message)}"), callBack);
    }

    public static void ShowConfirmation(this IDialogService dialogService, string message, Action<IDialogResult> callBack)
    {
        dialogService.ShowDialog("ConfirmationDialogView", new DialogParameters($"message={Uri.EscapeDataString(message)}"), callBack);
    }
}
