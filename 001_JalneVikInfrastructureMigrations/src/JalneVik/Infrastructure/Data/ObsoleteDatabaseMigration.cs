namespace JalneVik.Infrastructure.Data;

/// <summary>
/// The history row that DatabaseUpgrade's era check looks for in an existing database: a
/// migration id that marks the file as belonging to a data model this version no longer reads.
/// </summary>
public static class ObsoleteDatabaseMigration
{
    /// <summary>EF Core's migrations history table.</summary>
    public const string Table = "__EFMigrationsHistory";
    public const string MigrationIdColumn = "MigrationId";
    public const string MigrationId = "00000000000000_ObsoleteDatabase";
}
