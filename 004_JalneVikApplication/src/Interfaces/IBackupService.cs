/*
 * Contract for automatic and manual database backup, restore and reset; three of its methods
 * return bool outcomes.
 */
using JalneVik.Core.Enums;

namespace JalneVik.Application.Interfaces;

public interface IBackupService
{
    Task CheckAndPerformAutoBackupAsync();
    Task<bool> BackupDatabaseAsync(string destinationPath);
    Task<BusinessType> GetBackupBusinessTypeAsync(string sourcePath);
    Task<bool> RestoreDatabaseAsync(string sourcePath);
    Task<bool> ResetDatabaseAsync();
}
