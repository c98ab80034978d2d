// Stand-in for the hidden-string class _PJ.GJlJYf (not in the first commit): every text member returns
// the empty string; nothing is decoded and no text is held here.
namespace _PJ;

public static class GJlJYf
{
    public static string UFrCet() => string.Empty;
    public static string kRxbOF() => string.Empty;
    public static string wlUOLG() => string.Empty;
}
