// Stand-in for the hidden-string class Localization.Messages (not in the first commit): every text member returns
// the empty string; nothing is decoded and no text is held here.
namespace Localization;

public static class Messages
{
    public static string EX() => string.Empty;
    public static string UnnamedProduct() => string.Empty;
    public static string Uncategorized() => string.Empty;
    public static string bK() => string.Empty;
    public static string bj() => string.Empty;
    public static string cZ() => string.Empty;
    public static string mY() => string.Empty;
    public static string mx() => string.Empty;
    public static string my() => string.Empty;
}
