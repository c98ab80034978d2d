namespace JalneVik.Desktop.Services;

/// <summary>Text keys the connection-lost dialog looks up.</summary>
public static partial class LocalizationKeys
{
    public const string DefaultStoreName = "DefaultStoreName";
    public const string HostRejectedKey = "HostRejectedKey";
    public const string HostTooManyAttempts = "HostTooManyAttempts";
    public const string ConnectionLostMessage = "ConnectionLostMessage";
    public const string ConnectionFailedTitle = "ConnectionFailedTitle";
    public const string Confirmation_Title = "Confirmation_Title";
    public const string Confirmation_ConfirmChange = "Confirmation_ConfirmChange";
}
