/*
 * Renders account statements for a supplier or a customer as A4 PDF files written to a given path,
 * using QuestPDF's fluent layout. Both methods first await the print language, then use it for
 * every localized label and pass it to the direction and alignment helpers shared by the partial
 * class. Each document has a header with an optional logo and the print date, an info box ending
 * in the party's current debt, a four-column history table closed by a total row, and a
 * page-numbered footer. The two methods differ only in the localization keys for the title and
 * info heading, and in the supplier-only bank lines.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using System.IO;
using System.Linq;


namespace JalneVik.Desktop.Services;

public partial class A4DocumentService : IA4DocumentService
{
    // ══════════════════════════════════════════════════════
    // PUBLIC — Supplier Statement
    // ══════════════════════════════════════════════════════
    public async Task GenerateSupplierStatementAsync(Supplier supplier, List<DebtHistoryItemDto> history, string filePath)
    {
        // The language is fetched once and reused for all text and layout direction, so one
        // document never mixes languages.
        string lang = await GetPrintLanguageAsync();

        string docTitle = _localization.Get("doc.supplier_statement.title", lang);
        // The logo is looked up under the running application's base directory; a missing file is
        // tolerated below.
        var logoPath = Path.Combine(AppContext.BaseDirectory, "Assets", "logo.png");

        // Document.Create only describes the layout; nothing is written until GeneratePdf at the
        // end of the chain renders it to filePath synchronously, so any file error surfaces from
        // that call.
        Document.Create(container =>
        {
            container.Page(page =>
            {
                // A single page template is declared; QuestPDF repeats its header and footer on
                // every page the content flows onto.
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                // The 10 pt Arial default applies to all text below unless a call overrides size
                // or weight.
                page.DefaultTextStyle(style => style.FontSize(10).FontFamily("Arial"));

                // The header container goes through ApplyDirection with the language before the
                // row is built, so the order of logo and title follows what that helper returns.
                ApplyDirection(page.Header(), lang).Row(row =>
                {
                    // Without the logo file the row holds only the title column, which then takes
                    // the full width.
                    if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                    {
                        // AutoItem sizes to its content, here fixed at 2.5 cm wide.
                        AlignStart(row.AutoItem(), lang).Width(2.5f, Unit.Centimetre).Image(logoPath);
                    }

                    row.RelativeItem().Column(col =>
                    {
                        col.Item().Text(docTitle).ExtraBold().FontSize(24);
                        // The print date uses the local clock at generation time and invariant
                        // culture, so the digits and separators in the date pattern do not change
                        // with the machine's regional settings.
                        col.Item().Text(_localization.Get("doc.print_date", lang) + " " + DateTime.Now.ToString(AppStrings.AppFormats.DateOnly, System.Globalization.CultureInfo.InvariantCulture)).Bold().FontSize(16);
                    });
                });

                // The 1 cm vertical padding separates the content from the header and footer.
                ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), lang).Column(col =>
                {
                    col.Item().Border(1).BorderColor(Colors.Grey.Lighten2).Background(Colors.Grey.Lighten5).Padding(10).Column(c =>
                    {
                        c.Item().Text(_localization.Get("doc.supplier_info", lang)).FontSize(11).Bold().FontColor(Colors.Blue.Medium);
                        // No separator is added between label and name, unlike the print-date
                        // line, so any colon or space must come from the localized label; the same
                        // holds for the other label-value lines.
                        c.Item().Text(_localization.Get("doc.name", lang) + supplier.Name).FontSize(12).Bold();

                        // Optional contact lines are skipped when null or empty, so the box
                        // shrinks rather than showing blank labels.
                        if (!string.IsNullOrEmpty(supplier.Phone)) c.Item().Text(_localization.Get("doc.phone", lang) + PrintedPhone.Of(supplier.Phone));
                        if (!string.IsNullOrEmpty(supplier.Address)) c.Item().Text(_localization.Get("doc.address", lang) + supplier.Address);

                        // Fiscal identifiers are gathered first so the thin separator line is
                        // drawn only when at least one exists; a supplier with only Nif set gets
                        // the line plus one 9 pt entry, and one with none gets neither.
                        var fiscal = new List<string>();
                        if (!string.IsNullOrEmpty(supplier.Rc)) fiscal.Add(_localization.Get("doc.rc", lang) + supplier.Rc);
                        if (!string.IsNullOrEmpty(supplier.Nif)) fiscal.Add(_localization.Get("doc.nif", lang) + supplier.Nif);
                        if (!string.IsNullOrEmpty(supplier.Nis)) fiscal.Add(_localization.Get("doc.nis", lang) + supplier.Nis);
                        if (!string.IsNullOrEmpty(supplier.Art)) fiscal.Add(_localization.Get("doc.art", lang) + supplier.Art);

                        if (fiscal.Any())
                        {
                            c.Item().PaddingTop(4).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten3);
                            foreach (var f in fiscal) c.Item().Text(f).FontSize(9).FontColor(Colors.Black);
                        }

                        if (!string.IsNullOrEmpty(supplier.Activity))
                            c.Item().Text(_localization.Get("doc.activity", lang) + supplier.Activity).FontSize(9).FontColor(Colors.Black);

                        // Bank details follow the same collect-then-print pattern but without a
                        // separator; the IBAN label is a literal rather than a localized key.
                        var bank = new List<string>();
                        if (!string.IsNullOrEmpty(supplier.BankName)) bank.Add(_localization.Get("doc.bank", lang) + supplier.BankName);
                        if (!string.IsNullOrEmpty(supplier.BankAccountNumber)) bank.Add(_localization.Get("doc.account", lang) + supplier.BankAccountNumber);
                        if (!string.IsNullOrEmpty(supplier.BankIban)) bank.Add("IBAN: " + supplier.BankIban);
                        if (bank.Any())
                        {
                            foreach (var b in bank)
                                c.Item().Text(b).FontSize(9).FontColor(Colors.Black);
                        }

                        // The current-debt row closes the box: the label takes the remaining width
                        // and the amount sits in a fixed 4.5 cm slot, always red regardless of
                        // sign.
                        c.Item().PaddingTop(6).BorderTop(0.5f).BorderColor(Colors.Grey.Lighten3).PaddingTop(6).Row(r =>
                        {
                            r.RelativeItem().Text(_localization.Get("doc.current_debt", lang)).Bold();
                            AlignByDirection(r.ConstantItem(4.5f, Unit.Centimetre), lang, true).Text(supplier.TotalDebt.ToString(AppStrings.AppFormats.DecimalMoney) + " " + _localization.Get("doc.currency.da", lang)).Bold().FontColor(Colors.Red.Medium);
                        });
                    });

                    // Four equal relative columns split the width into quarters; every row below
                    // must add exactly four cells, because the table places cells in column order
                    // and starts a new row after the fourth.
                    col.Item().PaddingTop(15).Table(t =>
                    {
                        t.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                        });

                        // QuestPDF repeats these header cells at the top of each page if the
                        // history table spans several pages.
                        t.Header(h =>
                        {
                            h.Cell().Element(HeaderStyle).Text(_localization.Get("doc.date", lang));
                            h.Cell().Element(HeaderStyle).Text(_localization.Get("doc.type", lang));
                            h.Cell().Element(HeaderStyle).Text(_localization.Get("doc.description", lang));
                            h.Cell().Element(HeaderStyle).AlignCenter().Text(_localization.Get("doc.balance_due", lang));
                        });

                        // An empty history list yields just the header followed directly by the
                        // total row.
                        foreach (var s in history)
                        {
                            t.Cell().Element(RowStyle).Text(s.Date.ToString(AppStrings.AppFormats.DateOnly, System.Globalization.CultureInfo.InvariantCulture));
                            t.Cell().Element(RowStyle).Text(s.Type);
                            t.Cell().Element(RowStyle).Text(LocalizeDescription(s, lang));
                            // Negative amounts print green and all others, zero included, red; for
                            // instance -1500 is green while 0 and 250 are red.
                            t.Cell().Element(RowStyle).AlignCenter().Text(s.Amount.ToString(AppStrings.AppFormats.DecimalMoney)).FontColor(s.Amount < 0 ? Colors.Green.Medium : Colors.Red.Medium);
                        }

                        // The total row fills four cells too: the label, two blanks that keep the
                        // Type and Description columns empty, then the amount under the balance
                        // column.
                        t.Cell().Element(TotalStyle).Text(_localization.Get("doc.total_account", lang));
                        t.Cell().Element(TotalStyle).Text("");
                        t.Cell().Element(TotalStyle).Text("");
                        // The total is taken from TotalDebt rather than summed from the history
                        // rows, so it matches the current-debt line above and need not equal the
                        // sum of the listed amounts.
                        t.Cell().Element(TotalStyle).AlignCenter().Text(supplier.TotalDebt.ToString(AppStrings.AppFormats.DecimalMoney) + " " + _localization.Get("doc.currency.da", lang)).Bold();

                        // Static local functions can be declared after their use within the
                        // lambda; being static they capture no state and only chain styling onto
                        // the container they receive.
                        static IContainer HeaderStyle(IContainer c) => c.Background(Colors.Grey.Lighten4).Padding(5).BorderBottom(1).BorderColor(Colors.Grey.Lighten1);
                        static IContainer RowStyle(IContainer c) => c.BorderBottom(1).BorderColor(Colors.Grey.Lighten2).Padding(5);
                        static IContainer TotalStyle(IContainer c) => c.BorderTop(1).BorderColor(Colors.Black).PaddingTop(10).PaddingBottom(5);
                    });
                });

                // The footer reads the localized page label, the current page, the localized
                // separator, then the total; QuestPDF fills in the total after layout, so it is
                // correct on every page.
                page.Footer().AlignCenter().Text(x =>
                {
                    x.Span(_localization.Get("doc.page", lang));
                    x.CurrentPageNumber();
                    x.Span(_localization.Get("doc.page_of", lang));
                    x.TotalPages();
                });
            });
        }).GeneratePdf(filePath);

        // Awaiting a completed task adds no delay; by this point the PDF has already been written
        // synchronously, and the only real wait in the method is the language lookup.
        await Task.CompletedTask;
    }

    // ══════════════════════════════════════════════════════
    // PUBLIC — Customer Statement
    // ══════════════════════════════════════════════════════
    public async Task GenerateCustomerStatementAsync(Customer customer, List<DebtHistoryItemDto> history, string filePath)
    {
        // As in the supplier statement, the language is resolved once before layout and used
        // throughout.
        string lang = await GetPrintLanguageAsync();

        string docTitle = _localization.Get("doc.customer_statement.title", lang);
        var logoPath = Path.Combine(AppContext.BaseDirectory, "Assets", "logo.png");

        // The layout matches the supplier statement step for step; the differences are the title
        // and info keys and the absent bank block.
        Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.DefaultTextStyle(style => style.FontSize(10).FontFamily("Arial"));

                ApplyDirection(page.Header(), lang).Row(row =>
                {
                    if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                    {
                        AlignStart(row.AutoItem(), lang).Width(2.5f, Unit.Centimetre).Image(logoPath);
                    }

                    row.RelativeItem().Column(col =>
                    {
                        col.Item().Text(docTitle).ExtraBold().FontSize(24);
                        col.Item().Text(_localization.Get("doc.print_date", lang) + " " + DateTime.Now.ToString(AppStrings.AppFormats.DateOnly, System.Globalization.CultureInfo.InvariantCulture)).Bold().FontSize(16);
                    });
                });

                ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), lang).Column(col =>
                {
                    col.Item().Border(1).BorderColor(Colors.Grey.Lighten2).Background(Colors.Grey.Lighten5).Padding(10).Column(c =>
                    {
                        // Customer-specific heading key; the rest of the info box mirrors the
                        // supplier version.
                        c.Item().Text(_localization.Get("doc.customer_info", lang)).FontSize(11).Bold().FontColor(Colors.Blue.Medium);
                        c.Item().Text(_localization.Get("doc.name", lang) + customer.Name).FontSize(12).Bold();

                        if (!string.IsNullOrEmpty(customer.Phone)) c.Item().Text(_localization.Get("doc.phone", lang) + PrintedPhone.Of(customer.Phone));
                        if (!string.IsNullOrEmpty(customer.Address)) c.Item().Text(_localization.Get("doc.address", lang) + customer.Address);

                        var fiscal = new List<string>();
                        if (!string.IsNullOrEmpty(customer.Rc)) fiscal.Add(_localization.Get("doc.rc", lang) + customer.Rc);
                        if (!string.IsNullOrEmpty(customer.Nif)) fiscal.Add(_localization.Get("doc.nif", lang) + customer.Nif);
                        if (!string.IsNullOrEmpty(customer.Nis)) fiscal.Add(_localization.Get("doc.nis", lang) + customer.Nis);
                        if (!string.IsNullOrEmpty(customer.Art)) fiscal.Add(_localization.Get("doc.art", lang) + customer.Art);

                        // The separator appears only when a fiscal identifier is present, exactly
                        // as for suppliers.
                        if (fiscal.Any())
                        {
                            c.Item().PaddingTop(4).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten3);
                            foreach (var f in fiscal) c.Item().Text(f).FontSize(9).FontColor(Colors.Black);
                        }

                        if (!string.IsNullOrEmpty(customer.Activity))
                            c.Item().Text(_localization.Get("doc.activity", lang) + customer.Activity).FontSize(9).FontColor(Colors.Black);

                        // With no bank section, the current-debt row follows directly after the
                        // activity or fiscal lines.
                        c.Item().PaddingTop(6).BorderTop(0.5f).BorderColor(Colors.Grey.Lighten3).PaddingTop(6).Row(r =>
                        {
                            r.RelativeItem().Text(_localization.Get("doc.current_debt", lang)).Bold();
                            AlignByDirection(r.ConstantItem(4.5f, Unit.Centimetre), lang, true).Text(customer.TotalDebt.ToString(AppStrings.AppFormats.DecimalMoney) + " " + _localization.Get("doc.currency.da", lang)).Bold().FontColor(Colors.Red.Medium);
                        });
                    });

                    // Same four-cell rows; any change to the column count here has to be matched
                    // in the header, history and total cell sequences.
                    col.Item().PaddingTop(15).Table(t =>
                    {
                        t.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                        });

                        t.Header(h =>
                        {
                            h.Cell().Element(HeaderStyle).Text(_localization.Get("doc.date", lang));
                            h.Cell().Element(HeaderStyle).Text(_localization.Get("doc.type", lang));
                            h.Cell().Element(HeaderStyle).Text(_localization.Get("doc.description", lang));
                            h.Cell().Element(HeaderStyle).AlignCenter().Text(_localization.Get("doc.balance_due", lang));
                        });

                        foreach (var s in history)
                        {
                            t.Cell().Element(RowStyle).Text(s.Date.ToString(AppStrings.AppFormats.DateOnly, System.Globalization.CultureInfo.InvariantCulture));
                            t.Cell().Element(RowStyle).Text(s.Type);
                            t.Cell().Element(RowStyle).Text(LocalizeDescription(s, lang));
                            // Sign colouring matches the supplier table: negative green, zero and
                            // positive red.
                            t.Cell().Element(RowStyle).AlignCenter().Text(s.Amount.ToString(AppStrings.AppFormats.DecimalMoney)).FontColor(s.Amount < 0 ? Colors.Green.Medium : Colors.Red.Medium);
                        }

                        t.Cell().Element(TotalStyle).Text(_localization.Get("doc.total_account", lang));
                        t.Cell().Element(TotalStyle).Text("");
                        t.Cell().Element(TotalStyle).Text("");
                        // The total again comes from the stored TotalDebt, not from the rows.
                        t.Cell().Element(TotalStyle).AlignCenter().Text(customer.TotalDebt.ToString(AppStrings.AppFormats.DecimalMoney) + " " + _localization.Get("doc.currency.da", lang)).Bold();

                        static IContainer HeaderStyle(IContainer c) => c.Background(Colors.Grey.Lighten4).Padding(5).BorderBottom(1).BorderColor(Colors.Grey.Lighten1);
                        static IContainer RowStyle(IContainer c) => c.BorderBottom(1).BorderColor(Colors.Grey.Lighten2).Padding(5);
                        static IContainer TotalStyle(IContainer c) => c.BorderTop(1).BorderColor(Colors.Black).PaddingTop(10).PaddingBottom(5);
                    });
                });

                // Footer page numbering is identical to the supplier statement.
                page.Footer().AlignCenter().Text(x =>
                {
                    x.Span(_localization.Get("doc.page", lang));
                    x.CurrentPageNumber();
                    x.Span(_localization.Get("doc.page_of", lang));
                    x.TotalPages();
                });
            });
        }).GeneratePdf(filePath);

        // Same immediate completion as in the supplier method; the file is already written.
        await Task.CompletedTask;
    }
}
