/*
 * Backs a text-entry dialog whose caller awaits the task on ResultSource. Confirm completes that
 * task with the current text and Cancel completes it with null. When the dialog is marked
 * required, Confirm is disabled until the text holds something other than whitespace, and every
 * edit of InputText makes the command re-check this.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class InputDialogViewModel : ViewModelBase
{
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _inputText = string.Empty;

    /// <summary>
    /// TrySetResult is used on this source, so only the first Confirm or Cancel decides the result
    /// and any later click is ignored.
    /// </summary>
    private readonly TaskCompletionSource<string?> _resultSource = new();
    public TaskCompletionSource<string?> ResultSource => _resultSource;

    private readonly string _title;
    private readonly string _message;
    private readonly bool _isRequired;

    public string Title => _title;
    public string Message => _message;
    public bool IsRequired => _isRequired;

    public InputDialogViewModel(string title, string message, string defaultText = "", bool isRequired = false)
    {
        _title = title;
        _message = message;
        InputText = defaultText;
        _isRequired = isRequired;
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        _resultSource.TrySetResult(InputText);
    }

    private bool CanConfirm()
    {
        // Optional dialogs can always confirm, even with empty text; for a required one, an input
        // of "   " returns false here.
        return !_isRequired || !string.IsNullOrWhiteSpace(InputText);
    }

    [RelayCommand]
    private void Cancel()
    {
        _resultSource.TrySetResult(null);
    }
}
