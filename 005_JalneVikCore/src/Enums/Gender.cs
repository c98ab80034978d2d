/*
 * Two values with implicit numbers: Male is 0 and Female is 1.
 */
namespace JalneVik.Core.Enums;

public enum Gender
{
    Male,
    Female
}
