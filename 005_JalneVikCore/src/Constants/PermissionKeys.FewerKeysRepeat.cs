/*
 * Holds the permission keys as string constants, each a dotted name of an area and an action, plus
 * three static tables built from them. Groups sorts the keys into thirteen named areas, GroupIcons
 * pairs each of those area names with an icon name, and Descriptions pairs each key with an
 * English label. The tables are linked only by equal strings, so a new permission needs an entry
 * in Groups and in Descriptions, and a new area needs one in GroupIcons as well. Two constants are
 * aliases that share another key's value.
 */
using System;
using System.Collections.Generic;

namespace JalneVik.Core.Constants;

/// <summary>
/// Because const values are copied into every assembly that reads them at compile time, changing a
/// key's value needs those assemblies rebuilt, and any copy of the old string kept elsewhere will
/// no longer match.
/// </summary>
public static class PermissionKeys
{
    // POS
    public const string PosAccess = "Pos.Access";
    public const string PosAddItem = "Pos.AddItem";
    public const string PosRemoveItem = "Pos.RemoveItem";
    public const string PosChangePrice = "Pos.ChangePrice";
    public const string PosClearCart = "Pos.ClearCart";
    /// <summary>
    /// The checkout keys have three segments, not two, so code that splits a key on dots cannot
    /// assume one area and one action; here the area is Pos and the rest is Checkout.Cash.
    /// </summary>
    public const string PosCheckoutCash = "Pos.Checkout.Cash";
    public const string PosCheckoutDebt = "Pos.Checkout.Debt";
    /// <summary>
    /// PosVoidInvoice and PosDeleteInvoice are distinct keys. By their descriptions both reverse
    /// stock and the delete also hides the invoice, so granting one does not grant the other.
    /// </summary>
    public const string PosVoidInvoice = "Pos.VoidInvoice";
    public const string PosDeleteInvoice = "Pos.DeleteInvoice";
    public const string PosDiscount = "Pos.Discount";
    public const string PosSuspend = "Pos.Suspend";
    public const string PosReturn = "Pos.Return";
    public const string PosOpenDrawer = "Pos.OpenDrawer";
    public const string PosManualTransaction = "Pos.ManualTransaction";
    /// <summary>
    /// DebtPayment carries the same string as CustomerPayDebt, so a check with either constant
    /// tests the same permission. It has no entry of its own in Groups or Descriptions, and adding
    /// it to Descriptions would repeat a key.
    /// </summary>
    public const string DebtPayment = "Customer.PayDebt";
    /// <summary>
    /// CashDrawerTransaction likewise equals PosManualTransaction, so it falls under the POS group
    /// and shares the label for manual expenses and revenues, not anything in the Cash Drawer
    /// group.
    /// </summary>
    public const string CashDrawerTransaction = "Pos.ManualTransaction";

    // Cash Drawer
    public const string CashDrawerViewHistory = "CashDrawer.ViewHistory";
    /// <summary>
    /// The Cash Drawer area has only these two keys of its own; recording manual drawer
    /// transactions is governed by the POS key above.
    /// </summary>
    public const string CashDrawerManageSettings = "CashDrawer.ManageSettings";

    // Products
    public const string ProductView = "Product.View";
    public const string ProductAdd = "Product.Add";
    public const string ProductEdit = "Product.Edit";
    public const string ProductDelete = "Product.Delete";
    public const string ProductPrintLabel = "Product.PrintLabel";
    public const string ProductBreakBulk = "Product.BreakBulk";

    // Promotions & Discounts
    public const string PromotionView = "Promotion.View";
    public const string PromotionAdd = "Promotion.Add";
    public const string PromotionEdit = "Promotion.Edit";
    public const string PromotionDelete = "Promotion.Delete";

    // Excel Import / Export
    public const string ExcelImport = "Excel.Import";
    /// <summary>
    /// The Excel keys sit in the group named DataExchange, not Excel, so look them up under that
    /// name in Groups and GroupIcons.
    /// </summary>
    public const string ExcelExport = "Excel.Export";

    // Customers
    public const string CustomerView = "Customer.View";
    public const string CustomerAdd = "Customer.Add";
    public const string CustomerEdit = "Customer.Edit";
    public const string CustomerDelete = "Customer.Delete";
    public const string CustomerPayDebt = "Customer.PayDebt";
    public const string CustomerVoidPayment = "Customer.VoidPayment";
    /// <summary>
    /// CustomerAddDebt and CustomerVoidPayment are separate from CustomerPayDebt, so the right to
    /// receive a payment does not by itself allow undoing one or adding debt by hand.
    /// </summary>
    public const string CustomerAddDebt = "Customer.AddDebt";

    // Suppliers
    public const string SupplierView = "Supplier.View";
    public const string SupplierAdd = "Supplier.Add";
    public const string SupplierEdit = "Supplier.Edit";
    public const string SupplierDelete = "Supplier.Delete";
    public const string SupplierPayDebt = "Supplier.PayDebt";
    public const string SupplierVoidPayment = "Supplier.VoidPayment";
    public const string SupplierAddDebt = "Supplier.AddDebt";

    // Stocks
    public const string StockView = "Stock.View";
    public const string StockAdjustment = "Stock.Adjustment";
    public const string StockHistory = "Stock.History";

    // Purchase Orders
    public const string PurchaseOrderView = "PurchaseOrder.View";
    public const string PurchaseOrderCreate = "PurchaseOrder.Create";
    public const string PurchaseOrderEdit = "PurchaseOrder.Edit";
    public const string PurchaseOrderDelete = "PurchaseOrder.Delete";
    public const string PurchaseOrderVoid = "PurchaseOrder.Void";

    // Reports
    public const string DashboardView = "Dashboard.View";
    /// <summary>
    /// DashboardView, declared just above, belongs to the Reports group in Groups, so it is listed
    /// beside the report keys rather than as an area of its own.
    /// </summary>
    public const string ReportsSales = "Reports.Sales";
    public const string ReportsProfits = "Reports.Profits";
    public const string ReportsInventory = "Reports.Inventory";
    public const string ReportsZakat = "Reports.Zakat";
    public const string ReportsPrintA4 = "Reports.PrintA4";

    // Expenses / Additional Costs
    public const string ExpensesView = "Expenses.View";
    public const string ExpensesManage = "Expenses.Manage";

    // Product Categories
    public const string CategoryView = "Category.View";
    public const string CategoryAdd = "Category.Add";
    public const string CategoryEdit = "Category.Edit";
    public const string CategoryDelete = "Category.Delete";

    // Settings & Administration
    public const string UsersView = "Users.View";
    public const string UsersManage = "Users.Manage";
    public const string SettingsManage = "Settings.Manage";
    public const string AuditLogView = "AuditLog.View";
    public const string DatabaseBackup = "Database.Backup";
    public const string DatabaseRestore = "Database.Restore";
    public const string SettingsShortcuts = "Settings.Shortcuts";
    /// <summary>
    /// LicensingActivate is listed in the Settings group, so licence management appears among the
    /// administration keys.
    /// </summary>
    public const string LicensingActivate = "Licensing.Activate";

    /// <summary>
    /// Maps each area name to its keys. The thirteen arrays hold seventy distinct strings, and each
    /// constant's value appears in exactly one of them, the two aliases through the keys they copy.
    /// The default string comparer is ordinal and case-sensitive, so looking up "pos" finds nothing
    /// while "POS" does.
    /// </summary>
    public static readonly Dictionary<string, string[]> Groups = new()
    {
        { "POS", new[] { PosAccess, PosAddItem, PosRemoveItem, PosChangePrice, PosClearCart, PosCheckoutCash, PosCheckoutDebt, PosVoidInvoice, PosDeleteInvoice, PosDiscount, PosSuspend, PosReturn, PosOpenDrawer, PosManualTransaction } },
        { "CashDrawer", new[] { CashDrawerViewHistory, CashDrawerManageSettings } },
        { "Products", new[] { ProductView, ProductAdd, ProductEdit, ProductDelete, ProductPrintLabel, ProductBreakBulk } },
        { "Promotions", new[] { PromotionView, PromotionAdd, PromotionEdit, PromotionDelete } },
        { "Customers", new[] { CustomerView, CustomerAdd, CustomerEdit, CustomerDelete, CustomerPayDebt, CustomerVoidPayment, CustomerAddDebt } },
        { "Suppliers", new[] { SupplierView, SupplierAdd, SupplierEdit, SupplierDelete, SupplierPayDebt, SupplierVoidPayment, SupplierAddDebt } },
        { "Stock", new[] { StockView, StockAdjustment, StockHistory } },
        { "PurchaseOrders", new[] { PurchaseOrderView, PurchaseOrderCreate, PurchaseOrderEdit, PurchaseOrderDelete, PurchaseOrderVoid } },
        { "Reports", new[] { DashboardView, ReportsSales, ReportsProfits, ReportsInventory, ReportsZakat, ReportsPrintA4 } },
        { "Settings", new[] { UsersView, UsersManage, SettingsManage, AuditLogView, DatabaseBackup, DatabaseRestore, SettingsShortcuts, LicensingActivate } },
        { "DataExchange", new[] { ExcelImport, ExcelExport } },
        { "Expenses", new[] { ExpensesView, ExpensesManage } },
        { "Categories", new[] { CategoryView, CategoryAdd, CategoryEdit, CategoryDelete } }
    };

    /// <summary>
    /// Gives each area name in Groups an icon name. The two key sets match, so reading this table
    /// with the indexer while iterating Groups finds every entry; a group added to Groups alone
    /// would make that read throw KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<string, string> GroupIcons = new()
    {
        { "POS", "CartOutline" },
        { "CashDrawer", "CashRegister" },
        { "Products", "PackageVariant" },
        { "Promotions", "TagMultiple" },
        { "Customers", "AccountGroup" },
        { "Suppliers", "TruckDelivery" },
        { "Stock", "WarehouseOutline" },
        { "PurchaseOrders", "ClipboardTextOutline" },
        { "Reports", "ChartBar" },
        { "Settings", "CogOutline" },
        { "DataExchange", "FileExcelOutline" },
        { "Expenses", "CashMinus" },
        { "Categories", "Sitemap" }
    };

    /// <summary>
    /// Keyed by the permission string, not the constant name, so DebtPayment and
    /// CashDrawerTransaction resolve to the CustomerPayDebt and PosManualTransaction labels. A
    /// collection initializer calls Add, which throws on a repeated key, and because this runs
    /// during static initialization the failure surfaces as a TypeInitializationException when the
    /// class's static fields are first reached. Every key in Groups has an entry here, seventy in
    /// all.
    /// </summary>
    public static readonly Dictionary<string, string> Descriptions = new()
    {
        // POS
        { PosAccess, "Access POS interface" },
        { PosAddItem, "Add product to cart" },
        { PosRemoveItem, "Remove product from cart" },
        { PosChangePrice, "Manually modify price" },
        { PosClearCart, "Cancel invoice (Clear all)" },
        { PosCheckoutCash, "Complete cash sale" },
        { PosCheckoutDebt, "Complete credit sale" },
        { PosVoidInvoice, "Void sales invoice (Reverse stock)" },
        { PosDeleteInvoice, "Soft delete invoice (Hide + Reverse stock)" },
        { PosDiscount, "Apply discount to invoice" },
        { PosSuspend, "Suspend and resume invoices" },
        { PosReturn, "Return products" },
        { PosOpenDrawer, "Open drawer manually" },
        { PosManualTransaction, "Record manual expenses / revenues" },

        // Cash Drawer
        { CashDrawerViewHistory, "View full cash drawer history" },
        { CashDrawerManageSettings, "Manage cash drawer settings" },

        // Products
        { ProductView, "View product list" },
        { ProductAdd, "Add new product" },
        { ProductEdit, "Edit product details" },
        { ProductDelete, "Delete product" },
        { ProductPrintLabel, "Print barcode labels" },
        { ProductBreakBulk, "Split product unit (Open box)" },

        // Promotions
        { PromotionView, "View promotions & discounts" },
        { PromotionAdd, "Add new promotion" },
        { PromotionEdit, "Edit promotion" },
        { PromotionDelete, "Delete (cancel) promotion" },

        // Customers
        { CustomerView, "View customer list" },
        { CustomerAdd, "Add new customer" },
        { CustomerEdit, "Edit customer details" },
        { CustomerDelete, "Delete customer" },
        { CustomerPayDebt, "Receive payments (Pay debts)" },
        { CustomerVoidPayment, "Cancel/correct customer payment" },
        { CustomerAddDebt, "Add manual debt to a customer" },

        // Suppliers
        { SupplierView, "View supplier list" },
        { SupplierAdd, "Add new supplier" },
        { SupplierEdit, "Edit supplier details" },
        { SupplierDelete, "Delete supplier" },
        { SupplierPayDebt, "Pay suppliers debts" },
        { SupplierVoidPayment, "Cancel/correct supplier payment" },
        { SupplierAddDebt, "Add manual debt to a supplier" },

        // Stocks
        { StockView, "View stock quantities" },
        { StockAdjustment, "Stock adjustment (In/Out/Damage)" },
        { StockHistory, "View product movement history" },

        // Purchase Orders
        { PurchaseOrderView, "View purchase orders" },
        { PurchaseOrderCreate, "Create new purchase order" },
        { PurchaseOrderEdit, "Edit or receive purchase order" },
        { PurchaseOrderDelete, "Delete order (Unreceived)" },
        { PurchaseOrderVoid, "Cancel received order (Reverse stock)" },

        // Reports
        { DashboardView, "View main dashboard" },
        { ReportsSales, "View sales reports" },
        { ReportsProfits, "View profit reports" },
        { ReportsInventory, "View inventory reports" },
        { ReportsZakat, "Calculate Zakat on trade assets" },
        { ReportsPrintA4, "Print & export A4 and PDF reports" },

        // Settings
        { UsersView, "View users list" },
        { UsersManage, "Add/edit users & permissions" },
        { SettingsManage, "General system settings" },
        { AuditLogView, "View system log" },
        { DatabaseBackup, "Perform manual backup" },
        { DatabaseRestore, "Restore database from file" },
        { SettingsShortcuts, "Manage & customize keyboard shortcuts" },
        { LicensingActivate, "Manage system activation & license" },

        // Excel Import/Export
        { ExcelImport, "Import products from Excel file" },
        { ExcelExport, "Export stock lists to Excel" },

        // Expenses
        { ExpensesView, "View additional expenses list and reports" },
        { ExpensesManage, "Add or delete operational expenses and categories" },

        // Categories
        { CategoryView, "View product categories" },
        { CategoryAdd, "Add new category" },
        { CategoryEdit, "Edit category details" },
        { CategoryDelete, "Delete category" }
    };
}
