/*
 * Lists audit action kinds, each with an explicit number inside the range its category comment
 * gives and a Display name for showing it. Because categories start a hundred apart, a new action
 * can take a free number in its own range without renumbering the rest.
 */
using System.ComponentModel.DataAnnotations;

namespace JalneVik.Core.Enums;

/// <summary>
/// Saqlanish turiga qarab bazaga yoziladigan enum (Strongly-typed Enum).
/// </summary>
public enum AuditActionType
{
    // Auth (101-199)
    [Display(Name = "Login")] Login = 101,
    [Display(Name = "Logout")] Logout = 102,
    [Display(Name = "Login Failed")] LoginFailed = 103,
    [Display(Name = "Change Password")] ChangePassword = 104,
    [Display(Name = "Update Permissions")] UpdatePermissions = 105,

    // CRUD (201-299)
    [Display(Name = "Create")] Create = 201,
    [Display(Name = "Update")] Update = 202,
    [Display(Name = "Delete")] Delete = 203,
    /// <summary>
    /// The Display name Archive differs from the member name, so text read from the attribute and
    /// ToString give different results for this value.
    /// </summary>
    [Display(Name = "Archive")] SoftDelete = 204,
    /// <summary>
    /// Restore (205) sits in the CRUD range; restoring the whole database is RestoreDatabase (502),
    /// with its own Display name.
    /// </summary>
    [Display(Name = "Restore")] Restore = 205,

    // Operatsion (301-399)
    [Display(Name = "Void")] Void = 301,
    [Display(Name = "Suspend")] Suspend = 302,
    [Display(Name = "Unsuspend")] Unsuspend = 303,
    [Display(Name = "Approve")] Approve = 304,
    [Display(Name = "Receive")] Receive = 305,
    [Display(Name = "Adjustment")] Adjustment = 306,
    [Display(Name = "Write Off")] WriteOff = 307,
    [Display(Name = "Return")] Return = 308,
    [Display(Name = "Loyalty Reward")] LoyaltyReward = 309,

    // Finance (401-499)
    [Display(Name = "Open Session")] OpenSession = 401,
    [Display(Name = "Close Session")] CloseSession = 402,
    [Display(Name = "Manual In")] ManualIn = 403,
    [Display(Name = "Manual Out")] ManualOut = 404,
    [Display(Name = "Expense")] Expense = 405,

    // System (501-599)
    [Display(Name = "Backup")] Backup = 501,
    [Display(Name = "Restore Database")] RestoreDatabase = 502,
    [Display(Name = "Settings Change")] SettingsChange = 503
}
