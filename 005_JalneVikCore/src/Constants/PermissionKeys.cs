/*
 * Defines the string permission keys and three lookup tables over them. Groups sorts the 78
 * primary keys into 16 labelled groups for display. GroupIcons gives each of those labels an icon,
 * and Descriptions gives each key its display text. Groups and GroupIcons use identical label
 * strings, so a label read from one indexes the other. Descriptions is keyed by the key values
 * themselves.
 */
namespace JalneVik.Core.Constants;

public static class PermissionKeys
{
    // POS
    public const string PosAccess = "Pos.Access";
    /// <summary>
    /// Most keys have the form Area.Action, but the two checkout keys add a third segment
    /// (Pos.Checkout.Cash), so keys are not uniformly two-part.
    /// </summary>
    public const string PosAddItem = "Pos.AddItem";
    public const string PosRemoveItem = "Pos.RemoveItem";
    public const string PosChangePrice = "Pos.ChangePrice";
    public const string PosClearCart = "Pos.ClearCart";
    public const string PosCheckoutCash = "Pos.Checkout.Cash";
    public const string PosCheckoutDebt = "Pos.Checkout.Debt";
    /// <summary>
    /// PosVoidInvoice and PosDeleteInvoice are separate keys. Their descriptions distinguish
    /// cancelling (returning) a whole invoice from deleting an invoice permanently. PosReturn
    /// covers a partial return of goods.
    /// </summary>
    public const string PosVoidInvoice = "Pos.VoidInvoice";
    public const string PosDeleteInvoice = "Pos.DeleteInvoice";
    public const string PosDiscount = "Pos.Discount";
    public const string PosSuspend = "Pos.Suspend";
    public const string PosReturn = "Pos.Return";
    /// <summary>
    /// Opening the drawer and manual withdraw/deposit are grouped with the POS keys rather than
    /// with the CashDrawer keys further down.
    /// </summary>
    public const string PosOpenDrawer = "Pos.OpenDrawer";
    public const string PosManualTransaction = "Pos.ManualTransaction";

    // Products
    public const string ProductView = "Product.View";
    /// <summary>
    /// Product keys follow the View/Add/Edit/Delete pattern and add two product-specific actions.
    /// </summary>
    public const string ProductAdd = "Product.Add";
    public const string ProductEdit = "Product.Edit";
    public const string ProductDelete = "Product.Delete";
    public const string ProductPrintLabel = "Product.PrintLabel";
    /// <summary>
    /// Its description is splitting a product from a carton into counted units.
    /// </summary>
    public const string ProductBreakBulk = "Product.BreakBulk";

    // Promotions
    public const string PromotionView = "Promotion.View";
    /// <summary>
    /// The same View/Add/Edit/Delete quartet is used again for categories.
    /// </summary>
    public const string PromotionAdd = "Promotion.Add";
    public const string PromotionEdit = "Promotion.Edit";
    public const string PromotionDelete = "Promotion.Delete";

    // Customers
    public const string CustomerView = "Customer.View";
    public const string CustomerAdd = "Customer.Add";
    public const string CustomerEdit = "Customer.Edit";
    public const string CustomerDelete = "Customer.Delete";
    /// <summary>
    /// Customer and supplier keys mirror each other: beyond View/Add/Edit/Delete, each has PayDebt,
    /// VoidPayment (removing an earlier payment) and AddDebt (a manually entered debt).
    /// </summary>
    public const string CustomerPayDebt = "Customer.PayDebt";
    public const string CustomerVoidPayment = "Customer.VoidPayment";
    public const string CustomerAddDebt = "Customer.AddDebt";

    // Suppliers
    public const string SupplierView = "Supplier.View";
    public const string SupplierAdd = "Supplier.Add";
    public const string SupplierEdit = "Supplier.Edit";
    public const string SupplierDelete = "Supplier.Delete";
    public const string SupplierPayDebt = "Supplier.PayDebt";
    public const string SupplierVoidPayment = "Supplier.VoidPayment";
    public const string SupplierAddDebt = "Supplier.AddDebt";

    // Inventory
    public const string StockView = "Stock.View";
    /// <summary>
    /// These three keys form a group of their own in Groups.
    /// </summary>
    public const string StockAdjustment = "Stock.Adjustment";
    public const string StockHistory = "Stock.History";

    // Purchases
    public const string PurchaseOrderView = "PurchaseOrder.View";
    /// <summary>
    /// Purchase orders have both Delete and Void. Their descriptions separate deleting an order
    /// from cancelling it.
    /// </summary>
    public const string PurchaseOrderCreate = "PurchaseOrder.Create";
    public const string PurchaseOrderEdit = "PurchaseOrder.Edit";
    public const string PurchaseOrderDelete = "PurchaseOrder.Delete";
    public const string PurchaseOrderVoid = "PurchaseOrder.Void";

    // Reports
    public const string DashboardView = "Dashboard.View";
    /// <summary>
    /// DashboardView belongs to the reports group in Groups, together with the five Reports.* keys.
    /// </summary>
    public const string ReportsSales = "Reports.Sales";
    public const string ReportsProfits = "Reports.Profits";
    public const string ReportsInventory = "Reports.Inventory";
    public const string ReportsZakat = "Reports.Zakat";
    public const string ReportsPrintA4 = "Reports.PrintA4";

    // Users
    public const string UsersView = "Users.View";
    /// <summary>
    /// UsersManage's description covers managing both users and their permissions.
    /// </summary>
    public const string UsersManage = "Users.Manage";

    // Settings
    public const string SettingsManage = "Settings.Manage";
    /// <summary>
    /// In Groups, these keys share a single group with the user, licensing and network keys,
    /// despite their separate section comments here.
    /// </summary>
    public const string AuditLogView = "AuditLog.View";
    public const string DatabaseBackup = "Database.Backup";
    public const string DatabaseRestore = "Database.Restore";
    public const string SettingsShortcuts = "Settings.Shortcuts";

    // Licensing
    public const string LicensingActivate = "Licensing.Activate";

    // Network
    public const string NetworkManage = "Network.Manage";

    // Cash drawer
    public const string CashDrawerAccess = "CashDrawer.Access";
    /// <summary>
    /// These keys grant drawer access, drawer history and drawer settings. Opening the drawer
    /// itself is PosOpenDrawer.
    /// </summary>
    public const string CashDrawerViewHistory = "CashDrawer.ViewHistory";
    public const string CashDrawerManageSettings = "CashDrawer.ManageSettings";

    // Excel
    public const string ExcelImport = "Excel.Import";
    /// <summary>
    /// Their descriptions limit import and export to products.
    /// </summary>
    public const string ExcelExport = "Excel.Export";

    // Expenses
    public const string ExpensesView = "Expenses.View";
    public const string ExpensesManage = "Expenses.Manage";

    // Categories
    public const string CategoryView = "Category.View";
    public const string CategoryAdd = "Category.Add";
    public const string CategoryEdit = "Category.Edit";
    public const string CategoryDelete = "Category.Delete";

    // Clothing catalog management.
    public const string ClothingCatalogView = "ClothingCatalog.View";
    /// <summary>
    /// View shows the catalog structure, subcategories and sizes. Manage creates and deletes main
    /// categories, subcategories and sizes.
    /// </summary>
    public const string ClothingCatalogManage = "ClothingCatalog.Manage";

    // Services taxonomy management + service orders/jobs flow.
    public const string ServicesCatalogView = "ServicesCatalog.View";
    /// <summary>
    /// The services catalog and service orders are two separate groups in Groups, each with a View
    /// and a Manage key.
    /// </summary>
    public const string ServicesCatalogManage = "ServicesCatalog.Manage";
    public const string ServiceOrderView = "ServiceOrder.View";
    public const string ServiceOrderManage = "ServiceOrder.Manage";

    // Legacy aliases
    public const string DebtPayment = CustomerPayDebt;
    /// <summary>
    /// Each alias has the same string value as its primary key, so a check or stored permission
    /// using either name matches the same key. Groups lists only the primary names, so the aliases
    /// add no duplicate entries.
    /// </summary>
    public const string CashDrawerTransaction = PosManualTransaction;

    /// <summary>
    /// Each of the 78 primary keys appears in exactly one group array. The indexer-style
    /// initializer means a repeated label would silently replace the earlier entry instead of
    /// throwing.
    /// </summary>
    public static readonly Dictionary<string, string[]> Groups = new()
    {
        ["تعليمات نقطة البيع"] = [PosAccess, PosAddItem, PosRemoveItem, PosChangePrice, PosClearCart, PosCheckoutCash, PosCheckoutDebt, PosVoidInvoice, PosDeleteInvoice, PosDiscount, PosSuspend, PosReturn, PosOpenDrawer, PosManualTransaction],
        ["درج النقود"] = [CashDrawerAccess, CashDrawerViewHistory, CashDrawerManageSettings],
        ["تعليمات المنتجات"] = [ProductView, ProductAdd, ProductEdit, ProductDelete, ProductPrintLabel, ProductBreakBulk],
        ["تعليمات العروض"] = [PromotionView, PromotionAdd, PromotionEdit, PromotionDelete],
        ["تعليمات العملاء"] = [CustomerView, CustomerAdd, CustomerEdit, CustomerDelete, CustomerPayDebt, CustomerVoidPayment, CustomerAddDebt],
        ["تعليمات الموردين"] = [SupplierView, SupplierAdd, SupplierEdit, SupplierDelete, SupplierPayDebt, SupplierVoidPayment, SupplierAddDebt],
        ["المخزون"] = [StockView, StockAdjustment, StockHistory],
        ["طلبات الشراء"] = [PurchaseOrderView, PurchaseOrderCreate, PurchaseOrderEdit, PurchaseOrderDelete, PurchaseOrderVoid],
        ["التقارير"] = [DashboardView, ReportsSales, ReportsProfits, ReportsInventory, ReportsZakat, ReportsPrintA4],
        ["الإعدادات والتسجيل"] = [UsersView, UsersManage, SettingsManage, AuditLogView, DatabaseBackup, DatabaseRestore, SettingsShortcuts, LicensingActivate, NetworkManage],
        ["إكسل"] = [ExcelImport, ExcelExport],
        ["المصاريف"] = [ExpensesView, ExpensesManage],
        ["تعليمات الفئات"] = [CategoryView, CategoryAdd, CategoryEdit, CategoryDelete],
        ["كتالوج الملابس"] = [ClothingCatalogView, ClothingCatalogManage],
        ["ادارة الخدمات"] = [ServicesCatalogView, ServicesCatalogManage],
        ["أوامر الخدمات"] = [ServiceOrderView, ServiceOrderManage],
    };

    /// <summary>
    /// Has exactly one entry for each Groups label, looked up by the same label string.
    /// </summary>
    public static readonly Dictionary<string, string> GroupIcons = new()
    {
        ["تعليمات نقطة البيع"] = "🛒",
        ["درج النقود"] = "💵",
        ["تعليمات المنتجات"] = "📦",
        ["تعليمات العروض"] = "🎁",
        ["تعليمات العملاء"] = "👥",
        ["تعليمات الموردين"] = "🏭",
        ["المخزون"] = "📋",
        ["طلبات الشراء"] = "🚚",
        ["التقارير"] = "📊",
        ["الإعدادات والتسجيل"] = "⚙️",
        ["إكسل"] = "📗",
        ["المصاريف"] = "💸",
        ["تعليمات الفئات"] = "🏷️",
        ["كتالوج الملابس"] = "👕",
        ["ادارة الخدمات"] = "Ws",
        ["أوامر الخدمات"] = "🧾",
    };

    /// <summary>
    /// Keyed by the constant values, so DebtPayment and CashDrawerTransaction resolve to their
    /// primary key's text. Every key listed in Groups has an entry here.
    /// </summary>
    public static readonly Dictionary<string, string> Descriptions = new()
    {
        // Pos
        [PosAccess] = "دخول صفحة نقطة البيع",
        [PosAddItem] = "إضافة منتج للسلة",
        [PosRemoveItem] = "حذف منتج من السلة",
        [PosChangePrice] = "تغيير سعر منتج في الفاتورة",
        [PosClearCart] = "مسح السلة بالكامل",
        [PosCheckoutCash] = "إتمام دفع نقداً",
        [PosCheckoutDebt] = "إتمام بيع بالدين",
        [PosVoidInvoice] = "إلغاء (إرجاع) فاتورة كاملة",
        [PosDeleteInvoice] = "حذف فاتورة نهائياً",
        [PosDiscount] = "إضافة خصم على الفاتورة",
        [PosSuspend] = "تعليق واسترجاع فاتورة",
        [PosReturn] = "إرجاع بضاعة جزئياً",
        [PosOpenDrawer] = "فتح درج النقود",
        [PosManualTransaction] = "سحب / إيداع في الدرج",
        
        // Product
        [ProductView] = "عرض قائمة المنتجات",
        [ProductAdd] = "إضافة منتج جديد",
        [ProductEdit] = "تعديل منتج",
        [ProductDelete] = "حذف منتج",
        [ProductPrintLabel] = "طباعة ملصقات منتج",
        [ProductBreakBulk] = "فرط المنتج (كرتونة إلى عدد)",

        // Promotion
        [PromotionView] = "عرض العروض",
        [PromotionAdd] = "إضافة عرض جديد",
        [PromotionEdit] = "تعديل عرض",
        [PromotionDelete] = "حذف عرض",

        // Customer
        [CustomerView] = "عرض العملاء",
        [CustomerAdd] = "إضافة عميل",
        [CustomerEdit] = "تعديل عميل",
        [CustomerDelete] = "حذف عميل",
        [CustomerPayDebt] = "تسديد دين عميل",
        [CustomerVoidPayment] = "حذف سداد سابق",
        [CustomerAddDebt] = "إضافة دين يدوي",

        // Supplier
        [SupplierView] = "عرض الموردين",
        [SupplierAdd] = "إضافة مورد",
        [SupplierEdit] = "تعديل مورد",
        [SupplierDelete] = "حذف مورد",
        [SupplierPayDebt] = "تسديد دين مورد",
        [SupplierVoidPayment] = "حذف سداد مورد",
        [SupplierAddDebt] = "إضافة دين يدوي للمورد",

        // Stock
        [StockView] = "عرض المخزون",
        [StockAdjustment] = "تعديل المخزون يدوياً",
        [StockHistory] = "عرض تاريخ المخزون",

        // PO
        [PurchaseOrderView] = "عرض الطلبيات",
        [PurchaseOrderCreate] = "إنشاء طلبية جديدة",
        [PurchaseOrderEdit] = "تعديل طلبية موجودة",
        [PurchaseOrderDelete] = "حذف طلبية",
        [PurchaseOrderVoid] = "إلغاء طلبية",

        // Reports
        [DashboardView] = "عرض لوحة التحكم",
        [ReportsSales] = "تقرير المبيعات",
        [ReportsProfits] = "تقرير الأرباح",
        [ReportsInventory] = "تقرير الجرد",
        [ReportsZakat] = "تقرير الزكاة",
        [ReportsPrintA4] = "طباعة تقرير A4",

        // Users
        [UsersView] = "عرض المستخدمين",
        [UsersManage] = "إدارة مستخدمين وصلاحيات",

        // Settings
        [SettingsManage] = "إعدادات المتجر والطابعة",
        [AuditLogView] = "عرض سجل العمليات",
        [DatabaseBackup] = "النسخ الاحتياطي",
        [DatabaseRestore] = "استعادة النسخة",
        [SettingsShortcuts] = "إدارة الاختصارات",
        [LicensingActivate] = "تفعيل الترخيص",

        // Network
        [NetworkManage] = "إدارة الخادم للعملاء",

        // Drawer
        [CashDrawerAccess] = "الوصول لدرج النقود",
        [CashDrawerViewHistory] = "عرض سجل الدرج",
        [CashDrawerManageSettings] = "إعدادات الدرج",

        // Excel
        [ExcelImport] = "استيراد منتجات إكسل",
        [ExcelExport] = "تصدير منتجات إكسل",

        // Expenses
        [ExpensesView] = "عرض المصاريف",
        [ExpensesManage] = "إدارة المصاريف (إضافة/حذف)",

        // Category
        [CategoryView] = "عرض تصنيفات المنتجات",
        [CategoryAdd] = "إضافة تصنيف",
        [CategoryEdit] = "تعديل تصنيف",
        [CategoryDelete] = "حذف تصنيف",
        [ClothingCatalogView] = "عرض هيكل الكتالوج، الفئات الفرعية والمقاسات",
        [ClothingCatalogManage] = "إنشاء وحذف الفئات الرئيسية، الفرعية والمقاسات",
        [ServicesCatalogView] = "عرض فئات الخدمات日 الأساسية والفرعية",
        [ServicesCatalogManage] = "إنشاء وحذف هيكل الخدمات والفئات الرئيسية والفرعية",
        [ServiceOrderView] = "عرض أوامر الخدمات والجاري تنفيذها日 شاشة الوظائف",
        [ServiceOrderManage] = "إنشاء وتحرير حالات الأوامر788 70ء 🔌"
    };
}
