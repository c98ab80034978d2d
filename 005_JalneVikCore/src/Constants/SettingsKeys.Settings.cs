namespace JalneVik.Core.Constants;

/// <summary>
/// Keys of the automatic backup settings BackupService reads, and of the business's legal ids the
/// general settings screen keeps.
/// </summary>
public static partial class SettingsKeys
{
    public const string AutoBackupEnabled = "AutoBackupEnabled";
    public const string LastAutoBackupPath = "LastAutoBackupPath";
    public const string AutoBackupInterval = "AutoBackupInterval";
    public const string LastAutoBackupNextDate = "LastAutoBackupNextDate";
    public const string MaxAutoBackupFiles = "MaxAutoBackupFiles";

    public const string CompanyRc = "CompanyRc";
    public const string CompanyNif = "CompanyNif";
    public const string CompanyNis = "CompanyNis";
    public const string CompanyArt = "CompanyArt";
    public const string CompanyActivity = "CompanyActivity";
    public const string CompanyCapital = "CompanyCapital";
    public const string CompanyRib = "CompanyRib";
}
