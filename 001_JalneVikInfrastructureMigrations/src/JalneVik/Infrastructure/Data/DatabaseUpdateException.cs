namespace JalneVik.Infrastructure.Data;

/// <summary>Why DatabaseUpgrade.MigrateAsync could not bring the database up to date.</summary>
public enum DatabaseUpdateFailure
{
    /// <summary>The backup, the era check or a migration failed.</summary>
    Failed,
    /// <summary>Another process held the update guard for longer than the wait allowed.</summary>
    Busy
}

/// <summary>
/// Thrown by DatabaseUpgrade.MigrateAsync; Failure says what kind of trouble it was.
/// </summary>
public sealed class DatabaseUpdateException : Exception
{
    public DatabaseUpdateException(DatabaseUpdateFailure failure, string message, Exception? inner = null)
        : base(message, inner)
    {
        Failure = failure;
    }

    public DatabaseUpdateFailure Failure { get; }
}
