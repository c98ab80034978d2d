/*
 * Compares two objects of the same type property by property. It returns the old and new values of
 * the properties that differ, as two compact JSON objects keyed by property name.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace JalneVik.Application.Helpers
{
    public static class AuditHelper
    {
        public static (string? oldVal, string? newVal) GetChanges<T>(T oldObj, T newObj) where T : class
        {
            var changedOld = new Dictionary<string, object?>();
            var changedNew = new Dictionary<string, object?>();

            // Only public instance properties declared on T are read, and T is the static type
            // argument, not the runtime type.
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var prop in properties)
            {
                if (prop.PropertyType.IsGenericType &&
                   (prop.PropertyType.GetGenericTypeDefinition() == typeof(ICollection<>) ||
                    prop.PropertyType.GetGenericTypeDefinition() == typeof(List<>) ||
                    prop.PropertyType.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
                    continue;
                if (prop.Name == "CreatedAt" || prop.Name == "UpdatedAt" || prop.Name == "Id" || prop.Name == "LogoData") continue;
                // Any reference type other than string is skipped, so only value types, enums,
                // nullables and strings are compared.
                if (prop.PropertyType.IsClass && prop.PropertyType != typeof(string)) continue;

                if (!prop.CanWrite) continue;

                var oldValue = prop.GetValue(oldObj);
                var newValue = prop.GetValue(newObj);

                // Equals compares the boxed values, so two equal ints count as unchanged, and null
                // matches null.
                if (!Equals(oldValue, newValue))
                {
                    changedOld[prop.Name] = oldValue;
                    changedNew[prop.Name] = newValue;
                }
            }

            // When nothing differs, (null, null) is returned instead of two empty JSON objects.
            if (changedOld.Count == 0) return (null, null);

            var options = new JsonSerializerOptions { WriteIndented = false, ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles };
            return (JsonSerializer.Serialize(changedOld, options), JsonSerializer.Serialize(changedNew, options));
        }
    }
}
