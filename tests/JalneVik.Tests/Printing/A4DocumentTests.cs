/*
 * Exports an invoice, the zakat summary and the sold products report as PDF. They go through the
 * A4 service of a PrintingContainer built with the given settings. The text is read back with
 * PdfPig and searched for expected strings. xUnit makes a new instance for each test, so each test
 * writes into its own temporary folder, removed with its files in Dispose. One test prints to a
 * printer name with nothing listening and expects the print error.
 */
using JalneVik.Application.DTOs;
using JalneVik.Core.Constants;
using UglyToad.PdfPig;

namespace JalneVik.Tests.Printing;

/// <summary>The A4 documents through A4DocumentService, exported as PDF files and read back.</summary>
[Collection(DataFolderCollection.Name)]
public class A4DocumentTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("jalnevik-a4-").FullName;

    [Fact]
    public async Task Invoice_export_holds_its_lines_and_total()
    {
        var path = Path.Combine(_folder, "invoice.pdf");
        var invoice = new Invoice
        {
            InvoiceNumber = "INV-42", SubTotal = 37.5m, Total = 37.5m, PaidAmount = 37.5m,
            Items = { new InvoiceItem { ProductName = "Green tea", Quantity = 3, UnitPrice = 12.5m, Total = 37.5m } }
        };

        // The CompanyNif setting is expected to appear on the invoice.
        await using var printing = await PrintingContainer.CreateAsync(new() { [SettingsKeys.CompanyNif] = "NIF-77" });
        await printing.A4.ExportA4InvoiceToPdfAsync(invoice, path);

        var text = PdfText(path);
        Assert.Contains("INV-42", text);
        Assert.Contains("NIF-77", text);
        Assert.Contains("Green tea", text);
        // Amounts are expected with two decimals.
        Assert.Contains("37.50", text);
    }

    [Fact]
    public async Task Zakat_export_holds_the_totals()
    {
        var path = Path.Combine(_folder, "zakat.pdf");

        await using var printing = await PrintingContainer.CreateAsync(new());
        await printing.A4.ExportZakatSummaryToPdfAsync(10000m, 2500m, 500m, 1000m, 2000m, 0m, 12000m, 300m, 5000m, false, path);

        var text = PdfText(path);
        // Amounts of a thousand or more are expected with a thousands separator.
        Assert.Contains("12,000.00", text);
        Assert.Contains("300.00", text);
    }

    [Fact]
    public async Task Sold_products_export_holds_each_product()
    {
        var path = Path.Combine(_folder, "sold.pdf");
        var items = new List<SoldProductDto> { new() { Name = "Coffee", Quantity = 4, Revenue = 20m, Cost = 12m } };

        await using var printing = await PrintingContainer.CreateAsync(new());
        await printing.A4.ExportSoldProductsReportToPdfAsync(DateTime.Today.AddDays(-7), DateTime.Today, items, path);

        var text = PdfText(path);
        Assert.Contains("Coffee", text);
        // 8.00 is the product's revenue of 20 less its cost of 12.
        Assert.Contains("8.00", text);
    }

    [Fact]
    public async Task Printing_to_an_a4_printer_with_nothing_listening_throws_the_print_error()
    {
        var invoice = new Invoice { InvoiceNumber = "INV-43" };

        await using var printing = await PrintingContainer.CreateAsync(new() { [SettingsKeys.A4PrinterName] = PrintingTests.FakePrinter.NothingListening() });
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => printing.A4.PrintA4InvoiceAsync(invoice));

        // The message is expected to be the text key itself.
        Assert.Equal("Printing.PrintFailedFormat", error.Message);
    }

    /// <summary>
    /// Joins each page's words with spaces and the pages with line breaks, so a phrase like "Green
    /// tea" is found when its words are adjacent.
    /// </summary>
    internal static string PdfText(string path)
    {
        using var pdf = PdfDocument.Open(path);
        return string.Join("\n", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
    }

    /// <summary>
    /// Deletes the folder recursively, taking the exported PDFs with it.
    /// </summary>
    public void Dispose() => Directory.Delete(_folder, true);
}
