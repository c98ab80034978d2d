using System.Threading.Tasks;

namespace JalneVik.Application.Interfaces
{
    /// <summary>
    /// Settings that describe THIS particular computer rather than the company as a whole -
    /// see <c>DeviceOnlySettingsKeys</c>.
    /// </summary>
    public interface IDeviceSettingsService
    {
        /// <summary>
        /// Reads and writes only this computer's own values for keys such as those in
        /// DeviceOnlySettingsKeys.
        /// </summary>
        Task<string?> GetSettingAsync(string key);
        Task SetSettingAsync(string key, string value);
        Task<T?> GetSettingAsync<T>(string key, T? defaultValue = default);
        Task SetSettingAsync<T>(string key, T value);
    }
}
