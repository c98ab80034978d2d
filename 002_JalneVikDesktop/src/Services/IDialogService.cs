using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVik.Desktop.ViewModels;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Both toast methods return void, so callers cannot await them, unlike every other dialog here.
/// </summary>
public interface IDialogService
{
    Task<bool> ShowConfirmationAsync(string title, string message);
    Task<int> ShowChoiceAsync(string title, string message, params string[] options); // Returns index
    /// <summary>
    /// ChoiceItem adds a per-option enabled flag that the string array overload cannot express.
    /// </summary>
    Task<int> ShowChoiceAsync(string title, string message, IEnumerable<ChoiceItem> options); // Returns index
    /// <summary>
    /// Nullable result: callers must handle null separately from an empty string.
    /// </summary>
    Task<string?> ShowInputAsync(string title, string message, string defaultText = "", bool isRequired = false);
    Task ShowInfoAsync(string title, string message);
    Task ShowHelpAsync(string title, string message);
    Task ShowErrorAsync(string title, string message);
    Task ShowWarningAsync(string title, string message);
    Task<string?> OpenFilePickerAsync(string title, string[]? filters = null);
    Task<string?> SaveFilePickerAsync(string title, string defaultFileName, string[]? filters = null);
    /// <summary>
    /// Nullable result; check for null before use.
    /// </summary>
    Task<MaintenanceDialogResult?> ShowMaintenanceDialogAsync();
    Task<string?> ShowFolderPickerAsync(string title);
    void ShowToast(string title, string message, NotificationType type = NotificationType.Information);
    /// <summary>
    /// Defaults to Warning, unlike ShowToast, which defaults to Information.
    /// </summary>
    void ShowPersistentToast(string title, string message, NotificationType type = NotificationType.Warning);

    // Specific Dialogs
    Task ShowPrinterSetupDialogAsync();

    // Unified Modal Handling
    /// <summary>
    /// Shows a modal dialog and waits for its completion task.
    /// </summary>
    /// <param name="modal">The modal ViewModel.</param>
    /// <param name="completion">A task that completes when the modal should be closed.</param>
    Task ShowModalAsync(ViewModelBase modal, Task completion);

    /// <summary>
    /// Shows the connection lost dialog and waits until connection is re-established.
    /// </summary>
    Task ShowConnectionLostDialogAsync();

    /// <param name="Label">The text to display in the list item.</param>
    /// <param name="IsEnabled">Whether the user is allowed to select this option.</param>
    public record ChoiceItem(string Label, bool IsEnabled = true);
}
