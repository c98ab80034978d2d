/*
 * Replaces the program's dialog service in tests by answering every call at once with a fixed
 * result, so a view model that awaits a question never waits for a person. Confirmations return
 * true and choices return index 0. Inputs, the open-file and folder pickers and the maintenance
 * dialog return null. The save picker returns the path given to the constructor, and ordinary
 * toasts are recorded by their message.
 */
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Tests.Catalog;

/// <summary>Takes the dialogs' place in the tests: confirms every question, picks no file to open, saves
/// to savePath when one is given, and keeps the toasts' messages.</summary>
internal sealed class AgreeingDialogs(string? savePath = null) : IDialogService
{
    public Task<bool> ShowConfirmationAsync(string title, string message) => Task.FromResult(true);
    /// <summary>
    /// Both choice overloads return 0, which is the first option offered.
    /// </summary>
    public Task<int> ShowChoiceAsync(string title, string message, string[] options) => Task.FromResult(0);
    public Task<int> ShowChoiceAsync(string title, string message, IEnumerable<IDialogService.ChoiceItem> options) => Task.FromResult(0);
    public Task<string?> ShowInputAsync(string title, string message, string defaultText = "", bool isRequired = false) => Task.FromResult<string?>(null);
    public Task ShowInfoAsync(string title, string message) => Task.CompletedTask;
    public Task ShowHelpAsync(string title, string message) => Task.CompletedTask;
    public Task ShowErrorAsync(string title, string message) => Task.CompletedTask;
    public Task ShowWarningAsync(string title, string message) => Task.CompletedTask;
    public Task<string?> OpenFilePickerAsync(string title, string[]? filters = null) => Task.FromResult<string?>(null);
    /// <summary>
    /// This returns null when no savePath was passed to the constructor.
    /// </summary>
    public Task<string?> SaveFilePickerAsync(string title, string defaultFileName, string[]? filters = null) => Task.FromResult(savePath);
    public Task<MaintenanceDialogResult?> ShowMaintenanceDialogAsync() => Task.FromResult<MaintenanceDialogResult?>(null);
    public Task<string?> ShowFolderPickerAsync(string title) => Task.FromResult<string?>(null);
    public List<string> Toasts { get; } = new();
    /// <summary>
    /// Only the message is kept, and the title and type are dropped, so tests can match on the
    /// message text alone.
    /// </summary>
    public void ShowToast(string title, string message, NotificationType type = NotificationType.Information) => Toasts.Add(message);
    /// <summary>
    /// Persistent toasts are not added to Toasts.
    /// </summary>
    public void ShowPersistentToast(string title, string message, NotificationType type = NotificationType.Warning) { }
    public Task ShowPrinterSetupDialogAsync() => Task.CompletedTask;
    public Task ShowModalAsync(ViewModelBase modal, Task completion) => Task.CompletedTask;
    public Task ShowConnectionLostDialogAsync() => Task.CompletedTask;
}
