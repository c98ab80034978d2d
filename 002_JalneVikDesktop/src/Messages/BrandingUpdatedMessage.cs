namespace JalneVik.Desktop.Messages
{
    /// <summary>
    /// Sent when the business profile or its display settings (name, logo, units) change.
    /// </summary>
    public class BrandingUpdatedMessage
    {
    }
}
