/*
 * Lists each audit action as an explicit number, grouped by hundreds: 101–199 security, 201–299
 * data changes, 301–399 business operations, 401–499 cash drawer, 501–599 system, and from 601 on
 * the action names the services log. Only the members below 600 carry a Display name. The last few
 * members are aliases that reuse an earlier member's number, so they compare equal to it.
 */
using System.ComponentModel.DataAnnotations;

namespace JalneVik.Core.Enums
{
    /// <summary>
    /// Each number is the member's identity. Renumbering a member, or reusing a number, changes
    /// which name an existing value reads as.
    /// </summary>
    public enum AuditActionType
    {
        // Security & Auth (Code 101-199)
        [Display(Name = "Login")] Login = 101,
        [Display(Name = "Logout")] Logout = 102,
        [Display(Name = "Login Failed")] LoginFailed = 103,
        [Display(Name = "Change Password")] ChangePassword = 104,
        [Display(Name = "Update Permissions")] UpdatePermissions = 105,

        // Data Management (Code 201-299)
        [Display(Name = "Create")] Create = 201,
        [Display(Name = "Update")] Update = 202,
        [Display(Name = "Delete")] Delete = 203, // Hard Delete
        /// <summary>
        /// Its Display name is Archive, not Soft Delete.
        /// </summary>
        [Display(Name = "Archive")] SoftDelete = 204, // Soft Delete
        [Display(Name = "Restore")] Restore = 205,
        [Display(Name = "Export")] Export = 206,

        // Business Operations (Code 301-399)
        [Display(Name = "Void")] Void = 301, // إلغاء فاتورة
        [Display(Name = "Suspend")] Suspend = 302,
        [Display(Name = "Unsuspend")] Unsuspend = 303,
        [Display(Name = "Approve")] Approve = 304,
        [Display(Name = "Receive")] Receive = 305,
        [Display(Name = "Adjustment")] Adjustment = 306,
        [Display(Name = "Write Off")] WriteOff = 307,
        [Display(Name = "Return")] Return = 308,
        [Display(Name = "Loyalty Reward")] LoyaltyReward = 309,

        // Cash Drawer (Code 401-499)
        [Display(Name = "Open Session")] OpenSession = 401,
        /// <summary>
        /// CloseSession (402) and CashDrawerSessionClosed (704) are distinct values, as are
        /// OpenSession (401) and CashDrawerSessionOpened (705).
        /// </summary>
        [Display(Name = "Close Session")] CloseSession = 402,
        [Display(Name = "Manual In")] ManualIn = 403,
        [Display(Name = "Manual Out")] ManualOut = 404,
        [Display(Name = "Expense")] Expense = 405,

        // System (Code 501-599)
        [Display(Name = "Backup")] Backup = 501,
        /// <summary>
        /// RestoreDatabase (502) is a different value from the data-management Restore at 205.
        /// </summary>
        [Display(Name = "Restore Database")] RestoreDatabase = 502,
        [Display(Name = "Settings Change")] SettingsChange = 503,

        // Named actions the services log (601 on)
        AdminPasswordSet = 601,
        ApiKeyCreated = 602,
        ApiKeyDeleted = 603,
        ApiKeyRenamed = 604,
        ApiKeyRevoked = 605,
        ApiKeyRotated = 606,
        AssetBulkCreated = 607,
        AssetBulkDeleted = 608,
        AssetBulkMasked = 609,
        AssetBulkUpdated = 610,
        AssetCreated = 611,
        AssetDeleted = 612,
        AssetTypeDisabled = 613,
        AssetUpdated = 614,
        AuditLogArchived = 615,
        AuditLogExportedJson = 616,
        AuditLogPruned = 617,
        AutoBackupCreated = 618,
        BrandingUpdated = 619,
        CashDrawerAdjustment = 620,
        CashDrawerClosed = 621,
        CashDrawerDailySale = 622,
        CashDrawerIn = 623,
        CashDrawerOut = 624,
        CashDrawerWithdraw = 625,
        CatalogItemDeleted = 626,
        CatalogTypeAdded = 627,
        CatalogTypeUpdated = 628,
        CategoryCreated = 629,
        CategoryDeleted = 630,
        CategoryUpdated = 631,
        CreatedInvoice = 632,
        CustomerCreate = 633,
        CustomerDelete = 634,
        CustomerEdit = 635,
        CustomerPaymentRecord = 636,
        CustomerPaymentVoid = 637,
        DebtPaymentReceived = 638,
        DebtPaymentReversed = 639,
        DeleteInvoice = 640,
        DrawerOpened = 641,
        EditOrder = 642,
        ExpenseAdded = 643,
        ExpenseCategoryAdded = 644,
        /// <summary>
        /// ExpenseCategoryAdded and ExpenseCategoryCreated are separate numbers for near-identical
        /// events. The same holds for ExpenseAdded, ExpenseCreated and ExpenseRecorded, so a query
        /// over expense events must list each of them.
        /// </summary>
        ExpenseCategoryCreated = 645,
        ExpenseCategoryDeleted = 646,
        ExpenseCategoryUpdated = 647,
        ExpenseCreated = 648,
        ExpenseDeleted = 649,
        ExpenseUpdated = 650,
        FloorCreated = 651,
        FloorDeleted = 652,
        FloorUpdated = 653,
        InventoryAdjusted = 654,
        InventoryDeducted = 655,
        InventoryReceived = 656,
        InvoiceReturnUndone = 657,
        InvoiceVoided = 658,
        ItemNoteCreated = 659,
        ItemNoteDeleted = 660,
        ItemNoteUpdated = 661,
        ItemReturned = 662,
        LogoUpdated = 663,
        ManualDebtAdded = 664,
        ManualDebtAdjusted = 665,
        ManualDebtVoided = 666,
        NewSale = 667,
        PermissionsChanged = 668,
        PriceOverride = 669,
        ProductCreated = 670,
        ProductUpdated = 671,
        PurchaseOrderCancelled = 672,
        PurchaseOrderCreated = 673,
        PurchaseOrderReceived = 674,
        RedirectionUpdated = 675,
        SaleCreated = 676,
        ServiceAdded = 677,
        ServiceOrderStatusCreated = 678,
        ServiceOrderStatusUpdated = 679,
        ServiceTypeDeleted = 680,
        ServiceUpdated = 681,
        /// <summary>
        /// SettingChanged, SettingsChanged and SettingsUpdated are three distinct values, and none
        /// of them equals SettingsChange (503).
        /// </summary>
        SettingChanged = 682,
        SettingsChanged = 683,
        SettingsUpdated = 684,
        StationCreated = 685,
        StationDeleted = 686,
        StationUpdated = 687,
        /// <summary>
        /// StockAdjusted, StockAdjustment and InventoryAdjusted are likewise three separate
        /// numbers.
        /// </summary>
        StockAdjusted = 688,
        StockAdjustment = 689,
        StockUpdated = 690,
        SupplierPayment = 691,
        SupplierPaymentVoided = 692,
        TemplateUpdated = 693,
        UpdatedInvoice = 694,
        UserCreated = 695,
        UserDeactivated = 696,
        UserDeleted = 697,
        UserReactivated = 698,
        UserUpdated = 699,
        VariantsUpdated = 700,
        WorkerCreated = 701,
        WorkerDeleted = 702,
        WorkerUpdated = 703,
        /// <summary>
        /// These four follow the alphabetical run out of name order. Because every number is
        /// explicit, a new member needs the next unused value, which is now 718.
        /// </summary>
        CashDrawerSessionClosed = 704,
        CashDrawerSessionOpened = 705,
        ExpenseRecorded = 706,
        ReturnCreated = 707,

        // Actions the audit log's filter offers that no member above means (AuditLogViewModel)
        StockTransfer = 708,
        Activate = 709,
        Deactivate = 710,
        Prints = 711,
        Emails = 712,
        Assign = 713,
        Unassign = 714,
        RateSet = 715,
        RateChange = 716,

        // Actions the audit details name (AuditLogDetailsViewModel): the payments and counts the
        // services log under the names above, and an invoice edit, which nothing logs yet
        PaymentReceived = DebtPaymentReceived,
        SupplierPaymentMade = SupplierPayment,
        InventoryCount = InventoryAdjusted,
        /// <summary>
        /// InvoiceEdit has its own number, 717, the next one after RateChange, rather than aliasing
        /// an existing member.
        /// </summary>
        InvoiceEdit = 717
    }
}
