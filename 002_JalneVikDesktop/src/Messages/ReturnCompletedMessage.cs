namespace JalneVik.Desktop.Messages
{
    /// <summary>
    /// Sent after a sold item is returned, so screens showing totals (dashboard) refresh.
    /// </summary>
    public class ReturnCompletedMessage
    {
    }
}
