/*
 * Builds, for the AddServicesCatalog migration, the columns, keys, indexes and table names of
 * thirteen entity types in the EF Core model that the migration targets, with one method per type
 * that receives an EntityTypeBuilder. Each ConfigureEntityNN method follows the same steps: it
 * declares the properties with their CLR type, nullability, optional length limit and store type,
 * then sets the primary key, any indexes, and finally the table name. Every column name, store
 * type and table name comes from a call on lc.ol, and the same call, such as lc.ol.dM() or
 * lc.ol.dK(), is reused across methods. The methods keep no state of their own and do not call
 * each other, so they can run in any order.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    public partial class AddServicesCatalog : Migration
    {
        private sealed partial class TargetModelEntities
        {
            /// <summary>
            /// Configures one table with a generated key, a mix of required and optional strings,
            /// nullable and non-nullable ints, two decimals, and three non-unique indexes.
            /// </summary>
            internal void ConfigureEntity37(EntityTypeBuilder b)
            {
                // ValueGeneratedOnAdd tells EF Core that the database produces the key on insert,
                // so new rows are sent without it; every method here opens with this same dM() key
                // property.
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                // int? maps to a nullable column, while the plain int and bool properties below
                // map to columns that must always hold a value.
                b.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());
                // Under #nullable disable a string property is optional unless IsRequired is
                // called, so this column accepts null while the Ij and cv columns do not.
                b.Property<string>(lc.ol.IJ()).HasColumnType(lc.ol.dP());
                b.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
                b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.Ij()).IsRequired().HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.IK()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.Ik()).HasColumnType(lc.ol.dP());
                b.Property<int?>(lc.ol.Db()).HasColumnType(lc.ol.dK());
                b.Property<decimal>(lc.ol.EZ()).HasColumnType(lc.ol.dS());
                b.Property<int?>(lc.ol.Fe()).HasColumnType(lc.ol.dK());
                b.Property<decimal>(lc.ol.Ey()).HasColumnType(lc.ol.dS());

                // HasKey must name a property declared above; here the primary key is the single
                // generated dM() column.
                b.HasKey(lc.ol.dM());
                // Plain HasIndex creates a non-unique index, so duplicate values in eP, DU or Db
                // are still accepted.
                b.HasIndex(lc.ol.eP());
                b.HasIndex(lc.ol.DU());
                b.HasIndex(lc.ol.Db());

                // The table name comes from lc.ol.cL(), so whatever that call returns is the table
                // this entity maps to.
                b.ToTable(lc.ol.cL());
            }

            internal void ConfigureEntity38(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                b.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());
                b.Property<int>(lc.ol.JZ()).HasColumnType(lc.ol.dK());
                b.Property<decimal>(lc.ol.Jz()).HasColumnType(lc.ol.dS());
                // This DateTime column uses the same store-type call, lc.ol.dP(), as the string
                // columns, so its storage follows whatever that call yields.
                b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                b.Property<int?>(lc.ol.jA()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                // Required and limited to 150 characters; entities 39, 41 and 42 set the same cv
                // column at 100 instead.
                b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(150).HasColumnType(lc.ol.dP());
                b.Property<decimal>(lc.ol.Ji()).HasColumnType(lc.ol.dS());

                b.HasKey(lc.ol.dM());
                b.HasIndex(lc.ol.eP());

                b.ToTable(lc.ol.GD());
            }

            internal void ConfigureEntity39(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                // Required with a limit of 9 characters, so an empty or null value is refused and
                // a longer one exceeds the model's limit.
                b.Property<string>(lc.ol.IJ()).IsRequired().HasMaxLength(9).HasColumnType(lc.ol.dP());
                b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                b.Property<bool>(lc.ol.ja()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.jB()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
                b.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());

                // This entity has no index beyond its primary key.
                b.HasKey(lc.ol.dM());

                b.ToTable(lc.ol.Gd());
            }

            internal void ConfigureEntity40(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                // All three text columns are required, so a row needs a value in each.
                b.Property<string>(lc.ol.IL()).IsRequired().HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.DV()).IsRequired().HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.Il()).IsRequired().HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());
                // IsUnique makes the database reject a second row with an equal DV value, so an
                // insert or update that repeats one fails.
                b.HasIndex(lc.ol.DV()).IsUnique();

                b.ToTable(lc.ol.cl());
            }

            internal void ConfigureEntity41(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
                // Unlike JN in entity 39, which sits beside an extra required IJ code, this entity
                // has only the shared audit-like columns; no index besides the key.
                b.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.ToTable(lc.ol.fg());
            }

            internal void ConfigureEntity42(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                b.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.Ja()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
                // JB and JC are non-nullable ints, so they default to zero in new objects and
                // cannot be stored as null.
                b.Property<int>(lc.ol.JB()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.fC()).HasColumnType(lc.ol.dP());
                // Optional but capped at 100 characters, unlike fC and Fw, which have no length
                // limit.
                b.Property<string>(lc.ol.Jb()).HasMaxLength(100).HasColumnType(lc.ol.dP());
                b.Property<int>(lc.ol.JC()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.Fw()).HasColumnType(lc.ol.dP());
                b.Property<bool>(lc.ol.FX()).HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.ToTable(lc.ol.Fn());
            }

            internal void ConfigureEntity43(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                // eP is a non-nullable int here, while entities 37 and 38 declare it as int?.
                b.Property<int>(lc.ol.eP()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.Jc()).HasColumnType(lc.ol.dK());
                b.Property<int>(lc.ol.FP()).HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());
                // The pair (FP, eP) must be unique, not each column alone: rows (1, 2) and (1, 3)
                // can coexist, but a second (1, 2) is rejected. FP leads the index, so it also
                // serves lookups on FP by itself.
                b.HasIndex(lc.ol.FP(), lc.ol.eP()).IsUnique();

                b.ToTable(lc.ol.FO());
            }

            internal void ConfigureEntity44(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                // These decimals use lc.ol.HZ() as their store type, where the other entities'
                // decimals use lc.ol.dS().
                b.Property<decimal>(lc.ol.IM()).HasColumnType(lc.ol.HZ());
                b.Property<decimal>(lc.ol.Im()).HasColumnType(lc.ol.HZ());
                b.Property<DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
                b.Property<int?>(lc.ol.eD()).HasColumnType(lc.ol.dK());
                // Db is non-nullable in this entity, while entity 37 declares it as int?, so here
                // every row must carry a value.
                b.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
                b.Property<int?>(lc.ol.Dc()).HasColumnType(lc.ol.dK());
                b.Property<int?>(lc.ol.fM()).HasColumnType(lc.ol.dK());
                b.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
                b.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.em()).HasColumnType(lc.ol.dP());
                b.Property<int>(lc.ol.DX()).HasColumnType(lc.ol.dK());
                b.Property<int?>(lc.ol.cu()).HasColumnType(lc.ol.dK());

                // Five non-unique indexes follow the key; the nullable ones, fM and cu, still
                // index rows whose value is null.
                b.HasKey(lc.ol.dM());
                b.HasIndex(lc.ol.DG());
                b.HasIndex(lc.ol.Db());
                b.HasIndex(lc.ol.fM());
                b.HasIndex(lc.ol.DX());
                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.cQ());
            }

            internal void ConfigureEntity45(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                // Most columns in this entity are optional strings; only cv is required.
                b.Property<string>(lc.ol.eg()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.hW()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.eH()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.Ek()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.EL()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.El()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.EM()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.Em()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.EN()).HasColumnType(lc.ol.dP());
                b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.EO()).HasColumnType(lc.ol.dP());
                b.Property<int>(lc.ol.Eo()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.eh()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.eI()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.cw()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.En()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.ei()).HasColumnType(lc.ol.dP());
                b.Property<decimal>(lc.ol.dr()).HasColumnType(lc.ol.dS());

                b.HasKey(lc.ol.dM());
                // cv is indexed without IsUnique, so several rows may share one required cv value.
                b.HasIndex(lc.ol.cv());

                b.ToTable(lc.ol.cM());
            }

            internal void ConfigureEntity46(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                b.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                b.Property<DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
                // EC and the required IC string describe each row, while Ds and cu are
                // non-nullable ints, both indexed below along with DG.
                b.Property<bool>(lc.ol.EC()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.IC()).IsRequired().HasColumnType(lc.ol.dP());
                b.Property<int>(lc.ol.Ds()).HasColumnType(lc.ol.dK());
                // cu is non-nullable here but declared int? in entity 44, so each row in this
                // table must have a value.
                b.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());
                b.HasIndex(lc.ol.DG());
                b.HasIndex(lc.ol.Ds());
                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.FA());
            }

            internal void ConfigureEntity47(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK());
                b.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                b.Property<bool>(lc.ol.EC()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                // cz is indexed below, next to the non-unique Ds and cu indexes.
                b.Property<DateTime>(lc.ol.cz()).HasColumnType(lc.ol.dP());
                b.Property<int>(lc.ol.EK()).HasColumnType(lc.ol.dK());
                b.Property<int>(lc.ol.Ds()).HasColumnType(lc.ol.dK());
                b.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());
                b.HasIndex(lc.ol.cz());
                b.HasIndex(lc.ol.Ds());
                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.dT());
            }

            internal void ConfigureEntity48(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                // IN is required, while FJ may be null.
                b.Property<string>(lc.ol.IN()).IsRequired().HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                b.Property<DateTime>(lc.ol.In()).HasColumnType(lc.ol.dP());
                b.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());
                // Only cu gets an index besides the key; duplicates are allowed.
                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.cq());
            }

            internal void ConfigureEntity49(EntityTypeBuilder b)
            {
                b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.eM()).IsRequired().HasColumnType(lc.ol.dP());
                b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                b.Property<bool>(lc.ol.Hk()).HasColumnType(lc.ol.dK());
                b.Property<string>(lc.ol.Hm()).HasColumnType(lc.ol.dP());
                // DateTime? makes this the only nullable date column in the file; the other
                // DateTime properties must always be set.
                b.Property<DateTime?>(lc.ol.IO()).HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.HM()).IsRequired().HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.HL()).IsRequired().HasColumnType(lc.ol.dP());
                b.Property<string>(lc.ol.cw()).HasColumnType(lc.ol.dP());
                // Together with eM, HM and HL, FF is one of four required strings; Hm and cw stay
                // optional.
                b.Property<string>(lc.ol.FF()).IsRequired().HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());
                // eM is both required and unique, so every row needs a value that no other row in
                // the table already holds.
                b.HasIndex(lc.ol.eM()).IsUnique();

                b.ToTable(lc.ol.cm());
            }
        }
    }
}
