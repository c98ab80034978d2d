#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace JalneVik.Infrastructure.Migrations
{
    using System;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using RelationalPropertyBuilderExtensions = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions;
    using RelationalEntityTypeBuilderExtensions = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions;

    /// <inheritdoc />
    [DbContext(typeof(JalneVik.Infrastructure.Data.JalneVikDbContext))]
    [Migration("20260130111156_AllowNullProductOnInvoiceItem")]
    public partial class AllowNullProductOnInvoiceItem : Migration
    {
        [Serializable]
        private sealed partial class EntityConfigurations
        {
            /// <summary>
            /// Maps an entity with an int key, two optional strings, a required string, a DateTime,
            /// a nullable DateTime, a bool and a decimal, then sets the key, two single-column
            /// indexes and the table name.
            /// </summary>
            internal void ConfigureEntity01(EntityTypeBuilder builder)
            {
                // ValueGeneratedOnAdd leaves the key to the database on insert, so code adding a
                // row does not choose it; the same line, with the same lc.ol.dM() name and int
                // type, opens all fourteen methods.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                // A string property without IsRequired stays nullable in the model, unlike the
                // IsRequired string that follows.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.hW()), lc.ol.dP());
                // String and DateTime properties share the column type from lc.ol.dP(), int and
                // bool share lc.ol.dK(), and most decimals use lc.ol.dS(); changing one of these
                // accessors changes the column type in every table that uses it.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.Hl()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<bool>(lc.ol.DL()), lc.ol.dK());
                // IsRequired makes this string column non-nullable, so every row must supply a
                // value; it is also indexed below.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.cv()).IsRequired(), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.cw()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.dr()), lc.ol.dS());
                // The DateTime? type argument makes this column optional, while the DateTime
                // properties above are required because their CLR type cannot hold null.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime?>(lc.ol.hw()), lc.ol.dP());

                // HasKey names the property declared first on this builder, so the primary key is
                // the int, database-generated column configured above.
                builder.HasKey(lc.ol.dM());

                // Both indexes are non-unique, so rows may repeat values in either column.
                builder.HasIndex(lc.ol.cv());
                builder.HasIndex(lc.ol.cw());

                // ToTable maps the entity to the name from lc.ol.cK(); each method ends this way,
                // and each uses a different table accessor.
                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cK());
            }

            /// <summary>
            /// Maps an entity with decimal, int, nullable int, string and DateTime columns, indexed
            /// on four of its columns.
            /// </summary>
            internal void ConfigureEntity02(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.hX()), lc.ol.dS());
                // Here lc.ol.cx() is a non-nullable int, while ConfigureEntity03 declares the same
                // name as int?, so nullability is set per entity, not per name.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.cx()), lc.ol.dK());
                // The int? type lets this column hold null, so a row can exist without a value
                // here, while the int column above always holds one.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int?>(lc.ol.cy()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.FJ()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.cz()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.cu()), lc.ol.dK());

                builder.HasKey(lc.ol.dM());

                builder.HasIndex(lc.ol.cx());
                builder.HasIndex(lc.ol.cy());
                // The DateTime column and the int column lc.ol.cu() get separate single-column
                // indexes, not one composite index, so each index covers only its own column.
                builder.HasIndex(lc.ol.cz());
                builder.HasIndex(lc.ol.cu());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cR());
            }

            /// <summary>
            /// Maps an entity with fourteen properties, including two decimals with different
            /// column types and a required string that carries the method's only unique index.
            /// </summary>
            internal void ConfigureEntity03(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.Hl()), lc.ol.dP());
                // Nullable here, the same lc.ol.cx() name that ConfigureEntity02 maps as a
                // required int.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int?>(lc.ol.cx()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.DG()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.hx()), lc.ol.dS());
                // This decimal takes its column type from lc.ol.hg() instead of lc.ol.dS(), so its
                // store type can differ from the other decimal columns; keep the two accessors
                // apart when editing.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.hY()), lc.ol.hg());
                // Paired with the unique index below: the column is non-nullable, so every row
                // must supply a value, and no two rows may share it.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.DH()).IsRequired(), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<bool>(lc.ol.hy()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.FJ()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.hZ()), lc.ol.dK());
                // lc.ol.DI() is an indexed int here and again in ConfigureEntity10.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.DI()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.hz()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.IA()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.cu()), lc.ol.dK());

                builder.HasKey(lc.ol.dM());

                builder.HasIndex(lc.ol.cx());
                builder.HasIndex(lc.ol.DG());
                // IsUnique makes the database reject an insert or update that would duplicate an
                // existing lc.ol.DH() value.
                builder.HasIndex(lc.ol.DH()).IsUnique();
                builder.HasIndex(lc.ol.DI());
                builder.HasIndex(lc.ol.cu());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cP());
            }

            /// <summary>
            /// Maps an entity with one required string, two nullable ints, three ints in all, and
            /// three decimals on two column types, indexed on three int columns.
            /// </summary>
            internal void ConfigureEntity04(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.cy()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.Ia()), lc.ol.dK());
                // lc.ol.Db() is int? here but a non-nullable int in ConfigureEntity07, 08, 09, 11
                // and 14; this table alone lets it be empty.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int?>(lc.ol.Db()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.IB()).IsRequired(), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int?>(lc.ol.Dc()), lc.ol.dK());
                // lc.ol.Ib() takes the lc.ol.HZ() column type in every method that declares it,
                // unlike the other decimals here, which use lc.ol.dS().
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Ib()), lc.ol.HZ());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.IA()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.gO()), lc.ol.dS());

                builder.HasKey(lc.ol.dM());

                builder.HasIndex(lc.ol.cy());
                builder.HasIndex(lc.ol.Db());
                builder.HasIndex(lc.ol.Dc());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cr());
            }

            /// <summary>
            /// Maps an entity with an int key, three other int columns, two decimals, a string and
            /// a DateTime, and indexes all three non-key int columns.
            /// </summary>
            internal void ConfigureEntity05(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.hX()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.cy()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.DE()), lc.ol.dK());
                // Same lc.ol.Ib() and lc.ol.HZ() pairing as in ConfigureEntity04.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Ib()), lc.ol.HZ());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.IC()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.Ic()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.cu()), lc.ol.dK());

                builder.HasKey(lc.ol.dM());

                builder.HasIndex(lc.ol.cy());
                builder.HasIndex(lc.ol.DE());
                builder.HasIndex(lc.ol.cu());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cs());
            }

            /// <summary>
            /// Maps the largest entity here, seventeen properties, with eight decimals, some
            /// nullable, on three column types, and three bool columns, yet it declares only two
            /// indexes.
            /// </summary>
            internal void ConfigureEntity06(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal?>(lc.ol.Eq()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.Hl()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.eY()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<bool>(lc.ol.DL()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<bool>(lc.ol.ER()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<bool>(lc.ol.ID()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Id()), lc.ol.HZ());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.cv()).IsRequired(), lc.ol.dP());
                // lc.ol.Hz() and lc.ol.HZ() are separate accessors that differ only in letter
                // case; this nullable decimal uses the lowercase one, as does lc.ol.ES() in
                // ConfigureEntity08.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal?>(lc.ol.IE()), lc.ol.Hz());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.ET()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Ib()), lc.ol.HZ());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.EZ()), lc.ol.dS());
                // A nullable int column that is not indexed, unlike most int columns in these
                // methods.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int?>(lc.ol.Er()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime?>(lc.ol.hw()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal?>(lc.ol.Ie()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Ey()), lc.ol.dS());

                builder.HasKey(lc.ol.dM());

                // lc.ol.DL() is a bool, so this index holds at most two distinct values; the same
                // property also appears unindexed in ConfigureEntity01, 09 and 12.
                builder.HasIndex(lc.ol.DL());
                builder.HasIndex(lc.ol.cv());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.ck());
            }

            /// <summary>
            /// Maps a small entity: a required, uniquely indexed string, a DateTime, two bools and
            /// an indexed non-nullable int lc.ol.Db().
            /// </summary>
            internal void ConfigureEntity07(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.Dj()).IsRequired(), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.Hl()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<bool>(lc.ol.IF()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<bool>(lc.ol.If()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.Db()), lc.ol.dK());

                builder.HasKey(lc.ol.dM());

                // Unique index on the required string lc.ol.Dj(), so each row needs a value and no
                // two rows may share it.
                builder.HasIndex(lc.ol.Dj()).IsUnique();
                builder.HasIndex(lc.ol.Db());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cN());
            }

            /// <summary>
            /// Maps an entity with one required and two optional strings, four decimals on three
            /// column types, a bool and an indexed int lc.ol.Db().
            /// </summary>
            internal void ConfigureEntity08(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                // A non-nullable decimal on lc.ol.Hz(), the type the nullable lc.ol.IE() in
                // ConfigureEntity06 also uses, so nullability and store type are set
                // independently.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.ES()), lc.ol.Hz());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<bool>(lc.ol.IG()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.Db()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.EZ()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.Es()).IsRequired(), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.Ig()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.IH()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Ey()), lc.ol.dS());

                builder.HasKey(lc.ol.dM());

                builder.HasIndex(lc.ol.Db());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cn());
            }

            /// <summary>
            /// Maps an entity with three DateTime columns, a decimal, a bool, a required string and
            /// an int, and is the only method here that declares a composite index.
            /// </summary>
            internal void ConfigureEntity09(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.Hl()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Ih()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.DO()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<bool>(lc.ol.DL()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.cv()).IsRequired(), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.Db()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.Dn()), lc.ol.dP());

                builder.HasKey(lc.ol.dM());

                builder.HasIndex(lc.ol.Db());
                // Composite index over lc.ol.Dn() then lc.ol.DO(): column order matters, so it
                // serves filters on lc.ol.Dn() alone or on both, not a seek on lc.ol.DO() alone,
                // and swapping the arguments builds a different index.
                builder.HasIndex( lc.ol.Dn(), lc.ol.DO());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cO());
            }

            /// <summary>
            /// Maps an entity with a required, uniquely indexed string lc.ol.Dr(), an optional
            /// DateTime, an optional string, a decimal and four indexes in all.
            /// </summary>
            internal void ConfigureEntity10(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.FJ()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.Dq()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.Dr()).IsRequired(), lc.ol.dP());
                // DateTime? lets this value stay null, unlike the required lc.ol.Dq() DateTime
                // above, which is also indexed.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime?>(lc.ol.II()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.DI()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.Ds()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.IA()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.cu()), lc.ol.dK());

                builder.HasKey(lc.ol.dM());

                builder.HasIndex(lc.ol.Dq());
                // Unique on a required column, so every row holds a distinct, non-null lc.ol.Dr()
                // value.
                builder.HasIndex(lc.ol.Dr()).IsUnique();
                builder.HasIndex(lc.ol.Ds());
                builder.HasIndex(lc.ol.cu());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cp());
            }

            /// <summary>
            /// Maps an entity of numbers only: an int key, two indexed ints and four decimals, two
            /// typed with lc.ol.HZ() and two with lc.ol.dS().
            /// </summary>
            internal void ConfigureEntity11(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.Db()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.Dp()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Ib()), lc.ol.HZ());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Ii()), lc.ol.HZ());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.IA()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.gF()), lc.ol.dS());

                builder.HasKey(lc.ol.dM());

                builder.HasIndex(lc.ol.Db());
                builder.HasIndex(lc.ol.Dp());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cS());
            }

            /// <summary>
            /// Maps an entity with six string columns, two of them required, an int, a bool and two
            /// decimals, indexed only on the int lc.ol.DU().
            /// </summary>
            internal void ConfigureEntity12(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.IJ()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.DU()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.eY()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<bool>(lc.ol.DL()), lc.ol.dK());
                // lc.ol.Ij() and lc.ol.IJ() differ only in case and name separate properties; this
                // one is required, the one above optional.
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.Ij()).IsRequired(), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.cv()).IsRequired(), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.IK()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.Ik()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.EZ()), lc.ol.dS());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Ey()), lc.ol.dS());

                builder.HasKey(lc.ol.dM());

                builder.HasIndex(lc.ol.DU());

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cL());
            }

            /// <summary>
            /// Maps the smallest entity: an int key and three required strings, with a unique index
            /// on lc.ol.DV(), so that value also tells rows apart.
            /// </summary>
            internal void ConfigureEntity13(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.IL()).IsRequired(), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.DV()).IsRequired(), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.Il()).IsRequired(), lc.ol.dP());

                builder.HasKey(lc.ol.dM());

                builder.HasIndex(lc.ol.DV()).IsUnique();

                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cl());
            }

            /// <summary>
            /// Maps an entity whose lc.ol.cu() is a nullable int, whereas ConfigureEntity02, 03, 05
            /// and 10 declare the same name as a non-nullable int.
            /// </summary>
            internal void ConfigureEntity14(EntityTypeBuilder builder)
            {
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
                // All three decimals in this method use the lc.ol.HZ() column type, and none uses
                // lc.ol.dS().
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.IM()), lc.ol.HZ());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Im()), lc.ol.HZ());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<DateTime>(lc.ol.DG()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.Db()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<decimal>(lc.ol.Ib()), lc.ol.HZ());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.IC()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<string>(lc.ol.em()), lc.ol.dP());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int>(lc.ol.DX()), lc.ol.dK());
                RelationalPropertyBuilderExtensions.HasColumnType(builder.Property<int?>(lc.ol.cu()), lc.ol.dK());

                builder.HasKey(lc.ol.dM());

                // Four single-column indexes, including one on the nullable lc.ol.cu().
                builder.HasIndex(lc.ol.DG());
                builder.HasIndex(lc.ol.Db());
                builder.HasIndex(lc.ol.DX());
                builder.HasIndex(lc.ol.cu());

                // The last mapping in the class, using table accessor lc.ol.cQ(), which no other
                // method uses.
                RelationalEntityTypeBuilderExtensions.ToTable(builder, lc.ol.cQ());
            }
        }
    }
}
