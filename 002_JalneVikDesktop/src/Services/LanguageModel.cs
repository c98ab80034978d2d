/*
 * Pairs a language code with a display name; equality and hashing use Code alone, ignoring Name.
 */
namespace JalneVik.Desktop.Services;

public class LanguageModel
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;

    public override bool Equals(object? obj)
    {
        return obj is LanguageModel other && Code == other.Code;
    }

    /// <summary>
    /// Changing Code after adding the instance to a hash set breaks lookup.
    /// </summary>
    public override int GetHashCode() => Code.GetHashCode();
}
