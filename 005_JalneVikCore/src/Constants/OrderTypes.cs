/*
 * String order-type codes, with a cycle for stepping through them and a sort rank.
 */
namespace JalneVik.Core.Constants;

public static class OrderTypes
{
    public const string DineIn   = "DineIn";
    public const string Takeaway = "Takeaway";
    public const string Delivery = "Delivery";
    public const string Mixed    = "Mixed";

    /// <summary>
    /// Cycles DineIn → Takeaway → Delivery → DineIn. Mixed, or any unrecognised string, also moves
    /// to DineIn.
    /// </summary>
    public static string Next(string current) => current switch
    {
        DineIn   => Takeaway,
        Takeaway => Delivery,
        _        => DineIn
    };

    /// <summary>
    /// Mixed and any unknown string share rank 3, so they sort after the three named types.
    /// </summary>
    public static int Rank(string type) => type switch
    {
        DineIn => 0,
        Takeaway => 1,
        Delivery => 2,
        _ => 3,
    };
}
