using System.Linq;
using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Clerk convention: a trailing suffix letter on a scanned code asks to count the product or to show its price.
///
/// <para>
/// <see cref="SearchTermAsync" /> keeps the term as typed when it is a real barcode or the exact reference of a
/// product the search finds. Otherwise it drops the suffix and searches for the rest.
/// </para>
///
/// <para>
/// <see cref="Has" /> only tells whether the term ends in one of the suffixes.
/// </para>
/// </summary>
public static class PriceSuffix
{
    /// <summary>The markers the sale screen reads: wholesale price and retail price.</summary>
    public const string Wholesale = JalneVik.Core.Constants.AppConstants.WholesalePriceBarcodeMarker;
    public const string Retail = JalneVik.Core.Constants.AppConstants.RetailPriceBarcodeMarker;

    /// <summary>
    /// More than one character is required, so stripping the last one never leaves an empty search
    /// term. Both endings are compared ignoring case.
    /// </summary>
    public static bool Has(string code) =>
        code.Length > 1 &&
        (code.EndsWith(eaa.fkk.aqY(), System.StringComparison.OrdinalIgnoreCase) ||
         code.EndsWith(eaa.fkk.aRZ(), System.StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Decides the string to <i>search</i> for a term the user typed: exact barcode as-is, exact product
    /// reference as-is, else the term with its trailing suffix stripped.
    /// </summary>
    public static async Task<string> SearchTermAsync(IProductService products, string term)
    {
        if (!Has(term))
            return term;   // cheap path: no suffix, nothing to strip.

        // Exact barcode wins: a term that is itself a barcode must not lose its last character.
        if (await products.GetByBarcodeAsync(term) is not null)
            return term;

        // A product whose reference is exactly the term keeps the term; anything else loses the suffix.
        var matches = await products.SearchAsync(term);
        // Reference matching ignores case, like the suffix check. Stripping removes exactly one
        // character, so a five-character term is searched as its first four.
        return matches.Any(p => string.Equals(p.Reference, term, System.StringComparison.OrdinalIgnoreCase))
            ? term
            : term[..^1];
    }
}
