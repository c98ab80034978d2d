/*
 * Settings, units, colours and text styles for composing: lengths convert to points at 72 per
 * inch, Color holds one ARGB uint that is read from and written as hex, and TextStyle layers by
 * Over, where each value the child sets replaces the parent's.
 */
using System.Globalization;

namespace QuestPDF
{
    /// <summary>Licence switch the callers set before composing (the stand-in only keeps it).</summary>
    public static class Settings
    {
        public static QuestPDF.Infrastructure.LicenseType? License { get; set; }
    }
}

namespace QuestPDF.Infrastructure
{
    public enum LicenseType { Community, Professional, Enterprise }

    /// <summary>
    /// This stub has four units, unlike QuestPDF, whose Unit also offers metres, feet and mils.
    /// </summary>
    public enum Unit { Point, Inch, Centimetre, Millimetre }

    internal static class UnitExtensions
    {
        public static float ToPoints(this float value, Unit unit) => unit switch
        {
            Unit.Inch => value * 72f,
            Unit.Centimetre => value * 72f / 2.54f,
            Unit.Millimetre => value * 72f / 25.4f,
            _ => value
        };
    }

    /// <summary>An ARGB colour; converts to and from "#RRGGBB" / "#AARRGGBB" strings.</summary>
    public readonly struct Color
    {
        public uint Hex { get; }

        public Color(uint argb) => Hex = argb;

        public byte Alpha => (byte)(Hex >> 24);
        public byte Red => (byte)(Hex >> 16);
        public byte Green => (byte)(Hex >> 8);
        public byte Blue => (byte)Hex;

        public static Color FromRGB(byte red, byte green, byte blue)
            => new(0xFF000000u | ((uint)red << 16) | ((uint)green << 8) | blue);

        public static Color FromHex(string hex)
        {
            var h = (hex ?? "").Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4)
                h = string.Concat(h.Select(c => new string(c, 2)));
            var value = uint.Parse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color(h.Length == 6 ? 0xFF000000u | value : value);
        }

        public static implicit operator Color(string hex) => FromHex(hex);
        public static implicit operator string(Color color) => color.ToString();

        public override string ToString() => Alpha == 0xFF ? $"#{Hex & 0xFFFFFF:X6}" : $"#{Hex:X8}";
    }

    public class ImageGenerationSettings
    {
        /// <summary>Dots per inch of the PNG pages.</summary>
        public int RasterDpi { get; set; } = 288;
    }

    public interface IDocument
    {
        void Compose(IDocumentContainer container);
    }

    public interface IDocumentContainer
    {
    }

    public interface IContainer
    {
    }

    /// <summary>A text style; unset values come from the enclosing DefaultTextStyle.</summary>
    public class TextStyle
    {
        internal float? Size { get; init; }
        internal Color? Color { get; init; }
        internal string? Family { get; init; }
        internal int? Weight { get; init; }
        internal bool? IsItalic { get; init; }
        internal bool? Anywhere { get; init; }

        public static TextStyle Default { get; } = new();

        internal static TextStyle Root { get; } = new()
        {
            Size = 12, Color = new Color(0xFF000000u), Weight = 400, IsItalic = false, Anywhere = false
        };

        internal TextStyle With(float? size = null, Color? color = null, string? family = null, int? weight = null,
            bool? italic = null, bool? anywhere = null) => new()
        {
            Size = size ?? Size,
            Color = color ?? Color,
            Family = family ?? Family,
            Weight = weight ?? Weight,
            IsItalic = italic ?? IsItalic,
            Anywhere = anywhere ?? Anywhere
        };

        /// <summary>This style's set values over <paramref name="parent"/>.</summary>
        internal TextStyle Over(TextStyle parent) => parent.With(Size, Color, Family, Weight, IsItalic, Anywhere);
    }
}
