/*
 * Registers the application layer's validators and services on the dependency injection container
 * in one call, and returns the same collection so calls can be chained. Session, authentication,
 * audit and network notifier types each get one shared instance for the app's lifetime. The domain
 * services are scoped, so each DI scope gets its own instance.
 */
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Services;

namespace JalneVik.Application;

public static class DependencyInjection
{
    public static IServiceCollection AddApplication(this IServiceCollection services)
    {
        // Scans this assembly and registers each public FluentValidation validator as a singleton,
        // including the product unit validator and the string search validator. Their messages and
        // time limits are computed in their constructors, so those values are fixed when each
        // validator is first resolved.
        services.AddValidatorsFromAssembly(typeof(DependencyInjection).Assembly, ServiceLifetime.Singleton);
        // With a single UserSession instance, every consumer sees the same session state.
        services.AddSingleton<Interfaces.IUserSession, UserSession>();
        services.AddSingleton<Interfaces.IAuthService, AuthService>();
        services.AddSingleton<Interfaces.IAuditService, AuditService>();
        // A scoped service resolved straight from the root provider, rather than from a scope,
        // lives as long as that provider.
        services.AddScoped<Interfaces.IProductService, ProductService>();
        services.AddScoped<Interfaces.IQuickButtonService, QuickButtonService>();
        services.AddScoped<Interfaces.IInvoiceService, InvoiceService>();
        services.AddScoped<Interfaces.ICustomerService, CustomerService>();
        services.AddScoped<Interfaces.ISupplierService, SupplierService>();
        services.AddScoped<Interfaces.IInventoryService, InventoryService>();
        services.AddScoped<Interfaces.IReportingService, ReportingService>();
        services.AddScoped<Interfaces.IPurchaseOrderService, PurchaseOrderService>();
        services.AddScoped<Interfaces.IBarcodeService, BarcodeService>();
        services.AddScoped<Interfaces.IDebtService, DebtService>();
        services.AddScoped<Interfaces.ICashDrawerService, CashDrawerService>();
        services.AddScoped<Interfaces.ISupplierDebtService, SupplierDebtService>();
        services.AddScoped<Interfaces.IBackupService, BackupService>();
        services.AddScoped<Interfaces.IExcelService, ExcelService>();
        services.AddScoped<Interfaces.IExpenseService, ExpenseService>();
        services.AddScoped<Interfaces.ICategoryService, CategoryService>();
        services.AddScoped<Interfaces.IChargeTypeService, ChargeTypeService>();
        services.AddScoped<Interfaces.IClothingCatalogService, ClothingCatalogService>();
        services.AddScoped<Interfaces.IServicesCatalogService, ServicesCatalogService>();
        services.AddScoped<Interfaces.IServiceOrderService, ServiceOrderService>();
        services.AddScoped<Interfaces.IWorkerEarningsService, WorkerEarningsService>();
        services.AddScoped<Interfaces.IServiceReportService, ServiceReportService>();
        services.AddScoped<Interfaces.IProductVariantService, ProductVariantService>();
        services.AddScoped<Interfaces.IStationService, StationService>();
        services.AddScoped<Interfaces.IFloorService, FloorService>();
        services.AddScoped<Interfaces.IItemNoteService, ItemNoteService>();
        services.AddScoped<Interfaces.IPosDiagnosticService, PosDiagnosticService>();
        services.AddScoped<Interfaces.IUserPreferencesService, UserPreferencesService>();
        services.AddScoped<Interfaces.ISettingsService, SettingsService>();
        services.AddScoped<Interfaces.IBusinessProfileService, BusinessProfileService>();
        services.AddScoped<Interfaces.ILoyaltyService, LoyaltyService>();
        // This is the only notifier registered here. If the interface is registered again later,
        // that later registration wins when a single instance is resolved.
        services.AddSingleton<Interfaces.INetworkChangeNotifier, NullNetworkChangeNotifier>();
        return services;
    }
}
