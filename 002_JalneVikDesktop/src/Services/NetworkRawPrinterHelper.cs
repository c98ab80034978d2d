using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net.Sockets;
using System.Threading.Tasks;
using Serilog;

namespace JalneVik.Desktop.Services;

/// <summary>
/// مساعد محسَّن لطباعة الإيصالات عبر الشبكة مباشرة
/// </summary>
public static class NetworkRawPrinterHelper
{
    private const int StripHeight = 200;
    private const int ConnectTimeoutMs = 3000; // مدة الاتصال
    private const int WriteTimeoutMs = 5000;  // مدة كتابة البيانات
    private static readonly TimeSpan StripPause = TimeSpan.FromMilliseconds(150); // فترة سماح لمحاسب Thermal لمعالجة كل قطعة

    /// <summary>
    /// يرسل الأوامر والصورة بدفقات صغيرة مع توقف بين كل دفقة ليتسنى للمحاسب فك التغليف بأمان!
    /// </summary>
    public static async Task<bool> SendReceiptAsync(string ip, int port, byte[] initBytes, Bitmap? monochromeImage, byte[] tailBytes)
    {
        (ip, port) = SplitAddress(ip, port);
        try 
        { 
            using var client = new TcpClient(); 
            // If the connection is not made within 3000 ms, the token cancels ConnectAsync. The
            // exception this throws is caught below and returns false.
            using var cts = new System.Threading.CancellationTokenSource(ConnectTimeoutMs);
            await client.ConnectAsync(ip, port, cts.Token); 
            
            if (!client.Connected) 
            {
                Log.Warning("فشل الاتصال بالطابعة عبر الشبكة: {Ip}:{Port}", ip, port);
                return false;
            }

            client.SendTimeout = WriteTimeoutMs; 
            using var stream = client.GetStream(); 

            // 1. إرسال أوامر التهيئة (Init)
            await stream.WriteAsync(initBytes, 0, initBytes.Length).WaitAsync(TimeSpan.FromMilliseconds(WriteTimeoutMs));

            // 2. إرسال الصورة تدريجياً (Chunked with Bitmap.Clone)
            if (monochromeImage != null && monochromeImage.Width > 0 && monochromeImage.Height > 0)
            {
                await SendImageInStripsAsync(stream, monochromeImage);
            }

            // 3. إرسال أوامر القطع والإغلاق (Tail)
            await stream.WriteAsync(tailBytes, 0, tailBytes.Length).WaitAsync(TimeSpan.FromMilliseconds(WriteTimeoutMs));
            // The final flush runs before reporting success, so true means every write completed.
            await stream.FlushAsync(); 

            return true; 
        }
        catch (Exception ex) 
        { 
            // Every failure, including the connect timeout, is logged and returned as false, so
            // callers never see an exception.
            Log.Error(ex, "فشل الطباعة عبر الشبكة لـ {Ip}:{Port}", ip, port);
            return false; 
        }
    }

    /// <summary>
    /// يقسم صورة الإيصال الطويلة إلى قطع صغيرة كل قطعة 200 بكسل فقط، مع توقف زمني بين القطع ليضمن المحاسب استيعابها
    /// </summary>
    private static async Task SendImageInStripsAsync(NetworkStream stream, Bitmap monochromeImage)
    {
        int width = monochromeImage.Width;
        int height = monochromeImage.Height;

        // طباعة الصورة قطعة بقطعة
        for (int y = 0; y < height; y += StripHeight)
        {
            // The last strip takes whatever rows remain, so a height of 450 is sent as 200, 200
            // and 50.
            int currentStripHeight = Math.Min(StripHeight, height - y);
            // Each strip keeps the source pixel format and is disposed once it has been sent.
            using var stripBitmap = monochromeImage.Clone(new Rectangle(0, y, width, currentStripHeight), monochromeImage.PixelFormat);
            
            // تحويل القطعة إلى بايتات أوامر Epson ESC/POS (GS v 0)
            var stripBytes = ConvertStripToEscPos(stripBitmap);
            await stream.WriteAsync(stripBytes, 0, stripBytes.Length).WaitAsync(TimeSpan.FromMilliseconds(WriteTimeoutMs));
            await stream.FlushAsync();

            // توقف لحظي (allow pause) ليعطي محاسب الطابعة مهلة لفك التغليف
            if (y + StripHeight < height)
            {
                await Task.Delay(StripPause);
            }
        }
    }

    /// <summary>
    /// تحويل قطعة صورة (Strip) إلى أوامر GS v 0
    /// </summary>
    private static unsafe byte[] ConvertStripToEscPos(Bitmap grayBitmap)
    {
        int width = grayBitmap.Width;
        int height = grayBitmap.Height;

        // Rounds up to whole bytes, 8 dots per byte, so a width of 570 or 576 dots both give 72
        // bytes per row.
        int widthBytes = (width + 7) / 8;
        int lowByte = widthBytes & 0xFF;
        int highByte = (widthBytes >> 8) & 0xFF;
        int yLow = height & 0xFF;
        int yHigh = (height >> 8) & 0xFF;

        var list = new List<byte>();
        // GS v 0 header with mode 0, followed by the byte width and the dot height, each as a
        // low/high byte pair; a 200-row strip gives yLow 200 and yHigh 0.
        list.AddRange(new byte[] { 0x1D, 0x76, 0x30, 0x00, (byte)lowByte, (byte)highByte, (byte)yLow, (byte)yHigh });

        // The bits are read as 1 bit per pixel, so each row byte holds 8 pixels and maps directly
        // onto one printer byte.
        var lockBits = grayBitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format1bppIndexed);
        try
        {
            for (int y = 0; y < height; y++)
            {
                byte* rowPtr = (byte*)lockBits.Scan0 + (y * lockBits.Stride);
                for (int xByte = 0; xByte < widthBytes; xByte++)
                {
                    // Any byte index at or past the stride is treated as 255, which becomes 0
                    // after inversion.
                    byte b = xByte < lockBits.Stride ? rowPtr[xByte] : (byte)255;
                    // Inverted (Black = 1, White = 0 for Epson)
                    list.Add((byte)(~b));
                }
            }
        }
        finally
        {
            grayBitmap.UnlockBits(lockBits);
        }

        return list.ToArray();
    }

    /// <summary>
    /// إرسال أوامر خام بسيطة (Cut, Buzzer) بشكل منفصل
    /// </summary>
    public static async Task<bool> SendRawAsync(string ip, int port, byte[] data)
    {
        (ip, port) = SplitAddress(ip, port);
        try 
        { 
            using var client = new TcpClient();
            using var cts = new System.Threading.CancellationTokenSource(ConnectTimeoutMs);
            await client.ConnectAsync(ip, port, cts.Token); 
            
            if (!client.Connected)
            {
                Log.Warning("فشل الاتصال بالطابعة عبر الشبكة: {Ip}:{Port}", ip, port);
                return false;
            }
            
            client.SendTimeout = WriteTimeoutMs; 
            using var stream = client.GetStream(); 
            
            await stream.WriteAsync(data, 0, data.Length).WaitAsync(TimeSpan.FromMilliseconds(WriteTimeoutMs)); 
            await stream.FlushAsync(); 
            
            return true; 
        }
        catch (Exception ex) 
        { 
            Log.Error(ex, "فشل إرسال الأوامر الخام لـ {Ip}:{Port}", ip, port);
            return false; 
        }
    }

    /// <summary>
    /// An address saved as host:port names its own port, which then replaces the one passed.
    /// </summary>
    private static (string Host, int Port) SplitAddress(string address, int port)
    {
        int colon = address.LastIndexOf(':');
        return colon > 0 && address.IndexOf(':') == colon && int.TryParse(address[(colon + 1)..], out var own)
            ? (address[..colon], own)
            : (address, port);
    }
}
