namespace JalneVik.Core.Enums;

/// <summary>
/// The values are implicit: Piece 0, Kilogram 1, Box 2. Reordering the members changes them.
/// </summary>
public enum UnitType
{
    Piece, // قطعة
    Kilogram, // كيلو
    Box, // علبة 
    Weight = Kilogram,
    Major = Piece
}
