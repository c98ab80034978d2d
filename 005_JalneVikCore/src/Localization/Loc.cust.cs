namespace JalneVik.Core.Localization;

/// <summary>
/// Text keys the customer service looks up (the program shows the key until translations ship).
/// Keys formatted with arguments end in their placeholders. The filter and column names are the
/// values the customer list passes back to the service.
/// </summary>
public static partial class Loc
{
    /// <summary>The language the audit texts are written in.</summary>
    public const string CurrentLanguageCode = "en";
    /// <summary>The LIKE pattern of a search: the text anywhere in the column.</summary>
    public const string LikePattern = "%{0}%";

    public const string Status_Active = "Status_Active";
    public const string Status_Inactive = "Status_Inactive";
    public const string Debt_WithDebt = "Debt_WithDebt";
    public const string Debt_NoDebt = "Debt_NoDebt";
    public const string Column_Name = "Column_Name";
    public const string Column_Debt = "Column_Debt";
    public const string Column_Sold = "Column_Sold";
    public const string Column_Date = "Column_Date";

    public const string Acustomerwiththisnamealreadyexists = "Acustomerwiththisnamealreadyexists";
    public const string Acustomerwiththisphonenumberalreadyexists = "Acustomerwiththisphonenumberalreadyexists";
    public const string AlreadyVoided_Payment = "AlreadyVoided_Payment";
    public const string Amount_Must_Be_Greater_Than_Zero = "Amount_Must_Be_Greater_Than_Zero";
    public const string AuditEntityCustomer = "Customer";
    public const string AuditEntityPayment = "Payment";
    public const string Changecancellationofpaymentforclient = "Changecancellationofpaymentforclient {0}";
    public const string Createanewcustomer = "Createanewcustomer";
    public const string Customer = "Customer {0}";
    public const string Customernotfound = "Customernotfound";
    /// <summary>The permission CustomerService.RecordPaymentAsync asks: the one its record-payment route asks and the users screen offers.</summary>
    public const string Customerpaymentsareadminonlyrefundorchangetheprice = Constants.PermissionKeys.CustomerPayDebt;
    /// <summary>The permission CustomerService.CreateAsync asks for a customer created with a debt: the one the new-customer form offers the debt box for.</summary>
    public const string Customerswithadebtaremustbecreated = Constants.PermissionKeys.CustomerAddDebt;
    public const string Deletecustomer = "Deletecustomer";
    public const string Editcustomer = "Editcustomer {0}";
    public const string Erroruserisnotauthenticated = "Erroruserisnotauthenticated";
    public const string Invalid_Customer = "Invalid_Customer";
    public const string Invalidcustomer = "Invalidcustomer";
    public const string Migratedfromlegacycacheddebt = "Migratedfromlegacycacheddebt";
    public const string NotFound_Customer = "NotFound_Customer";
    public const string NotFound_Payment = "NotFound_Payment";
    public const string OnWord = "OnWord";
    public const string Paymentamountmustbegreaterthanzero = "Paymentamountmustbegreaterthanzero";
    public const string Paymentforcustomer = "Paymentforcustomer {0}";
    public const string Paymentnotfound = "Paymentnotfound";
    public const string ReasonLabel = "ReasonLabel";
    public const string Thecustomerhasanoutstandingbalanceeur = "Thecustomerhasanoutstandingbalanceeur {0} {1}";
    public const string Thispaymenthasalreadybeenvoided = "Thispaymenthasalreadybeenvoided";
    public const string Unknown = "Unknown";
    public const string User = "User";
    public const string VoidReasonColon = "VoidReasonColon";
    public const string VoidedDateTimeNote = "VoidedDateTimeNote";
}

/// <summary>How amounts are written into texts.</summary>
public static partial class Amt
{
    public const string Fmt = "0.00";
}

/// <summary>How dates are written into texts.</summary>
public static partial class Fmt
{
    public const string DateTime = "yyyy-MM-dd HH:mm";
}
