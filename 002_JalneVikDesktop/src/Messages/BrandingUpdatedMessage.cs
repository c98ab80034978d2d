namespace JalneVik.Desktop.Messages
{
    /// <summary>
    /// Sent when the shop's branding (name, logo, currency) was changed, so open screens show it.
    /// </summary>
    public class BrandingUpdatedMessage
    {
    }
}
