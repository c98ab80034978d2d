namespace JalneVik.Application.Common
{
    /// <summary>
    /// Outcome of a single Excel import run, counted per row rather than per file.
    /// </summary>
    /// <param name="Created">Rows that created a new record.</param>
    /// <param name="Updated">Rows that overwrote an existing record.</param>
    /// <param name="Skipped">Rows that were skipped.</param>
    public record ExcelImportSummary(int Created, int Updated, int Skipped);
}
