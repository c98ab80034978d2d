namespace JalneVik.Core.Constants;

/// <summary>
/// Fixed names of the program's files. No other file of the code names the licence file, so its
/// name is the key's own.
/// </summary>
public static partial class JalneVikConstants
{
    /// <summary>The licence file under the local data folder that a backup carries along.</summary>
    public const string LicenseFileName = "LicenseFileName";
}
