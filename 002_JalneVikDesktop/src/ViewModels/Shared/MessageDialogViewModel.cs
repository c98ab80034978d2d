/*
 * Drives a message box whose Result task resolves to true on Confirm and false on Cancel, with the
 * first click winning. Button captions not passed in fall back to localized defaults. Question
 * dialogs always show two buttons, captioned Yes/No unless the caller gave text. Other types show
 * the second button only when its caption was supplied.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class MessageDialogViewModel : ViewModelBase
{
    private string L(string key)
    {
        // The service is looked up on each call; if App.Services or the service is missing, or Get
        // returns null, the key itself is shown, e.g. "Common.OK".
        var locService = App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService)) as JalneVik.Desktop.Services.ILocalizationService;
        return locService?.Get(key) ?? key;
    }

    private readonly TaskCompletionSource<bool> _resultSource = new();
    public Task<bool> Result => _resultSource.Task;

    [ObservableProperty] private string _title = string.Empty;
    [ObservableProperty] private string _message = string.Empty;
    [ObservableProperty] private MessageDialogType _type;
    [ObservableProperty] private string _primaryButtonText = string.Empty;
    [ObservableProperty] private string _secondaryButtonText = string.Empty;
    [ObservableProperty] private bool _showSecondaryButton;

    public MessageDialogViewModel(
        string title, 
        string message, 
        MessageDialogType type = MessageDialogType.Information,
        string? primaryButtonText = null,
        string? secondaryButtonText = null)
    {
        Title = title;
        Message = message;
        Type = type;
        PrimaryButtonText = primaryButtonText ?? L("Common.OK");
        SecondaryButtonText = secondaryButtonText ?? L("Common.Cancel");

        // For a Question with no captions passed in, the OK/Cancel defaults just set are replaced
        // with Yes/No.
        if (type == MessageDialogType.Question)
        {
            if (primaryButtonText == null) PrimaryButtonText = L("Dialog.Yes");
            if (secondaryButtonText == null) SecondaryButtonText = L("Dialog.No");
            ShowSecondaryButton = true;
        }
        else
        {
            // The default Cancel caption is still assigned above but stays hidden unless the
            // caller passed secondary text.
            ShowSecondaryButton = secondaryButtonText != null;
        }
    }

    [RelayCommand]
    private void Confirm()
    {
        _resultSource.TrySetResult(true);
    }

    [RelayCommand]
    private void Cancel()
    {
        _resultSource.TrySetResult(false);
    }
}
