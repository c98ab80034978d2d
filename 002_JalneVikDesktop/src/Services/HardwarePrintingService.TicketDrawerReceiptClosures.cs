using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Serilog;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Stations;

namespace JalneVik.Desktop.Services;

public partial class HardwarePrintingService : IHardwarePrintingService
{
    private sealed partial class g
    {
        /// <summary>
        /// Adds header blocks in a fixed order, each gated by its flag in rsx. The order number and
        /// table number grow from 17/16 pt to 24/22 pt when the station paper is at least 70 mm
        /// wide. The order number needs both its flag and a value in rta, and both table rows skip
        /// blank strings.
        /// </summary>
        internal void A(ColumnDescriptor v)
		        {
		            if (this.rsx.ShowStationName)
		            {
		                v.Item().AlignCenter().PaddingTop(2).Text(this.rsy.Name).FontSize(15).Bold();
		            }
		            // rsz forces the ticket-kind box even when ShowTicketKind is off.
		            if (this.rsx.ShowTicketKind || this.rsz)
		            {
		                v.Item().AlignCenter().PaddingVertical(3).Border(1.5f).PaddingHorizontal(8).PaddingVertical(2)
		                    .Text(this.a).Bold().FontSize(14);
		            }
		            if (this.rsx.ShowOrderNumber && this.rta.HasValue)
		            {
		                v.Item().AlignCenter().Text(this.rsv.texts.Get("Receipt.Title", this.rsw) + " #" + this.rta.Value.ToString())
		                    .Bold().FontSize((float)((this.rsy.PaperWidthMm >= 70) ? 24 : 17));
		            }
		            if (this.rsx.ShowTable && !string.IsNullOrWhiteSpace(this.B))
		            {
		                v.Item().AlignCenter().PaddingVertical(1).Border(1.5f).PaddingHorizontal(10).PaddingVertical(1)
		                    .Text(this.rsv.texts.Get("Common.Table.Label", this.rsw) + " #" + this.B).Bold()
		                    .FontSize((float)((this.rsy.PaperWidthMm >= 70) ? 22 : 16));
		            }
		            if (this.rsx.ShowTable && !string.IsNullOrWhiteSpace(this.b))
		            {
		                v.Item().AlignCenter().PaddingTop(2)
		                    .Text(string.Format(this.rsv.texts.Get("Receipt.Table", this.rsw), this.b)).Bold().FontSize(12);
		            }
		            if (this.rsx.ShowDateTime)
		            {
		                // Invariant culture keeps the separators exactly as written in the
		                // pattern, whatever the machine locale.
		                v.Item().AlignCenter().Text(this.rtb.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)).FontSize(9);
		            }
		            if (this.rsx.ShowCashier && !string.IsNullOrWhiteSpace(C))
		            {
		                v.Item().AlignCenter().Text(this.rsv.texts.Get("Common.Cashier", this.rsw) + this.C).FontSize(9);
		            }
		            v.Item().PaddingVertical(4).LineHorizontal(0.75f);
		
		            // Mirror tickets print rtd and rte as two titled sections split by a thin
		            // rule; any other kind prints one list with the rte items ahead of the rtd
		            // items.
		            if (this.rtc == StationTicketKind.Mirror)
		            {
		                v.Item().PaddingBottom(2).Text(this.rsv.texts.Get("Stations.MirrorHeader.Kitchen", this.rsw)).Bold().FontSize(12);
		                this.A(v, this.rtd);
		                v.Item().PaddingVertical(4).LineHorizontal(0.5f);
		                v.Item().PaddingBottom(2).Text(this.rsv.texts.Get("Stations.MirrorHeader.Drinks", this.rsw)).Bold().FontSize(12);
		                this.A(v, this.rte);
		            }
		            else
		            {
		                this.A(v, this.rte.Concat(this.rtd));
		            }
		            v.Item().PaddingBottom(3);
		        }
    }
    /// <summary>
    /// Renders one ticket line for the station ticket held in rti; rtj caches the row delegate so
    /// repeated calls reuse one instance.
    /// </summary>
    private sealed class H
    {
        public TicketLine rth;
        public g rti;
        public Action<RowDescriptor> rtj;
        public H()
        {
        }
        internal void A(ColumnDescriptor v)
		{
		    v.Item().Row(rtj ?? (rtj = new Action<RowDescriptor>(this.A)));
		    // Notes and order-type labels become extra indented rows under the item row; an empty
		    // label from rti.A hides the order-type row even when ShowOrderType is set.
		    if (rti.rsx.ShowNotes && !string.IsNullOrWhiteSpace(rth.Note))
		    {
		        v.Item().PaddingHorizontal(8).Text("  # " + rth.Note).FontSize(11).Italic();
		    }
		    var orderTypeLabel = rti.A(rth.OrderType);
		    if (rti.rsx.ShowOrderType && orderTypeLabel.Length > 0)
		    {
		        v.Item().PaddingHorizontal(8).Text("  - " + orderTypeLabel).FontSize(10);
		    }
		}
		
		internal void A(RowDescriptor v)
		{
		    // AutoItem sizes the quantity column to its text, and RelativeItem gives the name all
		    // the remaining width.
		    v.AutoItem().PaddingHorizontal(4).Text(HardwarePrintingService.A(this.rth.Quantity) + "x").Bold().FontSize(14);
		    v.RelativeItem().Text(this.rth.Name).Bold().FontSize(14);
		}
    }
    private sealed class h
    {
        public string rtk;
        public h()
        {
        }
        /// <summary>
        /// Errors never escape: a false result from RawPrinterHelper and any exception are only
        /// logged, so callers get no signal that the drawer did not open.
        /// </summary>
        internal void A()
        {
            try
            {
                Log.Information("Sending drawer kick command to printer: {PrinterName}", this.rtk);
                // ESC p 0 25 250  (m=0, t1=25, t2=250)
                // 25 * 2ms = 50ms ON, 250 * 2ms = 500ms OFF.
                byte[] command = { 0x1B, 0x70, 0x00, 0x19, 0xFA };
                Log.Information("Drawer kick bytes: {Bytes}", BitConverter.ToString(command));
                bool success = RawPrinterHelper.SendBytesToPrinter(this.rtk, command);
                if (success)
                {
                    Log.Information("Drawer kick command sent successfully to: {PrinterName}", this.rtk);
                }
                else
                {
                    Log.Information("Drawer kick raw print failed or returned false for: {PrinterName}", this.rtk);
                    Log.Warning("Drawer kick command could not be sent. Check USB cable, drawer cable, printer power. Some drawers need printer power state available for kick.");
                }
            }
            catch (Exception ex)
            {
                Log.Information(ex, "Exception during drawer kick for printer {PrinterName}: {Error}", this.rtk, ex.Message);
                Log.Error(ex, "Failed to send drawer kick command to printer {PrinterName}", this.rtk);
            }
        }
    }
    /// <summary>
    /// Holds the inputs for printing one order receipt; A builds the layout object i, links it back
    /// through ruj and dispatches the finished document.
    /// </summary>
    private sealed class I
    {
        public bool rtl;
        public bool a;
        public double rtm;
        public string rtn;
        public ServiceOrderReceiptDto rto;
        public bool B;
        public int? rtp;
        public string rtq;
        public bool b;
        public HardwarePrintingService rtr;
        public string rts;
        public bool C;
        public bool c;
        public string rtt;
        public string rtu;
        public string rtv;
        public bool D;
        public bool d;
        public bool E;
        public bool e;
        public string rtw;
        public bool F;
        public bool f;
        public string rtx;
        public bool G;
        public string rty;
        public double rtz;
        public I()
        {
        }
        internal void A()
        {
            i v = new i();
            v.ruj = this;

            int dpi = 203;
            v.rua = 72f;

            // When either rtl or a is set, the printer is not queried: rtm picks a 72 mm page at
            // 70 or more, otherwise 48 mm.
            if (rtl || a)
            {
                v.rua = ((rtm >= 70.0) ? 72f : 48f);
            }
            else
            {
                try
                {
                    var printerSettings = new PrinterSettings { PrinterName = rtn ?? string.Empty };
                    if (printerSettings.IsValid)
                    {
                        int maxDpi = 0;
                        // Uses the highest vertical resolution the driver lists, falling back to
                        // the default page resolution when none is above zero.
                        foreach (PrinterResolution res in printerSettings.PrinterResolutions)
                        {
                            if (res.Y > maxDpi)
                            {
                                maxDpi = res.Y;
                            }
                        }
                        dpi = (maxDpi > 0) ? maxDpi : printerSettings.DefaultPageSettings.PrinterResolution.Y;
                        RectangleF printableArea = printerSettings.DefaultPageSettings.PrintableArea;
                        // PrintableArea width is in hundredths of an inch. For example, 300 gives
                        // 3.00 in = 76.2 mm, and the page becomes 74.2 mm after the 2 mm trim.
                        // Widths of 10 mm or less are ignored, so the 72 mm default stays.
                        float calculatedMm = printableArea.Width / 100f * 25.4f;
                        if (calculatedMm > 10f)
                        {
                            v.rua = calculatedMm - 2f;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Whatever width and dpi were already set when the failure occurred stay in
                    // use, and printing continues.
                    Log.Error(ex, "Error reading printer settings for thermal ticket sizing. Printer: {PrinterName}", rtn);
                }
            }

            // The 70 mm threshold selects the wide or narrow font sizes below; 74.2 mm counts as
            // wide, 69.9 mm as narrow.
            v.rue = v.rua >= 70f;
            v.ruc = (v.rue ? 11 : 9);
            v.ruf = (v.rue ? 9.0f : 8);
            v.rui = (v.rue ? 8.0f : 7);

            v.rug = rto.OrderNumber.ToString();

            // Page height in mm, clamped to 250–2500. It is a base of 170, plus 14 per line and 30
            // when the order is delivered or B is set, plus 20 when rtp has a value, plus 6 per
            // asset field. A delivered 5-line order with rtp and 10 asset fields gives 170 + 100 +
            // 20 + 60 = 350; an order with none of these gives 170, raised to 250.
            v.rub = Math.Min(2500f, Math.Max(250f, 170f + (((!rto.IsDelivered && !B) ? 0f : ((float)rto.Lines.Count * 14f + 30f))) + (float)((!rtp.HasValue) ? 0 : 20) + (float)rto.AssetFields.Count * 6f));

            // A configured logo is used only when its file exists; otherwise b set means no logo
            // (null), and b unset means the default logo path.
            v.rud = (string.IsNullOrEmpty(rtq) || !File.Exists(rtq) ? (b ? null : DefaultLogoProvider.GetDefaultLogoFilePath()) : rtq);
            // CreatedAt is treated as UTC regardless of its stored Kind, then shown in local time.
            v.ruh = DateTime.SpecifyKind(rto.CreatedAt, DateTimeKind.Utc).ToLocalTime();

            IDocument document;
            try
            {
                document = v.A();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error generating thermal order receipt document");
                // A layout failure is logged, and nothing is sent to either output path.
                return;
            }

            // With a set, the outer service receives the document plus a function that rebuilds it
            // and a float callback on i. Otherwise it gets the document with dpi, rtl, the printer
            // name, rty and rtz. Both names use the order number and the local time of printing.
            if (a)
            {
                rtr.A(document, () => v.A(), new Action<float>(v.A), $"Order_{rto.OrderNumber}_{DateTime.Now:yyyyMMdd_HHmmss}");
            }
            else
            {
                rtr.A(document, $"Order_{rto.OrderNumber}_{DateTime.Now:yyyyMMdd_HHmmss}", dpi, rtl, rtn, rty, rtz);
            }
        }
    }
    private sealed partial class i
    {
        /// <summary>
        /// Page width in mm; rub is the page height in mm and ruc the default font size in points.
        /// </summary>
        public float rua;
        public float rub;
        public float ruc;
        public string rud;
        public bool rue;
        public float ruf;
        public string rug;
        public DateTime ruh;
        public float rui;
        public I ruj;
        /// <summary>
        /// Delegate caches filled on first use and reused on every later rebuild of the document.
        /// </summary>
        public Func<TextStyle, TextStyle> ruk;
        public Action<ColumnDescriptor> rul;
        public Action<RowDescriptor> rum;
        public Action<RowDescriptor> run;
        public Action<RowDescriptor> ruo;
        public Action<RowDescriptor> rup;
        public Action<RowDescriptor> ruq;
        public Action<RowDescriptor> rur;
        public Action<RowDescriptor> rus;
        public Action<RowDescriptor> rut;
        public Action<RowDescriptor> ruu;
        public Action<RowDescriptor> ruv;
        public Action<RowDescriptor> ruw;
        public Action<ColumnDescriptor> rux;
        public Action<ColumnDescriptor> ruy;
        public Action<PageDescriptor> ruz;
        public i()
        {
        }
        internal IDocument A()
		{
		    return Document.Create(delegate (IDocumentContainer container)
		    {
		        container.Page(ruz ?? (ruz = delegate(PageDescriptor page)
		        {
		            page.Size(this.rua, this.rub, Unit.Millimetre);
		            page.Margin(0f);
		            page.PageColor(Colors.White);
		            // The default style sets size ruc and black text, and takes the font family as
		            // the literal string given.
		            page.DefaultTextStyle(ruk ?? (ruk = (TextStyle x) => x.FontSize((float)this.ruc).FontFamily("Fonts.Name").FontColor(Colors.Black)));
		            // The content container first passes through the outer service's A with rts,
		            // and the container it returns receives the column built by this.A.
		            this.ruj.rtr.A(page.Content(), this.ruj.rts).Column(ruy ?? (ruy = new Action<ColumnDescriptor>(this.A)));
		        }));
		    });
		}
    }
}
