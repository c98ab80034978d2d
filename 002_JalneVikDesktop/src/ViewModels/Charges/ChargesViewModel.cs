/*
 * Runs the charge-types screen. It loads every charge type into row view models when it is built,
 * adds blank rows, and carries out each row's save and delete. Services come from App.Services. If
 * there is no charge service, loading, saving and deleting stored rows do nothing. HasItems is
 * recomputed after every change to the rows, and T supplies localized text for options and
 * messages.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using Serilog;

namespace JalneVik.Desktop.ViewModels.Charges;

public partial class ChargesViewModel : ViewModelBase
{
    /// <summary>
    /// Resolved once when the object is built; null if App.Services is null or has no such
    /// registration.
    /// </summary>
    private readonly IChargeTypeService? _chargeTypeService =
        App.Services?.GetService(typeof(IChargeTypeService)) as IChargeTypeService;
    private readonly IDialogService? _dialogService =
        App.Services?.GetService(typeof(JalneVik.Desktop.Services.IDialogService)) as JalneVik.Desktop.Services.IDialogService;
    private readonly ObservableCollection<ChargeTypeRowViewModel> _items = [];
    private readonly ChargeModeOption[] _modeOptions;
    private readonly ChargeProfitOption[] _profitOptions;

    public ChargesViewModel()
    {
        _modeOptions =
        [
            new(ChargeAmountMode.Fixed, T("Static")),
            new(ChargeAmountMode.Percentage, T("Percentage")),
            new(ChargeAmountMode.Waived, T("Waived"))
        ];
        _profitOptions =
        [
            new(ChargeProfitEffect.Positive, T("Increases project profit")),
            new(ChargeProfitEffect.Negative, T("Reduces project profit")),
            new(ChargeProfitEffect.Neutral, T("No profit effect"))
        ];
        // The screen reads its rows when it is opened.
        _ = LoadAsync();
    }

    public ChargeModeOption[] ModeOptions => _modeOptions;
    public ChargeProfitOption[] ProfitOptions => _profitOptions;
    public ObservableCollection<ChargeTypeRowViewModel> Items => _items;

    [ObservableProperty] private bool _hasItems;

    public async Task LoadAsync()
    {
        if (_chargeTypeService == null) return;

        try
        {
            var items = await _chargeTypeService.GetAllAsync(true);
            // Clearing first keeps a reload from duplicating rows; if the fetch throws, the old
            // rows and HasItems stay unchanged.
            _items.Clear();
            foreach (var item in items)
                _items.Add(new ChargeTypeRowViewModel(this, item));
            HasItems = _items.Count > 0;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to load charge types");
        }
    }

    [RelayCommand]
    private void Add()
    {
        // The new row has Id 0, so its first save goes through CreateAsync.
        _items.Add(new ChargeTypeRowViewModel(this));
        HasItems = true;
    }

    internal async Task SaveAsync(ChargeTypeRowViewModel row)
    {
        if (_chargeTypeService == null) return;
        // The name is checked before the amount, so only the first problem is shown, and nothing
        // is sent to the service.
        if (string.IsNullOrWhiteSpace(row.Name))
        {
            _dialogService?.ShowToast(T("Charges"), T("Charge name is required."), NotificationType.Warning);
            return;
        }
        if (!row.HasValidValue())
        {
            _dialogService?.ShowToast(T("Charges"), T("Enter a valid amount for the charge."), NotificationType.Warning);
            return;
        }

        try
        {
            var model = row.ToEntity();
            var saved = row.Id == 0
                ? await _chargeTypeService.CreateAsync(model)
                : await _chargeTypeService.UpdateAsync(model);
            // Writing back the stored Id makes later saves update instead of creating again, and
            // lets delete reach the service.
            row.Id = saved.Id;
            _dialogService?.ShowToast(T("Charges"), T("Charge saved."), NotificationType.Success);
        }
        catch (Exception ex)
        {
            _dialogService?.ShowToast(T("Charges"), ex.Message, NotificationType.Error);
        }
    }

    internal async Task DeleteAsync(ChargeTypeRowViewModel row)
    {
        // A row that was never saved (Id 0) is only removed from the list, with no confirmation or
        // service call.
        if (row.Id != 0)
        {
            if (_chargeTypeService == null) return;
            // Without a dialog service the delete goes ahead unconfirmed.
            if (_dialogService != null &&
                !await _dialogService.ShowConfirmationAsync(T("Charges"),
                    string.Format(T("Delete \"{0}\"?"), row.Name)))
                return;
            try { await _chargeTypeService.DeleteAsync(row.Id); }
            catch (Exception ex)
            {
                _dialogService?.ShowToast(T("Charges"), ex.Message, NotificationType.Error);
                // On failure the row stays in the list.
                return;
            }
        }

        _items.Remove(row);
        HasItems = _items.Any();
    }

    internal static string T(string key)
    {
        // The lookup runs on every call; with no service, or a null result, the key itself is
        // returned, so T("Charges") gives "Charges".
        var localization = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
        return localization?.Get(key) ?? key;
    }
}
