/*
 * Builds an Entity Framework Core model description, one entity type per method, for the
 * AddServiceCommissions migration. Each ConfigureEntityNN method takes a non-generic
 * EntityTypeBuilder and runs the same sequence. It declares typed properties by name, with store
 * column types and facets. It then sets the primary key and indexes, and maps the entity to a
 * table. The methods share no state. All property, column-type and table names come from lc.ol
 * calls, so each method keeps its name pairs consistent only by passing the same lc.ol member in
 * every place that must refer to the same property.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AddServiceCommissions : Migration
    {
        /// <summary>
        /// The attribute only marks the type for runtime serializers; the class declares no fields,
        /// so an instance carries no data. Its methods act only through the builder each one
        /// receives.
        /// </summary>
        [System.Serializable]
        private sealed class EntityBuilders
        {
            /// <summary>
            /// Declares an int key generated on add, three bool flags, a required string limited to
            /// 100 characters and two decimals. The decimal named by lc.ol.Ji() is the only one
            /// here with explicit precision.
            /// </summary>
            internal void ConfigureEntity21(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                // ValueGeneratedOnAdd tells EF Core the store produces this int on insert. The
                // name passed here is passed again to HasKey below, so it becomes the primary key.
                // Every ConfigureEntity method begins with this same pattern.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.fB()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.DateTime>(builder.Property<System.DateTime>(lc.ol.Hl()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.DU()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.Ja()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.DL()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.eF()), lc.ol.dK());
                // HasPrecision(18, 2) allows 18 significant digits, 2 of them after the point, so
                // the largest magnitude is 9,999,999,999,999,999.99. The other decimal in this
                // method, named by lc.ol.fB(), gets only a column type.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.Ji()).HasPrecision(18, 2), lc.ol.dP());
                // IsRequired(true) matters because of #nullable disable: without it a string
                // property would be nullable by convention. The column is non-nullable, so saving
                // null here fails. HasMaxLength(100) records a 100-character limit in the model.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.JJ()).IsRequired(true).HasMaxLength(100), lc.ol.dP());
                // The key array holds one name, the same lc.ol.dM() value used for the generated
                // int above. Changing one of the two calls without the other would point the key
                // at a different property.
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // ToTable comes after all properties and keys, and it binds the whole
                // configuration above to the table named by lc.ol.Fx().
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.Fx());
            }

            /// <summary>
            /// Configures a small entity of three ints and one bool around a unique composite
            /// index.
            /// </summary>
            internal void ConfigureEntity22(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.eP()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.Jc()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.FZ()), lc.ol.dK());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // The unique index covers the pair, not each column alone. Example: rows (5, 7)
                // and (5, 8) in the order lc.ol.FZ(), lc.ol.eP() may coexist, but a second (5, 7)
                // is rejected. Because lc.ol.FZ() is listed first, the index can serve lookups
                // filtering on that column alone, but not ones filtering only on the second.
                builder.HasIndex(new string[]
                {
                    lc.ol.FZ(),
                    lc.ol.eP()
                }).IsUnique(true);
                // Maps to the table named by lc.ol.FY(), separate from every other method's table.
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.FY());
            }

            /// <summary>
            /// Has an int key, three further ints, a decimal and a DateTime. Two of the ints get
            /// their own non-unique indexes.
            /// </summary>
            internal void ConfigureEntity23(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.cx()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.iA()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.ia()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.cy()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.DateTime>(builder.Property<System.DateTime>(lc.ol.iB()), lc.ol.dP());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // This index and the next are separate single-column indexes. Filtering on both
                // columns together can use either one, but neither alone orders rows by both.
                // Neither is unique, so repeated values are allowed.
                builder.HasIndex(new string[]
                {
                    lc.ol.cx()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.cy()
                });
                // Table name comes from lc.ol.dv(); nothing in this method declares a relationship
                // to another entity.
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.dv());
            }

            /// <summary>
            /// Holds an int key, three decimals, two bools, an int and a non-nullable DateTime. It
            /// has no secondary index, so lookups by any non-key column scan the table.
            /// </summary>
            internal void ConfigureEntity24(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.hx()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.hY()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.ib()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.iC()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.ic()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.iD()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.DateTime>(builder.Property<System.DateTime>(lc.ol.hw()), lc.ol.dP());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.dW());
            }

            /// <summary>
            /// Has an int key, two decimals, a DateTime and an int, with indexes on the DateTime
            /// and on the int.
            /// </summary>
            internal void ConfigureEntity25(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                // Both decimals in this method pass lc.ol.dS() as the column type instead of
                // lc.ol.dP(), the value most other non-int columns in this class receive. Keep the
                // two calls matching if either changes.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.ik()), lc.ol.dS());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.DateTime>(builder.Property<System.DateTime>(lc.ol.ct()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.Db()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.iL()), lc.ol.dS());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // Indexes the DateTime named by lc.ol.ct() on its own, so queries ordering or
                // ranging over that column can use it.
                builder.HasIndex(new string[]
                {
                    lc.ol.ct()
                });
                // Indexes the int named by lc.ol.Db(); the same name recurs in ConfigureEntity29,
                // 32 and 33 with an index each time.
                builder.HasIndex(new string[]
                {
                    lc.ol.Db()
                });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.EW());
            }

            /// <summary>
            /// The smallest entity here: an int key, one more int and a DateTime, with an index on
            /// the DateTime.
            /// </summary>
            internal void ConfigureEntity26(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.Jd()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.DateTime>(builder.Property<System.DateTime>(lc.ol.Fs()), lc.ol.dP());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // The only secondary index is on the DateTime, not on the int named by lc.ol.Jd(),
                // so lookups by that int are not covered by an index.
                builder.HasIndex(new string[]
                {
                    lc.ol.Fs()
                });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.Fr());
            }

            /// <summary>
            /// Declares four required strings, six decimals and one DateTime with an int key, and
            /// no secondary indexes.
            /// </summary>
            internal void ConfigureEntity27(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                // IsRequired(true) is repeated on each string of this method. Dropping it from one
                // would let that column accept null under #nullable disable. Unlike
                // ConfigureEntity21, none of these strings gets a maximum length.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.iN()).IsRequired(true), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.ie()).IsRequired(true), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.@in()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.iO()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.IB()).IsRequired(true), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.Ib()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.io()).IsRequired(true), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.hz()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.DateTime>(builder.Property<System.DateTime>(lc.ol.EI()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.gO()), lc.ol.dP());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // Maps to the table named by lc.ol.ek(); all columns other than the key here pass
                // either lc.ol.dK() or lc.ol.dP() as their type.
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.ek());
            }

            /// <summary>
            /// The largest entity in this class. It mixes required and optional strings, nullable
            /// and non-nullable ints, decimals and DateTimes, and ten bool flags. It adds seven
            /// non-unique single-column indexes.
            /// </summary>
            internal void ConfigureEntity28(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                // The call chain builds inside out: Property, IsRequired, ValueGeneratedOnAdd,
                // HasColumnType, then HasDefaultValue with lc.ol.eJ() boxed to object. With a
                // default and add-time generation, EF Core leaves the column out of the insert
                // when the property holds null, its CLR default, so the store default fills it.
                // Example: inserting with null stores the default, while inserting "x" stores "x".
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasDefaultValue<string>(Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.ee()).IsRequired(true).ValueGeneratedOnAdd(), lc.ol.dP()), (object)lc.ol.eJ());
                // Nullable<int> makes these two int columns optional, unlike the plain int key.
                // Both receive indexes below, and an index still records rows whose value is null.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<int>>(builder.Property<System.Nullable<int>>(lc.ol.fe()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<int>>(builder.Property<System.Nullable<int>>(lc.ol.eP()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.DateTime>(builder.Property<System.DateTime>(lc.ol.Hl()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.fn()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.eY()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.DL()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.Ev()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.eF()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.ed()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.ID()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.FG()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.eE()), lc.ol.dK());
                // This decimal and the one named by lc.ol.Ib() pass lc.ol.HZ() as the type. The
                // nullable decimal named by lc.ol.IE() passes lc.ol.Hz(). These names differ only
                // in letter case, so copy them exactly when editing.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.Id()), lc.ol.HZ());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.cv()).IsRequired(true), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<decimal>>(builder.Property<System.Nullable<decimal>>(lc.ol.IE()), lc.ol.Hz());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.ET()), lc.ol.dS());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.Ib()), lc.ol.HZ());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.em()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.EZ()), lc.ol.dS());
                // HasMaxLength(40) is the only length limit in this method. The string is not
                // marked required, so null is allowed here.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.Gb()).HasMaxLength(40), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.Fg()), lc.ol.dK());
                // Both DateTime properties here are nullable, while the one named by lc.ol.Hl()
                // above is not. Only these two may be left empty on insert.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<System.DateTime>>(builder.Property<System.Nullable<System.DateTime>>(lc.ol.Fj()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<System.DateTime>>(builder.Property<System.Nullable<System.DateTime>>(lc.ol.hw()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<decimal>>(builder.Property<System.Nullable<decimal>>(lc.ol.Ie()), lc.ol.dS());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<decimal>>(builder.Property<System.Nullable<decimal>>(lc.ol.Ey()), lc.ol.dS());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<decimal>>(builder.Property<System.Nullable<decimal>>(lc.ol.EY()), lc.ol.dP());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // These seven indexes are all non-unique and single-column, so duplicate values
                // and nulls are allowed. The two bool columns named by lc.ol.DL() and lc.ol.eF()
                // are indexed here as well.
                builder.HasIndex(new string[]
                {
                    lc.ol.fe()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.eP()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.DL()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.eF()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.cv()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.em()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.Gb()
                });
                // Maps to the table named by lc.ol.ck().
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.ck());
            }

            /// <summary>
            /// Has an int key, a required string with a unique index, a DateTime, two bools, an int
            /// and a nullable int.
            /// </summary>
            internal void ConfigureEntity29(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.Dj()).IsRequired(true), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.DateTime>(builder.Property<System.DateTime>(lc.ol.Hl()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.IF()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.If()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.Db()), lc.ol.dK());
                // The nullable int is indexed below like the non-nullable one named by lc.ol.Db(),
                // so rows with and without a value are both indexed.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<int>>(builder.Property<System.Nullable<int>>(lc.ol.Dc()), lc.ol.dK());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // The unique index makes the required string a second identifier. Inserting a row
                // whose string equals an existing row's value fails at the store, while the
                // generated int key still differs per row.
                builder.HasIndex(new string[]
                {
                    lc.ol.Dj()
                }).IsUnique(true);
                builder.HasIndex(new string[]
                {
                    lc.ol.Db()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.Dc()
                });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cN());
            }

            /// <summary>
            /// Has an int key, a DateTime, two required length-limited strings, two bools and an
            /// int, with no secondary index.
            /// </summary>
            internal void ConfigureEntity30(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.DateTime>(builder.Property<System.DateTime>(lc.ol.Hl()), lc.ol.dP());
                // HasMaxLength(9) sets the tightest limit in this class: a value of 9 characters
                // is within it, while 10 characters exceeds the declared length. The string named
                // by lc.ol.cv() below gets 100, the same name that ConfigureEntity31 limits to 50.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.Jm()).IsRequired(true).HasMaxLength(9), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.DL()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.eF()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(100), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.JN()), lc.ol.dK());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.fG());
            }

            /// <summary>
            /// Has an int key, two bools, a required string limited to 50, and two ints, one of
            /// them indexed.
            /// </summary>
            internal void ConfigureEntity31(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.DL()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.eF()), lc.ol.dK());
                // The limit here is 50, while ConfigureEntity30 gives the same lc.ol.cv() name
                // 100. Each limit applies only to its own entity's table.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(50), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.fF()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.JN()), lc.ol.dK());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // Only the int named by lc.ol.fF() is indexed. The int named by lc.ol.JN(), which
                // ConfigureEntity30 also declares, has no index in either entity.
                builder.HasIndex(new string[]
                {
                    lc.ol.fF()
                });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.fH());
            }

            /// <summary>
            /// Declares strings, decimals, bools and an int. Indexes are set on one bool and the
            /// int.
            /// </summary>
            internal void ConfigureEntity32(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                // This string named by lc.ol.Dj() is neither required nor uniquely indexed here,
                // whereas ConfigureEntity29 and 33 make it required and unique. Here, null and
                // duplicate values are allowed.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.Dj()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.ES()), lc.ol.Hz());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.ec()), lc.ol.dS());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.IG()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.eF()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.ed()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.eE()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.Db()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.ET()), lc.ol.dP());
                // The decimal named by lc.ol.EZ() is nullable here, but ConfigureEntity28 declares
                // it non-nullable. Each entity sets nullability for its own column independently.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<decimal>>(builder.Property<System.Nullable<decimal>>(lc.ol.EZ()), lc.ol.dS());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.Es()).IsRequired(true), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.Ig()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.IH()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<decimal>>(builder.Property<System.Nullable<decimal>>(lc.ol.Ey()), lc.ol.dS());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // Indexes the bool named by lc.ol.eF() and, next, the int named by lc.ol.Db();
                // both are non-unique.
                builder.HasIndex(new string[]
                {
                    lc.ol.eF()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.Db()
                });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cn());
            }

            /// <summary>
            /// Has an int key and a required, unique string limited to 64 characters. It adds
            /// several nullable ints, each with its own index, plus decimals, bools and a nullable
            /// DateTime.
            /// </summary>
            internal void ConfigureEntity33(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                // HasMaxLength(64) together with the unique index below means each row needs a
                // distinct, non-null string of up to 64 characters.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(builder.Property<string>(lc.ol.Dj()).IsRequired(true).HasMaxLength(64), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<int>>(builder.Property<System.Nullable<int>>(lc.ol.fr()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.DateTime>(builder.Property<System.DateTime>(lc.ol.Hl()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.DL()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(builder.Property<bool>(lc.ol.eF()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.Id()), lc.ol.HZ());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(builder.Property<int>(lc.ol.Db()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<decimal>>(builder.Property<System.Nullable<decimal>>(lc.ol.ET()), lc.ol.dS());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(builder.Property<decimal>(lc.ol.Ib()), lc.ol.HZ());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<decimal>>(builder.Property<System.Nullable<decimal>>(lc.ol.EZ()), lc.ol.dS());
                // The three nullable ints here each get their own index below. None is unique, so
                // many rows may share a value or have none.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<int>>(builder.Property<System.Nullable<int>>(lc.ol.fy()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<int>>(builder.Property<System.Nullable<int>>(lc.ol.fZ()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<int>>(builder.Property<System.Nullable<int>>(lc.ol.fT()), lc.ol.dK());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<System.DateTime>>(builder.Property<System.Nullable<System.DateTime>>(lc.ol.hw()), lc.ol.dP());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<System.Nullable<decimal>>(builder.Property<System.Nullable<decimal>>(lc.ol.Ey()), lc.ol.dS());
                builder.HasKey(new string[]
                {
                    lc.ol.dM()
                });
                // Unique index on the 64-character string; a duplicate value on insert or update
                // is rejected by the store.
                builder.HasIndex(new string[]
                {
                    lc.ol.Dj()
                }).IsUnique(true);
                // Indexes the nullable int named by lc.ol.fr(), declared near the top; it is
                // separate from the three nullable-int indexes that follow the lc.ol.Db() index.
                builder.HasIndex(new string[]
                {
                    lc.ol.fr()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.Db()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.fy()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.fZ()
                });
                builder.HasIndex(new string[]
                {
                    lc.ol.fT()
                });
                // Maps this configuration to the table named by lc.ol.fO(), the last table in this
                // class.
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.fO());
            }
        }
    }
}
