/*
 * Maps service options, service order lines and the rows under them to the database through EF
 * Core's fluent API, setting column types, length limits, indexes and delete rules. Options own
 * their parts and order lines own their materials, so deleting the parent deletes those rows too.
 * A product that a part or material points to cannot be deleted, while order lines only lose their
 * links.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;

namespace JalneVik.Infrastructure.Data;

public partial class JalneVikDbContext : DbContext
{
    private void ConfigureServiceParts(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ServiceOption>(entity =>
        {
            entity.Property(o => o.Name).IsRequired().HasMaxLength(150);
            entity.Property(o => o.Price).HasColumnType(ColumnTypes.Money());
            entity.HasIndex(o => o.ServiceItemId);
            // WithOne() with no argument gives parts no navigation back to the option; only the
            // ServiceOptionId key links them.
            entity.HasMany(o => o.Parts).WithOne().HasForeignKey(p => p.ServiceOptionId).OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<ServiceOptionPart>(entity =>
        {
            entity.Property(p => p.Quantity).HasColumnType(ColumnTypes.Quantity());
            entity.HasIndex(p => p.ServiceOptionId);
            // Restrict makes deleting a product fail while any option part still points to it,
            // rather than quietly dropping the part.
            entity.HasOne<Product>().WithMany().HasForeignKey(p => p.ProductId).OnDelete(DeleteBehavior.Restrict);
        });

        modelBuilder.Entity<ServiceOrderMaterial>(entity =>
        {
            entity.Property(m => m.Quantity).HasColumnType(ColumnTypes.Quantity());
            entity.Property(m => m.UnitCost).HasColumnType(ColumnTypes.Money());
            entity.Property(m => m.UnitPrice).HasColumnType(ColumnTypes.Money());
            entity.HasIndex(m => m.ServiceOrderLineId);
            entity.HasOne<Product>().WithMany().HasForeignKey(m => m.ProductId).OnDelete(DeleteBehavior.Restrict);
        });

        modelBuilder.Entity<ServiceOrderPayment>(entity =>
        {
            entity.Property(p => p.Amount).HasColumnType(ColumnTypes.Money());
            entity.Property(p => p.UserName).HasMaxLength(100);
            entity.Property(p => p.Note).HasMaxLength(500);
        });

        modelBuilder.Entity<ServiceOrderLine>(entity =>
        {
            entity.HasMany(l => l.Materials).WithOne().HasForeignKey(m => m.ServiceOrderLineId).OnDelete(DeleteBehavior.Cascade);
            entity.Property(l => l.Name).IsRequired().HasMaxLength(200);
            entity.Property(l => l.Quantity).HasColumnType(ColumnTypes.Money());
            entity.Property(l => l.UnitPrice).HasColumnType(ColumnTypes.Money());
            entity.Property(l => l.LineTotal).HasColumnType(ColumnTypes.Money());
            entity.Property(l => l.CommissionAmount).HasColumnType(ColumnTypes.Money());
            entity.Property(l => l.UnitCost).HasColumnType(ColumnTypes.Money());
            // SetNull keeps the order line when its product is deleted: the key is cleared, but
            // the name, prices and totals stored on the line stay.
            entity.HasOne<Product>().WithMany().HasForeignKey(l => l.ProductId).OnDelete(DeleteBehavior.SetNull);
            entity.HasIndex(l => l.CommissionWorkerId);
            entity.HasOne<ServiceItem>().WithMany().HasForeignKey(l => l.ServiceItemId).OnDelete(DeleteBehavior.SetNull);
            // As with product and service item, deleting a worker only clears this key and leaves
            // the line in place.
            entity.HasOne<Worker>().WithMany().HasForeignKey(l => l.WorkerId).OnDelete(DeleteBehavior.SetNull);
        });
    }
}
