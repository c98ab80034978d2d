using System.ComponentModel.DataAnnotations;

namespace JalneVik.Core.Enums
{
    /// <summary>
    /// Codes are grouped by hundreds: 1xx security, 2xx data, 3xx business, 4xx cash drawer and 5xx
    /// system. Add new actions inside the matching range. No member is 0, so
    /// default(AuditActionType) is not a defined action.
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
        /// The member name and the shown name differ: SoftDelete is displayed as Archive.
        /// </summary>
        [Display(Name = "Archive")] SoftDelete = 204, // Soft Delete
        [Display(Name = "Restore")] Restore = 205,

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
        [Display(Name = "Close Session")] CloseSession = 402,
        [Display(Name = "Manual In")] ManualIn = 403,
        [Display(Name = "Manual Out")] ManualOut = 404,
        [Display(Name = "Expense")] Expense = 405,

        // System (Code 501-599)
        [Display(Name = "Backup")] Backup = 501,
        /// <summary>
        /// This is kept distinct from Restore = 205, the data-management action.
        /// </summary>
        [Display(Name = "Restore Database")] RestoreDatabase = 502,
        [Display(Name = "Settings Change")] SettingsChange = 503
    }
}
