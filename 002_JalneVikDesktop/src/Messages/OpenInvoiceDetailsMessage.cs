namespace JalneVik.Desktop.Messages
{
    /// <summary>
    /// Asks the audit log to show an invoice's details (the invoice named in an audit entry).
    /// </summary>
    public class OpenInvoiceDetailsMessage
    {
        public OpenInvoiceDetailsMessage(int invoiceId)
        {
            InvoiceId = invoiceId;
        }

        public int InvoiceId { get; }
    }
}
