/*
 * Runs a five-step zakat wizard. On load it fetches the inventory market value, the current user's
 * drawer balance, customer receivables and total payables from services. The user can adjust or
 * add inputs, and reaching step 5 computes the net base and the amount due. Each receivable is
 * wrapped in a selectable item whose property changes re-sum the good-debt total. PrintReport then
 * prints or exports the current inputs together with the base and due stored by the last
 * calculation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Desktop.Services;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace JalneVik.Desktop.ViewModels.Reports;

public partial class ZakatViewModel : ViewModelBase
{
    private readonly ILocalizationService _localizationService;
    private readonly IZakatService _zakatService;
    private readonly ICashDrawerService _cashDrawerService;
    private readonly IAuthService _authService;
    private readonly IDialogService _dialogService;
    private readonly ISettingsService _settingsService;
    private readonly IA4DocumentService _a4Service;
    private readonly IErrorTranslationService _errorTranslationService;

    /// <summary>
    /// Falls back to the key itself when the service is null or returns null, so the UI gets the
    /// raw key rather than null text.
    /// </summary>
    private string Localize(string key) => _localizationService?.Get(key) ?? key;
    

    // Step State
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NextStepCommand))]
    [NotifyPropertyChangedFor(nameof(CanGoNext))]
    private int currentStep;
    [ObservableProperty]
    private int maxSteps = 5;
    /// <summary>
    /// True for steps 0 to 4; the attributes on the step field re-raise this and re-query
    /// NextStepCommand whenever the step changes.
    /// </summary>
    public bool CanGoNext => CurrentStep < 5;
    
    // Inputs
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NextStepCommand))]
    private decimal? nisabAmount;
    /// <summary>
    /// Set only by CalculateZakat: true when the clamped base is under the nisab, and in that case
    /// ZakatDue is zero.
    /// </summary>
    [ObservableProperty]
    private bool isBelowNisab;

    // Auto-calculated
    [ObservableProperty]
    private decimal calculatedInventoryValue;
    /// <summary>
    /// Each load resets this to the calculated market value, after which the user may override it;
    /// only this value, not the calculated one, feeds the calculation and the report.
    /// </summary>
    [ObservableProperty]
    private decimal? finalInventoryValue;
    [ObservableProperty]
    private decimal? cashInDrawers;

    // Debts
    private readonly ObservableCollection<SelectableDebtItem> _receivables = new();
    /// <summary>
    /// Rebuilt from scratch on each load, and every new item gets the change handler so toggling it
    /// updates TotalGoodDebt.
    /// </summary>
    public ObservableCollection<SelectableDebtItem> Receivables => _receivables;
    
    [ObservableProperty]
    private decimal? cashInBank;

    /// <summary>
    /// Sum of DebtAmount over items flagged IsGoodDebt; unflagged receivables add nothing to
    /// assets.
    /// </summary>
    [ObservableProperty]
    private decimal totalGoodDebt;

    [ObservableProperty]
    private decimal calculatedPayables;
    [ObservableProperty]
    private decimal? otherLiabilities;

    // Final
    [ObservableProperty]
    private decimal zakatBase;
    [ObservableProperty]
    private decimal zakatDue;
    
    [ObservableProperty]
    private bool isLoading;
    [ObservableProperty]
    private bool isPrinting;
    [ObservableProperty]
    private bool isA4PrinterConfigured;
    
    public ZakatViewModel(
        IZakatService zakatService,
        ICashDrawerService cashDrawerService,
        IAuthService authService,
        IDialogService dialogService,
        ISettingsService settingsService,
        IA4DocumentService a4Service,
        ILocalizationService localizationService,
        IErrorTranslationService errorTranslationService)
    {
        _localizationService = localizationService;
        _zakatService = zakatService;
        _cashDrawerService = cashDrawerService;
        _authService = authService;
        _dialogService = dialogService;
        _settingsService = settingsService;
        _a4Service = a4Service;
        _errorTranslationService = errorTranslationService;
        // The load command is started without awaiting, so construction returns while loading
        // continues; IsLoading covers that period.
        LoadDataCommand.ExecuteAsync(null);
        CheckA4PrinterConfiguration();
    }

    private async void CheckA4PrinterConfiguration()
    {
        // Any non-blank value for this setting counts as a configured A4 printer, which makes
        // PrintReport print directly instead of exporting a PDF.
        IsA4PrinterConfigured = !string.IsNullOrWhiteSpace(await _settingsService.GetSettingAsync(eaa.fkk.dqD()));
    }

    [RelayCommand]
    private async Task LoadData()
    {
        IsLoading = true;
        try
        {
            // 1. Inventory
            CalculatedInventoryValue = await _zakatService.GetInventoryMarketValueAsync();
            FinalInventoryValue = CalculatedInventoryValue;
            
            // 2. Cash
            User user = _authService.CurrentUser;
            // Without a signed-in user the drawer cash keeps its previous value, which is null on
            // first load and is treated as zero later.
            if (user != null)
            {
                CashDrawerSession session = await _cashDrawerService.GetCurrentSessionAsync(user.Id);
                // No open session, or a null summary, yields 0; otherwise the session's expected
                // balance is used.
                CashInDrawers = session == null ? 0m : (await _cashDrawerService.GetSessionSummaryAsync(session.Id))?.ExpectedBalance ?? 0m;
            }
            
            // 3. Debts
            List<CustomerDebtDto> debts = await _zakatService.GetReceivablesAsync();
            Receivables.Clear();
            foreach (CustomerDebtDto debt in debts)
            {
                SelectableDebtItem item = new SelectableDebtItem(debt);
                item.PropertyChanged += OnDebtItemPropertyChanged;
                Receivables.Add(item);
            }
            // Re-summing after the loop covers the case of an empty receivables list, where no
            // item event would ever fire.
            UpdateTotalGoodDebt();
            
            // 4. Payables
            CalculatedPayables = await _zakatService.GetTotalPayablesAsync();
        }
        catch (Exception e)
        {
            // A failure in any step skips the later steps, but values already assigned stay in
            // place.
            _dialogService.ShowToast(Localize(eaa.fkk.Bfj()), _errorTranslationService.GetFriendlyMessage(e), NotificationType.Error);
        }
        finally
        {
            IsLoading = false;
        }
    }

    private void OnDebtItemPropertyChanged(object s, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a change to the one property named by this key triggers a re-sum; other item
        // notifications are ignored.
        if (e.PropertyName == eaa.fkk.Ic()) UpdateTotalGoodDebt();
    }

    public void UpdateTotalGoodDebt()
    {
        TotalGoodDebt = Receivables.Where(e => e.IsGoodDebt).Sum(e => e.DebtAmount);
    }

    [RelayCommand(CanExecute = nameof(CanNextStep))]
    private void NextStep()
    {
        if (CurrentStep < 5)
        {
            CurrentStep++;
        }
        
        // The calculation reruns every time the wizard arrives at step 5, so edits made on earlier
        // steps are picked up on return.
        if (CurrentStep == 5) // Result step index is 5
        {
            CalculateZakat();
        }
    }

    private bool CanNextStep()
    {
        if (CurrentStep == 0)
        {
            // At step 0 the wizard cannot advance until a positive nisab is entered; null or zero
            // disables Next.
            return NisabAmount.HasValue && NisabAmount.Value > 0;
        }
        // At step 5 this returns false, so Next is disabled on the result step.
        return CurrentStep < 5;
    }

    [RelayCommand]
    private void PrevStep()
    {
        if (CurrentStep > 0) CurrentStep--;
    }

    private void CalculateZakat()
    {
        // The same nisab guard as CanNextStep, kept here because the calculation divides the
        // outcome on NisabAmount.Value.
        if (!NisabAmount.HasValue || NisabAmount.Value <= 0)
        {
            _dialogService.ShowToast(Localize(eaa.fkk.bkl()), Localize(eaa.fkk.bkd()), NotificationType.Warning);
            return;
        }

        // Calculate Total Zakatable Assets
        decimal totalAssets = (FinalInventoryValue ?? 0m) + (CashInDrawers ?? 0m) + (CashInBank ?? 0m) + TotalGoodDebt;

        // Calculate Total Liabilities
        decimal totalLiabilities = CalculatedPayables + (OtherLiabilities ?? 0m);

        // Net Zakatable Base
        ZakatBase = totalAssets - totalLiabilities;
        // A negative base (liabilities above assets) is clamped to zero, which then always falls
        // below a positive nisab.
        if (ZakatBase < 0) ZakatBase = 0;
        
        // Example: inventory 10000, drawers 2000, bank 3000 and good debt 1000 give assets of
        // 16000. Payables 4000 and other liabilities 1000 give 5000. The base is therefore 11000,
        // and with a nisab of 8000 the due is 275.
        if (ZakatBase >= NisabAmount.Value)
        {
            ZakatDue = ZakatBase * 0.025m; // 2.5%
            IsBelowNisab = false;
        }
        else
        {
            ZakatDue = 0m;
            IsBelowNisab = true;
        }
    }

    [RelayCommand]
    private async Task PrintReport()
    {
        User user = _authService.CurrentUser;
        // The permission check comes before anything else, so an unauthorised user gets no output
        // even when a result exists.
        if (user == null || !_authService.HasPermission(user, eaa.fkk.drp()))
        {
            _dialogService.ShowToast(Localize(eaa.fkk.bki()), Localize(eaa.fkk.bkD()), NotificationType.Warning);
            return;
        }

        // Also blocks printing when the wizard has never reached step 5, since the base is still
        // zero then.
        if (ZakatBase <= 0m)
        {
            _dialogService.ShowToast(Localize(eaa.fkk.bkl()), Localize(eaa.fkk.bke()), NotificationType.Warning);
            return;
        }

        IsPrinting = true;
        try
        {
            // Null inputs are sent as zero, matching how CalculateZakat treated them.
            decimal inventoryValue = FinalInventoryValue ?? 0m;
            decimal goodDebt = TotalGoodDebt;
            decimal payables = CalculatedPayables;
            decimal otherLiabilities = OtherLiabilities ?? 0m;
            decimal nisab = NisabAmount ?? 0m;

            if (IsA4PrinterConfigured)
            {
                await _a4Service.PrintZakatSummaryAsync(inventoryValue, CashInDrawers ?? 0m, CashInBank ?? 0m, goodDebt, payables, otherLiabilities, ZakatBase, ZakatDue, nisab, IsBelowNisab);
                _dialogService.ShowToast(Localize(eaa.fkk.bkJ()), Localize(eaa.fkk.bkg()), NotificationType.Success);
            }
            else
            {
                string language = await PrintLanguages.ResolveAsync(_settingsService, _localizationService, PrintTarget.Pdf);
                // The name is built from a title translated into the resolved print language, a
                // separator, a local timestamp and the file extension.
                string fileName = _localizationService.Get(eaa.fkk.bbU(), language) + eaa.fkk.dQI() + DateTime.Now.ToString(eaa.fkk.aNd()) + eaa.fkk.aRl();
                string filePath = await _dialogService.SaveFilePickerAsync(Localize(eaa.fkk.bCJ()), fileName, [eaa.fkk.aRl()]);
                // Cancelling the picker returns silently; the finally block still clears
                // IsPrinting.
                if (string.IsNullOrWhiteSpace(filePath)) return;
                await _a4Service.ExportZakatSummaryToPdfAsync(inventoryValue, CashInDrawers ?? 0m, CashInBank ?? 0m, goodDebt, payables, otherLiabilities, ZakatBase, ZakatDue, nisab, IsBelowNisab, filePath);
                _dialogService.ShowToast(Localize(eaa.fkk.bkK()), Localize(eaa.fkk.bkh()), NotificationType.Success);
            }
        }
        catch (Exception e)
        {
            _dialogService.ShowToast(Localize(eaa.fkk.bkL()), _errorTranslationService.GetFriendlyMessage(e), NotificationType.Error);
        }
        finally
        {
            IsPrinting = false;
        }
    }

    [RelayCommand]
    private async Task ShowZakatCalculationHelp()
    {
        // Opens a localized help dialog explaining how the zakat figures are computed.
        await _dialogService.ShowHelpAsync(Localize(eaa.fkk.CCW()), Localize(eaa.fkk.CCX()));
    }
}
