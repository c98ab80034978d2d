/*
 * Maps product variants and the history and asset-value rows of service orders onto the database,
 * and offers two lookups that tell whether a size or colour is still used by any variant. Variants
 * hang off a product and go with it, while their size and colour links block deletion of those
 * rows. History and asset-value rows outlive the status or field they point to. These rules apply
 * only if ConfigureVariantsAndHistory runs while the model is built.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;

namespace JalneVik.Infrastructure.Data;

public partial class JalneVikDbContext : DbContext
{
    public DbSet<ProductVariant> ProductVariants => Set<ProductVariant>();

    public DbSet<ServiceOrderHistory> ServiceOrderHistory => Set<ServiceOrderHistory>();
    public DbSet<ServiceOrderAssetValue> ServiceOrderAssetValues => Set<ServiceOrderAssetValue>();

    /// <summary>
    /// Whether any variant row, deleted ones too, still names the size in one of its three size
    /// slots; such a size cannot be deleted (the foreign keys restrict it).
    /// </summary>
    public Task<bool> SizeUsedByVariantsAsync(int sizeId) =>
        ProductVariants.AnyAsync(v => v.SizeId == sizeId || v.Size2Id == sizeId || v.Size3Id == sizeId);

    /// <summary>Whether any variant row, deleted ones too, still uses the colour.</summary>
    public Task<bool> ColorUsedByVariantsAsync(int colorId) =>
        ProductVariants.AnyAsync(v => v.ColorId == colorId);

    /// <summary>
    /// Called with the builder during model creation; it only declares mappings and touches no
    /// data.
    /// </summary>
    private void ConfigureVariantsAndHistory(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ProductVariant>(e =>
        {
            e.HasIndex(v => v.ProductId);
            // Barcodes must be unique across all variants, so saving a second variant with an
            // existing barcode fails in SaveChanges.
            e.HasIndex(v => v.Barcode).IsUnique();
            e.Property(v => v.Barcode).IsRequired().HasMaxLength(64);
            // Quantities and prices are stored as floating-point columns, so a price such as 0.1
            // is held approximately.
            e.Property(v => v.Quantity).HasColumnType("REAL");
            e.Property(v => v.MinStockLevel).HasColumnType("REAL");
            e.Property(v => v.RetailPrice).HasColumnType("REAL");
            e.Property(v => v.WholesalePrice).HasColumnType("REAL");
            e.Property(v => v.PurchasePrice).HasColumnType("REAL");

            // Deleting a product deletes all of its variants with it.
            e.HasOne(v => v.Product)
             .WithMany(p => p.Variants)
             .HasForeignKey(v => v.ProductId)
             .OnDelete(DeleteBehavior.Cascade);

            // Each of the three size slots, and the colour below, restricts deletion, which is why
            // the usage lookups above check before a size or colour is removed.
            e.HasOne(v => v.Size).WithMany()
             .HasForeignKey(v => v.SizeId)
             .OnDelete(DeleteBehavior.Restrict);

            e.HasOne(v => v.Size2).WithMany()
             .HasForeignKey(v => v.Size2Id)
             .OnDelete(DeleteBehavior.Restrict);

            e.HasOne(v => v.Size3).WithMany()
             .HasForeignKey(v => v.Size3Id)
             .OnDelete(DeleteBehavior.Restrict);

            e.HasOne(v => v.Color).WithMany()
             .HasForeignKey(v => v.ColorId)
             .OnDelete(DeleteBehavior.Restrict);
        });

        // ==================== SERVICE ORDER ASSET VALUES ====================

        modelBuilder.Entity<ServiceOrderAssetValue>(e =>
        {
            e.Property(av => av.FieldName).IsRequired().HasMaxLength(100);
            e.Property(av => av.Value).HasMaxLength(500);
            
            // Deleting an asset field keeps its values and clears AssetFieldId, and the required
            // FieldName still labels them.
            e.HasOne<AssetField>()
                .WithMany()
                .HasForeignKey(av => av.AssetFieldId)
                .OnDelete(DeleteBehavior.SetNull);
        });

        // ==================== SERVICE ORDER HISTORY ====================

        modelBuilder.Entity<ServiceOrderHistory>(e =>
        {
            e.Property(h => h.StatusName).IsRequired().HasMaxLength(100);
            e.Property(h => h.UserName).HasMaxLength(100);
            e.Property(h => h.Note).HasMaxLength(500);

            // Deleting a status keeps history rows and clears StatusId, and StatusName still
            // records what the status was.
            e.HasOne<ServiceOrderStatus>()
                .WithMany()
                .HasForeignKey(h => h.StatusId)
                .OnDelete(DeleteBehavior.SetNull);
        });
    }
}
