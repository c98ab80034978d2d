using System;
using System.Text;

namespace JalneVik.Desktop.Utilities
{
    /// <summary>
    /// Arabic text helper class - supports Arabic RTL text shaping, reversal, and ligature handling
    /// </summary>
    public static class ArabicTextHelper
    {
        // Arabic Contextual Presentation Forms (FB50–FDFF and FE70–FEFF)
        // This performs basic shaping and visual reordering for Skia-based rendering.

        private const char ZWJ = '\u200D'; // Zero Width Joiner

        /// <summary>
        /// Fixes a string for Arabic RTL logical display in Skia charts/UI
        /// </summary>
        public static string Fix(string? text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            // Ligatures are merged before shaping, so the joiner pass sees one lam-alef character
            // and not a lam and an alef; the ligature forms fall in the range IsArabic accepts.
            return ApplyEnforcedShaping(ConvertLigatures(text));
        }

        /// <summary>
        /// Fixes a string used as an axis title in LiveChartsCore charts
        /// </summary>
        public static string FixAxisTitle(string? text)
        {
            return Fix(text); 
        }

        /// <summary>
        /// Formats an amount with optional currency unit, shaped and reversed for display
        /// </summary>
        public static string FixAmount(double value, string? unit = null)
        {
            // The unit comes from the argument, then the localized "Common.Currency" text, then a
            // built-in default; a null App.Services or an unregistered service goes straight to
            // the default.
            unit ??= (App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService)) as JalneVik.Desktop.Services.ILocalizationService)?.Get("Common.Currency") ?? eaa.fkk.apG();
            var formattedValue = $"{unit}{eaa.fkk.aGe()}";
            // Fix shaped and reverse to simulate RTL column alignment
            var chars = Fix(formattedValue).ToCharArray();
            // Only the shaped unit and separator are reversed; the number keeps its order: 1234.5
            // formatted N2 as "1,234.50" comes before the unit's reversed characters.
            Array.Reverse(chars);
            return $"{value:N2}" + new string(chars);
        }

        private static string ConvertLigatures(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == 'ل' && i + 1 < s.Length)
                {
                    char? lig = s[i + 1] switch
                    {
                        'آ' => 'ﻵ',
                        'أ' => 'ﻷ',
                        'إ' => 'ﻹ',
                        'ا' => 'ﻻ',
                        _ => null
                    };
                    // The i++ skips the alef folded into the ligature. Only a lam followed by one
                    // of these four alef forms merges, and a lam at the end is copied as is.
                    if (lig.HasValue) { sb.Append(lig.Value); i++; continue; }
                }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        private static string ApplyEnforcedShaping(string s)
        {
            // Zero or one character has no neighbour to join, so it is returned unchanged.
            if (s.Length <= 1) return s;
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                sb.Append(c);

                if (i < s.Length - 1)
                {
                    char next = s[i + 1];
                    // A joiner goes between two Arabic characters only when the first is not in
                    // the apg() set and the second is not hamza.
                    bool b1 = IsArabic(c) && !eaa.fkk.apg().Contains(c);
                    bool b2 = IsArabic(next) && next != 'ء';
                    
                    if (b1 && b2)
                    {
                        sb.Append(ZWJ);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Covers the Arabic block and the presentation-form ranges, so ligatures and already
        /// shaped forms count as Arabic.
        /// </summary>
        private static bool IsArabic(char c) => (c >= 0x0600 && c <= 0x06FF) || (c >= 0xFB50 && c <= 0xFEFF);

        /// <summary>
        /// Splits text into Arabic and non-Arabic runs. Each flushed run is prepended, so the runs
        /// come out in reverse order, and Arabic runs are also reversed inside.
        /// </summary>
        private static string ReorderForDisplay(string s)
        {
            var sb = new StringBuilder();
            var arabicBuffer = new StringBuilder();
            bool wasArabic = false;

            foreach (char c in s)
            {
                // Whitespace, punctuation, symbols, digits and ZWJ join an Arabic run only after
                // it has started. At the start or after non-Arabic text they form a non-Arabic
                // run.
                bool isArabicOrAffix = IsArabic(c) || (wasArabic && IsArabicRenderingTarget(c));

                if (wasArabic != isArabicOrAffix)
                {
                    FlushArabicBuffer(sb, arabicBuffer, wasArabic);
                    wasArabic = isArabicOrAffix;
                }

                arabicBuffer.Append(c);
            }

            FlushArabicBuffer(sb, arabicBuffer, wasArabic);
            return sb.ToString();
        }

        private static void FlushArabicBuffer(StringBuilder sb, StringBuilder buffer, bool wasArabic)
        {
            // Called with an empty buffer when the first character is Arabic, because wasArabic
            // starts false.
            if (buffer.Length == 0) return;
            if (wasArabic)
            {
                var rev = buffer.ToString().ToCharArray();
                Array.Reverse(rev);
                sb.Insert(0, new string(rev));
            }
            else
            {
                sb.Insert(0, buffer.ToString());
            }

            buffer.Clear();
        }

        private static bool IsArabicRenderingTarget(char c) => 
            char.IsWhiteSpace(c) || 
            char.IsPunctuation(c) || 
            char.IsSymbol(c) || 
            char.IsDigit(c) ||
            c == ZWJ;
    }
}
