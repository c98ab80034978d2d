/*
 * Immutable key-value pair describing a changed setting; both values are fixed at construction.
 */
namespace JalneVik.Desktop.Messages
{
    public class SettingChangedMessage
    {
        public string Key { get; }
        public string Value { get; }

        public SettingChangedMessage(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
