/*
 * Configures a series of EF Core entity types, one method per table, inside the
 * FixCorruptedAuditTexts migration bound to JalneVikDbContext. Each method follows the same
 * pattern: it declares typed properties with a column type, marks the int key as generated on add,
 * sets that key, adds any indexes and finally maps the table name. Every property name, column
 * type and table name is a string returned by a parameterless call on lc.ol. The methods share no
 * state and each touches only the builder passed to it. The IDE0058 suppression lets the fluent
 * calls drop their returned builders without a warning.
 */
#pragma warning disable IDE0058, MA0051 // Anweisung kann irgendwo anders Ergebnisse liefern
using System;
using System.Runtime.CompilerServices;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
#nullable disable


namespace JalneVik.Infrastructure.Migrations;

/// <inheritdoc />
[Migration("20261110103851_FixCorruptedAuditTexts")]
[DbContext(typeof(JalneVikDbContext))]
public partial class FixCorruptedAuditTexts : Migration
{

    [Serializable]
    private sealed partial class A
    {
        /// <summary>
        /// Maps a table with an int key, decimal, string, DateTime and int columns, plus one
        /// single-column, non-unique index on each of cy, DE and cu.
        /// </summary>
        internal void j(EntityTypeBuilder builder)
        {
            // ValueGeneratedOnAdd means EF leaves the key unset on insert and takes the value the
            // database produces. Every method in this class opens with this same line, using dM as
            // the key property and dK as its column type.
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            // This entity's decimal properties use two different column type calls, dS here and HZ
            // further down, so decimals of one entity need not share a storage type.
            builder.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());

            builder.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());

            builder.Property<int>(lc.ol.DE()).HasColumnType(lc.ol.dK());

            builder.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());

            // Under #nullable disable a string property is optional unless IsRequired is called,
            // so this column accepts null.
            builder.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP());

            builder.Property<DateTime>(lc.ol.Ic()).HasColumnType(lc.ol.dP());

            builder.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());

            // HasKey names the same property that was marked as generated on add, making it the
            // single-column primary key.
            builder.HasKey(lc.ol.dM());

            builder.HasIndex(lc.ol.cy());

            builder.HasIndex(lc.ol.DE());

            builder.HasIndex(lc.ol.cu());
            // ToTable comes last and its result is discarded explicitly. The name returned by cs
            // is the table these columns and indexes belong to.
            _ = builder.ToTable(lc.ol.cs());
        }

        /// <summary>
        /// Maps a table with no secondary indexes; this is the only method here that sets precision
        /// on a decimal.
        /// </summary>
        internal void K(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            builder.Property<decimal>(lc.ol.fB()).HasColumnType(lc.ol.dP());

            builder.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());

            builder.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());

            // Bool properties use dK, the same column type call as the int columns, so the flag
            // columns share the int columns' storage type.
            builder.Property<bool>(lc.ol.Ja()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());

            // HasPrecision(18, 2) allows 18 digits, 2 of them after the point, so at most 16
            // digits come before it and 9999999999999999.99 is the largest value.
            builder.Property<decimal>(lc.ol.Ji()).HasColumnType(lc.ol.dP()).HasPrecision(18, 2);

            // IsRequired makes the column non-null, and HasMaxLength(100) caps the stored text at
            // 100 characters.
            builder.Property<string>(lc.ol.JJ()).HasColumnType(lc.ol.dP()).HasMaxLength(100).IsRequired();

            builder.HasKey(lc.ol.dM());

            _ = builder.ToTable(lc.ol.Fx());
        }

        /// <summary>
        /// Maps a small table whose only secondary index is a composite unique one.
        /// </summary>
        internal void k(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            builder.Property<int>(lc.ol.eP()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.Jc()).HasColumnType(lc.ol.dK());

            builder.Property<int>(lc.ol.FZ()).HasColumnType(lc.ol.dK());

            builder.HasKey(lc.ol.dM());

            // The unique index spans FZ and eP together, in that order. Two rows may share an FZ
            // value or an eP value but not both, so (1, 5) and (1, 6) can coexist while a second
            // (1, 5) is refused.
            builder.HasIndex(lc.ol.FZ(), lc.ol.eP()).IsUnique();
            _ = builder.ToTable(lc.ol.FY());
        }

        /// <summary>
        /// Maps a table with non-unique indexes on the int columns cx and cy.
        /// </summary>
        internal void L(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            builder.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());

            builder.Property<decimal>(lc.ol.iA()).HasColumnType(lc.ol.dP());

            builder.Property<int>(lc.ol.ia()).HasColumnType(lc.ol.dK());

            builder.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());

            builder.Property<DateTime>(lc.ol.iB()).HasColumnType(lc.ol.dP());

            builder.HasKey(lc.ol.dM());

            builder.HasIndex(lc.ol.cx());

            builder.HasIndex(lc.ol.cy());
            _ = builder.ToTable(lc.ol.dv());
        }

        /// <summary>
        /// Maps a table of decimal, bool, int and DateTime columns keyed only by dM, with no
        /// secondary index.
        /// </summary>
        internal void l(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            builder.Property<decimal>(lc.ol.hx()).HasColumnType(lc.ol.dP());

            builder.Property<decimal>(lc.ol.hY()).HasColumnType(lc.ol.dP());

            builder.Property<bool>(lc.ol.ib()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.iC()).HasColumnType(lc.ol.dK());

            builder.Property<decimal>(lc.ol.ic()).HasColumnType(lc.ol.dP());

            builder.Property<int>(lc.ol.iD()).HasColumnType(lc.ol.dK());

            builder.Property<DateTime>(lc.ol.hw()).HasColumnType(lc.ol.dP());

            builder.HasKey(lc.ol.dM());
            _ = builder.ToTable(lc.ol.dW());
        }

        /// <summary>
        /// Maps a table indexed by the DateTime column ct and by the int column Db.
        /// </summary>
        internal void M(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            builder.Property<decimal>(lc.ol.ik()).HasColumnType(lc.ol.dS());

            builder.Property<DateTime>(lc.ol.ct()).HasColumnType(lc.ol.dP());

            builder.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());

            builder.Property<decimal>(lc.ol.iL()).HasColumnType(lc.ol.dS());

            builder.HasKey(lc.ol.dM());

            builder.HasIndex(lc.ol.ct());

            builder.HasIndex(lc.ol.Db());
            _ = builder.ToTable(lc.ol.EW());
        }

        /// <summary>
        /// Maps a three-property table with a single index on its DateTime column Fs.
        /// </summary>
        internal void m(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            builder.Property<int>(lc.ol.Jd()).HasColumnType(lc.ol.dK());

            builder.Property<DateTime>(lc.ol.Fs()).HasColumnType(lc.ol.dP());

            builder.HasKey(lc.ol.dM());

            builder.HasIndex(lc.ol.Fs());
            _ = builder.ToTable(lc.ol.Fr());
        }

        /// <summary>
        /// Maps a table with four required strings and no secondary index.
        /// </summary>
        internal void N(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            // Each IsRequired string in this method becomes a non-null column, unlike the optional
            // strings in other tables.
            builder.Property<string>(lc.ol.iN()).HasColumnType(lc.ol.dP()).IsRequired();

            builder.Property<string>(lc.ol.ie()).HasColumnType(lc.ol.dP()).IsRequired();

            // The @ prefix is needed because in is a C# keyword; the call is the method named in.
            builder.Property<decimal>(lc.ol.@in()).HasColumnType(lc.ol.dP());

            builder.Property<decimal>(lc.ol.iO()).HasColumnType(lc.ol.dP());

            builder.Property<string>(lc.ol.IB()).HasColumnType(lc.ol.dP()).IsRequired();

            builder.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.dP());

            builder.Property<string>(lc.ol.io()).HasColumnType(lc.ol.dP()).IsRequired();

            builder.Property<decimal>(lc.ol.hz()).HasColumnType(lc.ol.dP());

            builder.Property<DateTime>(lc.ol.EI()).HasColumnType(lc.ol.dP());

            builder.Property<decimal>(lc.ol.gO()).HasColumnType(lc.ol.dP());

            builder.HasKey(lc.ol.dM());
            _ = builder.ToTable(lc.ol.ek());
        }

        /// <summary>
        /// Maps the widest table here, mixing optional and required columns with seven secondary
        /// indexes.
        /// </summary>
        internal void n(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            // ValueGeneratedOnAdd is paired with HasDefaultValue. When the string is left null on
            // insert, EF omits the column and the database writes the value from eJ, so the
            // required rule still holds.
            builder.Property<string>(lc.ol.ee()).HasColumnType(lc.ol.dP()).IsRequired().ValueGeneratedOnAdd().HasDefaultValue(lc.ol.eJ());

            // int? makes fe and eP optional columns. In k, eP is a plain int, because each method
            // configures a separate entity.
            builder.Property<int?>(lc.ol.fe()).HasColumnType(lc.ol.dK());

            builder.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());

            builder.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());

            builder.Property<bool>(lc.ol.fn()).HasColumnType(lc.ol.dK());

            builder.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());

            builder.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.Ev()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.ed()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.ID()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.FG()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.eE()).HasColumnType(lc.ol.dK());

            builder.Property<decimal>(lc.ol.Id()).HasColumnType(lc.ol.HZ());

            builder.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).IsRequired();

            // IE uses Hz, a call that differs from HZ only by case. C# treats these as separate
            // methods, so keep them apart when editing.
            builder.Property<decimal?>(lc.ol.IE()).HasColumnType(lc.ol.Hz());

            builder.Property<decimal>(lc.ol.ET()).HasColumnType(lc.ol.dS());

            builder.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());

            builder.Property<string>(lc.ol.em()).HasColumnType(lc.ol.dP());

            builder.Property<decimal>(lc.ol.EZ()).HasColumnType(lc.ol.dS());

            // HasMaxLength(40) without IsRequired: null is allowed, but a present value is limited
            // to 40 characters.
            builder.Property<string>(lc.ol.Gb()).HasColumnType(lc.ol.dP()).HasMaxLength(40);

            builder.Property<bool>(lc.ol.Fg()).HasColumnType(lc.ol.dK());

            builder.Property<DateTime?>(lc.ol.Fj()).HasColumnType(lc.ol.dP());

            builder.Property<DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP());

            builder.Property<decimal?>(lc.ol.Ie()).HasColumnType(lc.ol.dS());

            builder.Property<decimal?>(lc.ol.Ey()).HasColumnType(lc.ol.dS());

            builder.Property<decimal?>(lc.ol.EY()).HasColumnType(lc.ol.dP());

            builder.HasKey(lc.ol.dM());

            // None of the seven indexes that start here is unique. They include the optional fe
            // and eP columns and the bool columns DL and eF.
            builder.HasIndex(lc.ol.fe());

            builder.HasIndex(lc.ol.eP());

            builder.HasIndex(lc.ol.DL());

            builder.HasIndex(lc.ol.eF());

            builder.HasIndex(lc.ol.cv());

            builder.HasIndex(lc.ol.em());

            builder.HasIndex(lc.ol.Gb());
            _ = builder.ToTable(lc.ol.ck());
        }

        /// <summary>
        /// Maps a table with a unique string column and two int indexes, one of them on the
        /// nullable Dc.
        /// </summary>
        internal void O(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            builder.Property<string>(lc.ol.Dj()).HasColumnType(lc.ol.dP()).IsRequired();

            builder.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());

            builder.Property<bool>(lc.ol.IF()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.If()).HasColumnType(lc.ol.dK());

            builder.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());

            builder.Property<int?>(lc.ol.Dc()).HasColumnType(lc.ol.dK());

            builder.HasKey(lc.ol.dM());

            // Unique index on the required string Dj, so two rows with the same Dj are refused. In
            // p, Dj is optional and has no index.
            builder.HasIndex(lc.ol.Dj()).IsUnique();

            builder.HasIndex(lc.ol.Db());

            builder.HasIndex(lc.ol.Dc());
            _ = builder.ToTable(lc.ol.cN());
        }

        /// <summary>
        /// Maps a table whose strings carry length caps of 9 and 100 characters and which has no
        /// secondary index.
        /// </summary>
        internal void o(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            builder.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());

            // Required with HasMaxLength(9): a non-null value of at most 9 characters.
            builder.Property<string>(lc.ol.Jm()).HasColumnType(lc.ol.dP()).IsRequired().HasMaxLength(9);

            builder.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());

            builder.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).IsRequired().HasMaxLength(100);

            builder.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());

            builder.HasKey(lc.ol.dM());
            _ = builder.ToTable(lc.ol.fG());
        }

        /// <summary>
        /// Shares DL, eF, cv and JN with o, but caps cv at 50 characters instead of 100 and adds an
        /// index on fF.
        /// </summary>
        internal void P(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());

            builder.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).IsRequired().HasMaxLength(50);

            builder.Property<int>(lc.ol.fF()).HasColumnType(lc.ol.dK());

            builder.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());

            builder.HasKey(lc.ol.dM());

            builder.HasIndex(lc.ol.fF());
            _ = builder.ToTable(lc.ol.fH());
        }

        /// <summary>
        /// Maps a table with optional strings, nullable decimals and non-unique indexes on eF and
        /// Db.
        /// </summary>
        internal void p(EntityTypeBuilder builder)
        {
            builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());

            builder.Property<string>(lc.ol.Dj()).HasColumnType(lc.ol.dP());

            builder.Property<decimal>(lc.ol.ES()).HasColumnType(lc.ol.Hz());

            builder.Property<decimal>(lc.ol.ec()).HasColumnType(lc.ol.dS());

            builder.Property<bool>(lc.ol.IG()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.ed()).HasColumnType(lc.ol.dK());

            builder.Property<bool>(lc.ol.eE()).HasColumnType(lc.ol.dK());

            builder.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());

            builder.Property<decimal>(lc.ol.ET()).HasColumnType(lc.ol.dP());

            // EZ is decimal? here, while n declares EZ as a non-nullable decimal. The same name
            // call can carry different nullability in each entity.
            builder.Property<decimal?>(lc.ol.EZ()).HasColumnType(lc.ol.dS());

            // Es is the only required string in this table; Dj, Ig and IH stay optional.
            builder.Property<string>(lc.ol.Es()).HasColumnType(lc.ol.dP()).IsRequired();

            builder.Property<string>(lc.ol.Ig()).HasColumnType(lc.ol.dP());

            builder.Property<string>(lc.ol.IH()).HasColumnType(lc.ol.dP());

            builder.Property<decimal?>(lc.ol.Ey()).HasColumnType(lc.ol.dS());

            builder.HasKey(lc.ol.dM());

            builder.HasIndex(lc.ol.eF());

            builder.HasIndex(lc.ol.Db());
            // As in every method, the table name is applied after the key and indexes have been
            // configured.
            _ = builder.ToTable(lc.ol.cn());
        }

    }
}
#pragma warning restore IDE0058
