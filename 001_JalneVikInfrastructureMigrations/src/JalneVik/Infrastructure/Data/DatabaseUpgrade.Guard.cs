namespace JalneVik.Infrastructure.Data;

public static partial class DatabaseUpgrade
{
    /// <summary>
    /// Opens the guard file for this process alone. While another process holds it, retries
    /// until <paramref name="wait"/> has passed, then gives up with
    /// <see cref="DatabaseUpdateFailure.Busy"/>. The file is removed when the guard is released.
    /// </summary>
    private static async Task<FileStream> AcquireGuard(string guardPath, TimeSpan wait)
    {
        var giveUpAt = DateTime.UtcNow + wait;
        while (true)
        {
            try
            {
                return new FileStream(guardPath, FileMode.OpenOrCreate, FileAccess.ReadWrite,
                    FileShare.None, 1, FileOptions.DeleteOnClose);
            }
            catch (IOException e) when (IsLockConflict(e))
            {
                if (DateTime.UtcNow >= giveUpAt)
                    throw new DatabaseUpdateException(DatabaseUpdateFailure.Busy,
                        "Another update of the database is still running.", e);
                await Task.Delay(TimeSpan.FromMilliseconds(250));
            }
        }
    }
}
