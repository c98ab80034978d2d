using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Material.Icons;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using Serilog;

namespace JalneVik.Desktop.ViewModels;

/// <summary>
/// The shell: the screen shown (CurrentView), the in-window modal (CurrentModal), a wizard shown
/// over the screen (ActiveDialogViewModel) and the navigation to the screens of the business type.
/// </summary>
public partial class MainWindowViewModel : ViewModelBase
{
    private const string ScreenNamespace = "JalneVik.Desktop.ViewModels.";

    /// <summary>
    /// Every screen of the shell, in menu order, with the business types it belongs to
    /// (null: every type).
    /// </summary>
    private static readonly (string Key, MaterialIconKind Icon, string ViewModel, Func<IBusinessProfileService, bool>? ShownWhen)[] Screens =
    [
        ("Dashboard", MaterialIconKind.ViewDashboard, "DashboardViewModel", null),
        ("POS", MaterialIconKind.CashRegister, "POS.PosViewModel", null),
        ("Tables", MaterialIconKind.TableFurniture, "Tables.TablesViewModel", p => p.UsesOrderDetails),
        ("ServiceOrders", MaterialIconKind.Wrench, "ServiceOrders.ServiceOrdersViewModel", p => !p.UsesWholesale && !p.UsesOrderDetails),
        ("Products", MaterialIconKind.PackageVariant, "Products.ProductListViewModel", null),
        ("Categories", MaterialIconKind.FileTree, "Catalog.CategoriesViewModel", null),
        ("Brands", MaterialIconKind.TagMultiple, "Catalog.BrandsViewModel", p => p.UsesPosCategoryTabs && !p.UsesOrderDetails),
        ("Colors", MaterialIconKind.Palette, "Catalog.ColorsViewModel", p => p.UsesPosCategoryTabs && !p.UsesOrderDetails),
        ("Sizes", MaterialIconKind.Resize, "Catalog.SizesViewModel", p => p.UsesPosCategoryTabs && !p.UsesOrderDetails),
        ("Services", MaterialIconKind.RoomService, "ServiceCatalog.ServicesViewModel", p => !p.UsesWholesale && !p.UsesOrderDetails),
        ("AssetTypes", MaterialIconKind.Devices, "ServiceCatalog.AssetTypesViewModel", p => !p.UsesWholesale && !p.UsesOrderDetails),
        ("OrderStatuses", MaterialIconKind.ListStatus, "ServiceCatalog.OrderStatusesViewModel", p => !p.UsesWholesale && !p.UsesOrderDetails),
        ("Workers", MaterialIconKind.AccountHardHat, "ServiceCatalog.WorkersViewModel", p => !p.UsesWholesale && !p.UsesOrderDetails),
        ("WorkerEarnings", MaterialIconKind.AccountCash, "ServiceOrders.WorkerEarningsViewModel", p => !p.UsesWholesale && !p.UsesOrderDetails),
        ("ServiceReport", MaterialIconKind.FileChart, "ServiceOrders.ServiceReportViewModel", p => !p.UsesWholesale && !p.UsesOrderDetails),
        ("Inventory", MaterialIconKind.Warehouse, "Inventory.InventoryViewModel", null),
        ("LabelPrinting", MaterialIconKind.BarcodeScan, "Products.LabelPrintingViewModel", p => p.UsesBarcode),
        ("PurchaseOrders", MaterialIconKind.TruckDelivery, "PurchaseOrders.PurchaseOrdersViewModel", p => p.UsesPurchaseOrders),
        ("Suppliers", MaterialIconKind.Domain, "Suppliers.SuppliersViewModel", p => p.UsesSuppliers),
        ("Customers", MaterialIconKind.AccountGroup, "Customers.CustomersViewModel", null),
        ("CashDrawer", MaterialIconKind.Cash, "CashDrawer.CashDrawerViewModel", null),
        ("Expenses", MaterialIconKind.CashMinus, "Expenses.AdditionalExpensesViewModel", null),
        ("Reports", MaterialIconKind.ChartBox, "Reports.ReportsViewModel", null),
        ("Analytics", MaterialIconKind.ChartLine, "Analytics.AnalyticsViewModel", null),
        ("Zakat", MaterialIconKind.HandCoin, "Reports.ZakatViewModel", p => p.UsesZakat),
        ("QuickButtons", MaterialIconKind.GestureTap, "QuickButtons.QuickButtonListViewModel", null),
        ("ItemNotes", MaterialIconKind.NoteText, "ItemNotes.ItemNotesViewModel", null),
        ("Charges", MaterialIconKind.CashPlus, "Charges.ChargesViewModel", null),
        ("Stations", MaterialIconKind.Printer, "Stations.StationsViewModel", p => p.UsesPrintCenter),
        ("Users", MaterialIconKind.AccountKey, "Users.UsersViewModel", null),
        ("AuditLog", MaterialIconKind.History, "Audit.AuditLogViewModel", null),
        ("Settings", MaterialIconKind.Cog, "Settings.GeneralSettingsViewModel", null),
    ];

    private readonly IServiceProvider _services;
    private readonly ILocalizationService _loc;

    [ObservableProperty]
    private ViewModelBase? _currentView;

    [ObservableProperty]
    private ViewModelBase? _currentModal;

    [ObservableProperty]
    private ViewModelBase? _activeDialogViewModel;

    [ObservableProperty]
    private bool _isBusy;

    [ObservableProperty]
    private bool _isLoggedIn;

    [ObservableProperty]
    private string _currentUserName = string.Empty;

    [ObservableProperty]
    private NavigationItem? _selectedNavigationItem;

    public ObservableCollection<NavigationItem> NavigationItems { get; } = new();

    public MainWindowViewModel(IServiceProvider services, ILocalizationService loc, IViewNavigationService navigation)
    {
        _services = services;
        _loc = loc;
        navigation.NavigationRequested += (key, _) => NavigateTo(key);
    }

    /// <summary>
    /// Fills the navigation with the screens of the current business type.
    /// </summary>
    public void BuildNavigation()
    {
        var profile = _services.GetService<IBusinessProfileService>();
        NavigationItems.Clear();
        foreach (var screen in Screens)
        {
            if (profile != null && screen.ShownWhen != null && !screen.ShownWhen(profile)) continue;
            var type = Type.GetType(ScreenNamespace + screen.ViewModel);
            var available = type != null && _services.GetService(type) is not null;
            NavigationItems.Add(new NavigationItem(screen.Key, _loc.Get(screen.Key), screen.Icon, ScreenNamespace + screen.ViewModel, available));
        }
    }

    partial void OnSelectedNavigationItemChanged(NavigationItem? value)
    {
        if (value != null) NavigateTo(value.Key);
    }

    /// <summary>
    /// Shows the screen of the given key ("Inventory/Adjustments" opens Inventory). A screen whose
    /// view model is not in the container is left as it is.
    /// </summary>
    public void NavigateTo(string key)
    {
        var root = key.Split('/')[0];
        var item = NavigationItems.FirstOrDefault(i => i.Key == root);
        if (item == null || !item.IsAvailable)
        {
            Log.Warning("Navigation to {Key}: no such screen yet", key);
            return;
        }

        var type = Type.GetType(item.ViewModelType)!;
        CurrentView = (ViewModelBase)_services.GetRequiredService(type);
        if (SelectedNavigationItem != item) SelectedNavigationItem = item;
    }

    /// <summary>
    /// Runs once the window is shown.
    /// </summary>
    public Task StartAsync()
    {
        BuildNavigation();
        return Task.CompletedTask;
    }

    public string LogoutText => _loc.Get("Logout");

    [RelayCommand]
    private void Logout()
    {
        IsLoggedIn = false;
        CurrentView = null;
    }

    [RelayCommand]
    private void GoToInventory() => NavigateTo("Inventory");

    /// <summary>
    /// Opens the shown screen again, so it reads its data afresh.
    /// </summary>
    [RelayCommand]
    private void ReloadActiveScreens()
    {
        if (SelectedNavigationItem is { } item) NavigateTo(item.Key);
    }
}
