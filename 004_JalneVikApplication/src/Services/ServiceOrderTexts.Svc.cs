namespace JalneVik.Application.Services;

// Text keys of the service-order and catalog messages; each value is the key's own name, shown
// until translations ship.

/// <summary>Keys of the messages SaveOrderAsync, RefundDepositsAsync and the checks give.</summary>
public static partial class ServiceOrderKeys
{
    public const string NoLines = "ServiceOrders.NoLines";
    public const string LineNameRequired = "ServiceOrders.LineNameRequired";
    public const string LineOutOfRange = "ServiceOrders.LineOutOfRange";
    public const string NoInitialStatus = "ServiceOrders.NoInitialStatus";
    public const string NotFound = "ServiceOrders.NotFound";
    public const string Closed = "ServiceOrders.Closed";
    public const string Conflict = "ServiceOrders.Conflict";
    public const string CustomerNotFound = "ServiceOrders.CustomerNotFound";
    public const string WorkerNotFound = "ServiceOrders.WorkerNotFound";
    public const string NoDeposit = "ServiceOrders.NoDeposit";
    public const string DrawerClosed = "ServiceOrders.DrawerClosed";
}

/// <summary>The asset-field error key ApplyAssetDataAsync names.</summary>
public static partial class AppErrorDefinitions
{
    public const string InvalidServiceHomeSchedule = "AppErrorDefinitions.InvalidServiceHomeSchedule";
}

/// <summary>Keys AddDepositAsync names.</summary>
public static partial class T
{
    public const string T_ServiceOrders_PaymentMustBePositive = "T_ServiceOrders_PaymentMustBePositive";
    public const string T_ServiceOrders_NotFound = "T_ServiceOrders_NotFound";
    public const string T_ServiceOrders_CannotPayClosed = "T_ServiceOrders_CannotPayClosed";
    public const string T_ServiceOrders_PaymentExceedsTotal = "T_ServiceOrders_PaymentExceedsTotal";
    public const string T_ServiceOrders_TitleSingular = "T_ServiceOrders_TitleSingular";
    public const string T_CashDrawer_OrderPayment = "T_CashDrawer_OrderPayment";
    public const string T_CashDrawer_OrderRefund = "T_CashDrawer_OrderRefund";
}
