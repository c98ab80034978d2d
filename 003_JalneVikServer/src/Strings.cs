namespace JalneVik.Server;

/// <summary>
/// The text keys the server answers refusals with. Each key is handed to the
/// <see cref="JalneVik.Core.Interfaces.IStringLocalizer"/>, which gives the text in the device's language.
/// </summary>
internal static class Strings
{
    public const string Network_TooManyWrongKeys = nameof(Network_TooManyWrongKeys);
    public const string Network_SignInAgain = nameof(Network_SignInAgain);
    public const string Permission_Denied = nameof(Permission_Denied);
    public const string Network_UpdateThisPc = nameof(Network_UpdateThisPc);
}
