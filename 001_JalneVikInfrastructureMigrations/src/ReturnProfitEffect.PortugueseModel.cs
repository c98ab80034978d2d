/*
 * Describes twelve entity types, column by column, for an Entity Framework Core migration model.
 * Each ConfigureEntity method gets a non-generic EntityTypeBuilder, declares typed properties with
 * their column types, then sets the primary key and indexes, and last maps the type to a table
 * with ToTable. Every property, column type and table name comes from a call on lc.ol, so one name
 * call is repeated wherever the same column appears in Property, HasKey and HasIndex. The methods
 * share no fields and touch only the builder passed in, so they do not depend on one another.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class ReturnProfitEffect : Migration
    {
        private sealed partial class EntityBuilders
        {
            /// <summary>
            /// Declares a single-column key on dM, generated by the database on insert, with
            /// non-indexed and indexed columns beside it. The two nullable properties, ew as int?
            /// and hw as DateTime?, map to nullable columns. Bool, int and DateTime properties map
            /// to NOT NULL columns because their CLR types cannot hold null. Of the strings, only
            /// cv is marked required; with nullable reference types disabled, eY stays optional.
            /// Three separate single-column indexes are declared, one each on eF, cv and ew, not a
            /// single composite index.
            /// </summary>
            internal void ConfigureEntity07(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                // ValueGeneratedOnAdd lets an insert leave dM unset (0) so the store assigns the
                // value. This property is also the one HasKey names below.
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
                ba.Property<System.Nullable<int>>(lc.ol.ew()).HasColumnType(lc.ol.dK());
                ba.Property<System.Nullable<System.DateTime>>(lc.ol.hw()).HasColumnType(lc.ol.dP());
                // The key uses the same lc.ol.dM() call as the property above it. If the column
                // name changes, both calls must still return the same name or the key will name a
                // column that was not declared.
                ba.HasKey(new string[] { lc.ol.dM() });
                ba.HasIndex(new string[] { lc.ol.eF() });
                ba.HasIndex(new string[] { lc.ol.cv() });
                ba.HasIndex(new string[] { lc.ol.ew() });
                // ToTable is called as a static extension method on the builder, so the table name
                // comes from lc.ol.eU() and not from the entity type's name.
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.eU());
            }

            /// <summary>
            /// Declares a table with no generated identity column, keyed by the pair of int columns
            /// eP and fF. Two rows can share eP or share fF, but never both. For example, (1, 5)
            /// and (1, 6) can coexist, while a second (1, 5) breaks the key.
            /// </summary>
            internal void ConfigureEntity08(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.eP()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.fF()).HasColumnType(lc.ol.dK());
                ba.HasKey(new string[] { lc.ol.eP(), lc.ol.fF() });
                // Lookups by eP can use the composite key's index, because eP is its leading
                // column. fF is the second column, so it gets an index of its own for searches
                // that filter on it alone.
                ba.HasIndex(new string[] { lc.ol.fF() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.fW());
            }

            /// <summary>
            /// Configures a row keyed by a generated dM, with several int and bool NOT NULL columns
            /// and a required string limited to 100 characters. It declares no secondary index, so
            /// only dM is indexed.
            /// </summary>
            internal void ConfigureEntity09(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.iw()).HasColumnType(lc.ol.dK());
                // The order in the chain matters little here, but all three settings land on the
                // same cv column: NOT NULL, a maximum length of 100 characters, and the lc.ol.dP()
                // column type.
                ba.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.gt()).HasColumnType(lc.ol.dK());
                // The decimal Il uses the same column-type call (dP) as the string and DateTime
                // columns in this method. Changing that call changes all of them together.
                ba.Property<decimal>(lc.ol.Il()).HasColumnType(lc.ol.dP());
                ba.HasKey(new string[] { lc.ol.dM() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.FL());
            }

            /// <summary>
            /// Configures a wide row keyed by a generated dM. Most of its columns are optional
            /// strings, and only cv is required. The decimal dr is the only property here mapped
            /// with lc.ol.dS(). hw is the only nullable DateTime. Indexes on cv and cw support
            /// lookups by those two strings. cw is not required, so rows with a null cw can also
            /// sit in that index.
            /// </summary>
            internal void ConfigureEntity10(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<string>(lc.ol.eg()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.hW()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eH()).HasColumnType(lc.ol.dP());
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.EO()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.Eo()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eh()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eI()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.cw()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.En()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.ei()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.dr()).HasColumnType(lc.ol.dS());
                ba.Property<System.Nullable<System.DateTime>>(lc.ol.hw()).HasColumnType(lc.ol.dP());
                ba.HasKey(new string[] { lc.ol.dM() });
                ba.HasIndex(new string[] { lc.ol.cv() });
                ba.HasIndex(new string[] { lc.ol.cw() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.cK());
            }

            /// <summary>
            /// Configures rows keyed by a generated dM that hold a decimal hX, three int columns, a
            /// DateTime DG, a bool EC and a required string IC. cx, DG and cu are each indexed on
            /// their own, so a query filtering on two of them can use at most one single-column
            /// index for the first step.
            /// </summary>
            internal void ConfigureEntity11(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.EC()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.IC()).IsRequired().HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.HasKey(new string[] { lc.ol.dM() });
                ba.HasIndex(new string[] { lc.ol.cx() });
                ba.HasIndex(new string[] { lc.ol.DG() });
                ba.HasIndex(new string[] { lc.ol.cu() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.ez());
            }

            /// <summary>
            /// Differs from ConfigureEntity11 mainly in that cy is a nullable int, so a row may
            /// leave it empty. cy still gets an index, alongside cx, cz and cu. The optional string
            /// FJ, the int EK and the bool Ej complete the row.
            /// </summary>
            internal void ConfigureEntity12(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());
                ba.Property<System.Nullable<int>>(lc.ol.cy()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.EC()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                ba.Property<System.DateTime>(lc.ol.cz()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.EK()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.HasKey(new string[] { lc.ol.dM() });
                ba.HasIndex(new string[] { lc.ol.cx() });
                ba.HasIndex(new string[] { lc.ol.cy() });
                ba.HasIndex(new string[] { lc.ol.cz() });
                ba.HasIndex(new string[] { lc.ol.cu() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.cR());
            }

            /// <summary>
            /// Configures rows with two double columns, Jf and JG, both mapped through lc.ol.fd().
            /// cv is required and limited to 50 characters, half the limit that ConfigureEntity09
            /// and ConfigureEntity15 give their cv. FV is the only indexed column besides the key.
            /// </summary>
            internal void ConfigureEntity13(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.FV()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(50).HasColumnType(lc.ol.dP());
                ba.Property<double>(lc.ol.Jf()).HasColumnType(lc.ol.fd());
                ba.Property<double>(lc.ol.JG()).HasColumnType(lc.ol.fd());
                ba.HasKey(new string[] { lc.ol.dM() });
                ba.HasIndex(new string[] { lc.ol.FV() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.FU());
            }

            /// <summary>
            /// The smallest shape here: a generated key, a DateTime, a bool eF and a required
            /// string cv. eF and cv are indexed separately, as in ConfigureEntity07, which has the
            /// same four columns and three more.
            /// </summary>
            internal void ConfigureEntity14(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
                ba.HasKey(new string[] { lc.ol.dM() });
                ba.HasIndex(new string[] { lc.ol.eF() });
                ba.HasIndex(new string[] { lc.ol.cv() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.en());
            }

            /// <summary>
            /// Like ConfigureEntity09 it has a 100-character required cv and no secondary index.
            /// Its two double values fD and fE are nullable, so a row can omit either one without
            /// storing zero.
            /// </summary>
            internal void ConfigureEntity15(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<System.Nullable<double>>(lc.ol.fD()).HasColumnType(lc.ol.fd());
                ba.Property<System.Nullable<double>>(lc.ol.fE()).HasColumnType(lc.ol.fd());
                ba.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.HasKey(new string[] { lc.ol.dM() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.Ft());
            }

            /// <summary>
            /// Configures the widest row in this group, with nearly thirty columns keyed by a
            /// generated dM. Of its decimals, hx, hz and IA use lc.ol.dS(), hY uses lc.ol.hg(), and
            /// FH, FK and dy use lc.ol.dP(), so each column keeps its own column-type call. The
            /// nullable ints cx, Fk and Dr and the nullable DateTime ej can be left empty. Every
            /// other value-type column is NOT NULL.
            /// </summary>
            internal void ConfigureEntity16(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<System.Nullable<int>>(lc.ol.cx()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
                ba.Property<System.Nullable<System.DateTime>>(lc.ol.ej()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eK()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.hx()).HasColumnType(lc.ol.dS());
                ba.Property<decimal>(lc.ol.hY()).HasColumnType(lc.ol.hg());
                ba.Property<int>(lc.ol.dp()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.FH()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.Fh()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.FK()).HasColumnType(lc.ol.dP());
                ba.Property<System.Nullable<int>>(lc.ol.Fk()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.DH()).IsRequired().HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.hy()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.dy()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                ba.Property<System.Nullable<int>>(lc.ol.Dr()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.FI()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.EK()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.hZ()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.DI()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.hz()).HasColumnType(lc.ol.dS());
                ba.Property<string>(lc.ol.Fi()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.HasKey(new string[] { lc.ol.dM() });
                ba.HasIndex(new string[] { lc.ol.cx() });
                ba.HasIndex(new string[] { lc.ol.DG() });
                // DH is both required and under a unique index, so every row must supply a DH
                // value and no two rows may share it. A second insert with the same DH string
                // fails at the database.
                ba.HasIndex(new string[] { lc.ol.DH() }).IsUnique();
                ba.HasIndex(new string[] { lc.ol.DI() });
                ba.HasIndex(new string[] { lc.ol.cu() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.cP());
            }

            /// <summary>
            /// Configures rows keyed by a generated dM, with a required string Ij of up to 100
            /// characters. cy is a NOT NULL int and is indexed, while iY is an optional int with no
            /// index. The decimals hX and gt both use lc.ol.dP().
            /// </summary>
            internal void ConfigureEntity17(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dP());
                ba.Property<System.Nullable<int>>(lc.ol.iY()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.Ij()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.gt()).HasColumnType(lc.ol.dP());
                ba.HasKey(new string[] { lc.ol.dM() });
                ba.HasIndex(new string[] { lc.ol.cy() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.FM());
            }

            /// <summary>
            /// Configures a wide row keyed by a generated dM. It has five single-column indexes: on
            /// the NOT NULL ints cy and Db, and on the nullable ints Dc, fM and gP. The required
            /// strings ee, IB and Es must always hold a value. ee alone is given a database
            /// default.
            /// </summary>
            internal void ConfigureEntity18(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                // HasDefaultValue places a default on the ee column. ValueGeneratedOnAdd tells EF
                // Core that the store may supply the value on insert. So an insert that leaves ee
                // at its CLR default (null) can omit the column and get lc.ol.eJ() from the
                // database, and the required rule still holds.
                ba.Property<string>(lc.ol.ee()).IsRequired().ValueGeneratedOnAdd().HasColumnType(lc.ol.dP())
                    .HasDefaultValue(lc.ol.eJ());
                ba.Property<decimal>(lc.ol.ES()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.dZ()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.dQ()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.ge()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.fc()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.fb()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.fa()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.FI()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.dR()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.Ia()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.IB()).IsRequired().HasColumnType(lc.ol.dP());
                ba.Property<System.Nullable<int>>(lc.ol.Dc()).HasColumnType(lc.ol.dK());
                ba.Property<System.Nullable<int>>(lc.ol.fM()).HasColumnType(lc.ol.dK());
                // Ib is the only decimal here mapped with lc.ol.HZ(). IA and gO use lc.ol.dS(),
                // and the remaining decimals use lc.ol.dP().
                ba.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
                ba.Property<System.Nullable<int>>(lc.ol.gP()).HasColumnType(lc.ol.dK());
                ba.Property<System.Nullable<int>>(lc.ol.gp()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
                ba.Property<string>(lc.ol.Es()).IsRequired().HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.gO()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.dk()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.fm()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.fN()).HasColumnType(lc.ol.dP());
                ba.HasKey(new string[] { lc.ol.dM() });
                ba.HasIndex(new string[] { lc.ol.cy() });
                ba.HasIndex(new string[] { lc.ol.Db() });
                ba.HasIndex(new string[] { lc.ol.Dc() });
                ba.HasIndex(new string[] { lc.ol.fM() });
                ba.HasIndex(new string[] { lc.ol.gP() });
                // The table name comes from lc.ol.cr(). As in every method above, ToTable comes
                // after the key and indexes, and all of them refer to properties declared earlier
                // in the same method.
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.cr());
            }
        }
    }
}
