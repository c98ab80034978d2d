/*
 * Pairs a quantity with an amount as an undo-return result.
 */
namespace JalneVik.Application.DTOs;

public record UndoReturnResult(decimal Quantity, decimal Amount);
