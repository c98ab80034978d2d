/*
 * Holds the message keys and audit entity names that the service-order and catalog code passes
 * around as plain strings, grouped into static partial classes by the code that raises them. Every
 * member is a compile-time constant, so the value is copied into each place that uses it when that
 * code is compiled. Changing a value therefore changes the key any lookup receives, and changing a
 * nameof-based name changes the text written to audit entries.
 */
namespace JalneVik.Application.Services;

// Text keys of the service-order and catalog messages; each value is the key's own name, shown
// until translations ship.

/// <summary>Keys of the messages SaveOrderAsync, RefundDepositsAsync and the checks give.</summary>
public static partial class ServiceOrderKeys
{
    /// <summary>
    /// Values in this class share the dotted "ServiceOrders." prefix. That keeps them distinct from
    /// T's underscored keys even where the meaning overlaps, as NotFound here and
    /// T.T_ServiceOrders_NotFound do.
    /// </summary>
    public const string NoLines = "ServiceOrders.NoLines";
    public const string LineNameRequired = "ServiceOrders.LineNameRequired";
    public const string LineOutOfRange = "ServiceOrders.LineOutOfRange";
    public const string NoInitialStatus = "ServiceOrders.NoInitialStatus";
    public const string NotFound = "ServiceOrders.NotFound";
    public const string Closed = "ServiceOrders.Closed";
    public const string Conflict = "ServiceOrders.Conflict";
    public const string CustomerNotFound = "ServiceOrders.CustomerNotFound";
    /// <summary>
    /// This holds "ServiceOrders.WorkerNotFound", while CatalogKeys.WorkerNotFound holds
    /// "Services.WorkerNotFound". The member names match but the strings differ, so the qualifying
    /// class decides which key is looked up.
    /// </summary>
    public const string WorkerNotFound = "ServiceOrders.WorkerNotFound";
    public const string NoDeposit = "ServiceOrders.NoDeposit";
    public const string DrawerClosed = "ServiceOrders.DrawerClosed";
}

/// <summary>The asset-field error key ApplyAssetDataAsync names.</summary>
public static partial class AppErrorDefinitions
{
    /// <summary>
    /// As in CoreLocalizedTexts, the value starts with the class name and a dot, then repeats the
    /// member name.
    /// </summary>
    public const string InvalidServiceHomeSchedule = "AppErrorDefinitions.InvalidServiceHomeSchedule";
}

/// <summary>Keys AddDepositAsync names.</summary>
public static partial class T
{
    /// <summary>
    /// Every value in T equals its constant's identifier exactly, with no dotted prefix. A key
    /// renamed on one side only no longer matches the other.
    /// </summary>
    public const string T_ServiceOrders_PaymentMustBePositive = "T_ServiceOrders_PaymentMustBePositive";
    public const string T_ServiceOrders_NotFound = "T_ServiceOrders_NotFound";
    public const string T_ServiceOrders_CannotPayClosed = "T_ServiceOrders_CannotPayClosed";
    public const string T_ServiceOrders_PaymentExceedsTotal = "T_ServiceOrders_PaymentExceedsTotal";
    public const string T_ServiceOrders_TitleSingular = "T_ServiceOrders_TitleSingular";
    /// <summary>
    /// The cash-drawer keys sit in T beside the order keys, yet their text begins with T_CashDrawer
    /// rather than T_ServiceOrders.
    /// </summary>
    public const string T_CashDrawer_OrderPayment = "T_CashDrawer_OrderPayment";
    public const string T_CashDrawer_OrderRefund = "T_CashDrawer_OrderRefund";
}

/// <summary>Keys of the catalog messages SaveWorkerAsync and the shared checks give, and the default status names.</summary>
public static partial class CatalogKeys
{
    public const string WorkerNameRequired = "Services.WorkerNameRequired";
    public const string WorkerNameExists = "Services.WorkerNameExists";
    public const string WorkerNotFound = "Services.WorkerNotFound";
    public const string CommissionOutOfRange = "Services.CommissionOutOfRange";
    /// <summary>
    /// The five status keys nest one level deeper, under "Services.Status.", which sets them apart
    /// from the worker and commission keys above in the same class.
    /// </summary>
    public const string StatusPending = "Services.Status.Pending";
    public const string StatusInProgress = "Services.Status.InProgress";
    public const string StatusBlocked = "Services.Status.Blocked";
    public const string StatusCompleted = "Services.Status.Completed";
    public const string StatusCancelled = "Services.Status.Cancelled";
}

/// <summary>Entity names the catalog audit entries carry.</summary>
public static partial class AuditEntityType
{
    /// <summary>
    /// nameof makes each value the member's own identifier, so renaming a member also changes the
    /// stored entity name. For example, ServiceOrderStatus yields "ServiceOrderStatus", the same
    /// text SaveServiceOrderStatusAsync passes to LogAsync as a literal.
    /// </summary>
    public const string ServiceItem = nameof(ServiceItem);
    public const string ServiceOrderStatus = nameof(ServiceOrderStatus);
    /// <summary>
    /// Yields "Worker". Partial parts of one class share a single member scope, so declaring
    /// another Worker constant in this class elsewhere would not compile.
    /// </summary>
    public const string Worker = nameof(Worker);
}

/// <summary>Keys of the option checks ApplyServiceChangesAsync makes.</summary>
public static partial class CoreLocalizedTexts
{
    /// <summary>
    /// Keys here are in alphabetical order and follow the "CoreLocalizedTexts." prefix pattern.
    /// </summary>
    public const string DuplicatePartOnOption = "CoreLocalizedTexts.DuplicatePartOnOption";
    public const string DuplicateServiceOptionName = "CoreLocalizedTexts.DuplicateServiceOptionName";
    public const string InvalidServicePart = "CoreLocalizedTexts.InvalidServicePart";
    public const string NegativeOptionPrice = "CoreLocalizedTexts.NegativeOptionPrice";
    public const string OptionPriceCeiling = "CoreLocalizedTexts.OptionPriceCeiling";
    public const string PartQuantityRequired = "CoreLocalizedTexts.PartQuantityRequired";
    public const string ServiceOptionNameRequired = "CoreLocalizedTexts.ServiceOptionNameRequired";
}

/// <summary>Keys of SaveServiceAsync's messages.</summary>
public static partial class SSD
{
    /// <summary>
    /// Each SSD key joins an ASCII prefix naming a class and method to a non-ASCII tail. Identifier
    /// and value match character for character, so any edit must be made on both sides together.
    /// </summary>
    public const string SSD_Review_ServicesPage_جدول_الخدمات = "SSD_Review_ServicesPage_جدول_الخدمات";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_اسم_الخدمة = "SSD_ServicesCatalogService_SaveServiceAsync_اسم_الخدمة";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_الخدمة_غير_موجودة = "SSD_ServicesCatalogService_SaveServiceAsync_الخدمة_غير_موجودة";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_السعر_لا_يجوز_أن_يكون_سالباً = "SSD_ServicesCatalogService_SaveServiceAsync_السعر_لا_يجوز_أن_يكون_سالباً";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_السعر_يتجاوز_الحد_الأقصى_المسموح_به = "SSD_ServicesCatalogService_SaveServiceAsync_السعر_يتجاوز_الحد_الأقصى_المسموح_به";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_الكمية_في_الموارد_يجب_أن_تكون_أكبر_من_صفر = "SSD_ServicesCatalogService_SaveServiceAsync_الكمية_في_الموارد_يجب_أن_تكون_أكبر_من_صفر";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_المدة_تتجاوز_الحد_الأقصى_المسموح_به = "SSD_ServicesCatalogService_SaveServiceAsync_المدة_تتجاوز_الحد_الأقصى_المسموح_به";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_المدة_لا_يمكن_أن_تكون_سالبة = "SSD_ServicesCatalogService_SaveServiceAsync_المدة_لا_يمكن_أن_تكون_سالبة";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_السعر = "SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_السعر";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_المدة = "SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_المدة";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_الموارد = "SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_الموارد";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_حفظ_الخدمة = "SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_حفظ_الخدمة";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_عفوا = "SSD_ServicesCatalogService_SaveServiceAsync_عفوا";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_لا_يمكن_إضافة_نفس_المنتج_أكثر_من_مرة = "SSD_ServicesCatalogService_SaveServiceAsync_لا_يمكن_إضافة_نفس_المنتج_أكثر_من_مرة";
    public const string SSD_ServicesCatalogService_SaveServiceAsync_معرف_منتج_غير_صالح = "SSD_ServicesCatalogService_SaveServiceAsync_معرف_منتج_غير_صالح";
    /// <summary>
    /// This is the last SaveServiceAsync key. Like the others in this class, it is prefixed with
    /// the service class and method name rather than a short dotted group.
    /// </summary>
    public const string SSD_ServicesCatalogService_SaveServiceAsync_موجود_مسبقاً_يرجى_اختيار_اسم_آخر = "SSD_ServicesCatalogService_SaveServiceAsync_موجود_مسبقاً_يرجى_اختيار_اسم_آخر";
}
