namespace JalneVik.Desktop.Messages
{
    /// <summary>
    /// Sent by the POS after a sale is saved, so screens showing totals (dashboard) refresh.
    /// </summary>
    public class InvoiceCompletedMessage
    {
    }
}
