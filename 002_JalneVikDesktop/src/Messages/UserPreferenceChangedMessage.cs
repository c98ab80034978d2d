/*
 * Immutable record of one user's changed preference: user id, key and value, all fixed at
 * construction without validation.
 */
namespace JalneVik.Desktop.Messages
{
    public class UserPreferenceChangedMessage
    {
        public int UserId { get; }
        public string Key { get; }
        public string Value { get; }

        public UserPreferenceChangedMessage(int userId, string key, string value)
        {
            UserId = userId;
            Key = key;
            Value = value;
        }
    }
}
