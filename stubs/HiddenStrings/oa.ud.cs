// Stand-in for the hidden-string class oa.ud (not in the first commit): every text member returns
// the empty string; nothing is decoded and no text is held here.
namespace oa;

public static class ud
{
    public static string DL() => string.Empty;
    public static string ED() => string.Empty;
    public static string Ed() => string.Empty;
    public static string JJ() => string.Empty;
    public static string JO() => string.Empty;
    public static string Jm() => string.Empty;
    public static string Jo() => string.Empty;
    public static string My() => string.Empty;
    public static string NC() => string.Empty;
    public static string Nb() => string.Empty;
    public static string Nc() => string.Empty;
    public static string bJ() => string.Empty;
    public static string bL() => string.Empty;
    public static string bM() => string.Empty;
    public static string bj() => string.Empty;
    public static string bl() => string.Empty;
    public static string bm() => string.Empty;
    public static string db() => string.Empty;
    public static string jM() => string.Empty;
    public static string mz() => string.Empty;
}
