/*
 * Holds a label variant's brand, size and colour, each possibly null.
 */
namespace JalneVik.Application.DTOs;

public record LabelVariantInfo(string? Brand, string? Size, string? Color);
