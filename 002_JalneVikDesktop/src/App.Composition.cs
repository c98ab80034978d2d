using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Services.Http;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Desktop;

/// <summary>
/// The composition root and the process-wide values the screens read.
/// </summary>
public partial class App
{
    /// <summary>The container, built once at start by <see cref="BuildServices"/>.</summary>
    public static IServiceProvider Services { get; private set; } = null!;

    /// <summary>"kg" or "gram": how weighed quantities are shown.</summary>
    public static string WeightUnitDisplay { get; set; } = "kg";

    /// <summary>The signed-in user's shop, when the user belongs to one.</summary>
    public static int? CurrentUserShopId { get; set; }

    /// <summary>Whether the sale screen rounds totals.</summary>
    public static bool IsRoundingEnabled { get; set; }

    /// <summary>Whether the data server (this PC's, or the host's for a terminal) is reachable.</summary>
    public static bool IsRestserverConnected { get; set; } = true;

    /// <summary>The main window under the classic desktop lifetime.</summary>
    public static Window? MainWindow =>
        (Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

    /// <summary>
    /// Builds the container and keeps it in <see cref="Services"/>.
    /// </summary>
    public static IServiceProvider BuildServices()
    {
        var services = new ServiceCollection();
        ConfigureServices(services);
        Services = services.BuildServiceProvider();
        return Services;
    }

    public static void ConfigureServices(IServiceCollection services)
    {
        var networkConfigService = new NetworkConfigService();
        var role = networkConfigService.Load().Role;

        services.AddSingleton<INetworkConfigService>(networkConfigService);
        services.AddSingleton<LocalizationService>();
        services.AddSingleton<ILocalizationService>(sp => sp.GetRequiredService<LocalizationService>());
        services.AddSingleton<IStringLocalizer>(sp => sp.GetRequiredService<LocalizationService>());
        services.AddSingleton<IViewNavigationService, ViewNavigationService>();
        // The licence server is not part of this program: a stand-in that refuses every key (stubs/Licensing).
        services.AddSingleton<ILicensingService, JalneVik.LicensingStub.RefusingLicensingService>();
        services.AddSingleton<IDialogService, DialogService>();
        services.AddSingleton<IDeviceSettingsService, DeviceSettingsService>();

        // The role from network_config.json chooses where the data services live.
        if (role is MachineRole.Client or MachineRole.PriceChecker)
        {
            // A terminal: the *ServiceHttp clients against the host named in network_config.json
            // (HostAddress, ApiKey).
            services.AddServiceHttpClients(networkConfigService.Load());
            // Barcode images are drawn on this PC; the host has no route for them.
            services.AddScoped<IBarcodeService, BarcodeService>();
            // The settings screen's backup works on this PC's files; the host has no route for it.
            services.AddScoped<IBackupService, BackupService>();
            // The settings screen's Excel export and import write and read this PC's file through the host's product routes.
            services.AddScoped<IExcelService, ExcelService>();
            // The report screens check their date range on this PC, as AddApplication registers it.
            services.AddValidatorsFromAssembly(typeof(AuthService).Assembly, ServiceLifetime.Singleton);
        }
        else
        {
            // Standalone and Host: the local services on this PC's database. A Host also starts
            // JalneVikServerHost once the database is ready.
            services.AddJalneVikInfrastructure();
            services.AddApplication();
            // A Host's notifier tells the terminals of each change (a later registration wins).
            if (role == MachineRole.Host) services.AddSingleton<INetworkChangeNotifier, JalneVik.Server.NetworkChangeNotifier>();
            // Product images stay on this PC.
            services.AddSingleton<IImageCacheService, NullImageCacheService>();
        }

        // Printing and A4 documents
        services.AddScoped<IHardwarePrintingService, HardwarePrintingService>();
        services.AddScoped<IA4DocumentService, A4DocumentService>();
        services.AddScoped<IZakatService, ZakatService>();
        services.AddSingleton<IErrorTranslationService, ErrorTranslationService>();

        // Shell
        services.AddSingleton<MainWindowViewModel>();
        services.AddTransient<DashboardViewModel>();
        services.AddTransient<FirstRunViewModel>();
        services.AddTransient<LoginViewModel>();
        // The PriceChecker role's windows (App.StartPriceChecker)
        services.AddTransient<ViewModels.Shared.PriceCheckerRoleConfirmViewModel>();
        services.AddTransient<ViewModels.PriceChecker.PriceCheckerViewModel>();
        services.AddTransient<ViewModels.Products.ProductListViewModel>();
        services.AddTransient<ViewModels.Products.LabelPrintingViewModel>();
        services.AddTransient<ViewModels.Products.AddEditProductViewModel>();
        services.AddTransient<ViewModels.Categories.CategoriesViewModel>();
        services.AddTransient<ViewModels.Catalog.BrandsViewModel>();
        services.AddTransient<ViewModels.Catalog.ColorsViewModel>();
        services.AddTransient<ViewModels.Catalog.SizesViewModel>();
        services.AddTransient<ViewModels.Charges.ChargesViewModel>();
        services.AddTransient<ViewModels.QuickButtons.QuickButtonListViewModel>();
        services.AddTransient<ViewModels.ItemNotes.ItemNotesViewModel>();
        services.AddTransient<ViewModels.CashDrawer.CashDrawerViewModel>();
        services.AddTransient<ViewModels.Customers.CustomersViewModel>();
        services.AddTransient<ViewModels.Expenses.AdditionalExpensesViewModel>();
        services.AddTransient<ViewModels.PurchaseOrders.PurchaseOrdersViewModel>();
        services.AddTransient<ViewModels.PurchaseOrders.CreatePurchaseOrderViewModel>();
        services.AddTransient<ViewModels.Suppliers.SuppliersViewModel>();
        services.AddTransient<ViewModels.Inventory.InventoryViewModel>();
        services.AddSingleton<JalneVik.Core.Interfaces.IShortcutService, ShortcutService>();
        services.AddTransient<ViewModels.POS.PosViewModel>();
        services.AddTransient<ViewModels.ServiceCatalog.ServicesViewModel>();
        services.AddTransient<ViewModels.ServiceCatalog.AssetTypesViewModel>();
        services.AddTransient<ViewModels.ServiceCatalog.OrderStatusesViewModel>();
        services.AddTransient<ViewModels.ServiceCatalog.WorkersViewModel>();
        services.AddTransient<ViewModels.ServiceOrders.WorkerEarningsViewModel>();
        services.AddTransient<ViewModels.ServiceOrders.ServiceReportViewModel>();
        services.AddTransient<ViewModels.Tables.TablesViewModel>();
        services.AddTransient<ViewModels.ServiceOrders.ServiceOrdersViewModel>();
        services.AddTransient<ViewModels.Reports.ReportsViewModel>();
        services.AddTransient<ViewModels.Reports.ZakatViewModel>();
        services.AddTransient<ViewModels.Analytics.AnalyticsViewModel>();
        services.AddTransient<ViewModels.Audit.AuditLogViewModel>();
        services.AddTransient<ViewModels.Users.UsersViewModel>();
        services.AddTransient<ViewModels.Settings.GeneralSettingsViewModel>();
        services.AddTransient<ViewModels.Settings.ExcelExportViewModel>();
        services.AddTransient<ViewModels.Settings.ExcelImportViewModel>();
        services.AddTransient<ViewModels.Settings.ScaleSettingsViewModel>();
        services.AddTransient<ViewModels.Stations.StationsViewModel>();
    }
}
