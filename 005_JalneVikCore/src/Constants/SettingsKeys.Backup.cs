namespace JalneVik.Core.Constants;

/// <summary>
/// Keys of the automatic backup settings BackupService reads.
/// </summary>
public static partial class SettingsKeys
{
    public const string AutoBackupEnabled = "AutoBackupEnabled";
    public const string LastAutoBackupPath = "LastAutoBackupPath";
    public const string AutoBackupInterval = "AutoBackupInterval";
    public const string LastAutoBackupNextDate = "LastAutoBackupNextDate";
    public const string MaxAutoBackupFiles = "MaxAutoBackupFiles";
}
