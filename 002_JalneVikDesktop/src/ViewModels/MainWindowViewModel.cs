using System.Collections.ObjectModel;
using System.Net;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Material.Icons;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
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
    private static readonly (string Key, string Title, MaterialIconKind Icon, string ViewModel, Func<IBusinessProfileService, bool>? ShownWhen)[] Screens =
    [
        ("Dashboard", "Dashboard", MaterialIconKind.ViewDashboard, "DashboardViewModel", null),
        ("POS", "Sale", MaterialIconKind.CashRegister, "POS.PosViewModel", null),
        ("Tables", "Tables", MaterialIconKind.TableFurniture, "Tables.TablesViewModel", p => p.UsesOrderDetails),
        ("ServiceOrders", "Service orders", MaterialIconKind.Wrench, "ServiceOrders.ServiceOrdersViewModel", p => p.UsesServiceOrders),
        ("Products", "Products", MaterialIconKind.PackageVariant, "Products.ProductListViewModel", null),
        ("Categories", "Categories", MaterialIconKind.FileTree, "Categories.CategoriesViewModel", null),
        ("Brands", "Brands", MaterialIconKind.TagMultiple, "Catalog.BrandsViewModel", p => p.UsesVariants),
        ("Colors", "Colours", MaterialIconKind.Palette, "Catalog.ColorsViewModel", p => p.UsesVariants),
        ("Sizes", "Sizes", MaterialIconKind.Resize, "Catalog.SizesViewModel", p => p.UsesVariants),
        ("Services", "Services", MaterialIconKind.RoomService, "ServiceCatalog.ServicesViewModel", p => p.UsesServiceOrders),
        ("AssetTypes", "Asset types", MaterialIconKind.Devices, "ServiceCatalog.AssetTypesViewModel", p => p.UsesServiceOrders),
        ("OrderStatuses", "Order statuses", MaterialIconKind.ListStatus, "ServiceCatalog.OrderStatusesViewModel", p => p.UsesServiceOrders),
        ("Workers", "Workers", MaterialIconKind.AccountHardHat, "ServiceCatalog.WorkersViewModel", p => p.UsesServiceOrders),
        ("WorkerEarnings", "Worker earnings", MaterialIconKind.AccountCash, "ServiceOrders.WorkerEarningsViewModel", p => p.UsesServiceOrders),
        ("ServiceReport", "Service report", MaterialIconKind.FileChart, "ServiceOrders.ServiceReportViewModel", p => p.UsesServiceOrders),
        ("Inventory", "Inventory", MaterialIconKind.Warehouse, "Inventory.InventoryViewModel", null),
        ("LabelPrinting", "Labels", MaterialIconKind.BarcodeScan, "Products.LabelPrintingViewModel", p => p.UsesBarcode),
        ("PurchaseOrders", "Purchase orders", MaterialIconKind.TruckDelivery, "PurchaseOrders.PurchaseOrdersViewModel", p => p.UsesPurchaseOrders),
        ("Suppliers", "Suppliers", MaterialIconKind.Domain, "Suppliers.SuppliersViewModel", p => p.UsesSuppliers),
        ("Customers", "Customers", MaterialIconKind.AccountGroup, "Customers.CustomersViewModel", null),
        ("CashDrawer", "Cash drawer", MaterialIconKind.Cash, "CashDrawer.CashDrawerViewModel", null),
        ("Expenses", "Expenses", MaterialIconKind.CashMinus, "Expenses.AdditionalExpensesViewModel", null),
        ("Reports", "Reports", MaterialIconKind.ChartBox, "Reports.ReportsViewModel", null),
        ("Analytics", "Analytics", MaterialIconKind.ChartLine, "Analytics.AnalyticsViewModel", null),
        ("Zakat", "Zakat", MaterialIconKind.HandCoin, "Reports.ZakatViewModel", p => p.UsesZakat),
        ("QuickButtons", "Quick buttons", MaterialIconKind.GestureTap, "QuickButtons.QuickButtonListViewModel", null),
        ("ItemNotes", "Item notes", MaterialIconKind.NoteText, "ItemNotes.ItemNotesViewModel", null),
        ("Charges", "Charges", MaterialIconKind.CashPlus, "Charges.ChargesViewModel", null),
        ("Stations", "Stations", MaterialIconKind.Printer, "Stations.StationsViewModel", p => p.UsesOrderDetails),
        ("Users", "Users", MaterialIconKind.AccountKey, "Users.UsersViewModel", null),
        ("AuditLog", "Audit log", MaterialIconKind.History, "Audit.AuditLogViewModel", null),
        ("Settings", "Settings", MaterialIconKind.Cog, "Settings.GeneralSettingsViewModel", null),
    ];

    /// <summary>
    /// The permissions, any one of which opens a screen's data (its view key, or what the host's
    /// RoutePermissions asks for the routes the screen reads, or writes where the screen only edits
    /// a list other screens read). A screen not listed is open to every signed-in user.
    /// </summary>
    private static readonly Dictionary<string, string[]> ScreenPermissions = new()
    {
        ["Dashboard"] = [PermissionKeys.DashboardView],
        ["POS"] = [PermissionKeys.PosAccess],
        ["Tables"] = [PermissionKeys.SettingsManage],
        ["ServiceOrders"] = [PermissionKeys.ServiceOrderView, PermissionKeys.ServiceOrderManage],
        ["Products"] = [PermissionKeys.ProductView],
        ["Categories"] = [PermissionKeys.CategoryView],
        ["Brands"] = [PermissionKeys.ClothingCatalogView, PermissionKeys.ClothingCatalogManage],
        ["Colors"] = [PermissionKeys.ClothingCatalogView, PermissionKeys.ClothingCatalogManage],
        ["Sizes"] = [PermissionKeys.ClothingCatalogView, PermissionKeys.ClothingCatalogManage],
        ["Services"] = [PermissionKeys.ServicesCatalogView, PermissionKeys.ServicesCatalogManage],
        ["AssetTypes"] = [PermissionKeys.ServicesCatalogView, PermissionKeys.ServicesCatalogManage],
        ["OrderStatuses"] = [PermissionKeys.ServicesCatalogView, PermissionKeys.ServicesCatalogManage],
        ["Workers"] = [PermissionKeys.ServicesCatalogView, PermissionKeys.ServicesCatalogManage],
        ["WorkerEarnings"] = [PermissionKeys.ServicesCatalogView, PermissionKeys.ServicesCatalogManage],
        ["ServiceReport"] = [PermissionKeys.ServicesCatalogView, PermissionKeys.ServicesCatalogManage],
        ["Inventory"] = [PermissionKeys.StockView],
        ["LabelPrinting"] = [PermissionKeys.ProductPrintLabel],
        ["PurchaseOrders"] = [PermissionKeys.PurchaseOrderView, PermissionKeys.PurchaseOrderCreate, PermissionKeys.PurchaseOrderEdit],
        ["Suppliers"] = [PermissionKeys.SupplierView],
        ["Customers"] = [PermissionKeys.CustomerView],
        ["CashDrawer"] = [PermissionKeys.CashDrawerAccess, PermissionKeys.CashDrawerViewHistory, PermissionKeys.CashDrawerManageSettings],
        ["Expenses"] = [PermissionKeys.ExpensesView, PermissionKeys.ExpensesManage],
        ["Reports"] = [PermissionKeys.ReportsSales, PermissionKeys.ReportsProfits, PermissionKeys.ReportsInventory, PermissionKeys.ReportsZakat],
        ["Analytics"] = [PermissionKeys.ReportsProfits],
        ["Zakat"] = [PermissionKeys.ReportsZakat],
        ["QuickButtons"] = [PermissionKeys.ProductEdit, PermissionKeys.SettingsManage],
        ["ItemNotes"] = [PermissionKeys.SettingsManage],
        ["Charges"] = [PermissionKeys.SettingsManage],
        ["Stations"] = [PermissionKeys.SettingsManage],
        ["Users"] = [PermissionKeys.UsersView],
        ["AuditLog"] = [PermissionKeys.AuditLogView, PermissionKeys.SettingsManage],
        ["Settings"] = [PermissionKeys.SettingsManage],
    };

    private readonly IServiceProvider _services;
    private readonly ILocalizationService _loc;
    /// <summary>The Sale screen of the signed-in session: its open cart waits while another screen is shown.</summary>
    private POS.PosViewModel? _sale;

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
        navigation.NavigationRequested += (key, parameter) => { if (key == "NavigationKeys.AuditDetail" && parameter is int id) ShowAuditDetail(id); else NavigateTo(key); };
    }

    /// <summary>
    /// Fills the navigation with the screens of the current business type that the signed-in user
    /// may open (the admin holds every permission).
    /// </summary>
    public void BuildNavigation()
    {
        var profile = _services.GetService<IBusinessProfileService>();
        var registered = _services.GetRequiredService<IServiceProviderIsService>();
        var auth = _services.GetRequiredService<IAuthService>();
        NavigationItems.Clear();
        foreach (var screen in Screens)
        {
            if (profile != null && screen.ShownWhen != null && !screen.ShownWhen(profile)) continue;
            if (ScreenPermissions.TryGetValue(screen.Key, out var keys) && !keys.Any(key => auth.HasPermission(auth.CurrentUser, key))) continue;
            var type = Type.GetType(ScreenNamespace + screen.ViewModel);
            var available = type != null && registered.IsService(type);
            NavigationItems.Add(new NavigationItem(screen.Key, _loc.Get(screen.Title), screen.Icon, ScreenNamespace + screen.ViewModel, available));
        }
    }

    partial void OnSelectedNavigationItemChanged(NavigationItem? value)
    {
        if (value != null) NavigateTo(value.Key);
    }

    /// <summary>
    /// Shows the screen of the given key ("Inventory/Adjustments" opens Inventory). A screen whose
    /// view model is not in the container, or cannot be made yet, is left as it is.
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
        try
        {
            // Shown again, the Sale screen reads its data afresh over its cart (its rounding re-rounds the lines).
            if (_sale != null && type == typeof(POS.PosViewModel)) { CurrentView = _sale; _ = _sale.LoadScreenDataAsync(); }
            else CurrentView = (ViewModelBase)_services.GetRequiredService(type);
            _sale ??= CurrentView as POS.PosViewModel;
        }
        catch (InvalidOperationException ex)
        {
            // A screen whose services are not all in the container yet stays closed.
            Log.Error(ex, "Screen {Key} could not be opened", key);
            return;
        }
        if (SelectedNavigationItem != item) SelectedNavigationItem = item;
    }

    /// <summary>
    /// Runs once the window is shown: the first run while no business is set up or no user
    /// exists, else the database is brought up to date and the login is shown.
    /// </summary>
    public async Task StartAsync()
    {
        // A terminal (Client, PriceChecker) keeps no database of its own: its data is the host's,
        // so it goes straight to the login against the host.
        var network = _services.GetRequiredService<INetworkConfigService>().Load();
        if (network.Role is MachineRole.Client or MachineRole.PriceChecker)
        {
            // A host that can't be reached or refuses the key (401, or 429 once the key failed too
            // often) is set right in the connection dialog; without its host the start can't go on.
            try { await ShowLoginAsync(); }
            catch (HttpRequestException ex) when (ex.StatusCode is null or HttpStatusCode.Unauthorized or HttpStatusCode.TooManyRequests)
            {
                CurrentView = ActivatorUtilities.CreateInstance<Shared.ConnectionLostDialogViewModel>(_services, /* exitAppOnClose */ true);
            }
            return;
        }

        if (!DatabaseWorkspace.HasExplicitChoice)
        {
            ShowFirstRun(null);
            return;
        }

        IsBusy = true;
        try
        {
            var contextFactory = _services.GetRequiredService<IDbContextFactory<JalneVikDbContext>>();
            await using (var context = await contextFactory.CreateDbContextAsync())
            {
                await DatabaseUpgrade.MigrateAsync(context);
            }

            // A Host serves the other PCs from here on, once its database is up to date.
            if (network.Role == MachineRole.Host)
            {
                await JalneVik.Server.JalneVikServerHost.StartAsync(_services, NetworkConfigService.DefaultPort, network.ApiKey, network.ListenAddress);
                JalneVik.Server.NetworkDiscoveryResponder.Start(NetworkConfigService.DefaultPort, network.ListenAddress);
            }

            // The database file is the active type's own; the profile (when registered) reads the
            // type stored in it and gives the screens' flags.
            if (_services.GetService<IBusinessProfileService>() is { } profile) await profile.LoadAsync();
            var type = DatabaseWorkspace.Active;
            _loc.SetBusinessType(type);

            if (!await _services.GetRequiredService<IAuthService>().HasAnyUserAsync())
            {
                ShowFirstRun(type);
                return;
            }
        }
        finally
        {
            IsBusy = false;
        }

        await ShowLoginAsync();
    }

    private void ShowFirstRun(BusinessType? type)
    {
        var firstRun = _services.GetRequiredService<FirstRunViewModel>();
        if (type is { } chosen) firstRun.StartAtUserStep(chosen);
        firstRun.Completed += async (_, _) => await ShowLoginAsync();
        CurrentView = firstRun;
    }

    private async Task ShowLoginAsync()
    {
        var login = _services.GetRequiredService<LoginViewModel>();
        login.LoggedIn += async (_, user) => await OnLoggedInAsync(user);
        await login.LoadAsync();
        CurrentView = login;
    }

    private async Task OnLoggedInAsync(User user)
    {
        // The language stored in the database (a terminal reads the host's through SettingsServiceHttp).
        if (_services.GetService<ISettingsService>() is { } settings)
        {
            _loc.SetLanguage(await StartupLanguage.ForDatabaseAsync(settings, _loc.CurrentLanguage));
            // The weight unit the settings screen saved, as the screens show it (App.WeightUnitDisplay).
            App.WeightUnitDisplay = await JalneVik.Application.Helpers.WeightUnit.IsKilogramsAsync(settings) ? "kg" : "gram";
        }

        // A terminal hears the host's changes (settings, preferences, promotions) from here on.
        var network = _services.GetRequiredService<INetworkConfigService>().Load();
        if (network.Role is MachineRole.Client or MachineRole.PriceChecker)
        {
            var host = NetworkConfigService.HostBaseAddress(network.HostAddress);
            await NetworkHubClientService.StartAsync(host.Host, host.Port, network.ApiKey);
            // The screens follow the host's business type, as a Host's or Standalone's follow their own.
            if (_services.GetService<IBusinessProfileService>() is { } hostProfile) await hostProfile.LoadAsync();
        }

        // The signed-in user's saved theme, through the switch My account's Save uses.
        App.ApplyThemeMode(await _services.GetRequiredService<IUserPreferencesService>().GetPreferenceAsync(PreferenceKeys.ThemeMode));

        CurrentUserName = user.FullName;
        IsLoggedIn = true;
        // The screens' business-type flags (BusinessFeatures) follow the profile from here on.
        if (_services.GetService<IBusinessProfileService>() is { } profile) BusinessFeatures.Instance.Attach(profile);
        BuildNavigation();
        CurrentView = null;
        if (NavigationItems.FirstOrDefault(i => i.IsAvailable) is { } first) NavigateTo(first.Key);
    }

    public string LogoutText => _loc.Get("Log out");

    [RelayCommand]
    private async Task LogoutAsync()
    {
        await _services.GetRequiredService<IAuthService>().Logout();
        IsLoggedIn = false;
        _sale = null;
        CurrentUserName = string.Empty;
        SelectedNavigationItem = null;
        NavigationItems.Clear();
        await ShowLoginAsync();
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
