using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

/// <summary>
/// Receivables/payables analysis: money made on customer debts, what is collected vs.
/// still owed, and the ageing + top-debtor read. Backed by IReportingService.GetCustomerAccountsAsync.
/// </summary>
public partial class CustomerAccountsViewModel : ViewModelBase
{
    private IReportingService? _reporting;
    private JalneVik.Desktop.Services.IDialogService? _dialogs;
    private JalneVik.Desktop.Services.IErrorTranslationService? _errors;

    private CustomerAccountsReportDto? _data;

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _hasData;

    /// <summary>Wires the services once the shell has them.</summary>
    public void Initialize(IReportingService reporting, JalneVik.Desktop.Services.IDialogService dialogs, JalneVik.Desktop.Services.IErrorTranslationService errors)
    {
        _reporting = reporting;
        _dialogs = dialogs;
        _errors = errors;
    }

    public async Task LoadAsync(DateTime start, DateTime end)
    {
        // Runs only after Initialize, and a call made while a load is in flight is dropped, not
        // queued, so only one request runs at a time.
        if (_reporting == null || IsLoading) return;
        IsLoading = true;
        try
        {
            var data = await _reporting.GetCustomerAccountsAsync(start, end);
            Show(data);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Analytics: failed to load customer accounts");
            // Falls back to the raw exception message when no error translation service is wired
            // or it returns null.
            _dialogs?.ShowToast(L("مبيعات الآجل"), _errors?.GetFriendlyMessage(ex) ?? ex.Message, JalneVik.Desktop.Services.NotificationType.Error);
        }
        finally { IsLoading = false; }
    }

    /// <summary>
    /// Renders the profit numbers, ageing and debtors from a pre-loaded result.
    /// Pass data only when it was produced for the shell's current date range; otherwise
    /// it keeps the last loaded data and simply (re)renders it.
    /// </summary>
    public void Show(CustomerAccountsReportDto? data = null)
    {
        // A null argument keeps the previous result, so re-rendering never clears the screen.
        _data = data ?? _data;
        var d = _data;
        if (d == null) return;

        // ---- The bottom line: profit on customer debts ----
        ProfitMade = d.ProfitMade;
        ProfitCollected = d.ProfitCollected;
        ProfitOwed = d.ProfitOwed;

        // Collected share of the profit made; when nothing was made there is nothing to
        // collect against, so show an empty bar.
        var share = d.ProfitMade > 0 ? (double)Math.Clamp(d.ProfitCollected / d.ProfitMade, 0, 1)
                  : d.ProfitMade == 0 ? 0 : 1;
        // For example, 800 collected of 1000 made gives 0.8, shown as "80%" with a bar width of
        // 80. The clamp keeps the bar within 0–100 when more is collected than made.
        CollectedShareText = share.ToString("P0", CultureInfo.InvariantCulture);
        CollectedShareWidth = share * 100;

        // ---- Sales and what they left outstanding ----
        Sales = d.Sales;
        SalesOnAccount = d.SalesOnAccount;
        InvoicesOnAccount = d.InvoicesOnAccount;

        Collections = d.Collections;
        CollectionsCount = d.CollectionsCount;

        OwedTotal = d.OwedTotal;
        DebtorsCount = d.DebtorsCount;
        CreditTotal = d.CreditTotal;

        // ---- Ageing: colour-coded buckets with a share-of-debt bar ----
        var total = d.Ageing.Sum(a => a.Amount);
        // Buckets are shown in ascending order. Each row's share is its amount over the sum of all
        // buckets, so 300 of 1200 reads "25%". When that sum is zero, every row shows 0%. Buckets
        // 2 and up are flagged late.
        Ageing = new ObservableCollection<DebtAgeRow>(
            d.Ageing.OrderBy(a => a.Bucket)
                .Select(a =>
                {
                    var share = total > 0 ? (double)(a.Amount / total) : 0;
                    return new DebtAgeRow
                    {
                        Label = L($"اليوم {a.Bucket}"),
                        Amount = a.Amount,
                        Documents = a.Documents,
                        ShareText = share.ToString("P0", CultureInfo.InvariantCulture),
                        ShareWidth = Math.Clamp(share, 0, 1) * 100,
                        IsLate = a.Bucket >= 2
                    };
                }));

        // ---- Top debtors ----
        Debtors = new ObservableCollection<DebtorRow>(d.TopDebtors.Select((t, i) => new DebtorRow
        {
            Rank = i + 1,
            Name = t.Name,
            Phone = t.Phone?.Trim() ?? string.Empty,
            Balance = t.Balance,
            OpenDocuments = t.OpenDocuments,
            OldestText = t.OldestOpen == null ? "—" : string.Format(L("{0} يوم"), t.OldestDays),
            IsLate = t.OldestDays > 60
        }));
        // Set after the list is rebuilt so that it matches the rows just shown. Debtors with more
        // than 60 days open are flagged late.
        HasDebtors = Debtors.Count > 0;
        // Once set, this stays true, because a later failed load keeps the last data.
        HasData = true;
    }

    // ---------------- Bindable state ----------------

    // The bottom line, in plain words.
    [ObservableProperty] private decimal _profitMade;       // gained on customer debts
    [ObservableProperty] private decimal _profitCollected;  // of that, already collected
    [ObservableProperty] private decimal _profitOwed;       // of that, still open
    [ObservableProperty] private string _collectedShareText = string.Empty;  // "80%"
    [ObservableProperty] private double _collectedShareWidth;                // 0–100

    // Sales, and what they left outstanding.
    [ObservableProperty] private decimal _sales;
    [ObservableProperty] private decimal _salesOnAccount;
    [ObservableProperty] private int _invoicesOnAccount;
    [ObservableProperty] private decimal _collections;
    [ObservableProperty] private int _collectionsCount;
    [ObservableProperty] private decimal _owedTotal;
    [ObservableProperty] private int _debtorsCount;
    [ObservableProperty] private decimal _creditTotal;

    // Ageing table and top debtors list.
    [ObservableProperty] private bool _hasDebtors;
    [ObservableProperty] private ObservableCollection<DebtAgeRow> _ageing = new();
    [ObservableProperty] private ObservableCollection<DebtorRow> _debtors = new();

    /// <summary>
    /// When no localization service is available, or it returns null, the key text itself is shown.
    /// </summary>
    private static string L(string key)
        => (App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService))
            as JalneVik.Desktop.Services.ILocalizationService)?.Get(key) ?? key;
}
