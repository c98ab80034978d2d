// Stand-in for the hidden-string class ia.li (not in the first commit): every text member returns
// the empty string; nothing is decoded and no text is held here.
namespace ia;

public static class li
{
    public static string BL() => string.Empty;
    public static string BM() => string.Empty;
    public static string BN() => string.Empty;
    public static string BO() => string.Empty;
    public static string BP() => string.Empty;
    public static string BQ() => string.Empty;
    public static string BR() => string.Empty;
    public static string BS() => string.Empty;
    public static string BT() => string.Empty;
    public static string BU() => string.Empty;
    public static string Bl() => string.Empty;
    public static string Bm() => string.Empty;
    public static string Bn() => string.Empty;
    public static string Bo() => string.Empty;
    public static string Bp() => string.Empty;
    public static string Bq() => string.Empty;
    public static string Br() => string.Empty;
    public static string Bs() => string.Empty;
    public static string Bt() => string.Empty;
    public static string Bu() => string.Empty;
}
