/*
 * Declares text keys for the purchase order expense dialog, each value equal to its member name,
 * in JalneVik.Resources rather than JalneVik.Desktop.Resources. Core_ and Dict_ both name the same
 * five expense types and three payment statuses. Po_ repeats those under ExpenseType_ and
 * Payment_Status_ and adds three expense methods.
 */
namespace JalneVik.Resources;

/// <summary>
/// Text keys of the purchase order expense dialog: the expense types and payment methods, with the
/// other spellings stored expenses may carry (the program shows the key until translations ship).
/// </summary>
public static partial class Strings
{
    /// <summary>
    /// Because each value equals its member name, nameof(Core_ExpenseCustoms) yields the same
    /// string as the constant.
    /// </summary>
    public const string Core_ExpenseCustoms = "Core_ExpenseCustoms";
    public const string Core_ExpenseDefaultType = "Core_ExpenseDefaultType";
    public const string Core_ExpenseOther = "Core_ExpenseOther";
    public const string Core_ExpenseTransport = "Core_ExpenseTransport";
    public const string Core_ExpenseUnloading = "Core_ExpenseUnloading";
    public const string Core_PaymentStatusCancelled = "Core_PaymentStatusCancelled";
    public const string Core_PaymentStatusPaid = "Core_PaymentStatusPaid";
    public const string Core_PaymentStatusPending = "Core_PaymentStatusPending";
    public const string Dict_ExpenseCustoms = "Dict_ExpenseCustoms";
    public const string Dict_ExpenseDefaultType = "Dict_ExpenseDefaultType";
    public const string Dict_ExpenseOther = "Dict_ExpenseOther";
    /// <summary>
    /// The two Old keys are the only ones here without a Core_ or Po_ counterpart.
    /// </summary>
    public const string Dict_ExpenseOtherOld = "Dict_ExpenseOtherOld";
    public const string Dict_ExpenseTransport = "Dict_ExpenseTransport";
    public const string Dict_ExpenseUnloading = "Dict_ExpenseUnloading";
    public const string Dict_PaymentStatusCancelled = "Dict_PaymentStatusCancelled";
    public const string Dict_PaymentStatusCancelledOld = "Dict_PaymentStatusCancelledOld";
    public const string Dict_PaymentStatusPaid = "Dict_PaymentStatusPaid";
    public const string Dict_PaymentStatusPending = "Dict_PaymentStatusPending";
    /// <summary>
    /// The Po_ExpenseMethod_ keys (Cash, Failed, System) have no Core_ or Dict_ counterpart.
    /// </summary>
    public const string Po_ExpenseMethod_Cash = "Po_ExpenseMethod_Cash";
    public const string Po_ExpenseMethod_Failed = "Po_ExpenseMethod_Failed";
    public const string Po_ExpenseMethod_System = "Po_ExpenseMethod_System";
    public const string Po_ExpenseType_Customs = "Po_ExpenseType_Customs";
    public const string Po_ExpenseType_DefaultType = "Po_ExpenseType_DefaultType";
    public const string Po_ExpenseType_Other = "Po_ExpenseType_Other";
    public const string Po_ExpenseType_Transport = "Po_ExpenseType_Transport";
    public const string Po_ExpenseType_Unloading = "Po_ExpenseType_Unloading";
    /// <summary>
    /// These keys put an underscore between Payment and Status, unlike Core_PaymentStatus and
    /// Dict_PaymentStatus.
    /// </summary>
    public const string Po_Payment_Status_Cancelled = "Po_Payment_Status_Cancelled";
    public const string Po_Payment_Status_Paid = "Po_Payment_Status_Paid";
    public const string Po_Payment_Status_Pending = "Po_Payment_Status_Pending";
}
