using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// A terminal's data services (Client and PriceChecker roles): each Application interface is
/// answered by its *ServiceHttp class against the host named in network_config.json, over one
/// HttpClient that sends the host's headers.
/// </summary>
public static class ServiceHttpRegistration
{
    public static IServiceCollection AddServiceHttpClients(this IServiceCollection services, NetworkConfig config)
    {
        // The signed-in user and the host's session token of this terminal. ServerErrorTranslationHandler
        // stays out of this chain: the message field and language header it reads are hidden strings,
        // so it would put a status-code text in place of the host's refusal that EnsureSuccess reads.
        services.AddSingleton<IUserSession, UserSession>();
        services.AddSingleton(sp => new HttpClient(
            new ServerHeadersHandler(config.ApiKey, sp.GetRequiredService<IUserSession>()) { InnerHandler = new HttpClientHandler() })
        {
            BaseAddress = NetworkConfigService.HostBaseAddress(config.HostAddress)
        });
        services.AddSingleton<IAuditService, AuditServiceHttp>();
        services.AddSingleton<IAuthService, AuthServiceHttp>();
        services.AddSingleton<ICashDrawerService, CashDrawerServiceHttp>();
        services.AddSingleton<ICategoryService, CategoryServiceHttp>();
        services.AddSingleton<IChargeTypeService, ChargeTypeServiceHttp>();
        services.AddSingleton<IClothingCatalogService, ClothingCatalogServiceHttp>();
        services.AddSingleton<ICustomerService, CustomerServiceHttp>();
        services.AddSingleton<IDebtService, DebtServiceHttp>();
        services.AddSingleton<IExpenseService, ExpenseServiceHttp>();
        services.AddSingleton<IFloorService, FloorServiceHttp>();
        services.AddSingleton<IImageCacheService, ImageCacheHttpService>();
        services.AddSingleton<IInventoryService, InventoryServiceHttp>();
        services.AddSingleton<IInvoiceService, InvoiceServiceHttp>();
        services.AddSingleton<IItemNoteService, ItemNoteServiceHttp>();
        services.AddSingleton<ILoyaltyService, LoyaltyServiceHttp>();
        services.AddSingleton<IPosDiagnosticService, PosDiagnosticServiceHttp>();
        services.AddSingleton<IProductService, ProductServiceHttp>();
        services.AddSingleton<IProductVariantService, ProductVariantServiceHttp>();
        services.AddSingleton<IPurchaseOrderService, PurchaseOrderServiceHttp>();
        services.AddSingleton<IQuickButtonService, QuickButtonServiceHttp>();
        services.AddSingleton<IReportingService, ReportingServiceHttp>();
        services.AddSingleton<IServiceOrderService, ServiceOrderServiceHttp>();
        services.AddSingleton<IServiceReportService, ServiceReportServiceHttp>();
        services.AddSingleton<ISettingsService, SettingsServiceHttp>();
        // The business type is the host's setting, read through SettingsServiceHttp.
        services.AddSingleton<IBusinessProfileService, BusinessProfileService>();
        services.AddSingleton<IServicesCatalogService, ServicesCatalogServiceHttp>();
        services.AddSingleton<IStationService, StationServiceHttp>();
        services.AddSingleton<ISupplierDebtService, SupplierDebtServiceHttp>();
        services.AddSingleton<ISupplierService, SupplierServiceHttp>();
        services.AddSingleton<IUserPreferencesService, UserPreferencesServiceHttp>();
        services.AddSingleton<IWorkerEarningsService, WorkerEarningsServiceHttp>();
        return services;
    }
}
