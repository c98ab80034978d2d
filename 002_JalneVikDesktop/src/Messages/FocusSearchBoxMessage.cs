namespace JalneVik.Desktop.Messages
{
    /// <summary>
    /// Asks the POS view to put the keyboard focus back in its search/barcode box.
    /// </summary>
    public class FocusSearchBoxMessage
    {
    }
}
