/*
 * Five validation modes, with None first and therefore the enum's default value.
 */
namespace JalneVik.Desktop.Behaviors;

public enum ValidationMode
{
    None,
    Numeric,
    Decimal,
    Alpha,
    Alphanumeric
}
