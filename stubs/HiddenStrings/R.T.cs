// Stand-in for the hidden-string class R.T (not in the first commit): every text member returns
// the empty string; nothing is decoded and no text is held here.
namespace R;

public static class T
{
    public static string ThánLnHngMcgDchVKhngRng() => string.Empty;
    public static string nDchV() => string.Empty;
}
