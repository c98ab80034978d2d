/*
 * Decodes a scanned scale barcode into a PLU plus optional weight in kilograms and price. Parse
 * trims the input and takes either the raw regex from the config or a pattern that TryBuildPattern
 * makes from the template. It matches with a bounded timeout, requires a named "plu" group and,
 * when configured, checks the EAN-13 check digit. It then reads the weight and price groups
 * through TryParseDecimal using the configured decimal counts. Empty input, pattern problems,
 * non-matches and bad checksums come back as a ScaleParseOutcome with a failure kind; the
 * exceptions caught around the regex are turned into such outcomes.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
namespace JalneVik.Application.Scale;

/// <summary>
/// A scanned barcode after decoding through a <see cref="ScaleBarcodeConfig"/>.
/// <see cref="Code"/> is the (optionally zero-trimmed) PLU, <see cref="RawCode"/> the PLU as scanned;
/// <see cref="WeightKg"/>/<see cref="Price"/> only when the pattern holds and yields those values.
/// </summary>
public sealed record ScaleBarcodeResult(string Code, string RawCode, decimal? WeightKg, decimal? Price);

/// <summary>Success carries a result; Failure carries which kind of failure (plus a detail message).</summary>
public sealed record ScaleParseOutcome(ScaleBarcodeResult? Result, ScaleParseFailure Failure, string? Detail = null)
{
    /// <summary>
    /// Success depends on Result alone; Failure is not consulted.
    /// </summary>
    public bool Success => Result is not null;
}

public static class ScaleBarcodeParser
{
    /// <summary>
    /// Bounds matching time for patterns typed into settings; a timeout is reported as
    /// InvalidPattern rather than thrown.
    /// </summary>
    private static readonly TimeSpan RegexTimeout = TimeSpan.FromMilliseconds(200);

    public static ScaleParseOutcome Parse(string? input, ScaleBarcodeConfig config)
    {
        // Matching and checksum validation both see the input without surrounding whitespace.
        var code = input?.Trim();
        if (string.IsNullOrEmpty(code))
            return new ScaleParseOutcome(null, ScaleParseFailure.Empty);

        string pattern;
        if (config.UseRegex)
        {
            if (string.IsNullOrWhiteSpace(config.Pattern))
                return new ScaleParseOutcome(null, ScaleParseFailure.InvalidPattern, "Regex pattern is empty.");
            pattern = config.Pattern;
        }
        else
        {
            var error = TryBuildPattern(config.Template, out pattern);
            if (error is not null)
                return new ScaleParseOutcome(null, ScaleParseFailure.InvalidPattern, error);
        }

        Match match;
        try
        {
            // The regex is built on every call; an invalid raw pattern throws ArgumentException
            // here, which is caught below.
            var regex = new Regex(pattern, RegexOptions.CultureInvariant, RegexTimeout);
            match = regex.Match(code);
        }
        catch (ArgumentException ex)
        {
            return new ScaleParseOutcome(null, ScaleParseFailure.InvalidPattern, ex.Message);
        }
        catch (RegexMatchTimeoutException)
        {
            return new ScaleParseOutcome(null, ScaleParseFailure.InvalidPattern, "Pattern matching timed out.");
        }

        if (!match.Success)
            return new ScaleParseOutcome(null, ScaleParseFailure.NoMatch);

        var pluGroup = match.Groups["plu"];
        // A raw regex may lack a "plu" group or let it match empty; both are treated as a pattern
        // error, not a NoMatch.
        if (!pluGroup.Success || pluGroup.Length == 0)
            return new ScaleParseOutcome(null, ScaleParseFailure.InvalidPattern, "Pattern has no {plu} placeholder.");

        // The checksum runs on the whole trimmed input, and only after the pattern has matched.
        if (config.ValidateEan13Checksum && !HasValidEan13Checksum(code))
            return new ScaleParseOutcome(null, ScaleParseFailure.BadChecksum);

        var pluRaw = pluGroup.Value;
        // With trimming, "00042" becomes "42" and "00000" becomes "0"; RawCode keeps the scanned
        // digits.
        var plu = NormalizePlu(pluRaw, config.TrimPluLeadingZeros);

        decimal? weight = null;
        var weightGroup = match.Groups["weight"];
        // Unparsable weight digits leave weight null instead of failing the whole parse.
        if (weightGroup.Success && TryParseDecimal(weightGroup.Value, config.WeightDecimals, out var rawWeight))
        {
            // Template "20{PLU:5}{WEIGHT:6}0" on "20000420012500" gives weight digits "001250";
            // with 3 decimals that is 1.250, which stays 1.250 for Kilogram or becomes 0.00125 for
            // Gram.
            weight = config.WeightUnit == ScaleWeightUnit.Gram ? rawWeight / 1000m : rawWeight;
        }

        decimal? price = null;
        var priceGroup = match.Groups["price"];
        if (priceGroup.Success && TryParseDecimal(priceGroup.Value, config.PriceDecimals, out var rawPrice))
        {
            price = rawPrice;
        }

        return new ScaleParseOutcome(new ScaleBarcodeResult(plu, pluRaw, weight, price), ScaleParseFailure.None);
    }

    /// <summary>
    /// Converts a human template (e.g. "20{PLU:5}{WEIGHT:6}") into an anchored, culture-invariant regex.
    /// Returns the built pattern via <paramref name="pattern"/>; returns a human-readable error message,
    /// or null on success. Fixed-width {TOKEN:n} keeps a literal prefix digit from greedily swallowing a
    /// wider scale group.
    /// </summary>
    public static string? TryBuildPattern(string? template, out string pattern)
    {
        pattern = string.Empty;
        if (string.IsNullOrWhiteSpace(template))
            return "Template is empty.";

        // The pattern is anchored at both ends, but '$' is added only after every check passes.
        // For example, "20{PLU:5}{WEIGHT:6}0" builds ^20(?<plu>\d{5})(?<weight>\d{6})0$.
        var sb = new StringBuilder("^");
        var usedGroupNames = new HashSet<string>();

        for (var i = 0; i < template.Length; i++)
        {
            var ch = template[i];
            if (ch == '{')
            {
                // Takes the first '}' after the '{', so a nested '{' ends up inside the token and
                // is rejected as an unknown name or a bad width.
                var close = template.IndexOf('}', i);
                if (close < 0)
                    return "Template has an unterminated placeholder.";
                var token = template.Substring(i + 1, close - i - 1).Trim();

                // Split {NAME:width} form if present.
                var name = token;
                var width = 0;
                var colon = token.IndexOf(':');
                if (colon >= 0)
                {
                    name = token.Substring(0, colon).Trim();
                    // Width must be plain digits from 1 to 40; a width of 0 here means no width
                    // was given, which produces a variable \d+ group.
                    if (!int.TryParse(token.Substring(colon + 1).Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out width) || width < 1 || width > 40)
                        return $"Template has an invalid width in '{{{token}}}'.";
                }

                // Names are case-insensitive and trimmed, so "{ plu : 5 }" reads as PLU with width
                // 5.
                switch (name.ToUpperInvariant())
                {
                    case "PLU":
                        // HashSet.Add returns false for a name already seen, which is how repeats
                        // are detected.
                        if (!usedGroupNames.Add("plu"))
                            return "Template repeats {PLU}.";
                        sb.Append(width > 0 ? $@"(?<plu>\d{{{width}}})" : @"(?<plu>\d+)");
                        break;
                    case "WEIGHT":
                        if (!usedGroupNames.Add("weight"))
                            return "Template repeats {WEIGHT}.";
                        sb.Append(width > 0 ? $@"(?<weight>\d{{{width}}})" : @"(?<weight>\d+)");
                        break;
                    case "PRICE":
                        if (!usedGroupNames.Add("price"))
                            return "Template repeats {PRICE}.";
                        sb.Append(width > 0 ? $@"(?<price>\d{{{width}}})" : @"(?<price>\d+)");
                        break;
                    case "CHECK":
                        // CHECK is not captured and may appear more than once; with no width it
                        // matches exactly one digit.
                        sb.Append(width > 0 ? $@"\d{{{width}}}" : @"\d");
                        break;
                    default:
                        return $"Template uses an unknown placeholder '{{{token}}}'.";
                }

                // Jumps to the closing brace; the loop increment then steps past it.
                i = close;
            }
            else if (ch == '}')
            {
                return "Template has a stray '}'.";
            }
            else
            {
                // Literal characters are escaped, so a '.' or '+' in the template matches only
                // itself.
                sb.Append(Regex.Escape(ch.ToString()));
            }
        }

        if (!usedGroupNames.Contains("plu"))
            return "Template must contain {PLU}.";
        // A template needs PLU and at least one of WEIGHT or PRICE to yield a usable result.
        if (!usedGroupNames.Contains("weight") && !usedGroupNames.Contains("price"))
            return "Template must contain {WEIGHT} or {PRICE}.";

        sb.Append('$');
        pattern = sb.ToString();
        return null;
    }

    private static string NormalizePlu(string plu, bool trimLeadingZeros)
    {
        if (!trimLeadingZeros)
            return plu;
        // An all-zero PLU is kept as "0" rather than an empty code.
        var trimmed = plu.TrimStart('0');
        return trimmed.Length == 0 ? "0" : trimmed;
    }

    private static bool TryParseDecimal(string raw, int decimals, out decimal result)
    {
        result = 0m;
        // A comma is read as the decimal point, and an explicit separator overrides the configured
        // decimals, so "1,25" gives 1.25.
        var normalized = raw.Trim().Replace(',', '.');
        if (normalized.Contains('.'))
        {
            return decimal.TryParse(normalized, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result);
        }

        // Without a separator, only plain digits are accepted; signs and other characters make the
        // parse fail.
        if (!decimal.TryParse(normalized, NumberStyles.None, CultureInfo.InvariantCulture, out result))
            return false;

        var scale = 1;
        // Decimal counts are clamped to 0..6, so "001250" with 3 decimals gives 1250 / 1000 =
        // 1.25, and a setting of 8 behaves like 6.
        for (var i = 0; i < Math.Clamp(decimals, 0, 6); i++)
            scale *= 10;
        result /= scale;
        return true;
    }

    /// <summary>
    /// Verifies the GS1 EAN-13 check digit on the 13-digit body. Codes of any other length and non-digit
    /// bodies always pass — checksum validation only applies to well-formed 13-digit codes.
    /// </summary>
    public static bool HasValidEan13Checksum(string text)
    {
        // Anything other than exactly 13 ASCII digits passes unchecked.
        if (text.Length != 13 || !text.All(char.IsAsciiDigit))
            return true;

        var sum = 0;
        for (var i = 0; i < 12; i++)
        {
            var digit = text[i] - '0';
            // Even positions (counting from zero) weigh 1 and odd positions weigh 3 across the
            // first twelve digits.
            sum += i % 2 == 0 ? digit : digit * 3;
        }

        // A weighted sum of 89 expects (10 - 9) % 10 = 1; a sum of 90 expects 0.
        var expectedCheckDigit = (10 - sum % 10) % 10;
        return expectedCheckDigit == text[12] - '0';
    }
}
