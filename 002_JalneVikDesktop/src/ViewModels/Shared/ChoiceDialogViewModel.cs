/*
 * Holds the title, message and option list for a multiple-choice dialog and turns the user's pick
 * into a one-shot integer result. The constructor copies the given options into an observable
 * collection. The select command completes the result with the picked option's position in that
 * collection, and the cancel command completes it with -1. Only the first completion counts,
 * because both use TrySetResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Shared
{
    /// <summary>
    /// ViewModel للـ Dialog متعدد الخيار.
    /// ResultSource: int — index المختار، أو -1 للإلغاء.
    /// </summary>
    public partial class ChoiceDialogViewModel : ViewModelBase
    {
        private readonly TaskCompletionSource<int> _result = new();
        public TaskCompletionSource<int> ResultSource => _result;

        [ObservableProperty] private string _title = string.Empty;
        [ObservableProperty] private string _message = string.Empty;
        [ObservableProperty] private ObservableCollection<IDialogService.ChoiceItem> _options = new();

        public ChoiceDialogViewModel(string title, string message, IEnumerable<IDialogService.ChoiceItem> options)
        {
            Title   = title;
            Message = message;
            Options = new ObservableCollection<IDialogService.ChoiceItem>(options);
            Serilog.Log.Information("[ChoiceDlg] Opened — Title='{Title}' OptionsCount={Count}", Title, Options.Count);
        }

        [RelayCommand]
        private void SelectOption(IDialogService.ChoiceItem item)
        {
            Serilog.Log.Information("[ChoiceDlg] ▶ SelectOption — Label='{Label}' IsEnabled={Enabled}", item.Label, item.IsEnabled);
            // A disabled option is ignored here, so the dialog stays open and the result stays
            // pending.
            if (!item.IsEnabled) return;
            // The second of three options gives 1. An item not found in Options also gives -1, the
            // same value as cancel.
            var idx = Options.IndexOf(item);
            Serilog.Log.Debug("[ChoiceDlg] Result index={Index}", idx);
            _result.TrySetResult(idx);
        }

        [RelayCommand]
        private void Cancel()
        {
            Serilog.Log.Information("[ChoiceDlg] ▶ Cancel → result=-1");
            _result.TrySetResult(-1);
        }
    }
}
