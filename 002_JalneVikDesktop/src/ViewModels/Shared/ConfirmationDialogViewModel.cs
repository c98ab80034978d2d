/*
 * Backs a yes/no confirmation dialog whose Result task completes true on confirm or false on
 * cancel. Whichever command runs first wins, because both use TrySetResult. If the caller passes
 * no button captions, the translated "dialog.Confirm" and "dialog.Cancel" keys are used.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Shared
{
    public partial class ConfirmationDialogViewModel : ViewModelBase
    {
        // Localization stores keys like "dialog.Confirm" — translate for Dialogs too.
        private static string Tr(string key) =>
            (App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService))
                as JalneVik.Desktop.Services.ILocalizationService)?.Get(key) ?? key;

        private readonly TaskCompletionSource<bool> _result = new();
        /// <summary>
        /// Only the Task is exposed, so callers can await the answer but cannot complete it
        /// themselves.
        /// </summary>
        public Task<bool> Result => _result.Task;

        [ObservableProperty] private string _title = string.Empty;
        [ObservableProperty] private string _message = string.Empty;
        [ObservableProperty] private string _confirmText = string.Empty;
        [ObservableProperty] private string _cancelText = string.Empty;
        [ObservableProperty] private bool _isCritical;

        public ConfirmationDialogViewModel(string title, string message, bool isCritical = false,
            string? confirmText = null, string? cancelText = null)
        {
            Title       = title;
            Message     = message;
            IsCritical  = isCritical;
            // If there is no service provider or localization service, or Get returns null, Tr
            // returns the raw key, so the button shows "dialog.Confirm" rather than nothing.
            ConfirmText = confirmText ?? Tr("dialog.Confirm");
            CancelText  = cancelText  ?? Tr("dialog.Cancel");
        }

        [RelayCommand]
        private void Confirm() => _result.TrySetResult(true);

        [RelayCommand]
        private void Cancel() => _result.TrySetResult(false);
    }
}
