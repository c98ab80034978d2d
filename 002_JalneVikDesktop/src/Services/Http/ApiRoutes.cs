namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// The host's expense and item note routes (ExpenseEndpoints, ItemNoteEndpoints), relative to the
/// host address.
/// </summary>
internal static class ApiRoutes
{
    public const string ExpenseCategories = "api/expenses/categories";
    public const string Expenses = "api/expenses";
    public const string ExpensesQuery = "api/expenses/query";
    // The note id is appended directly, so the route ends in its separator.
    public const string ItemNotes = "api/item-notes/";
    // The include-inactive flag is appended directly.
    public const string ItemNotesQuery = "api/item-notes?includeInactive=";
}
