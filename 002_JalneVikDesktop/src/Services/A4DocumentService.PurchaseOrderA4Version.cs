/*
 * Builds a one-page-layout A4 purchase order PDF with QuestPDF and hands its composition to
 * GeneratePdfAsync under a name derived from the order number. The buyer block on the left reads a
 * print model built by PurchaseOrderPrintBuilder, while the supplier block on the right, the item
 * table and the totals read the PurchaseOrder directly. Every optional field is printed only when
 * it has text, so empty values leave no label behind. Labels come from _lang by numeric id for the
 * requested language, and the amount-in-words line falls back to the service's current language
 * when none is given.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.Attributes;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Desktop.Services;

public partial class A4DocumentService : IA4DocumentService
{
    public Task<string> GeneratePurchaseOrderA4Async(PurchaseOrder po, string? language)
    {
        // The model carries the buyer's already-formatted lines; passing Get lets the builder look
        // up its own texts the same way this method does.
        var model = PurchaseOrderPrintBuilder.Build(po, Get);

        // The first argument becomes the document name, for example "PO_42" for order number 42;
        // the lambda only describes the layout, which QuestPDF renders later.
        return GeneratePdfAsync(
            $"PO_{po.Number}",
            container => container.Page(delegate(PageDescriptor page)
                    {
                        page.Size(PageSizes.A4);
                        // The 30 mm margin applies on all four sides, so both blocks, the table
                        // and the totals share the remaining width.
                        page.Margin(30f, Unit.Millimetre);
                        // The font family comes from FontService, so Arabic labels and values
                        // render with the same glyph set as the other texts.
                        page.DefaultTextStyle(x => x.FontFamily(FontService.ArabicFontFamily));
                        page.Content().Column(delegate(ColumnDescriptor col)
                        {
                            // The header row is two equal relative columns with a 15-point spacer
                            // between them, underlined by a 1-point bottom border with 10 points
                            // of padding before the table.
                            col.Item().BorderBottom(1f).PaddingBottom(10f)
                                .Row(delegate(RowDescriptor row)
                                {
                                    row.RelativeItem().Border(1f).BorderColor(Colors.Grey.Lighten2)
                                        .Background(Colors.Grey.Lighten5).Padding(8f)
                                        .Column(delegate(ColumnDescriptor left)
                                    {
                                        left.Item().Text(_lang.Get(2886, language)).FontSize(11f).Bold()
                                            .FontColor(Colors.Blue.Medium);
                                        // The name sits under the heading at a slightly larger
                                        // size, and each following line is skipped when its model
                                        // value is null or empty.
                                        left.Item().Text(model.UserName).FontSize(12f).Bold();
                                        if (!string.IsNullOrEmpty(model.AddressLine))
                                            left.Item().Text(_lang.Get(2951, language) + model.AddressLine)
                                                .FontSize(10f);
                                        if (!string.IsNullOrEmpty(model.PhoneLine))
                                            left.Item().Text(_lang.Get(2952, language) + PrintedPhone.Of(model.PhoneLine))
                                                .FontSize(10f);

                                        // The registration-style lines are gathered first so the
                                        // thin separator is drawn only when at least one of them
                                        // has a value.
                                        var limeComplement = new List<string>();

                                        if (!string.IsNullOrEmpty(model.EmailLine))
                                            limeComplement.Add(_lang.Get(2957, language) + model.EmailLine);

                                        if (!string.IsNullOrEmpty(model.RcLine))
                                            limeComplement.Add(_lang.Get(2958, language) + model.RcLine);

                                        if (!string.IsNullOrEmpty(model.NifLine))
                                            limeComplement.Add(_lang.Get(2959, language) + model.NifLine);

                                        if (!string.IsNullOrEmpty(model.NisLine))
                                            limeComplement.Add(_lang.Get(2960, language) + model.NisLine);

                                        if (!string.IsNullOrEmpty(model.ArtLine))
                                            limeComplement.Add(_lang.Get(2961, language) + model.ArtLine);

                                        if (!string.IsNullOrEmpty(model.CapitalLine))
                                            limeComplement.Add(_lang.Get(2962, language) + model.CapitalLine);

                                        // With no email, RC, NIF, NIS, ART or capital value,
                                        // neither the separator nor any of these lines appears.
                                        if (limeComplement.Any())
                                        {
                                            left.Item().PaddingTop(4f).LineHorizontal(0.5f)
                                                .LineColor(Colors.Grey.Lighten3);
                                            foreach (var lien in limeComplement)
                                                left.Item().Text(lien).FontSize(9f).FontColor(Colors.Black);
                                        }
                                        // The activity line is printed after the separator group,
                                        // so it still shows when every registration line is empty.
                                        if (!string.IsNullOrEmpty(model.ActivityLine))
                                            left.Item().Text(_lang.Get(2963, language) + model.ActivityLine)
                                                .FontSize(9f)
                                                .FontColor(Colors.Black);
                                    });
                                    // This fixed 15-point item keeps the two bordered blocks
                                    // apart; both side items are relative, so they share the rest
                                    // of the width equally.
                                    row.ConstantItem(15f);
                                    row.RelativeItem().Border(1f).BorderColor(Colors.Grey.Lighten2)
                                        .Background(Colors.Grey.Lighten5).Padding(8f)
                                        .Column(delegate(ColumnDescriptor right)
                                        {
                                            // Supplier (provided-by) block
                                            right.Item().Text(_lang.Get(2954, language)).FontSize(11f).Bold()
                                                .FontColor(Colors.Blue.Medium);

                                            // A missing supplier falls through to the else branch,
                                            // which prints two placeholder texts instead of the
                                            // details.
                                            if (po.Supplier != null)
                                            {
                                                right.Item().Text(po.Supplier.Name).FontSize(12f).Bold();
                                                if (!string.IsNullOrEmpty(po.Supplier.Address))
                                                    right.Item().Text(_lang.Get(2951, language) + po.Supplier.Address)
                                                        .FontSize(10f);
                                                if (!string.IsNullOrEmpty(po.Supplier.Phone))
                                                    right.Item().Text(_lang.Get(2952, language) + PrintedPhone.Of(po.Supplier.Phone))
                                                        .FontSize(10f);

                                                // This list is separate from the buyer's list of the
                                                // same name because each lives in its own delegate;
                                                // the supplier side has no email or capital line.
                                                var limeComplement = new List<string>();

                                                if (!string.IsNullOrEmpty(po.Supplier.Rc))
                                                    limeComplement.Add(_lang.Get(2958, language) + po.Supplier.Rc);
                                                if (!string.IsNullOrEmpty(po.Supplier.Nif))
                                                    limeComplement.Add(_lang.Get(2959, language) + po.Supplier.Nif);
                                                if (!string.IsNullOrEmpty(po.Supplier.Nis))
                                                    limeComplement.Add(_lang.Get(2960, language) + po.Supplier.Nis);
                                                if (!string.IsNullOrEmpty(po.Supplier.Art))
                                                    limeComplement.Add(_lang.Get(2961, language) + po.Supplier.Art);
                                                if (limeComplement.Any())
                                                {
                                                    right.Item().PaddingTop(4f).LineHorizontal(0.5f)
                                                        .LineColor(Colors.Grey.Lighten3);
                                                    foreach (var lien in limeComplement)
                                                        right.Item().Text(lien).FontSize(9f).FontColor(Colors.Black);
                                                }

                                                if (!string.IsNullOrEmpty(po.Supplier.Activity))
                                                    right.Item().Text(_lang.Get(2963, language) + po.Supplier.Activity)
                                                        .FontSize(9f)
                                                        .FontColor(Colors.Black);


                                                // Bank details form a second group without a
                                                // separator line and print after the activity line.
                                                var listComplement = new List<string>();
                                                if (!string.IsNullOrEmpty(po.Supplier.BankName))
                                                    listComplement.Add(_lang.Get(3155, language) + po.Supplier.BankName);
                                                if (!string.IsNullOrEmpty(po.Supplier.BankAccountNumber))
                                                    listComplement.Add(_lang.Get(3156, language) + po.Supplier.BankAccountNumber);
                                                if (!string.IsNullOrEmpty(po.Supplier.BankIban))
                                                    listComplement.Add("IBAN: " + po.Supplier.BankIban);
                                                var hasComplement = listComplement.Any();

                                                if (hasComplement)
                                                {
                                                    // This item has no content; it only adds 2 points of
                                                    // vertical space before the bank lines.
                                                    right.Item().PaddingTop(2f);
                                                    foreach (var lien in listComplement)
                                                        right.Item().Text(lien).FontSize(9f).FontColor(Colors.Black);
                                                }
                                            }
                                            else
                                            {
                                                // Shown only when the order has no supplier: a bold
                                                // placeholder name and a grey italic note under it.
                                                right.Item().Text(_lang.Get(2955, language)).FontSize(12f).Bold();
                                                right.Item().Text(_lang.Get(2965, language)).FontSize(10f).Italic()
                                                    .FontColor(Colors.Grey.Medium);
                                            }
                                        });
                                });
                            // The item table starts 15 points below the header row.
                            col.Item().PaddingTop(15f).Table(delegate(TableDescriptor table)
                                {
                                    table.ColumnsDefinition(delegate(TableColumnsDefinitionDescriptor cols)
                                    {
                                        // The 70-point first column holds the row number; the four
                                        // relative columns of weight 1 split the remaining width
                                        // into equal quarters.
                                        cols.ConstantColumn(70f);
                                        cols.RelativeColumn(1f);
                                        cols.RelativeColumn(1f);
                                        cols.RelativeColumn(1f);
                                        cols.RelativeColumn(1f);
                                    });
                                    // Cells declared in the table header are repeated by QuestPDF
                                    // at the top of each page when the table spans several pages.
                                    table.Header(delegate(TableCellDescriptor header)
                                    {
                                        // Header cells share one container style: light grey
                                        // background, black 1-point border and 5 points of
                                        // padding.
                                        header.Cell().Element(Header).AlignCenter().Text(Get(2949));
                                        header.Cell().Element(Header).Text(_lang.Get(3157, language));
                                        header.Cell().Element(Header).AlignCenter().Text(_lang.Get(2968, language));
                                        header.Cell().Element(Header).AlignCenter().Text(_lang.Get(2969, language));
                                        header.Cell().Element(Header).AlignCenter().Text(_lang.Get(2970, language));
                                        static IContainer Header(IContainer c) => c
                                            .Background(QuestPDF.Helpers.Colors.Grey.Lighten3)
                                            .Border(1f)
                                            .BorderColor(QuestPDF.Helpers.Colors.Black)
                                            .Padding(5f);
                                    });
                                    // Row numbers are counted here rather than taken from the
                                    // items, so they always run 1, 2, 3 in the order of po.Items.
                                    int rowNumber = 1;
                                    foreach (var item in po.Items)
                                    {
                                        static IContainer Cell(IContainer c) => c
                                               .Border(1f)
                                               .BorderColor(QuestPDF.Helpers.Colors.Black)
                                               .Padding(5f);

                                        // The post-increment hands the current value to this row
                                        // and advances the counter: the first item prints 1 and
                                        // leaves rowNumber at 2.
                                        int current = rowNumber++;
                                        table.Cell().Element(Cell).AlignCenter().Text(current.ToString());

                                        table.Cell().Element(Cell).Text(t =>
                                            {
                                                // When the item has no product, a localized fallback
                                                // text is printed in place of the name.
                                                t.Span(item.Product?.Name ?? _lang.Get(2993, language));
                                                var qualifier = item.VariantDisplay;
                                                if (!string.IsNullOrWhiteSpace(qualifier))
                                                {
                                                    // A variant qualifier, if present, is printed on its
                                                    // own grey line, and the early return means
                                                    // DisplayName is then not printed for that row.
                                                    t.Span("\n" + qualifier + "\n").FontSize(10f).FontColor(Colors.Grey.Medium);
                                                    return;
                                                }
                                                // The display name is used only when there is no
                                                // variant text; it goes through LocalizeDisplayName
                                                // before it is printed.
                                                var code = item.DisplayName;
                                                if (!string.IsNullOrWhiteSpace(code))
                                                    t.Span("\n" + LocalizeDisplayName(code, language) + "\n").FontSize(10f).FontColor(Colors.Grey.Medium);
                                            });

                                        // N0 rounds the quantity to a whole number with group
                                        // separators from the current culture, for example 1234
                                        // printed as "1,234" under a culture that groups with
                                        // commas.
                                        table.Cell().Element(Cell).AlignCenter().Text(item.Quantity.ToString("N0"));
                                        // Unit cost and line total use N2, two decimals, for
                                        // example 12.5 printed as "12.50".
                                        table.Cell().Element(Cell).AlignCenter().Text(item.UnitCost.ToString("N2"));
                                        table.Cell().Element(Cell).AlignCenter().Text(item.Total.ToString("N2"));
                                    }
                                });
                            // The totals box is 11 cm wide and is positioned through
                            // AlignByLanguage with the requested language before its width and
                            // border are applied.
                            AlignByLanguage(col.Item().PaddingTop(20f), language, true)
                                .Width(11f, Unit.Centimetre)
                                .Border(1f).BorderColor(Colors.Black)
                                .Padding(10f)
                                .Column(delegate(ColumnDescriptor totals)
                            {
                                // Each totals row pairs a relative label with a fixed 4.5 cm value
                                // cell, so the amounts line up in one column whatever the label
                                // length.
                                totals.Item().Row(delegate(RowDescriptor row)
                                {
                                    row.RelativeItem().Text(_lang.Get(2990, language)).SemiBold();
                                    // Amounts use two decimals followed by the unit text looked up
                                    // with id 883, for example "1,000.00 " plus that text.
                                    AlignByLanguage(row.ConstantItem(4.5f, Unit.Centimetre), language, true)
                                        .Text(po.Total.ToString("N2") + " " + _lang.Get(883, language)).SemiBold();
                                });
                                totals.Item().PaddingTop(4f).Row(delegate(RowDescriptor row)
                                {
                                    row.RelativeItem().Text(_lang.Get(2991, language)).SemiBold();
                                    AlignByLanguage(row.ConstantItem(4.5f, Unit.Centimetre), language, true)
                                        .Text(po.PaidAmount.ToString("N2") + " " + _lang.Get(883, language)).SemiBold();
                                });
                                // The remaining amount is set apart by a 1-point top border with 6
                                // points of padding on each side of it.
                                totals.Item().PaddingTop(6f).BorderTop(1f).BorderColor(Colors.Black)
                                    .PaddingTop(6f).Row(delegate(RowDescriptor row)
                                    {
                                        row.RelativeItem().Text(_lang.Get(2992, language)).FontSize(13f)
                                            .Bold();
                                        AlignByLanguage(row.ConstantItem(4.5f, Unit.Centimetre), language, true)
                                            .Text(po.RemainingAmount.ToString("N2") + " " + _lang.Get(883, language))
                                            .Bold().FontSize(13f)
                                            .FontColor((po.RemainingAmount > 0m) ? Colors.Red.Medium : (Colors.Black));
                                    });
                            });

                            // Only the number-to-words conversion gets this fallback; the
                            // _lang.Get calls keep receiving language as given, null or empty
                            // included.
                            var effectiveLang = string.IsNullOrEmpty(language)
                                ? _lang.CurrentLanguage
                                : language;
                            // The words are built from po.Total, not from the paid or remaining
                            // amount, and placed after the localized prefix.
                            string currencyText = string.Concat(_lang.Get(2947, language), NumberToWordsConverter.Convert(po.Total, effectiveLang));
                            col.Item().PaddingTop(15f).Text(currencyText).Bold().Italic().FontSize(10f);

                            // Notes appear only when they contain non-whitespace text, 20 points
                            // below the amount in words.
                            if (!string.IsNullOrWhiteSpace(po.Notes))
                                col.Item().PaddingTop(20f).Text(_lang.Get(584, language) + po.Notes).FontSize(10f);
                        });
                        // The footer combines two localized spans with QuestPDF's current page
                        // number and total page count, filled in at render time on each page.
                        page.Footer().AlignCenter().Text(delegate(TextDescriptor x)
                        {
                            x.Span(_lang.Get(882, language));
                            x.CurrentPageNumber();
                            x.Span(_lang.Get(881, language));
                            x.TotalPages();
                        });
                    }));
    }
}
