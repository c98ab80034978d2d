/*
 * Compares two instances of the same class property by property. It returns JSON objects that hold
 * only the differing values, old and new. It reads public instance properties by reflection and
 * skips properties typed ICollection<>, List<> or IEnumerable<>, as well as UpdatedAt, CreatedAt,
 * PasswordHash and class-typed properties other than string. When nothing differs it returns a
 * pair of nulls.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalneVik.Application.Helpers;

public static class AuditHelper
{
    public static (string? OldJson, string? NewJson) GetChanges<T>(T oldObj, T newObj) where T : class
    {
        var oldDict = new Dictionary<string, object?>();
        var newDict = new Dictionary<string, object?>();

        var props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

        foreach (var prop in props)
        {
            // Skip collections and timestamps/hashes
            var isCollection = prop.PropertyType.IsGenericType &&
                            (prop.PropertyType.GetGenericTypeDefinition() == typeof(ICollection<>) ||
                                prop.PropertyType.GetGenericTypeDefinition() == typeof(List<>) ||
                                prop.PropertyType.GetGenericTypeDefinition() == typeof(IEnumerable<>));

            if (isCollection || prop.Name == "UpdatedAt" || prop.Name == "CreatedAt" || prop.Name == "PasswordHash")
                continue;

            // Only compare simple types and strings
            if (prop.PropertyType.IsClass && prop.PropertyType != typeof(string)) continue;

            // Read-only properties are left out even when their values differ.
            if (prop.CanWrite)
            {
                var oldVal = prop.GetValue(oldObj);
                var newVal = prop.GetValue(newObj);

                // For example, a property changed from 3 to 5 appears under the same name, as 3 in
                // the old JSON and as 5 in the new.
                if (!Equals(oldVal, newVal))
                {
                    oldDict[prop.Name] = oldVal;
                    newDict[prop.Name] = newVal;
                }
            }
        }

        // Both dictionaries always gain keys together, so checking one is enough.
        if (oldDict.Count == 0) return (null, null);

        var options = new JsonSerializerOptions
        {
            WriteIndented = false,
            ReferenceHandler = ReferenceHandler.IgnoreCycles
        };

        return (
            JsonSerializer.Serialize(oldDict, options),
            JsonSerializer.Serialize(newDict, options)
        );
    }
}
