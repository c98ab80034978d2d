/*
 * Page sizes, a font name and Material palette colours for composing: a PageSize converts its
 * width and height to points when it is built, A4 is built anew on each read, and each colour is
 * parsed once from its hex string.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Helpers
{
    public class PageSize
    {
        public float Width { get; }
        public float Height { get; }

        public PageSize(float width, float height, Unit unit = Unit.Point)
        {
            Width = width.ToPoints(unit);
            Height = height.ToPoints(unit);
        }
    }

    public static class PageSizes
    {
        public static PageSize A4 => new(210, 297, Unit.Millimetre);
    }

    public static class Fonts
    {
        public const string Arial = "Arial";
    }

    /// <summary>The Material palette shades the documents use.</summary>
    public static class Colors
    {
        public static readonly Color Black = "#000000";
        public static readonly Color White = "#FFFFFF";

        public static class Grey
        {
            public static readonly Color Lighten5 = "#FAFAFA";
            public static readonly Color Lighten4 = "#F5F5F5";
            public static readonly Color Lighten3 = "#EEEEEE";
            public static readonly Color Lighten2 = "#E0E0E0";
            public static readonly Color Lighten1 = "#BDBDBD";
            public static readonly Color Medium = "#9E9E9E";
            public static readonly Color Darken1 = "#757575";
            public static readonly Color Darken2 = "#616161";
            public static readonly Color Darken3 = "#424242";
            public static readonly Color Darken4 = "#212121";
        }

        public static class Blue
        {
            public static readonly Color Lighten5 = "#E3F2FD";
            public static readonly Color Lighten4 = "#BBDEFB";
            public static readonly Color Medium = "#2196F3";
            public static readonly Color Darken2 = "#1976D2";
            public static readonly Color Darken3 = "#1565C0";
            public static readonly Color Darken4 = "#0D47A1";
        }

        public static class Red
        {
            public static readonly Color Lighten5 = "#FFEBEE";
            public static readonly Color Lighten4 = "#FFCDD2";
            public static readonly Color Lighten3 = "#EF9A9A";
            public static readonly Color Medium = "#F44336";
            public static readonly Color Darken1 = "#E53935";
            public static readonly Color Darken2 = "#D32F2F";
            public static readonly Color Darken3 = "#C62828";
            public static readonly Color Darken4 = "#B71C1C";
        }

        public static class Green
        {
            public static readonly Color Lighten5 = "#E8F5E9";
            public static readonly Color Medium = "#4CAF50";
            public static readonly Color Darken1 = "#43A047";
            public static readonly Color Darken2 = "#388E3C";
            public static readonly Color Darken3 = "#2E7D32";
        }

        public static class Orange
        {
            public static readonly Color Lighten5 = "#FFF3E0";
            public static readonly Color Lighten4 = "#FFE0B2";
            public static readonly Color Medium = "#FF9800";
            public static readonly Color Darken2 = "#F57C00";
            public static readonly Color Darken3 = "#EF6C00";
        }
    }
}
