/*
 * Presents one invoice in a details dialog and derives its total cost, profit sign, magnitude,
 * label and icon from it. Closing runs the action the creator supplies.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Material.Icons;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.CashDrawer;

public partial class InvoiceDetailsViewModel : ViewModelBase
{
    /// <summary>
    /// Looks up the localization service on every call; with no service or no string for the key,
    /// the key itself is shown.
    /// </summary>
    private string T(string key) => (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    /// <summary>
    /// Each item adds cost price times quantity, e.g. cost 3 with quantity 4 adds 12.
    /// </summary>
    public decimal TotalCost => Invoice.Items.Sum(i => i.CostPrice * i.Quantity);
    
    public decimal RawProfit => Invoice.Profit;

    public bool IsLoss => RawProfit < 0;

    /// <summary>
    /// A profit of −15 gives IsLoss true, the Loss label and an AbsProfit of 15.
    /// </summary>
    public decimal AbsProfit => Math.Abs(RawProfit);
    
    public string ProfitLabel => IsLoss 
            ? T("Loss")
            : T("Profit");
            
    public MaterialIconKind ProfitIcon => IsLoss ? MaterialIconKind.AlertCircleOutline : MaterialIconKind.CurrencyUsd;

    [ObservableProperty]
    private Invoice _invoice;

    private readonly Action _closeAction;

    public InvoiceDetailsViewModel(Invoice invoice, Action closeAction)
    {
        _invoice = invoice;
        _closeAction = closeAction;
    }

    [RelayCommand]
    private void Close()
    {
        _closeAction?.Invoke();
    }
}
