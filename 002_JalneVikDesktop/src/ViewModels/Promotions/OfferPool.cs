using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using System.Text.Json;

namespace JalneVik.Desktop.ViewModels.Promotions;

/// <summary>
/// Filter state for promotions: audience, period, type, category and strength
/// chips. <see cref="Matches"/> filters policies in memory, <see cref="ToJson"/>
/// stores the state and <see cref="FromJson"/> hydrates it back.
/// </summary>
public sealed class OfferPool
{
    public bool Retail { get; set; }
    public bool Wholesale { get; set; }
    public bool Limited { get; set; }
    public bool Permanent { get; set; }
    public List<int> CategoryIds { get; set; } = new();
    public bool EndingSoon { get; set; }
    public int EndingSoonDays { get; set; } = 3;
    public bool NewOffer { get; set; }
    public int NewDays { get; set; } = 7;
    public bool Percentage { get; set; }
    public bool FixedAmount { get; set; }
    public bool Strong { get; set; }
    public int StrongPercent { get; set; } = 20;

    public bool IsEmpty => !Retail && !Wholesale && !Limited && !Permanent && !EndingSoon &&
                           !NewOffer && !Percentage && !FixedAmount && !Strong && CategoryIds.Count == 0;

    /// <summary>
    /// Whether a policy's own state satisfies every chip that is on. An empty pool
    /// matches all.
    /// </summary>
    public bool Matches(Promotion p, DateTime now)
    {
        if (IsEmpty) return true;

        // Chips within one group are ORed and groups are ANDed; a policy targeting All passes
        // either audience chip.
        if ((Retail || Wholesale)
            && !((Retail && p.AppliesTo is PromotionTarget.Retail or PromotionTarget.All)
                 || (Wholesale && p.AppliesTo is PromotionTarget.Wholesale or PromotionTarget.All)))
            return false;

        if (Limited || Permanent || EndingSoon || NewOffer)
        {
            // Period chips are ORed. The ending-soon window is inclusive at both ends: with the
            // default 3 days, an end within now..now+3 days passes and an already-ended policy
            // does not.
            var per =
                (Limited && p.EndDate.HasValue) ||
                (Permanent && !p.EndDate.HasValue) ||
                (EndingSoon && p.EndDate.HasValue && p.EndDate.Value >= now && p.EndDate.Value <= now.AddDays(EndingSoonDays)) ||
                (NewOffer && p.StartDate >= now.AddDays(-NewDays));
            if (!per) return false;
        }

        if (Percentage || FixedAmount || Strong)
        {
            // Strong compares the converted percent: an amount of 5 on a list price of 25 gives
            // 20, which meets the default threshold of 20.
            var t = Percentage && p.DiscountType == PromotionType.Percentage ||
                    FixedAmount && p.DiscountType == PromotionType.Amount ||
                    (Strong && Pct(p) >= StrongPercent);
            if (!t) return false;
        }

        if (CategoryIds.Count > 0)
        {
            var id = p.Product?.CategoryId;
            // When any category chip is on, a policy without a product or category never passes.
            if (id == null || !CategoryIds.Contains(id.Value)) return false;
        }

        return true;
    }

    /// <summary>Discount as a percent of list price; 0 when the list price is unknown.</summary>
    private static decimal Pct(Promotion e)
    {
        if (e.DiscountType == PromotionType.Percentage) return e.DiscountValue;
        var list = e.Product?.RetailPrice ?? 0;
        // An unknown or zero list price gives 0, so such amount discounts never count as strong.
        return list > 0 ? e.DiscountValue / list * 100m : 0;
    }

    public string ToJson() =>
        JsonSerializer.Serialize(this);

    public static OfferPool FromJson(string? json)
    {
        // Blank, malformed or literal "null" input all fall back to a default pool.
        if (string.IsNullOrWhiteSpace(json)) return new OfferPool();
        try
        {
            return JsonSerializer.Deserialize<OfferPool>(json) ?? new OfferPool();
        }
        catch
        {
            return new OfferPool();
        }
    }
}
