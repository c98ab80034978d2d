/*
 * Tests of the thermal print jobs: receipts, the cash drawer kick, product and service order
 * labels, station tickets and service order receipts. Each sends its job through the hardware
 * printing service built by PrintingContainer, with the printer setting pointed at a FakePrinter
 * that listens on a free loopback port. JobAsync hands back the bytes of the first connection. The
 * tests check the job's first and last bytes, or pull its raster out with FindRaster, and Decode
 * turns that raster into a grayscale image so ZXing can read a barcode or QR code from it.
 * NothingListening stands for a printer that cannot be reached: a port that was bound and then let
 * go. Each FakePrinter listens from its constructor onward, so it is created before the print call
 * that connects to it.
 */
using System.Net;
using System.Net.Sockets;
using JalneVik.Application.DTOs;
using JalneVik.Application.Stations;
using JalneVik.Core.Constants;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Shared;
using JalneVik.Tests.Reports;
using ZXing;
using ZXing.Common;

namespace JalneVik.Tests.Printing;

/// <summary>
/// The thermal jobs through HardwarePrintingService, with a TcpListener on 127.0.0.1 standing in
/// for the network printer whose address the settings give.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class PrintingTests
{
    /// <summary>
    /// Checks the receipt framing: a fixed two-byte start, at least one raster block that is not
    /// blank, and a fixed four-byte end.
    /// </summary>
    [Fact]
    public async Task Receipt_arrives_as_escpos_raster_with_cut()
    {
        // Created before the container so the port is already bound when the settings name it.
        using var printer = new FakePrinter();
        await using var printing = await PrintingContainer.CreateAsync(new() { [SettingsKeys.InvoicePrinterName] = printer.Address });
        var service = printing.Hardware;
        var invoice = new Invoice
        {
            InvoiceNumber = "INV-1", SubTotal = 30m, Total = 30m, PaidAmount = 30m,
            Items = { new InvoiceItem { ProductName = "Tea", Quantity = 2, UnitPrice = 15m, Total = 30m } }
        };

        await service.PrintReceiptAsync(invoice);

        // Completes only after the service closes its connection, because ReadJobAsync copies the
        // stream until it ends; otherwise it fails after 20 seconds.
        var job = await printer.JobAsync();
        // job[..2] is the first two bytes of the job; job[^4..] below is the last four.
        Assert.Equal(new byte[] { 0x1B, 0x40 }, job[..2]);
        // FindRaster asserts that at least one raster block exists, so a job without an image
        // fails here.
        var raster = FindRaster(job);
        Assert.True(raster.Height > 0);
        // A raster whose bytes are all zero has no set dot, so this asks for at least one drawn
        // dot.
        Assert.Contains(raster.Bits, b => b != 0);
        Assert.Equal(new byte[] { 0x1D, 0x56, 0x42, 0x00 }, job[^4..]);
    }

    /// <summary>A receipt printer that cannot be reached fails the print, so the sale screen warns that no receipt came out.</summary>
    [Fact]
    public async Task Receipt_to_a_printer_that_cannot_be_reached_fails()
    {
        // The port was free a moment ago and is now closed, so the connection is refused; the
        // receipt path is expected to report this as an InvalidOperationException.
        await using var printing = await PrintingContainer.CreateAsync(new() { [SettingsKeys.InvoicePrinterName] = FakePrinter.NothingListening() });

        await Assert.ThrowsAsync<InvalidOperationException>(() => printing.Hardware.PrintReceiptAsync(
            new Invoice { InvoiceNumber = "INV-4", Total = 5m, Items = { new InvoiceItem { ProductName = "Tea", Quantity = 1, UnitPrice = 5m, Total = 5m } } }));
    }

    [Fact]
    public async Task Receipt_printer_saved_in_printer_setup_gets_the_receipt()
    {
        using var printer = new FakePrinter();
        await using var printing = await PrintingContainer.CreateAsync(new());
        // Built with ActivatorUtilities so its constructor dependencies come from the container,
        // as they would in the running program.
        var setup = ActivatorUtilities.CreateInstance<PrinterSetupDialogViewModel>(printing.Services);
        // Awaiting the load ensures it has finished before the printer name is set below.
        await setup.LoadCommand.ExecutionTask!;

        setup.ReceiptPrinterName = printer.Address;
        await setup.SaveCommand.ExecuteAsync(null);
        // This print reads the printer address that the dialog's save has just stored.
        await printing.Hardware.PrintReceiptAsync(new Invoice { InvoiceNumber = "INV-2", Total = 5m, Items = { new InvoiceItem { ProductName = "Tea", Quantity = 1, UnitPrice = 5m, Total = 5m } } });

        Assert.True(setup.Result.IsCompleted);
        Assert.Equal(new byte[] { 0x1B, 0x40 }, (await printer.JobAsync())[..2]);
    }

    /// <summary>
    /// The body runs in a zone three hours east of UTC, where the two dates name the same instant.
    /// </summary>
    [Fact]
    public Task Receipt_prints_the_stored_utc_sale_time_in_local_time() => ReportsTests.EastOfUtcAsync(async () =>
    {
        await using var printing = await PrintingContainer.CreateAsync(new());
        // The two receipts differ only in how their date is given, so their rasters must match bit
        // for bit.
        var rasters = new List<Raster>();
        // 18:10 UTC is 21:10 three hours east of UTC: both receipts must carry the same date line.
        foreach (var date in new[] { new DateTime(2026, 3, 5, 18, 10, 0, DateTimeKind.Utc), new DateTime(2026, 3, 5, 21, 10, 0, DateTimeKind.Local) })
        {
            // A FakePrinter keeps only its first job, so each pass gets its own printer and points
            // the setting at it.
            using var printer = new FakePrinter();
            await printing.Services.GetRequiredService<ISettingsService>().SetSettingAsync(SettingsKeys.InvoicePrinterName, printer.Address);
            await printing.Hardware.PrintReceiptAsync(new Invoice { InvoiceNumber = "INV-3", Date = date, Total = 5m, Items = { new InvoiceItem { ProductName = "Tea", Quantity = 1, UnitPrice = 5m, Total = 5m } } });
            rasters.Add(FindRaster(await printer.JobAsync()));
        }

        // All other invoice fields are equal, so the same bits mean the same date line was drawn.
        Assert.Equal(rasters[1].Bits, rasters[0].Bits);
    });

    /// <summary>
    /// The drawer reuses FakePrinter as a raw socket target; the Network connection type sends the
    /// kick to CashDrawerIpAddress.
    /// </summary>
    [Fact]
    public async Task Cash_drawer_kick_goes_to_its_network_address()
    {
        using var drawer = new FakePrinter();
        await using var printing = await PrintingContainer.CreateAsync(new()
        {
            [SettingsKeys.CashDrawerConnectionType] = CashDrawerConnectionTypes.Network,
            [SettingsKeys.CashDrawerIpAddress] = drawer.Address
        });
        var service = printing.Hardware;

        await service.OpenCashDrawerAsync();

        // The whole job must be these five bytes, with nothing before or after them.
        Assert.Equal(new byte[] { 0x1B, 0x70, 0x00, 0x19, 0xFA }, await drawer.JobAsync());
    }

    [Fact]
    public async Task Product_label_carries_code128_of_its_barcode()
    {
        using var printer = new FakePrinter();
        await using var printing = await PrintingContainer.CreateAsync(new() { [SettingsKeys.LabelPrinterName] = printer.Address });
        var service = printing.Hardware;
        var product = new Product { Id = 7, Name = "Tea", RetailPrice = 12.5m, Barcodes = { new ProductBarcode { Barcode = "6111234567890", IsDefault = true } } };

        await service.PrintProductLabelAsync(product);

        // Decode looks only for CODE_128, so a code of another format here yields null and fails
        // the test.
        Assert.Equal("6111234567890", Decode(FindRaster(await printer.JobAsync()), BarcodeFormat.CODE_128));
    }

    [Fact]
    public async Task Station_test_ticket_arrives()
    {
        using var printer = new FakePrinter();

        await using var printing = await PrintingContainer.CreateAsync(new());
        // Station prints report the outcome as a bool, true on delivery, where the receipt path
        // above throws on failure.
        Assert.True(await printing.Hardware.PrintStationTestAsync(printer.Address, 80, "Kitchen", null));
        Assert.NotNull(FindRaster(await printer.JobAsync()).Bits);
        // With nothing listening it reports failure.
        Assert.False(await printing.Hardware.PrintStationTestAsync(FakePrinter.NothingListening(), 80, "Kitchen", null));
    }

    [Fact]
    public async Task Station_ticket_arrives_at_the_station_printer()
    {
        using var printer = new FakePrinter();
        var station = new Station { Id = 3, Name = "Grill", PrinterIp = printer.Address };
        var lines = new List<TicketLine> { new(1, "Burger", 2, "no onion", "DineIn", null) };

        await using var printing = await PrintingContainer.CreateAsync(new());
        // The call returns true only when the ticket was sent.
        Assert.True(await printing.Hardware.PrintStationTicketAsync(station, StationTicketKind.New, lines, [], 12, "Sam", "5", null));
        Assert.Contains(FindRaster(await printer.JobAsync()).Bits, b => b != 0);
    }

    [Fact]
    public async Task Service_order_label_carries_the_order_code_as_qr()
    {
        using var printer = new FakePrinter();
        var receipt = new ServiceOrderReceiptDto { OrderNumber = 1042, CustomerName = "Ana", CustomerPhone = "555 0101" };

        await using var printing = await PrintingContainer.CreateAsync(new() { [SettingsKeys.LabelPrinterName] = printer.Address });
        Assert.True(await printing.Hardware.PrintServiceOrderLabelAsync(receipt));

        // The QR code must carry the order number as plain text.
        Assert.Equal("1042", Decode(FindRaster(await printer.JobAsync()), BarcodeFormat.QR_CODE));
    }

    [Fact]
    public async Task Service_order_receipt_arrives_on_the_receipt_printer()
    {
        using var printer = new FakePrinter();
        var receipt = new ServiceOrderReceiptDto
        {
            OrderNumber = 77, CustomerName = "Ana", Total = 40m, Paid = 10m, PaidTotal = 10m, Unpaid = 30m,
            Lines = { new ServiceOrderReceiptLine { Name = "Screen repair", Quantity = 1, UnitPrice = 40m, Total = 40m } }
        };

        await using var printing = await PrintingContainer.CreateAsync(new() { [SettingsKeys.InvoicePrinterName] = printer.Address });
        await printing.Hardware.PrintServiceOrderReceiptAsync(receipt);

        var job = await printer.JobAsync();
        Assert.Contains(FindRaster(job).Bits, b => b != 0);
        // Service order receipts end with the same four bytes as the sale receipt.
        Assert.Equal(new byte[] { 0x1D, 0x56, 0x42, 0x00 }, job[^4..]);
    }

    [Fact]
    public async Task A_printer_that_stops_reading_fails_the_job_instead_of_hanging()
    {
        // Port 0 lets the system pick a free port, read back from LocalEndpoint below.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            // The accept is started before sending so the connection is taken, but the accepted
            // client is never read.
            var accepted = listener.AcceptTcpClientAsync();
            // More than the socket buffers hold, to a printer that takes the connection and reads nothing.
            var sent = NetworkRawPrinterHelper.SendRawAsync("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, new byte[64 * 1024 * 1024]);
            // Kept open and unread until the test ends, so the sender keeps waiting for space.
            using var silent = await accepted;

            // The 30-second WaitAsync throws TimeoutException if the send is still pending, so to
            // pass, SendRawAsync must give up on its own and return false.
            Assert.False(await sent.WaitAsync(TimeSpan.FromSeconds(30)));
        }
        finally
        {
            // In finally so the port is released even when the assertion throws.
            listener.Stop();
        }
    }

    /// <summary>Reads the one code of the given format in a raster, or null.</summary>
    private static string? Decode(Raster raster, BarcodeFormat format)
    {
        // Each raster byte holds eight dots. For example, WidthBytes = 72 gives 576 pixels per
        // row.
        int width = raster.WidthBytes * 8;
        var gray = new byte[width * raster.Height];
        for (int i = 0; i < gray.Length; i++)
        {
            int x = i % width, y = i / width;
            // The most significant bit is the leftmost dot: x = 10 reads byte 1 of row y with mask
            // 0x80 >> 2 = 0x20.
            bool black = (raster.Bits[y * raster.WidthBytes + x / 8] & (0x80 >> (x % 8))) != 0;
            // A set dot is black (0) and a clear dot is white (255), one luminance byte per pixel
            // for Gray8.
            gray[i] = black ? (byte)0 : (byte)255;
        }
        var reader = new BarcodeReaderGeneric { Options = new DecodingOptions { PossibleFormats = [format], TryHarder = true } };
        // ?.Text yields null when ZXing finds no code of that format.
        return reader.Decode(new RGBLuminanceSource(gray, width, raster.Height, RGBLuminanceSource.BitmapFormat.Gray8))?.Text;
    }

    private sealed record Raster(int WidthBytes, int Height, byte[] Bits);

    /// <summary>The raster blocks of a job (GS v 0), stacked into one image.</summary>
    private static Raster FindRaster(byte[] job)
    {
        // Looks for three header bytes, then reads two little-endian 16-bit fields: width in bytes
        // at i+4..i+5 and row count at i+6..i+7. For example, 0x48 0x00 gives 72 bytes.
        int widthBytes = 0, height = 0;
        var bits = new List<byte>();
        // The bound keeps the 8-byte header inside the job; a block whose data runs past the end
        // throws from AsSpan.
        for (int i = 0; i + 8 <= job.Length; i++)
        {
            if (job[i] != 0x1D || job[i + 1] != 0x76 || job[i + 2] != 0x30)
                continue;
            // Only the last block's width is kept, so stacked blocks are read as if all had that
            // width.
            widthBytes = job[i + 4] | job[i + 5] << 8;
            int rows = job[i + 6] | job[i + 7] << 8;
            bits.AddRange(job.AsSpan(i + 8, widthBytes * rows).ToArray());
            height += rows;
            // Together with the loop's i++, this moves i to the first byte after the block's data:
            // 8 header bytes plus widthBytes * rows.
            i += 7 + widthBytes * rows;
        }
        Assert.True(height > 0, "no GS v 0 raster in the job");
        return new Raster(widthBytes, height, bits.ToArray());
    }

    /// <summary>A printer on a free port of 127.0.0.1 that keeps the bytes of its first job.</summary>
    internal sealed class FakePrinter : IDisposable
    {
        /// <summary>
        /// Port 0 makes the system choose a free loopback port.
        /// </summary>
        private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
        private readonly Task<byte[]> _job;

        public FakePrinter()
        {
            _listener.Start();
            // Started in the constructor so an accept is already pending before any print
            // connects; only the first connection is ever read.
            _job = ReadJobAsync();
        }

        public string Address => $"127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}";

        /// <summary>
        /// WaitAsync throws TimeoutException after 20 seconds if no job has completed.
        /// </summary>
        public async Task<byte[]> JobAsync() => await _job.WaitAsync(TimeSpan.FromSeconds(20));

        private async Task<byte[]> ReadJobAsync()
        {
            using var client = await _listener.AcceptTcpClientAsync();
            using var ms = new MemoryStream();
            // CopyToAsync returns only when the client closes its side of the connection.
            await client.GetStream().CopyToAsync(ms);
            return ms.ToArray();
        }

        public void Dispose() => _listener.Stop();

        /// <summary>An address on 127.0.0.1 that nothing listens on.</summary>
        public static string NothingListening()
        {
            // The using stops the listener on return, so the port it bound is closed when the
            // caller gets its number.
            using var gone = new TcpListener(IPAddress.Loopback, 0);
            gone.Start();
            return $"127.0.0.1:{((IPEndPoint)gone.LocalEndpoint).Port}";
        }
    }
}
