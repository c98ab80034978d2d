/*
 * Holds the table configuration for the AddServiceOrderEditVersion migration. Seven private static
 * helpers each take an EntityTypeBuilder and configure one entity: its typed properties, the
 * column type of each, an int key that the database generates on add, any single-column indexes,
 * and the table name. Every name and column type comes from a call on lc.ol rather than a literal.
 * In every helper, int and bool properties get the same column-type call, and string and DateTime
 * properties share another. The helpers share no state, and none calls another.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AddServiceOrderEditVersion : Migration
    {
        /// <summary>
        /// Configures an entity with one required string, two nullable ints and five single-column
        /// indexes. The decimal property gets the same column-type call that decimals use in the
        /// other helpers.
        /// </summary>
        private static void ConfigureEntity1(EntityTypeBuilder b)
        {
            // ValueGeneratedOnAdd tells EF Core that the store supplies this key on insert, so new
            // rows are saved without it. Every helper configures its key this way.
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
            b.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());
            // IsRequired makes this column non-nullable. The other string properties here do not
            // call it, so they stay nullable, since reference-type properties are optional unless
            // marked required.
            b.Property<string>(lc.ol.eQ()).IsRequired().HasColumnType(lc.ol.dP());
            b.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            b.Property<System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
            b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
            b.Property<int?>(lc.ol.cu()).HasColumnType(lc.ol.dK());
            // HasKey and HasIndex find their properties by the same name values passed to Property
            // above, so renaming a property means changing every call that uses its name.
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.eP());
            b.HasIndex(lc.ol.eQ());
            b.HasIndex(lc.ol.DG());
            b.HasIndex(lc.ol.eF());
            // Each HasIndex call builds its own single-column index. Five calls give five indexes,
            // not one composite index.
            b.HasIndex(lc.ol.cu());
            b.ToTable(lc.ol.eO());
        }

        private static void ConfigureEntity2(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.Gf()).HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.Jx()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.JY()).HasColumnType(lc.ol.dK());
            // The maximum lengths of 100 and 2000 are stored in the model beside the column type,
            // which still comes from the shared string column-type call.
            b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.Jy()).HasMaxLength(2000).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.Gf());
            b.ToTable(lc.ol.Ge());
        }

        /// <summary>
        /// This entity has no index besides its key. Its properties repeat a subset of those in
        /// ConfigureEntity2, but each builder is configured on its own.
        /// </summary>
        private static void ConfigureEntity3(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
            b.HasKey(lc.ol.dM());
            b.ToTable(lc.ol.Gc());
        }

        /// <summary>
        /// Configures the entity with the most string columns. Two of them are required with a
        /// 100-character limit, and five single-column indexes cover a mix of int, string, DateTime
        /// and int? properties.
        /// </summary>
        private static void ConfigureEntity4(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.EF()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.ie()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.EG()).HasMaxLength(50).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.EH()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.iF()).HasMaxLength(50).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.@if()).HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.iG()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.ig()).HasColumnType(lc.ol.dP());
            b.Property<System.DateTime>(lc.ol.EI()).HasColumnType(lc.ol.dP());
            b.Property<int?>(lc.ol.cu()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.Ec()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.EF());
            b.HasIndex(lc.ol.EG());
            b.HasIndex(lc.ol.EH());
            b.HasIndex(lc.ol.EI());
            b.HasIndex(lc.ol.cu());
            b.ToTable(lc.ol.EE());
        }

        /// <summary>
        /// Configures a small entity with only the key as an index. Its one required string has a
        /// 100-character limit.
        /// </summary>
        private static void ConfigureEntity5(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
            b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.ToTable(lc.ol.ff());
        }

        /// <summary>
        /// In this entity the nullable types decimal? and DateTime? give nullable columns, while
        /// decimal, DateTime and int give non-nullable ones. The nullable and non-nullable forms of
        /// a type use the same column-type call.
        /// </summary>
        private static void ConfigureEntity6(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal?>(lc.ol.ht()).HasColumnType(lc.ol.dS());
            b.Property<System.DateTime?>(lc.ol.hU()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.hu()).HasColumnType(lc.ol.dS());
            b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
            b.Property<System.DateTime>(lc.ol.ct()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.hV()).HasColumnType(lc.ol.dS());
            // Here this property is a non-nullable int, while other helpers declare it as int? or
            // string. Each helper configures its own entity, so these declarations do not affect
            // each other.
            b.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
            b.Property<decimal?>(lc.ol.hv()).HasColumnType(lc.ol.dS());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.ct());
            b.HasIndex(lc.ol.cu());
            b.ToTable(lc.ol.co());
        }

        /// <summary>
        /// Configures an entity with mostly nullable int properties. Five of them, plus the
        /// DateTime property, get single-column indexes, and one int stays non-nullable.
        /// </summary>
        private static void ConfigureEntity7(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
            b.Property<int?>(lc.ol.dn()).HasColumnType(lc.ol.dK());
            b.Property<System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
            b.Property<int?>(lc.ol.Ez()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.cy()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.eA()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.Dp()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP());
            b.Property<int?>(lc.ol.dz()).HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.DX()).HasColumnType(lc.ol.dK());
            // This property is declared as a string here and is not indexed, unlike the int and
            // int? properties that use the same name in other helpers.
            b.Property<string>(lc.ol.cu()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.Ec()).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.dn());
            b.HasIndex(lc.ol.DG());
            b.HasIndex(lc.ol.Ez());
            b.HasIndex(lc.ol.cy());
            b.HasIndex(lc.ol.Dp());
            b.HasIndex(lc.ol.dz());
            // Calling ToTable last sets the table name for everything declared above. The builder
            // keeps all settings whatever order they are given in.
            b.ToTable(lc.ol.dm());
        }
    }
}
