/*
 * Declares, for an EF Core migration bound to JalneVikDbContext, private static helpers that each
 * describe one entity on the EntityTypeBuilder passed in. Each helper sets the entity's properties
 * with their store column types, its primary key, any indexes and the table it maps to. Every
 * property name, column type and table name comes from a call on lc.ol rather than a literal, so
 * renaming a column means changing what that call returns. The helpers keep no state and return
 * nothing; each only adds configuration to the builder it receives, so they do not depend on one
 * another's call order.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Infrastructure.Migrations;

/// <inheritdoc />
[DbContext(typeof(JalneVikDbContext))]
[Migration("20261206171830_ReturnProfitEffect")]
public partial class ReturnProfitEffect : Migration
{
    /// <summary>
    /// Every helper starts and ends the same way: the property named by lc.ol.dM() is an int the
    /// database generates on insert and is the sole primary key. Changing lc.ol.dM() or lc.ol.dK()
    /// therefore changes the key of every table here. This helper gives three int columns separate
    /// non-unique indexes, so repeated values stay allowed.
    /// </summary>
    private static void ConfigureEntityLowerJ(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
        ba.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
        ba.Property<int>(lc.ol.DE()).HasColumnType(lc.ol.dK());
        // The decimal? type makes this column optional, while the non-nullable value types around
        // it are mapped as required.
        ba.Property<decimal?>(lc.ol.gt()).HasColumnType(lc.ol.dP());
        ba.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
        // A string without IsRequired stays nullable, unlike the strings marked IsRequired in
        // later helpers.
        ba.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP());
        ba.Property<DateTime>(lc.ol.Ic()).HasColumnType(lc.ol.dP());
        ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
        ba.HasKey(lc.ol.dM());
        ba.HasIndex(lc.ol.cy());
        ba.HasIndex(lc.ol.DE());
        ba.HasIndex(lc.ol.cu());
        ba.ToTable(lc.ol.cs());
    }

    /// <summary>
    /// Bool properties take their column type from lc.ol.dK(), the same call used for the int key,
    /// so bools share a store type with integers in every helper.
    /// </summary>
    private static void ConfigureEntityUpperK(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<decimal>(lc.ol.fB()).HasColumnType(lc.ol.dP());
        ba.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
        ba.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.Ja()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
        // HasPrecision(18, 2) allows 18 digits with 2 after the point, so values run up to
        // 9999999999999999.99. An explicit column type from lc.ol.dP() is also set on the same
        // property.
        ba.Property<decimal>(lc.ol.Ji()).HasPrecision(18, 2).HasColumnType(lc.ol.dP());
        // IsRequired makes the column non-nullable, and HasMaxLength caps it at 100 characters.
        ba.Property<string>(lc.ol.JJ()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
        ba.HasKey(lc.ol.dM());
        ba.ToTable(lc.ol.Fx());
    }

    private static void ConfigureEntityLowerK(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<int>(lc.ol.eP()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.Jc()).HasColumnType(lc.ol.dK());
        ba.Property<int>(lc.ol.FZ()).HasColumnType(lc.ol.dK());
        ba.HasKey(lc.ol.dM());
        // Unique composite index on two columns, in the order listed. Either value alone may
        // repeat, but each pair must be unique: (1, 5) and (1, 6) can coexist, while a second (1,
        // 5) is refused.
        ba.HasIndex(lc.ol.FZ(), lc.ol.eP()).IsUnique();
        ba.ToTable(lc.ol.FY());
    }

    private static void ConfigureEntityUpperL(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());
        ba.Property<decimal>(lc.ol.iA()).HasColumnType(lc.ol.dP());
        ba.Property<int>(lc.ol.ia()).HasColumnType(lc.ol.dK());
        // The int named by lc.ol.cy() is also declared and indexed in the helper for the
        // lc.ol.cs() table, so both tables carry an indexed int under that name.
        ba.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
        ba.Property<DateTime>(lc.ol.iB()).HasColumnType(lc.ol.dP());
        ba.HasKey(lc.ol.dM());
        ba.HasIndex(lc.ol.cx());
        ba.HasIndex(lc.ol.cy());
        ba.ToTable(lc.ol.dv());
    }

    /// <summary>
    /// The primary key is the only index declared, so filters on the other columns get no index
    /// from this configuration.
    /// </summary>
    private static void ConfigureEntityLowerL(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<decimal>(lc.ol.hx()).HasColumnType(lc.ol.dP());
        ba.Property<decimal>(lc.ol.hY()).HasColumnType(lc.ol.dP());
        ba.Property<bool>(lc.ol.ib()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.iC()).HasColumnType(lc.ol.dK());
        ba.Property<decimal>(lc.ol.ic()).HasColumnType(lc.ol.dP());
        ba.Property<int>(lc.ol.iD()).HasColumnType(lc.ol.dK());
        ba.Property<DateTime>(lc.ol.hw()).HasColumnType(lc.ol.dP());
        ba.HasKey(lc.ol.dM());
        ba.ToTable(lc.ol.dW());
    }

    /// <summary>
    /// Two decimals here take lc.ol.dS() as their column type instead of lc.ol.dP(). The DateTime
    /// and the int each get a separate single-column index, not a combined one.
    /// </summary>
    private static void ConfigureEntityUpperM(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<decimal>(lc.ol.ik()).HasColumnType(lc.ol.dS());
        ba.Property<DateTime>(lc.ol.ct()).HasColumnType(lc.ol.dP());
        ba.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
        ba.Property<decimal>(lc.ol.iL()).HasColumnType(lc.ol.dS());
        ba.HasKey(lc.ol.dM());
        ba.HasIndex(lc.ol.ct());
        ba.HasIndex(lc.ol.Db());
        ba.ToTable(lc.ol.EW());
    }

    /// <summary>
    /// Declares just the key, one int and a DateTime, and indexes only the DateTime.
    /// </summary>
    private static void ConfigureEntityLowerM(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<int>(lc.ol.Jd()).HasColumnType(lc.ol.dK());
        ba.Property<DateTime>(lc.ol.Fs()).HasColumnType(lc.ol.dP());
        ba.HasKey(lc.ol.dM());
        ba.HasIndex(lc.ol.Fs());
        ba.ToTable(lc.ol.Fr());
    }

    private static void ConfigureEntityUpperN(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<string>(lc.ol.iN()).IsRequired().HasColumnType(lc.ol.dP());
        ba.Property<string>(lc.ol.ie()).IsRequired().HasColumnType(lc.ol.dP());
        ba.Property<decimal>(lc.ol.@in()).HasColumnType(lc.ol.dP());
        ba.Property<decimal>(lc.ol.iO()).HasColumnType(lc.ol.dP());
        ba.Property<string>(lc.ol.IB()).IsRequired().HasColumnType(lc.ol.dP());
        // The property named by lc.ol.Ib() gets lc.ol.dP() as its column type here, but lc.ol.HZ()
        // in the two other helpers that declare it. Columns with the same name can therefore have
        // different store types depending on the table.
        ba.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.dP());
        ba.Property<string>(lc.ol.io()).IsRequired().HasColumnType(lc.ol.dP());
        ba.Property<decimal>(lc.ol.hz()).HasColumnType(lc.ol.dP());
        ba.Property<DateTime>(lc.ol.EI()).HasColumnType(lc.ol.dP());
        ba.Property<decimal>(lc.ol.gO()).HasColumnType(lc.ol.dP());
        ba.HasKey(lc.ol.dM());
        ba.ToTable(lc.ol.ek());
    }

    private static void ConfigureEntityLowerN(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        // ValueGeneratedOnAdd together with HasDefaultValue lets the database fill this required
        // string with the value from lc.ol.eJ() when an insert leaves it unset, which for a string
        // means null. Callers may omit it and the column still never holds null.
        ba.Property<string>(lc.ol.ee()).IsRequired().ValueGeneratedOnAdd().HasDefaultValue(lc.ol.eJ()).HasColumnType(lc.ol.dP());
        // Both nullable ints are indexed below, and rows with null in them are still allowed.
        ba.Property<int?>(lc.ol.fe()).HasColumnType(lc.ol.dK());
        ba.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());
        ba.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
        ba.Property<bool>(lc.ol.fn()).HasColumnType(lc.ol.dK());
        ba.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
        ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.Ev()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.ed()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.ID()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.FG()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.eE()).HasColumnType(lc.ol.dK());
        ba.Property<decimal>(lc.ol.Id()).HasColumnType(lc.ol.HZ());
        ba.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
        // Nullable decimals in this helper use three different column types, from lc.ol.Hz(),
        // lc.ol.dS() and lc.ol.dP(). A change to one of those calls affects only the columns that
        // use it.
        ba.Property<decimal?>(lc.ol.IE()).HasColumnType(lc.ol.Hz());
        ba.Property<decimal>(lc.ol.ET()).HasColumnType(lc.ol.dS());
        ba.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
        ba.Property<string>(lc.ol.em()).HasColumnType(lc.ol.dP());
        ba.Property<decimal>(lc.ol.EZ()).HasColumnType(lc.ol.dS());
        // Capped at 40 characters and indexed further down.
        ba.Property<string>(lc.ol.Gb()).HasMaxLength(40).HasColumnType(lc.ol.dP());
        ba.Property<bool>(lc.ol.Fg()).HasColumnType(lc.ol.dK());
        ba.Property<DateTime?>(lc.ol.Fj()).HasColumnType(lc.ol.dP());
        ba.Property<DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP());
        ba.Property<decimal?>(lc.ol.Ie()).HasColumnType(lc.ol.dS());
        ba.Property<decimal?>(lc.ol.Ey()).HasColumnType(lc.ol.dS());
        ba.Property<decimal?>(lc.ol.EY()).HasColumnType(lc.ol.dP());
        // Seven single-column indexes follow, two of them on bool columns. None is unique, so
        // duplicate values are allowed in all of them.
        ba.HasKey(lc.ol.dM());
        ba.HasIndex(lc.ol.fe());
        ba.HasIndex(lc.ol.eP());
        ba.HasIndex(lc.ol.DL());
        ba.HasIndex(lc.ol.eF());
        ba.HasIndex(lc.ol.cv());
        ba.HasIndex(lc.ol.em());
        ba.HasIndex(lc.ol.Gb());
        ba.ToTable(lc.ol.ck());
    }

    private static void ConfigureEntityUpperO(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<string>(lc.ol.Dj()).IsRequired().HasColumnType(lc.ol.dP());
        ba.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
        ba.Property<bool>(lc.ol.IF()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.If()).HasColumnType(lc.ol.dK());
        ba.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
        ba.Property<int?>(lc.ol.Dc()).HasColumnType(lc.ol.dK());
        ba.HasKey(lc.ol.dM());
        // Unique index on a required string, so no two rows may share this value. The int and the
        // nullable int next to it get plain indexes.
        ba.HasIndex(lc.ol.Dj()).IsUnique();
        ba.HasIndex(lc.ol.Db());
        ba.HasIndex(lc.ol.Dc());
        ba.ToTable(lc.ol.cN());
    }

    private static void ConfigureEntityLowerO(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
        // HasMaxLength(9) limits this required string to nine characters. The string named by
        // lc.ol.cv() is limited to 100 here but to 50 in the next helper.
        ba.Property<string>(lc.ol.Jm()).IsRequired().HasMaxLength(9).HasColumnType(lc.ol.dP());
        ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
        ba.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
        ba.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
        ba.HasKey(lc.ol.dM());
        ba.ToTable(lc.ol.fG());
    }

    private static void ConfigureEntityUpperP(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
        ba.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(50).HasColumnType(lc.ol.dP());
        ba.Property<int>(lc.ol.fF()).HasColumnType(lc.ol.dK());
        ba.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
        ba.HasKey(lc.ol.dM());
        // Only the int from lc.ol.fF() is indexed here. The int from lc.ol.JN(), which also
        // appears in the helper above, is not indexed.
        ba.HasIndex(lc.ol.fF());
        ba.ToTable(lc.ol.fH());
    }

    /// <summary>
    /// Shares several property names with the helper for the lc.ol.ck() table, but not always their
    /// mapping. The property from lc.ol.ET() uses lc.ol.dP() here and lc.ol.dS() there, and the one
    /// from lc.ol.EZ() is nullable here but required there.
    /// </summary>
    private static void ConfigureEntityLowerP(EntityTypeBuilder ba)
    {
        ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        ba.Property<string>(lc.ol.Dj()).HasColumnType(lc.ol.dP());
        ba.Property<decimal>(lc.ol.ES()).HasColumnType(lc.ol.Hz());
        ba.Property<decimal>(lc.ol.ec()).HasColumnType(lc.ol.dS());
        ba.Property<bool>(lc.ol.IG()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.ed()).HasColumnType(lc.ol.dK());
        ba.Property<bool>(lc.ol.eE()).HasColumnType(lc.ol.dK());
        ba.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
        ba.Property<decimal>(lc.ol.ET()).HasColumnType(lc.ol.dP());
        ba.Property<decimal?>(lc.ol.EZ()).HasColumnType(lc.ol.dS());
        ba.Property<string>(lc.ol.Es()).IsRequired().HasColumnType(lc.ol.dP());
        ba.Property<string>(lc.ol.Ig()).HasColumnType(lc.ol.dP());
        ba.Property<string>(lc.ol.IH()).HasColumnType(lc.ol.dP());
        ba.Property<decimal?>(lc.ol.Ey()).HasColumnType(lc.ol.dS());
        ba.HasKey(lc.ol.dM());
        ba.HasIndex(lc.ol.eF());
        // Indexes one bool and one int, neither of them unique.
        ba.HasIndex(lc.ol.Db());
        ba.ToTable(lc.ol.cn());
    }
}
