namespace JalneVik.Application.Validators;

/// <summary>
/// Text keys of the validators' messages; each key is its own name, for the localizer to look up.
/// </summary>
internal static class Resources
{
    public const string Supplier_Email_Invalid = nameof(Supplier_Email_Invalid);
    public const string Supplier_InitialBalance_Negative = nameof(Supplier_InitialBalance_Negative);
    public const string Supplier_Name_Empty = nameof(Supplier_Name_Empty);
    public const string Supplier_Name_TooLong = nameof(Supplier_Name_TooLong);
    public const string Supplier_Phone_Empty = nameof(Supplier_Phone_Empty);
    public const string Supplier_Phone_Invalid = nameof(Supplier_Phone_Invalid);
    public const string User_FullName_Empty = nameof(User_FullName_Empty);
    public const string User_FullName_TooLong = nameof(User_FullName_TooLong);
    public const string User_JobTitle_Empty = nameof(User_JobTitle_Empty);
    public const string User_Password_TooShort = nameof(User_Password_TooShort);
    public const string User_Phone_Invalid = nameof(User_Phone_Invalid);
}

/// <summary>
/// Patterns the validators share.
/// </summary>
internal static class Message
{
    // The phone pattern of CustomerValidator: optional +, then 7 to 20 digits, spaces, dashes or
    // brackets.
    public const string PhoneRegex = @"^[+]?[\d\s\-()]{7,20}$";
}
