namespace JalneVik.Desktop.Messages
{
    /// <summary>
    /// Asks the POS to recompute the totals of the open sale.
    /// </summary>
    public class InvoiceTotalsRefreshMessage
    {
    }
}
