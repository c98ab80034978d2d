/*
 * Decides whether a signed-in account may call an API route, keyed by the HTTP method and route
 * template joined with one space. Rules maps each guarded key to the permission keys that unlock
 * it, and holding any one of them is enough. OpenToSignedIn lists the non-GET keys that are left
 * open without a rule. Allows builds the key through Name and admits administrators before any
 * lookup. It then consults Rules, and only when the key has no rule does it fall back to admitting
 * GETs and the open set. Both collections compare keys ignoring case, but a template must
 * otherwise match exactly, including constraint text such as "{id:int}".
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

/// <summary>
/// The single place naming which permission(s) unlock which API route.
/// </summary>
/// <remarks>
/// <list type="number">
///   <item><description>
///     Every GET defaults to open to any signed-in account, and only the lists below close a GET.
///   </description></item>
///   <item><description>
///     Keys map to catalog entries and code, never to a role or a relationship.
///   </description></item>
/// </list>
/// </remarks>
internal static class RoutePermissions
{
    /// <summary>Only an administrator — which the caller decides separately.</summary>
    private static readonly string[] AdminOnly = [];

    /// <summary>A report about the shop as a whole.</summary>
    private static readonly string[] AnyReport = ["Reports.Sales", "Reports.Profits", "Reports.Inventory", "Reports.Zakat"];

    /// <summary>
    /// Either expense right is enough to read the expense lists and categories. Every expense write
    /// in Rules lists "Expenses.Manage" alone, so a viewer can read but cannot change anything.
    /// </summary>
    private static readonly string[] Expenses = ["Expenses.View", "Expenses.Manage"];

    /// <summary>Reading the audit record, either as its viewer or as a settings manager.</summary>
    private static readonly string[] AuditLog = ["AuditLog.View", "Settings.Manage"];

    /// <summary>Taking payment — either checkout right is enough.</summary>
    private static readonly string[] Checkout = ["Pos.Checkout.Cash", "Pos.Checkout.Debt"];

    /// <summary>The rights that may read the supplier list.</summary>
    private static readonly string[] SupplierReaders =
    [
        "Supplier.View", "PurchaseOrder.View", "PurchaseOrder.Create", "PurchaseOrder.Edit",
        "AuditLog.View", "Settings.Manage",
    ];

    /// <summary>The reads both the order screens below share.</summary>
    private static readonly string[] OrderReaders = ["PurchaseOrder.View", "PurchaseOrder.Create", "PurchaseOrder.Edit"];

    /// <summary>A till button mirrors one product's stock and price — editing that product's grid position is enough.</summary>
    private static readonly string[] QuickButtons = ["Product.Edit", "Settings.Manage"];

    /// <summary>
    /// Either services-catalog right is enough for the worker-earnings reads and the service
    /// report. Combined with ServiceOrderReaders, it also unlocks ensure-defaults, so an account
    /// holding only an order right can still reach that call.
    /// </summary>
    private static readonly string[] ServiceCatalogReaders = ["ServicesCatalog.View", "ServicesCatalog.Manage"];
    /// <summary>
    /// Only the manage right can change the services catalog, so a catalog viewer is refused here.
    /// Paying a worker through the worker-earnings pay route also uses this array, which makes
    /// paying out a catalog-manager action rather than an order action.
    /// </summary>
    private static readonly string[] ServiceCatalogWriters = ["ServicesCatalog.Manage"];
    /// <summary>
    /// Either service-order right is enough for the order list, stock, single order, lookup by
    /// number and receipt routes. These reads are listed in Rules, so they are closed to accounts
    /// that hold neither right.
    /// </summary>
    private static readonly string[] ServiceOrderReaders = ["ServiceOrder.View", "ServiceOrder.Manage"];
    /// <summary>
    /// Only the manage right may create an order, take or refund deposits, finish, rework or change
    /// an order's status. An account holding only "ServiceOrder.View" can read orders but gets
    /// false from Allows for every one of these writes.
    /// </summary>
    private static readonly string[] ServiceOrderWriters = ["ServiceOrder.Manage"];

    /// <summary>
    /// Keys must have the exact shape Name produces: an uppercase method, one space, then the
    /// template without a trailing slash. A listed GET is closed to accounts that lack all of its
    /// keys, which is how the supplier and report reads are restricted. An empty array such as
    /// AdminOnly makes the Any check in Allows return false, so only the administrator branch
    /// admits it. Entries written as "[.. X, extra]" build a new array, while plain "= X" shares
    /// one array instance across routes. With index-initializer syntax, a key repeated later, even
    /// one that differs only in case, silently replaces the earlier entry instead of throwing.
    /// </summary>
    internal static readonly Dictionary<string, string[]> Rules =
        new(StringComparer.OrdinalIgnoreCase)
        {
            // ProductsScreen.tsx
            ["POST /api/products"] = ["Product.Add"],
            ["PUT /api/products"] = ["Product.Edit", "Product.Add"],
            ["DELETE /api/products/{id:int}"] = ["Product.Delete"],
            ["POST /api/products/{id:int}/restore"] = ["Product.Delete"],
            ["POST /api/products/promotions"] = ["Promotion.Add", "Promotion.Edit"],
            ["POST /api/products/{id:int}/deactivate-promotions"] = ["Promotion.Delete"],

            ["POST /api/products/promotions/{promotionId:int}/display-hidden"] = ["Promotion.Edit"],

            ["POST /api/products/{id:int}/sold-out"] = ["Product.Edit"],
            ["POST /api/products/{id:int}/break-bulk"] = ["Product.BreakBulk"],
            ["POST /api/products/{id:int}/adjust-stock"] = ["Stock.Adjustment"],
            ["POST /api/products/convert-weights"] = ["Settings.Manage"],

            // InventoryPage.tsx
            ["POST /api/inventory/adjust-stock"] = ["Stock.Adjustment"],

            // Reachable from product create, product edit and receiving.
            ["POST /api/product-variants/get-or-create"] = ["Product.Add", "Product.Edit", "PurchaseOrder.Create", "PurchaseOrder.Edit"],
            ["PUT /api/product-variants/by-product/{productId:int}"] = ["Product.Edit", "Product.Add"],

            // Create and edit both upload one on save.
            ["POST /api/images"] = ["Product.Add", "Product.Edit", "Category.Add", "Category.Edit"],

            // CategoriesScreen.tsx
            ["POST /api/categories"] = ["Category.Add"],
            ["PUT /api/categories"] = ["Category.Edit"],
            ["DELETE /api/categories/{id:int}"] = ["Category.Delete"],

            ["POST /api/categories/get-or-create-by-path"] = ["Category.Add", "Excel.Import", "Product.Add", "Product.Edit"],

            // InlineCatalogEditor.tsx
            ["POST /api/clothing-catalog/size-groups"] = ["ClothingCatalog.Manage"],
            ["DELETE /api/clothing-catalog/size-groups/{id:int}"] = ["ClothingCatalog.Manage"],
            ["POST /api/clothing-catalog/size-groups/{id:int}/copy"] = ["ClothingCatalog.Manage"],
            ["POST /api/clothing-catalog/category-size-groups/{categoryId:int}"] = ["Category.Add", "Category.Edit", "ClothingCatalog.Manage"],
            ["POST /api/clothing-catalog/colors"] = ["ClothingCatalog.Manage"],
            ["DELETE /api/clothing-catalog/colors/{id:int}"] = ["ClothingCatalog.Manage"],
            ["POST /api/clothing-catalog/brands"] = ["ClothingCatalog.Manage", "Product.Add", "Product.Edit"],
            ["DELETE /api/clothing-catalog/brands/{id:int}"] = ["ClothingCatalog.Manage"],
            ["POST /api/charge-types"] = ["Settings.Manage"],
            ["PUT /api/charge-types"] = ["Settings.Manage"],
            ["DELETE /api/charge-types/{id:int}"] = ["Settings.Manage"],

            // Order-entry vocabularies.
            ["POST /api/stations"] = ["Settings.Manage"],
            ["PUT /api/stations"] = ["Settings.Manage"],
            ["DELETE /api/stations/{id:int}"] = ["Settings.Manage"],
            ["POST /api/item-notes"] = ["Settings.Manage"],
            ["PUT /api/item-notes"] = ["Settings.Manage"],
            ["DELETE /api/item-notes/{id:int}"] = ["Settings.Manage"],

            // Floors screen
            ["POST /api/floors"] = ["Settings.Manage"],
            ["DELETE /api/floors/{id:int}"] = ["Settings.Manage"],
            ["PUT /api/floors/order"] = ["Settings.Manage"],
            ["POST /api/floors/{id:int}/tables"] = ["Settings.Manage"],
            ["POST /api/floors/tables"] = ["Settings.Manage"],
            ["DELETE /api/floors/tables/{id:int}"] = ["Settings.Manage"],
            ["PUT /api/floors/{id:int}/map-size"] = ["Settings.Manage"],
            ["PUT /api/floors/layout"] = ["Settings.Manage"],

            ["POST /api/loyalty/settings"] = ["Settings.Manage"],
            ["POST /api/quick-buttons"] = [.. QuickButtons, "Product.Add"],
            ["POST /api/quick-buttons/category"] = QuickButtons,
            ["POST /api/quick-buttons/many"] = QuickButtons,
            ["PUT /api/quick-buttons"] = QuickButtons,
            ["DELETE /api/quick-buttons/{id:int}"] = QuickButtons,
            ["POST /api/quick-buttons/reorder"] = QuickButtons,

            // SuppliersScreen.tsx
            ["GET /api/suppliers"] = SupplierReaders,
            ["GET /api/suppliers/search"] = SupplierReaders,
            ["GET /api/suppliers/{id:int}"] = SupplierReaders,
            ["POST /api/suppliers/paged"] = SupplierReaders,
            ["POST /api/suppliers"] = ["Supplier.Add"],
            ["PUT /api/suppliers"] = ["Supplier.Edit"],
            ["DELETE /api/suppliers/{id:int}"] = ["Supplier.Delete"],

            // ReceivingDebtsScreen
            ["GET /api/supplier-debts/{supplierId:int}/manual"] = ["Supplier.View"],
            ["GET /api/supplier-debts/{supplierId:int}/history"] = ["Supplier.View"],
            ["GET /api/supplier-debts/{supplierId:int}/statement-ledger"] = ["Supplier.View"],
            ["GET /api/supplier-debts/{supplierId:int}/balance"] = ["Supplier.View"],
            ["POST /api/supplier-debts/record-payment"] = ["Supplier.PayDebt"],
            ["POST /api/supplier-debts/add-manual"] = ["Supplier.AddDebt"],
            ["POST /api/supplier-debts/void-manual"] = ["Supplier.VoidPayment"],
            ["POST /api/supplier-debts/void-payment"] = ["Supplier.VoidPayment"],
            ["POST /api/supplier-debts/{supplierId:int}/recalculate"] = AdminOnly,

            ["GET /api/purchase-orders"] = OrderReaders,
            ["POST /api/purchase-orders/query"] = OrderReaders,
            ["GET /api/purchase-orders/pending"] = [.. OrderReaders, "Reports.Zakat"],
            ["GET /api/purchase-orders/{id:int}"] = [.. OrderReaders, "Supplier.View", "CashDrawer.Access", "CashDrawer.ViewHistory", "CashDrawer.ManageSettings", .. AuditLog],
            ["GET /api/purchase-orders/unpaid-by-supplier/{supplierId:int}"] = [.. OrderReaders, "Supplier.View", "Supplier.PayDebt"],
            ["POST /api/purchase-orders"] = ["PurchaseOrder.Create"],
            ["PUT /api/purchase-orders"] = ["PurchaseOrder.Edit"],
            ["DELETE /api/purchase-orders/{id:int}"] = ["PurchaseOrder.Delete"],
            ["POST /api/purchase-orders/{id:int}/receive"] = ["PurchaseOrder.Edit"],
            ["POST /api/purchase-orders/{id:int}/void"] = ["PurchaseOrder.Void"],

            // CustomersScreen.tsx
            ["POST /api/customers"] = ["Customer.Add"],
            ["PUT /api/customers"] = ["Customer.Edit"],
            ["DELETE /api/customers/{id:int}"] = ["Customer.Delete"],
            ["POST /api/customers/{id:int}/record-payment"] = ["Customer.PayDebt"],
            ["POST /api/customers/void-payment"] = ["Customer.VoidPayment"],

            // DebtsPage.tsx
            ["GET /api/debts/{customerId:int}/manual"] = ["Customer.View"],
            ["GET /api/debts/{customerId:int}/history"] = ["Customer.View"],
            ["GET /api/debts/{customerId:int}/statement-ledger"] = ["Customer.View"],
            ["POST /api/debts/record-payment"] = ["Customer.PayDebt"],
            ["POST /api/debts/pay-out-credit"] = ["Customer.PayDebt"],
            ["POST /api/debts/add-manual"] = ["Customer.AddDebt"],
            ["POST /api/debts/void-manual"] = ["Customer.VoidPayment"],
            ["POST /api/debts/{customerId:int}/recalculate"] = AdminOnly,

            // POS.tsx — checkout and a loyalty redemption take either checkout right.
            ["POST /api/invoices"] = Checkout,
            ["POST /api/invoices/process"] = Checkout,
            ["POST /api/loyalty/record-redemption"] = Checkout,
            ["POST /api/invoices/suspend"] = ["Pos.Suspend"],
            ["DELETE /api/invoices/suspended/{id:int}"] = ["Pos.Suspend"],

            // An internal admin call making no sense for a seller to invoke alone.
            ["POST /api/invoices/update-stock-after-sale"] = AdminOnly,

            // BillsCorrectionPage.tsx
            ["POST /api/invoices/{id:int}/void"] = ["Pos.VoidInvoice"],
            ["POST /api/invoices/{id:int}/soft-delete"] = ["Pos.DeleteInvoice"],

            ["GET /api/invoices/today"] = AnyReport,
            ["GET /api/invoices/by-date-range"] = AnyReport,

            ["GET /api/expenses"] = Expenses,
            ["GET /api/expenses/categories"] = Expenses,
            ["POST /api/expenses/query"] = Expenses,
            ["POST /api/expenses"] = ["Expenses.Manage"],
            ["PUT /api/expenses/{id:int}"] = ["Expenses.Manage"],
            ["DELETE /api/expenses/{id:int}"] = ["Expenses.Manage"],
            ["POST /api/expenses/categories"] = ["Expenses.Manage"],
            ["PUT /api/expenses/categories/{id:int}"] = ["Expenses.Manage"],
            ["DELETE /api/expenses/categories/{id:int}"] = ["Expenses.Manage"],

            // The services catalog is setup.
            ["POST /api/services-catalog/services"] = ServiceCatalogWriters,
            ["DELETE /api/services-catalog/services/{id:int}"] = ServiceCatalogWriters,
            ["POST /api/services-catalog/asset-types"] = ServiceCatalogWriters,
            ["DELETE /api/services-catalog/asset-types/{id:int}"] = ServiceCatalogWriters,
            ["POST /api/services-catalog/order-statuses"] = ServiceCatalogWriters,
            ["DELETE /api/services-catalog/order-statuses/{id:int}"] = ServiceCatalogWriters,
            ["POST /api/services-catalog/workers"] = ServiceCatalogWriters,
            ["DELETE /api/services-catalog/workers/{id:int}"] = ServiceCatalogWriters,
            ["POST /api/services-catalog/ensure-defaults"] = [.. ServiceCatalogReaders, .. ServiceOrderReaders],

            // ServiceOrdersScreen.tsx
            ["POST /api/service-orders/list"] = ServiceOrderReaders,
            ["POST /api/service-orders/stock"] = ServiceOrderReaders,
            ["GET /api/service-orders/{id:int}"] = ServiceOrderReaders,
            ["GET /api/service-orders/by-number/{number:long}"] = ServiceOrderReaders,
            ["GET /api/service-orders/{id:int}/receipt"] = ServiceOrderReaders,

            // NewServiceOrderPage.tsx
            ["POST /api/service-orders"] = ServiceOrderWriters,
            ["POST /api/service-orders/{id:int}/deposit"] = ServiceOrderWriters,
            ["POST /api/service-orders/{id:int}/refund-deposits"] = ServiceOrderWriters,

            // WorkshopScreen.tsx
            ["POST /api/service-orders/finish"] = ServiceOrderWriters,
            ["POST /api/service-orders/{id:int}/rework"] = ServiceOrderWriters,
            ["POST /api/service-orders/{id:int}/status"] = ServiceOrderWriters,

            // ShopServicesReport.tsx
            ["GET /api/worker-earnings"] = ServiceCatalogReaders,
            ["GET /api/worker-earnings/{workerId:int}/lines"] = ServiceCatalogReaders,
            ["GET /api/worker-earnings/{workerId:int}/payouts"] = ServiceCatalogReaders,
            ["POST /api/worker-earnings/{workerId:int}/pay"] = ServiceCatalogWriters,
            ["GET /api/service-report"] = ServiceCatalogReaders,

            ["GET /api/reporting/dashboard"] = ["Dashboard.View"],
            ["POST /api/reporting/sales-query"] = AnyReport,
            ["GET /api/reporting/sales-by-date-range"] = AnyReport,
            ["GET /api/reporting/customer-behavior"] = AnyReport,
            ["GET /api/reporting/analytics"] = ["Reports.Profits"],
            ["GET /api/reporting/sold-products"] = ["Reports.Profits"],
            ["GET /api/reporting/variant-sales"] = ["Reports.Profits"],
            ["GET /api/reporting/customer-accounts"] = ["Reports.Profits"],
            ["GET /api/reporting/customer-expected-profit"] = ["Reports.Profits"],
            ["GET /api/reporting/price-history"] = ["Reports.Profits"],

            // AuditLogScreen.tsx
            ["GET /api/audit"] = AuditLog,
            ["GET /api/audit/{id:int}"] = AuditLog,
        };

    /// <summary>Non-GET routes without a rule that stay open to any signed-in account.</summary>
    internal static readonly HashSet<string> OpenToSignedIn = new(StringComparer.OrdinalIgnoreCase)
    {
        "POST /api/auth/login",
        "POST /api/auth/logout",
        "POST /api/auth/create-user",
        "POST /api/auth/change-password",
        "POST /api/auth/reset-password",
        "POST /api/auth/update-permissions",
        "POST /api/auth/update-profile",
        "POST /api/auth/update-admin-status",
        "POST /api/auth/set-active-status",
        "POST /api/settings",
        "POST /api/branding/logo",
        "POST /api/cash-drawer/start-session",
        "POST /api/cash-drawer/end-session",
        "POST /api/cash-drawer/record-transaction",
        "POST /api/invoices/items/{invoiceItemId:int}/return",
        "POST /api/invoices/items/{invoiceItemId:int}/exchange",
        "POST /api/user-preferences",
        "POST /api/user-preferences/for-user",
        // Every signed-in client includes its own audit-log hook.
        "POST /api/audit/log",

        // POSTed from the till's own error screen. Opening that screen is not something a
        // cashier chose, so withholding this route from them would record nothing at exactly
        // the moment there is something an owner needs to read.
        "POST /api/pos-diagnostics",

        // Every checkout needs an order number before the invoice exists.
        "POST /api/invoices/reserve-order-number",

        "POST /api/clothing-catalog/ensure-defaults",

        "POST /api/products/query",
        "POST /api/customers/paged",
    };

    /// <summary>The rule key for a method and route template, e.g. "POST /api/products".</summary>
    public static string Name(string method, string template)
        => method.ToUpperInvariant() + " " + template.TrimEnd('/');

    /// <summary>Administrators pass everything; a listed route needs any one of its rights;
    /// an unlisted route is open for GET and for the routes in <see cref="OpenToSignedIn"/>.</summary>
    public static bool Allows(IAuthService auth, User user, string method, string template)
    {
        // Administrators are admitted before the route key is built or looked up. They therefore
        // pass AdminOnly routes, unlisted routes and routes with any other rule alike. They also
        // pass without any call to the auth service.
        if (user.IsAdmin)
        {
            // Returning here means HasPermission is never consulted for an administrator. Any
            // permission keys stored on their account make no difference to what they can reach.
            return true;
        }

        // Name uppercases the method and trims trailing slashes only. For example, "post" and
        // "/api/products/" become "POST /api/products". A template passed without its leading "/"
        // keeps that difference and matches no entry in either collection.
        var name = Name(method, template);
        // A key found here is decided by its rule alone, even if the same key also appears in
        // OpenToSignedIn. The lookup ignores case, so "get /API/audit" finds the "GET /api/audit"
        // rule.
        if (Rules.TryGetValue(name, out var keys))
        {
            // Any stops at the first key the auth service grants, and the order of keys only
            // affects how many checks are made. For example, on "PUT /api/products" an account
            // with "Product.Add" but not "Product.Edit" fails the first check, passes the second,
            // and is allowed. An empty array yields false for everyone who reached this line.
            return keys.Any(key => auth.HasPermission(user, key));
        }

        // An unlisted route is open when its method is GET, compared ignoring case. Otherwise it
        // is open only when its key is in OpenToSignedIn. Any other unlisted method or route is
        // refused, including HEAD, PATCH, or a new POST route that was added to neither
        // collection. So a new write endpoint stays closed to non-administrators until it is given
        // a rule or an open entry.
        return method.Equals("GET", StringComparison.OrdinalIgnoreCase) || OpenToSignedIn.Contains(name);
    }
}
