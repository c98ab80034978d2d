namespace JalneVik.Desktop.ViewModels.ServiceOrders;

/// <summary>One line attributed to the worker — display strings for the detail breakdown.</summary>
public sealed record WorkerLineRow(
    string Order,
    string When,
    string Name,
    string Total,
    string Commission);

/// <summary>One worker bonus — display strings for the settlement detail list.</summary>
public sealed record WorkerPayoutRow(string When, string Amount, string Who, string Note)
{
    /// <summary>Gates the note block in the row template so an empty note takes no space.</summary>
    public bool HasNote => !string.IsNullOrWhiteSpace(Note);
}
