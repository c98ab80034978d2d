/*
 * Commission kinds. Percentage is an alias of Percent, and both equal 1.
 */
namespace JalneVik.Core.Enums;

public enum CommissionType
{
    None = 0,
    Percent = 1,
    Fixed = 2,
    Percentage = Percent
}
