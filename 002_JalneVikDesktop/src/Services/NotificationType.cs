/*
 * Four notification kinds; Information is first, so it is the default value.
 */
namespace JalneVik.Desktop.Services
{
    public enum NotificationType
    {
        Information,
        Success,
        Warning,
        Error
    }
}
