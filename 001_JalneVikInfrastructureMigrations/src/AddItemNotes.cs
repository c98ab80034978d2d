/*
 * Adds two related tables to the database schema and records the model that results for EF Core's
 * migration tooling. Up creates a parent table whose integer key the database generates, then a
 * child table that points at it through a cascading foreign key, then a unique two-column index on
 * the child. Down drops the same two tables in reverse order. BuildTargetModel never touches the
 * database: it rebuilds the string-keyed model that EF compares against the live model when the
 * next migration is generated, first each entity's properties, keys and indexes, then its
 * relationships, then the collection navigations on principal entities. Every table, column, index
 * and type name comes from a call on lc.ol rather than a literal, and Up, Down and the snapshot
 * reuse the same call wherever they mean the same table.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Infrastructure.Migrations
{
    /// <summary>
    /// Binds this migration to JalneVikDbContext, so EF lists and applies it only for that context.
    /// The Migration attribute supplies the ID that EF writes to its history table and sorts by
    /// when it decides which migrations still have to run against a database.
    /// </summary>
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261011081756_AddItemNotes")]
    public class AddItemNotes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creates the parent table first, because the second table's foreign key refers to it
            // and that constraint cannot be built against a table that does not exist yet. Id is
            // an int key carrying an annotation whose name comes from lc.ol.Hx() and whose value
            // is true; the child table's Id repeats that annotation. NoteText is capped at 100
            // characters and Amount has precision 18 and scale 2. Every column here is nullable:
            // false, so each insert must supply a value for every column, or let the key be
            // generated.
            migrationBuilder.CreateTable(
                name: lc.ol.Fx(),
                columns: table => new
                {
                    Id = table.Column<int>(type: lc.ol.dK(), nullable: false)
                        .Annotation(lc.ol.Hx(), true),
                    NoteText = table.Column<string>(type: lc.ol.dP(), maxLength: 100, nullable: false),
                    Amount = table.Column<decimal>(type: lc.ol.dP(), precision: 18, scale: 2, nullable: false),
                    IsLocked = table.Column<bool>(type: lc.ol.dK(), nullable: false),
                    IsPinned = table.Column<bool>(type: lc.ol.dK(), nullable: false),
                    CreatedBy = table.Column<int>(type: lc.ol.dK(), nullable: false),
                    Active = table.Column<bool>(type: lc.ol.dK(), nullable: false),
                    CreatedOn = table.Column<System.DateTime>(type: lc.ol.dP(), nullable: false)
                },
                constraints: table =>
                {
                    // The primary key constraint takes its own name from lc.ol.JH(), separate from
                    // the table name. Down needs no matching step for it, because dropping the
                    // table removes its constraints along with it.
                    table.PrimaryKey(lc.ol.JH(), x => x.Id);
                });

            // Creates the child table. ItemNoteId holds a parent row's Id. CompanyCode is a plain
            // int with no constraint of its own, and IsVisible is a non-null bool. Id gets the
            // same annotation as the parent's key.
            migrationBuilder.CreateTable(
                name: lc.ol.FY(),
                columns: table => new
                {
                    Id = table.Column<int>(type: lc.ol.dK(), nullable: false)
                        .Annotation(lc.ol.Hx(), true),
                    ItemNoteId = table.Column<int>(type: lc.ol.dK(), nullable: false),
                    CompanyCode = table.Column<int>(type: lc.ol.dK(), nullable: false),
                    IsVisible = table.Column<bool>(type: lc.ol.dK(), nullable: false)
                },
                constraints: table =>
                {
                    // The child's key constraint has its own name, from lc.ol.Jh(), distinct from
                    // the parent's lc.ol.JH(). Two constraints with one name could clash on
                    // providers that keep constraint names unique across a schema.
                    table.PrimaryKey(lc.ol.Jh(), x => x.Id);
                    // Ties ItemNoteId to the parent's key column, named by lc.ol.dM(), the same
                    // call the snapshot uses for the key property of each entity. With
                    // ReferentialAction.Cascade, deleting one parent row also deletes every child
                    // row that points at it. An insert or update whose ItemNoteId matches no
                    // parent row is refused by the database.
                    table.ForeignKey(
                        name: lc.ol.JI(),
                        column: x => x.ItemNoteId,
                        principalTable: lc.ol.Fx(),
                        principalColumn: lc.ol.dM(),
                        onDelete: ReferentialAction.Cascade);
                });

            // Adds a unique index over two columns of the child table, in the order lc.ol.FZ()
            // then lc.ol.eP(). Uniqueness applies to the pair. Rows (5, 1) and (5, 2) can both
            // exist, but a second (5, 1) is refused by the database. The snapshot declares the
            // same unique pair on the entity mapped to this table, so the next generated migration
            // will not try to create the index again.
            migrationBuilder.CreateIndex(
                name: lc.ol.Fy(),
                table: lc.ol.FY(),
                columns: new[] { lc.ol.FZ(), lc.ol.eP() },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the child table before the parent. In the other order the drop would fail
            // while the child's foreign key still referred to the parent table. Dropping the child
            // also removes its unique index and its foreign key, so neither needs a step of its
            // own.
            migrationBuilder.DropTable(name: lc.ol.FY());
            // Removing the parent last undoes the first CreateTable in Up. Rows in both tables are
            // lost, and nothing in Down copies them anywhere first.
            migrationBuilder.DropTable(name: lc.ol.Fx());
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // A model-level annotation stored with the snapshot. Its key and value come from
            // lc.ol.dA() and lc.ol.da(), and nothing else in this method reads them.
            modelBuilder
                .HasAnnotation(lc.ol.dA(), lc.ol.da());

            // Each Entity block names its entity by string rather than by CLR type, so the
            // snapshot does not depend on the entity classes. A block lists properties with a CLR
            // type and a column type, then the key, the indexes and the table mapping. This entity
            // has two nullable int properties, lc.ol.eP() and lc.ol.cu(). The relationship section
            // near the end uses both as foreign keys with DeleteBehavior.SetNull.
            modelBuilder.Entity(lc.ol.eS(), b =>
            {
                // The key is an int that the database generates on insert. A new entity is
                // therefore saved without a key value, and EF reads the generated one back. The
                // column type from lc.ol.dK() is shared by the int and bool properties throughout
                // the snapshot.
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                // Decimal properties in this snapshot use several column types: lc.ol.dS(),
                // lc.ol.dP(), lc.ol.HZ(), lc.ol.Hz() and lc.ol.hg(). A decimal's column type
                // therefore has to be read per property, not assumed from its CLR type.
                b.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                // Declared int?, so the column accepts null. SetNull on the relationship below
                // depends on that, since it clears this value when the principal row is deleted.
                b.Property<int?>(lc.ol.eP())
                    .HasColumnType(lc.ol.dK());

                // IsRequired(true) makes this string column NOT NULL. Strings in this snapshot
                // without that call map to nullable columns, so a save that leaves this property
                // null fails.
                b.Property<string>(lc.ol.eQ())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                // DateTime values here share the column type from lc.ol.dP() with the strings. The
                // model keeps no separate date type for them.
                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.DG())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                // Five single-column, non-unique indexes. They speed up lookups by those columns
                // and allow repeated values. Two of them cover the nullable foreign key columns,
                // which EF also indexes by convention.
                b.HasIndex(lc.ol.eP());

                b.HasIndex(lc.ol.eQ());

                b.HasIndex(lc.ol.DG());

                b.HasIndex(lc.ol.eF());

                b.HasIndex(lc.ol.cu());

                // Maps the entity, named by lc.ol.eS(), to a table named by a different call,
                // lc.ol.eO(). Entity names and table names are kept separate throughout the
                // snapshot, so a table rename changes only the ToTable argument.
                b.ToTable(lc.ol.eO());
            });

            // Of the strings here, two are required and capped at 100 (lc.ol.EH() and lc.ol.Ec()).
            // Two more are capped at 50 and one at 100, but those may be null. The rest have no
            // length limit in the model.
            modelBuilder.Entity(lc.ol.EJ(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.EF())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.ie())
                    .HasColumnType(lc.ol.dP());

                // HasMaxLength(50) is part of the model. If the limit changes, the next migration
                // will show it as an alteration of this column.
                b.Property<string>(lc.ol.EG())
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(50);

                b.Property<string>(lc.ol.EH())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(100);

                b.Property<string>(lc.ol.iF())
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(50);

                // The @ prefix is there because if is a C# keyword; @do, @in and @is below use it
                // for the same reason.
                b.Property<string>(lc.ol.@if())
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(100);

                b.Property<string>(lc.ol.iG())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.ig())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.EI())
                    .HasColumnType(lc.ol.dP());

                // A nullable int with an index below, but this entity takes part in no
                // relationship in this snapshot. No foreign key constraint guards its values.
                b.Property<int?>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.Ec())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(100);

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.EF());

                b.HasIndex(lc.ol.EG());

                b.HasIndex(lc.ol.EH());

                b.HasIndex(lc.ol.EI());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.EE());
            });

            // Mixes optional and required values. The decimal? and DateTime? properties become
            // nullable columns, while the int from lc.ol.cu() is non-nullable and is paired later
            // with a required relationship that uses Restrict.
            modelBuilder.Entity(lc.ol.dB(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                // decimal? maps to a nullable column. A missing value is stored as null, not zero,
                // so a query that sums or compares these values has to handle null.
                b.Property<decimal?>(lc.ol.ht())
                    .HasColumnType(lc.ol.dS());

                b.Property<System.DateTime?>(lc.ol.hU())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.hu())
                    .HasColumnType(lc.ol.dS());

                b.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.ct())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.hV())
                    .HasColumnType(lc.ol.dS());

                b.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal?>(lc.ol.hv())
                    .HasColumnType(lc.ol.dS());

                b.HasKey(lc.ol.dM());

                // Indexes on lc.ol.ct() and lc.ol.cu(). The second is the foreign key column of
                // the required relationship declared further down.
                b.HasIndex(lc.ol.ct());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.co());
            });

            // Five nullable int properties here (lc.ol.dn(), lc.ol.Ez(), lc.ol.cy(), lc.ol.Dp(),
            // lc.ol.dz()) are foreign keys to five different principals in the relationship
            // section, each with its own delete behavior. Because all five are nullable, a row can
            // exist without any of its principals.
            modelBuilder.Entity(lc.ol.@do(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                b.Property<int?>(lc.ol.dn())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.DG())
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.Ez())
                    .HasColumnType(lc.ol.dK());

                b.Property<int?>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                b.Property<int?>(lc.ol.eA())
                    .HasColumnType(lc.ol.dK());

                b.Property<int?>(lc.ol.Dp())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.IC())
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.dz())
                    .HasColumnType(lc.ol.dK());

                // The int from lc.ol.DX() is indexed only on another entity, not here. On this
                // entity it is a plain non-null column.
                b.Property<int>(lc.ol.DX())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.cu())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.Ec())
                    .HasColumnType(lc.ol.dP());

                // After the key come six non-unique indexes, one for each of the five foreign keys
                // and one on the DateTime from lc.ol.DG().
                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.dn());

                b.HasIndex(lc.ol.DG());

                b.HasIndex(lc.ol.Ez());

                b.HasIndex(lc.ol.cy());

                b.HasIndex(lc.ol.Dp());

                b.HasIndex(lc.ol.dz());

                b.ToTable(lc.ol.dm());
            });

            // The nullable int from lc.ol.ew() points at another row of this same entity, through
            // the self-referencing relationship further down. A null value means the row points at
            // no other row.
            modelBuilder.Entity(lc.ol.ex(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.eY())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                // Required string with an index below. It is not unique, so several rows may share
                // a value.
                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.ew())
                    .HasColumnType(lc.ol.dK());

                // Nullable DateTime. Rows that have never had this value set keep null rather than
                // a default date.
                b.Property<System.DateTime?>(lc.ol.hw())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.eF());

                b.HasIndex(lc.ol.cv());

                b.HasIndex(lc.ol.ew());

                b.ToTable(lc.ol.eU());
            });

            // Has no index besides its key and takes part in no relationship in this snapshot. Its
            // rows are linked to nothing through foreign keys here.
            modelBuilder.Entity(lc.ol.Fl(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.DU())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.iw())
                    .HasColumnType(lc.ol.dK());

                // Required and capped at 100 characters. Other entities below repeat the same
                // lc.ol.cv() property with other limits or none, so each entity's limit has to be
                // checked on its own.
                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(100);

                b.Property<int>(lc.ol.gt())
                    .HasColumnType(lc.ol.dK());

                // A decimal stored with the column type from lc.ol.dP(), as several decimals are
                // elsewhere.
                b.Property<decimal>(lc.ol.Il())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.ToTable(lc.ol.FL());
            });

            // This entity is the principal for four others. Fd, dC, dc and dx each reference its
            // key through their lc.ol.cx() property, and its three collection navigations are
            // registered at the very end of the method.
            modelBuilder.Entity(lc.ol.db(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.eg())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.hW())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.eH())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.EO())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.Eo())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.eh())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.eI())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.cw())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.En())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.ei())
                    .HasColumnType(lc.ol.dP());

                // The one decimal on this entity, using the lc.ol.dS() column type. The other
                // properties are strings, an int, a bool and two dates.
                b.Property<decimal>(lc.ol.dr())
                    .HasColumnType(lc.ol.dS());

                b.Property<System.DateTime?>(lc.ol.hw())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                // Two non-unique indexes, on the required string from lc.ol.cv() and the optional
                // one from lc.ol.cw().
                b.HasIndex(lc.ol.cv());

                b.HasIndex(lc.ol.cw());

                b.ToTable(lc.ol.cK());
            });

            // A dependent of both db and dj. Its required int from lc.ol.cx() and its int from
            // lc.ol.cu() are non-null foreign keys: one cascades and one restricts in the
            // relationship section.
            modelBuilder.Entity(lc.ol.Fd(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                b.Property<int>(lc.ol.cx())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.DG())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.EC())
                    .HasColumnType(lc.ol.dK());

                // A required string. The same lc.ol.IC() property is optional on @do, dd and dI,
                // so this constraint is particular to this entity.
                b.Property<string>(lc.ol.IC())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                // Each foreign key column gets an index, along with the DateTime from lc.ol.DG().
                b.HasIndex(lc.ol.cx());

                b.HasIndex(lc.ol.DG());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.ez());
            });

            // The int from lc.ol.cx() is a required foreign key, but lc.ol.cy() is int?. That
            // makes the link to dc optional while the link to db is mandatory.
            modelBuilder.Entity(lc.ol.dC(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Ej())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                b.Property<int>(lc.ol.cx())
                    .HasColumnType(lc.ol.dK());

                b.Property<int?>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.EC())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                // The DateTime from lc.ol.cz() is indexed below alongside the three foreign key
                // columns.
                b.Property<System.DateTime>(lc.ol.cz())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.EK())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.cx());

                b.HasIndex(lc.ol.cy());

                b.HasIndex(lc.ol.cz());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.cR());
            });

            // Uses double rather than decimal for the two values from lc.ol.Jf() and lc.ol.JG(),
            // with their own column type from lc.ol.fd(). Doubles are binary floating point, so a
            // value such as 0.1 is stored only approximately and equality checks on these columns
            // can miss.
            modelBuilder.Entity(lc.ol.Fv(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                // A non-null foreign key to FW. The relationship below cascades deletes from FW to
                // these rows.
                b.Property<int>(lc.ol.FV())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                // Required and capped at 50, unlike the 100-character limit the same property has
                // on Fl and FW.
                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(50);

                b.Property<double>(lc.ol.Jf())
                    .HasColumnType(lc.ol.fd());

                b.Property<double>(lc.ol.JG())
                    .HasColumnType(lc.ol.fd());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.FV());

                b.ToTable(lc.ol.FU());
            });

            // A small entity: a key, a date, a bool and a required string. It is the principal of
            // eS's nullable foreign key lc.ol.eP(), which SetNull clears when a row here is
            // deleted.
            modelBuilder.Entity(lc.ol.es(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.eF());

                b.HasIndex(lc.ol.cv());

                b.ToTable(lc.ol.en());
            });

            // Principal for Fv through Fv's lc.ol.FV() property. It has no indexes of its own
            // besides the key.
            modelBuilder.Entity(lc.ol.FW(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.DU())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(100);

                b.HasKey(lc.ol.dM());

                b.ToTable(lc.ol.Ft());
            });

            // The widest entity in the snapshot. Its key is the principal for @do, dC, FN, dD, dd
            // and dx through their lc.ol.cy() properties. It is itself a dependent of db
            // (optional, via the nullable lc.ol.cx()) and of dj (required, via lc.ol.cu()).
            modelBuilder.Entity(lc.ol.dc(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Ej())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.cx())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.DG())
                    .HasColumnType(lc.ol.dP());

                // A nullable DateTime. Unlike the two non-null dates above, it can stay unset.
                b.Property<System.DateTime?>(lc.ol.ej())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.eK())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.hx())
                    .HasColumnType(lc.ol.dS());

                // The only decimal that uses the column type from lc.ol.hg(). On dY the same
                // lc.ol.hY() property uses lc.ol.dP() instead.
                b.Property<decimal>(lc.ol.hY())
                    .HasColumnType(lc.ol.hg());

                b.Property<int>(lc.ol.dp())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.FH())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.Fh())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.FK())
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.Fk())
                    .HasColumnType(lc.ol.dK());

                // A required string that also carries a unique index below.
                b.Property<string>(lc.ol.DH())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.hy())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.dy())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.Dr())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.FI())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.EK())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.hZ())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.DI())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.hz())
                    .HasColumnType(lc.ol.dS());

                b.Property<string>(lc.ol.Fi())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.IA())
                    .HasColumnType(lc.ol.dS());

                b.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.cx());

                b.HasIndex(lc.ol.DG());

                // Because lc.ol.DH() is both required and unique, every row must carry a distinct
                // non-null value. A second insert with an existing value is refused by the
                // database when SaveChanges runs, not by EF beforehand.
                b.HasIndex(lc.ol.DH())
                    .IsUnique();

                b.HasIndex(lc.ol.DI());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.cP());
            });

            // A dependent of dc through the non-null lc.ol.cy(), with no navigation back on this
            // side. dc reaches these rows only through its lc.ol.iy() collection.
            modelBuilder.Entity(lc.ol.FN(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.iY())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                // Required and capped at 100. On dH the same lc.ol.Ij() property is required with
                // no cap.
                b.Property<string>(lc.ol.Ij())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(100);

                b.Property<decimal>(lc.ol.gt())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.cy());

                b.ToTable(lc.ol.FM());
            });

            // A dependent of dc (cascade), dE (restrict) and, optionally, dF. It is also the
            // principal of dd through dd's lc.ol.DE() property.
            modelBuilder.Entity(lc.ol.dD(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                // The string has a database default, from lc.ol.eJ(), and ValueGeneratedOnAdd.
                // When the property is left null on insert, EF omits it and the column default
                // fills it, which keeps the NOT NULL rule satisfied. An explicit non-null value is
                // written as given. dE and dg repeat this setup.
                b.Property<string>(lc.ol.ee())
                    .IsRequired(true)
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dP())
                    .HasDefaultValue(lc.ol.eJ());

                b.Property<decimal>(lc.ol.ES())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.dZ())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.dQ())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.FI())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.dR())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.Ia())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.IB())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.Dc())
                    .HasColumnType(lc.ol.dK());

                // One of several decimals using the column type from lc.ol.HZ(). The same
                // lc.ol.Ib() property uses that type on dd, dE, dg and dI as well, but lc.ol.dP()
                // on eL.
                b.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.HZ());

                b.Property<decimal>(lc.ol.IA())
                    .HasColumnType(lc.ol.dS());

                b.Property<string>(lc.ol.Es())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.gO())
                    .HasColumnType(lc.ol.dS());

                b.Property<int>(lc.ol.dk())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                // Indexes on the three foreign key columns from lc.ol.cy(), lc.ol.Db() and
                // lc.ol.Dc().
                b.HasIndex(lc.ol.cy());

                b.HasIndex(lc.ol.Db());

                b.HasIndex(lc.ol.Dc());

                b.ToTable(lc.ol.cr());
            });

            // A dependent of dc, dD and dj through three non-null ints. All three relationships
            // below cascade.
            modelBuilder.Entity(lc.ol.dd(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                b.Property<int>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.DE())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.HZ());

                b.Property<string>(lc.ol.IC())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.Ic())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.cy());

                b.HasIndex(lc.ol.DE());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.cs());
            });

            // Describes the parent table created in Up, mapped through lc.ol.Fx() at the end of
            // this block. It has the same shapes as Up's columns: an int key, an int, three bools,
            // a DateTime, a decimal with precision 18 and scale 2, and a required string capped at
            // 100.
            modelBuilder.Entity(lc.ol.Fz(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.DU())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Ja())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                // HasPrecision(18, 2) matches the precision and scale given to the decimal column
                // in Up. Scale 2 allows two digits after the decimal point, and precision 18
                // leaves 16 before it. For example, 1234.56 fits, while 1234.567 has one
                // fractional digit too many.
                b.Property<decimal>(lc.ol.Ji())
                    .HasPrecision(18, 2)
                    .HasColumnType(lc.ol.dP());

                // Required with a maximum of 100, matching the nullable: false and maxLength: 100
                // that Up gives its string column.
                b.Property<string>(lc.ol.JJ())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(100);

                // The only index here is the key. Up likewise creates nothing beyond the primary
                // key for this table.
                b.HasKey(lc.ol.dM());

                b.ToTable(lc.ol.Fx());
            });

            // Describes the child table from Up: an int key, two non-null ints and a non-null
            // bool. It carries the same unique two-column index Up creates, so the model and the
            // schema agree after this migration.
            modelBuilder.Entity(lc.ol.fA(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.eP())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Jc())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.FZ())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                // Declares the pair unique in the order lc.ol.FZ() then lc.ol.eP(), matching the
                // CreateIndex call in Up. Declaring the two columns as separate single-column
                // indexes would differ from the schema.
                b.HasIndex(lc.ol.FZ(), lc.ol.eP())
                    .IsUnique();

                b.ToTable(lc.ol.FY());
            });

            // A dependent of db and dc through non-null ints, with both relationships cascading. A
            // row here disappears when either parent does.
            modelBuilder.Entity(lc.ol.dx(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.cx())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.iA())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.ia())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.iB())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.cx());

                b.HasIndex(lc.ol.cy());

                b.ToTable(lc.ol.dv());
            });

            // Has no index besides its key and takes part in no relationship in this snapshot. It
            // stands alone in the schema.
            modelBuilder.Entity(lc.ol.dY(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.hx())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.hY())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.ib())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.iC())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.ic())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.iD())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.hw())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.ToTable(lc.ol.dW());
            });

            // A dependent of dE through the non-null lc.ol.Db(). The relationship below cascades,
            // and the key is reached from dE through its lc.ol.il() collection.
            modelBuilder.Entity(lc.ol.Ex(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.ik())
                    .HasColumnType(lc.ol.dS());

                b.Property<System.DateTime>(lc.ol.ct())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.iL())
                    .HasColumnType(lc.ol.dS());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.ct());

                b.HasIndex(lc.ol.Db());

                b.ToTable(lc.ol.EW());
            });

            // Three columns and an index on the DateTime from lc.ol.Fs(), with no relationships.
            modelBuilder.Entity(lc.ol.FT(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.Jd())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Fs())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.Fs());

                b.ToTable(lc.ol.Fr());
            });

            // Four required strings and no index beyond the key. Nothing else in this snapshot
            // references this entity.
            modelBuilder.Entity(lc.ol.eL(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.iN())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.ie())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.@in())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.iO())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.IB())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.io())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.hz())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.EI())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.gO())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.ToTable(lc.ol.ek());
            });

            // The principal for more entities than any other in the snapshot. dD, Ex, de, dF, df,
            // dg, dH and dI all reference its key through lc.ol.Db(), and six of those
            // relationships have collection navigations registered on this entity at the end. It
            // is also a dependent of ex through the nullable lc.ol.eP().
            modelBuilder.Entity(lc.ol.dE(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                // The same database default and value-generation setup as on dD. Leaving the
                // string null on insert lets the column default from lc.ol.eJ() apply.
                b.Property<string>(lc.ol.ee())
                    .IsRequired(true)
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dP())
                    .HasDefaultValue(lc.ol.eJ());

                b.Property<int?>(lc.ol.eP())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.eY())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Ev())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.ed())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.ID())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.FG())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.eE())
                    .HasColumnType(lc.ol.dK());

                // Decimals on this entity use four different column types (HZ, Hz, dS and dP), so
                // each property's stored form has to be checked on its own.
                b.Property<decimal>(lc.ol.Id())
                    .HasColumnType(lc.ol.HZ());

                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal?>(lc.ol.IE())
                    .HasColumnType(lc.ol.Hz());

                b.Property<decimal>(lc.ol.ET())
                    .HasColumnType(lc.ol.dS());

                b.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.HZ());

                b.Property<string>(lc.ol.em())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.EZ())
                    .HasColumnType(lc.ol.dS());

                b.Property<bool>(lc.ol.Fg())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime?>(lc.ol.Fj())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime?>(lc.ol.hw())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal?>(lc.ol.Ie())
                    .HasColumnType(lc.ol.dS());

                b.Property<decimal?>(lc.ol.Ey())
                    .HasColumnType(lc.ol.dS());

                b.Property<decimal?>(lc.ol.EY())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                // Five non-unique indexes: the foreign key from lc.ol.eP(), two bools, a required
                // string and the string from lc.ol.em().
                b.HasIndex(lc.ol.eP());

                b.HasIndex(lc.ol.DL());

                b.HasIndex(lc.ol.eF());

                b.HasIndex(lc.ol.cv());

                b.HasIndex(lc.ol.em());

                b.ToTable(lc.ol.ck());
            });

            // A required string from lc.ol.Dj() with a unique index. Rows here cannot repeat that
            // value. On dF, the same lc.ol.Dj() property is optional and carries no index.
            modelBuilder.Entity(lc.ol.de(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.Dj())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.IF())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.If())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                // A nullable int that is an optional foreign key to dF. Rows without it are
                // allowed.
                b.Property<int?>(lc.ol.Dc())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.Dj())
                    .IsUnique();

                b.HasIndex(lc.ol.Db());

                b.HasIndex(lc.ol.Dc());

                b.ToTable(lc.ol.cN());
            });

            // A dependent of dE (cascade) and the principal of optional links from dD, de and dg
            // through their nullable lc.ol.Dc().
            modelBuilder.Entity(lc.ol.dF(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.Dj())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.ES())
                    .HasColumnType(lc.ol.Hz());

                b.Property<decimal>(lc.ol.ec())
                    .HasColumnType(lc.ol.dS());

                b.Property<bool>(lc.ol.IG())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.ed())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.eE())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.ET())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal?>(lc.ol.EZ())
                    .HasColumnType(lc.ol.dS());

                b.Property<string>(lc.ol.Es())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.Ig())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.IH())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal?>(lc.ol.Ey())
                    .HasColumnType(lc.ol.dS());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.eF());

                b.HasIndex(lc.ol.Db());

                b.ToTable(lc.ol.cn());
            });

            // A dependent of dE through lc.ol.Db(). It has a composite index over two dates, the
            // second of which is nullable.
            modelBuilder.Entity(lc.ol.df(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.dq())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.dp())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.dQ())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.Ih())
                    .HasColumnType(lc.ol.dS());

                b.Property<System.DateTime?>(lc.ol.DO())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Ff())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Dn())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.Db());

                // Composite index in the order lc.ol.Dn() then lc.ol.DO(). It serves queries that
                // filter on the first column or on both, but not on the second column alone. Null
                // values in the nullable second column still take part in the index.
                b.HasIndex(lc.ol.Dn(), lc.ol.DO());

                b.ToTable(lc.ol.cO());
            });

            // A dependent of di (restrict) and dj (cascade), and the principal of @do, EQ and dg
            // through their lc.ol.Dp() properties.
            modelBuilder.Entity(lc.ol.dG(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Ej())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.Dq())
                    .HasColumnType(lc.ol.dP());

                // A required string that also has a unique index below. Each row must carry a
                // distinct non-null value.
                b.Property<string>(lc.ol.Dr())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.ds())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.EK())
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime?>(lc.ol.II())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.DI())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.Ds())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.IA())
                    .HasColumnType(lc.ol.dS());

                b.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.Dq());

                b.HasIndex(lc.ol.Dr())
                    .IsUnique();

                b.HasIndex(lc.ol.Ds());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.cp());
            });

            // A dependent of dG through the non-null lc.ol.Dp(), with a cascading relationship.
            modelBuilder.Entity(lc.ol.EQ(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Ej())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                b.Property<string>(lc.ol.iI())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.ii())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.Dp())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.Dp());

                b.ToTable(lc.ol.EP());
            });

            // Carries a database default on the string from lc.ol.ee(), as dD and dE do. It
            // depends on dE and dG (both cascade) and, optionally, on dF.
            modelBuilder.Entity(lc.ol.dg(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.ee())
                    .IsRequired(true)
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dP())
                    .HasDefaultValue(lc.ol.eJ());

                b.Property<decimal>(lc.ol.ES())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                b.Property<int?>(lc.ol.Dc())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.Dp())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.HZ());

                // Two decimals here share the column type from lc.ol.HZ(), and two others use
                // lc.ol.dS().
                b.Property<decimal>(lc.ol.Ii())
                    .HasColumnType(lc.ol.HZ());

                b.Property<decimal>(lc.ol.IA())
                    .HasColumnType(lc.ol.dS());

                b.Property<decimal>(lc.ol.gF())
                    .HasColumnType(lc.ol.dS());

                b.Property<string>(lc.ol.Es())
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.Db());

                b.HasIndex(lc.ol.Dc());

                b.HasIndex(lc.ol.Dp());

                b.ToTable(lc.ol.cS());
            });

            // Both foreign keys, from lc.ol.eP() and lc.ol.Db(), are nullable here, and both
            // relationships below use Restrict. A row may exist without either principal, but it
            // blocks deletion of any principal it does reference.
            modelBuilder.Entity(lc.ol.dH(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<int?>(lc.ol.eP())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.IJ())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.DU())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.eY())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.Ij())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.IK())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.Ik())
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.EZ())
                    .HasColumnType(lc.ol.dS());

                b.Property<int?>(lc.ol.Fe())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.Ey())
                    .HasColumnType(lc.ol.dS());

                b.HasKey(lc.ol.dM());

                // Indexes on both foreign keys and on the int from lc.ol.DU().
                b.HasIndex(lc.ol.eP());

                b.HasIndex(lc.ol.DU());

                b.HasIndex(lc.ol.Db());

                b.ToTable(lc.ol.cL());
            });

            // Three required strings, one of which, from lc.ol.DV(), is unique. This entity takes
            // part in no relationship.
            modelBuilder.Entity(lc.ol.dh(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.IL())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.DV())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.Il())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.DV())
                    .IsUnique();

                b.ToTable(lc.ol.cl());
            });

            // The principal for FQ. Its required string is capped at 100, and a second, optional
            // string from lc.ol.Jb() also has a 100-character cap.
            modelBuilder.Entity(lc.ol.Fp(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.DU())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Ja())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(100);

                b.Property<int>(lc.ol.JB())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.Jb())
                    .HasColumnType(lc.ol.dP())
                    .HasMaxLength(100);

                b.Property<int>(lc.ol.JC())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.Fw())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.FX())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.ToTable(lc.ol.Fn());
            });

            // Has the same shape as the child entity from Up: an int key, two non-null ints, a
            // bool, and a unique pair ending in lc.ol.eP(). Here the first column is lc.ol.FP()
            // and the principal is Fp.
            modelBuilder.Entity(lc.ol.FQ(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.eP())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Jc())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.FP())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                // The pair is unique in the order lc.ol.FP() then lc.ol.eP(), so one Fp row cannot
                // hold two rows with the same second value.
                b.HasIndex(lc.ol.FP(), lc.ol.eP())
                    .IsUnique();

                b.ToTable(lc.ol.FO());
            });

            // A dependent of dE (required, cascade) and dj (optional, through the nullable
            // lc.ol.cu(), with no explicit delete behavior).
            modelBuilder.Entity(lc.ol.dI(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.IM())
                    .HasColumnType(lc.ol.HZ());

                b.Property<decimal>(lc.ol.Im())
                    .HasColumnType(lc.ol.HZ());

                b.Property<System.DateTime>(lc.ol.DG())
                    .HasColumnType(lc.ol.dP());

                b.Property<int?>(lc.ol.eD())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                b.Property<int?>(lc.ol.Dc())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.HZ());

                b.Property<string>(lc.ol.IC())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.em())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.DX())
                    .HasColumnType(lc.ol.dK());

                b.Property<int?>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.DG());

                b.HasIndex(lc.ol.Db());

                b.HasIndex(lc.ol.DX());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.cQ());
            });

            // Mostly optional strings, with one required string that is indexed but not unique. It
            // is the principal of dG, FE and dV through their lc.ol.Ds() properties.
            modelBuilder.Entity(lc.ol.di(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.eg())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.hW())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.eH())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.Ek())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.EL())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.El())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.EM())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.Em())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.EN())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.EO())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.Eo())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.cv())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.eh())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.eI())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.cw())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.En())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.ei())
                    .HasColumnType(lc.ol.dP());

                b.Property<decimal>(lc.ol.dr())
                    .HasColumnType(lc.ol.dS());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.cv());

                b.ToTable(lc.ol.cM());
            });

            // A dependent of di (cascade) and dj (restrict), each through a non-null int.
            modelBuilder.Entity(lc.ol.FE(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                b.Property<System.DateTime>(lc.ol.DG())
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.EC())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.IC())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.Ds())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.DG());

                b.HasIndex(lc.ol.Ds());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.FA());
            });

            // The same pair of parents as FE, with the same delete behaviors. Its date index is on
            // lc.ol.cz() rather than lc.ol.DG().
            modelBuilder.Entity(lc.ol.dV(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Ej())
                    .HasColumnType(lc.ol.dK());

                b.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                b.Property<bool>(lc.ol.EC())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.cz())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.EK())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.Ds())
                    .HasColumnType(lc.ol.dK());

                b.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.cz());

                b.HasIndex(lc.ol.Ds());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.dT());
            });

            // A dependent of dj only, with a Restrict relationship below.
            modelBuilder.Entity(lc.ol.dJ(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.IN())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime>(lc.ol.In())
                    .HasColumnType(lc.ol.dP());

                b.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                b.HasKey(lc.ol.dM());

                b.HasIndex(lc.ol.cu());

                b.ToTable(lc.ol.cq());
            });

            // Referenced by more entities than any other principal except dE. Its key is the
            // target of the lc.ol.cu() foreign keys. Its string from lc.ol.eM() is required and
            // unique.
            modelBuilder.Entity(lc.ol.dj(), b =>
            {
                b.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                b.Property<System.DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.eM())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                b.Property<bool>(lc.ol.Hk())
                    .HasColumnType(lc.ol.dK());

                b.Property<string>(lc.ol.Hm())
                    .HasColumnType(lc.ol.dP());

                b.Property<System.DateTime?>(lc.ol.IO())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.HM())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.HL())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.cw())
                    .HasColumnType(lc.ol.dP());

                b.Property<string>(lc.ol.FF())
                    .IsRequired(true)
                    .HasColumnType(lc.ol.dP());

                b.HasKey(lc.ol.dM());

                // Unique index on the required string. A second row with the same value is refused
                // by the database.
                b.HasIndex(lc.ol.eM())
                    .IsUnique();

                b.ToTable(lc.ol.cm());
            });

            // From here the method reopens entities already declared and adds their relationships.
            // HasOne names the principal entity and the reference navigation on this side.
            // WithMany names the principal's collection, or none when empty. HasForeignKey picks
            // one of this entity's properties declared above. SetNull means deleting the principal
            // row clears the matching key here instead of deleting this row, which is why both
            // keys were declared int?.
            modelBuilder.Entity(lc.ol.eS(), b =>
            {
                b.HasOne(lc.ol.es(), lc.ol.IL())
                    .WithMany()
                    .HasForeignKey(lc.ol.eP())
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.SetNull);

                // Navigation registers each reference navigation in the snapshot. Navigations map
                // to no column; the foreign key property carries the data.
                b.Navigation(lc.ol.IL());

                b.Navigation(lc.ol.Io());
            });

            // A required relationship with Restrict. Every dB row must point at a dj row, and a dj
            // row that still has dB rows cannot be deleted until those rows are removed or moved
            // to another dj row.
            modelBuilder.Entity(lc.ol.dB(), b =>
            {
                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany(lc.ol.co())
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation(lc.ol.Io());
            });

            // Five relationships with three delete behaviors. Deleting a dB row removes its rows
            // here, dG and dV deletions are blocked while rows reference them, and dC and dc use
            // EF's default for optional relationships.
            modelBuilder.Entity(lc.ol.@do(), b =>
            {
                b.HasOne(lc.ol.dB(), lc.ol.Iv())
                    .WithMany(lc.ol.IW())
                    .HasForeignKey(lc.ol.dn())
                    .OnDelete(DeleteBehavior.Cascade);

                // No OnDelete is given and the foreign key is nullable, so EF Core's default for
                // an optional relationship applies. EF clears the key in dependents it is tracking
                // when the principal is deleted; the database is not told to cascade.
                b.HasOne(lc.ol.dC(), lc.ol.iM())
                    .WithMany()
                    .HasForeignKey(lc.ol.Ez());

                b.HasOne(lc.ol.dc(), lc.ol.Ip())
                    .WithMany()
                    .HasForeignKey(lc.ol.cy());

                // Restrict on a nullable key. Rows here may have no dG, but a dG row that rows
                // here point at cannot be deleted.
                b.HasOne(lc.ol.dG(), lc.ol.IU())
                    .WithMany()
                    .HasForeignKey(lc.ol.Dp())
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne(lc.ol.dV(), lc.ol.id())
                    .WithMany()
                    .HasForeignKey(lc.ol.dz())
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation(lc.ol.Iv());

                b.Navigation(lc.ol.iM());

                b.Navigation(lc.ol.Ip());

                b.Navigation(lc.ol.IU());

                b.Navigation(lc.ol.id());
            });

            // A self-referencing relationship. A row's lc.ol.ew() value points at another row of
            // the same entity, whose lc.ol.@is() collection lists it. With Restrict, a row that
            // others point at must have them re-pointed or removed before it can be deleted.
            modelBuilder.Entity(lc.ol.ex(), b =>
            {
                b.HasOne(lc.ol.ex(), lc.ol.iS())
                    .WithMany(lc.ol.@is())
                    .HasForeignKey(lc.ol.ew())
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation(lc.ol.iS());
            });

            // Rows here are deleted along with their db row, but they block deletion of their dj
            // row. Both keys are required.
            modelBuilder.Entity(lc.ol.Fd(), b =>
            {
                b.HasOne(lc.ol.db(), lc.ol.IP())
                    .WithMany(lc.ol.ez())
                    .HasForeignKey(lc.ol.cx())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation(lc.ol.IP());

                b.Navigation(lc.ol.Io());
            });

            modelBuilder.Entity(lc.ol.dC(), b =>
            {
                b.HasOne(lc.ol.db(), lc.ol.IP())
                    .WithMany(lc.ol.cR())
                    .HasForeignKey(lc.ol.cx())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dc(), lc.ol.Ip())
                    .WithMany()
                    .HasForeignKey(lc.ol.cy());

                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation(lc.ol.IP());

                b.Navigation(lc.ol.Ip());

                b.Navigation(lc.ol.Io());
            });

            // Passing null for the navigation means this side has no reference to FW. FW reaches
            // these rows through its lc.ol.Jg() collection, and deleting an FW row cascades to
            // them.
            modelBuilder.Entity(lc.ol.Fv(), b =>
            {
                b.HasOne(lc.ol.FW(), null)
                    .WithMany(lc.ol.Jg())
                    .HasForeignKey(lc.ol.FV())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // The key to db is nullable and uses SetNull, so deleting a db row keeps these rows
            // and clears their lc.ol.cx(). Both principals expose their collection of these rows
            // under the name from lc.ol.cP().
            modelBuilder.Entity(lc.ol.dc(), b =>
            {
                b.HasOne(lc.ol.db(), lc.ol.IP())
                    .WithMany(lc.ol.cP())
                    .HasForeignKey(lc.ol.cx())
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany(lc.ol.cP())
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation(lc.ol.IP());

                b.Navigation(lc.ol.Io());
            });

            // No navigation on this side. Deleting a dc row deletes its rows here, and the key is
            // required.
            modelBuilder.Entity(lc.ol.FN(), b =>
            {
                b.HasOne(lc.ol.dc(), null)
                    .WithMany(lc.ol.iy())
                    .HasForeignKey(lc.ol.cy())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Deleting a dc row cascades here, while a dE row with rows here cannot be deleted.
            // The link to dF is optional and has no explicit delete behavior.
            modelBuilder.Entity(lc.ol.dD(), b =>
            {
                b.HasOne(lc.ol.dc(), lc.ol.Ip())
                    .WithMany(lc.ol.IQ())
                    .HasForeignKey(lc.ol.cy())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.cr())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne(lc.ol.dF(), lc.ol.IR())
                    .WithMany()
                    .HasForeignKey(lc.ol.Dc());

                b.Navigation(lc.ol.Ip());

                b.Navigation(lc.ol.Iq());

                b.Navigation(lc.ol.IR());
            });

            // Three cascading parents. Deleting a dc row removes its dd rows directly, and also
            // through its dD rows, which themselves cascade from dc (see the block above).
            // Deleting a dj row removes dd rows as well.
            modelBuilder.Entity(lc.ol.dd(), b =>
            {
                b.HasOne(lc.ol.dc(), lc.ol.Ip())
                    .WithMany(lc.ol.Ir())
                    .HasForeignKey(lc.ol.cy())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dD(), lc.ol.IS())
                    .WithMany()
                    .HasForeignKey(lc.ol.DE())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation(lc.ol.Ip());

                b.Navigation(lc.ol.IS());

                b.Navigation(lc.ol.Io());
            });

            // The snapshot form of the foreign key Up creates. It is required because lc.ol.FZ()
            // is a non-null int, and it cascades, matching ReferentialAction.Cascade there. No
            // navigation is on this side; Fz lists these rows through lc.ol.Jj().
            modelBuilder.Entity(lc.ol.fA(), b =>
            {
                b.HasOne(lc.ol.Fz(), null)
                    .WithMany(lc.ol.Jj())
                    .HasForeignKey(lc.ol.FZ())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Both parents cascade. A row here is removed when either its db row or its dc row is
            // deleted.
            modelBuilder.Entity(lc.ol.dx(), b =>
            {
                b.HasOne(lc.ol.db(), lc.ol.IP())
                    .WithMany()
                    .HasForeignKey(lc.ol.cx())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dc(), lc.ol.Ip())
                    .WithMany()
                    .HasForeignKey(lc.ol.cy())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation(lc.ol.IP());

                b.Navigation(lc.ol.Ip());
            });

            // Deleting a dE row deletes its rows here. dE lists them under lc.ol.il().
            modelBuilder.Entity(lc.ol.Ex(), b =>
            {
                b.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.il())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation(lc.ol.Iq());
            });

            // A nullable key with Restrict. A dE row need not point at an ex row, but an ex row
            // that dE rows point at cannot be deleted. ex lists them under lc.ol.ck().
            modelBuilder.Entity(lc.ol.dE(), b =>
            {
                b.HasOne(lc.ol.ex(), lc.ol.IL())
                    .WithMany(lc.ol.ck())
                    .HasForeignKey(lc.ol.eP())
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation(lc.ol.IL());
            });

            // A required, cascading link to dE and an optional link to dF. dF rows can be deleted
            // under EF's optional default, which clears the key in tracked rows.
            modelBuilder.Entity(lc.ol.de(), b =>
            {
                b.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.Is())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dF(), lc.ol.IR())
                    .WithMany()
                    .HasForeignKey(lc.ol.Dc());

                b.Navigation(lc.ol.Iq());

                b.Navigation(lc.ol.IR());
            });

            // dF rows are deleted with their dE row. Since de, dD and dg reference dF only
            // optionally, this cascade does not itself delete rows in those entities.
            modelBuilder.Entity(lc.ol.dF(), b =>
            {
                b.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.IT())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation(lc.ol.Iq());
            });

            // Deleting a dE row deletes its rows here. dE lists them under lc.ol.cO().
            modelBuilder.Entity(lc.ol.df(), b =>
            {
                b.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.cO())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation(lc.ol.Iq());
            });

            // A dG row blocks deletion of its di row but is deleted with its dj row.
            modelBuilder.Entity(lc.ol.dG(), b =>
            {
                b.HasOne(lc.ol.di(), lc.ol.It())
                    .WithMany(lc.ol.cp())
                    .HasForeignKey(lc.ol.Ds())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation(lc.ol.It());

                b.Navigation(lc.ol.Io());
            });

            // Cascades from dG. Together with dG's cascade from dj, deleting one dj row removes
            // its dG rows and then their rows here.
            modelBuilder.Entity(lc.ol.EQ(), b =>
            {
                b.HasOne(lc.ol.dG(), lc.ol.IU())
                    .WithMany(lc.ol.iJ())
                    .HasForeignKey(lc.ol.Dp())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation(lc.ol.IU());
            });

            // Two required, cascading parents (dE and dG) and an optional dF. dG lists these rows
            // under lc.ol.IQ(), the same collection name that dc and Fp use for their own
            // dependents.
            modelBuilder.Entity(lc.ol.dg(), b =>
            {
                b.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany()
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dF(), lc.ol.IR())
                    .WithMany()
                    .HasForeignKey(lc.ol.Dc());

                b.HasOne(lc.ol.dG(), lc.ol.IU())
                    .WithMany(lc.ol.IQ())
                    .HasForeignKey(lc.ol.Dp())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation(lc.ol.Iq());

                b.Navigation(lc.ol.IR());

                b.Navigation(lc.ol.IU());
            });

            // Both links are optional and use Restrict. Rows here block deletion of the ex or dE
            // row they point at, but can exist with either key left null.
            modelBuilder.Entity(lc.ol.dH(), b =>
            {
                b.HasOne(lc.ol.ex(), lc.ol.IL())
                    .WithMany()
                    .HasForeignKey(lc.ol.eP())
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany()
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation(lc.ol.IL());

                b.Navigation(lc.ol.Iq());
            });

            // No navigation on this side. Deleting an Fp row deletes its rows here through the
            // required key from lc.ol.FP().
            modelBuilder.Entity(lc.ol.FQ(), b =>
            {
                b.HasOne(lc.ol.Fp(), null)
                    .WithMany(lc.ol.IQ())
                    .HasForeignKey(lc.ol.FP())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // The dE link is required and cascading. The dj link is optional through a nullable
            // key with no explicit delete behavior, so EF's optional default applies to it.
            modelBuilder.Entity(lc.ol.dI(), b =>
            {
                b.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.cQ())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany(lc.ol.cQ())
                    .HasForeignKey(lc.ol.cu());

                b.Navigation(lc.ol.Iq());

                b.Navigation(lc.ol.Io());
            });

            // A cascade from di and a Restrict toward dj, the same pattern dV uses below.
            modelBuilder.Entity(lc.ol.FE(), b =>
            {
                b.HasOne(lc.ol.di(), lc.ol.It())
                    .WithMany(lc.ol.FA())
                    .HasForeignKey(lc.ol.Ds())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation(lc.ol.It());

                b.Navigation(lc.ol.Io());
            });

            // Rows here are deleted with their di row and block deletion of their dj row.
            modelBuilder.Entity(lc.ol.dV(), b =>
            {
                b.HasOne(lc.ol.di(), lc.ol.It())
                    .WithMany(lc.ol.dT())
                    .HasForeignKey(lc.ol.Ds())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation(lc.ol.It());

                b.Navigation(lc.ol.Io());
            });

            // Rows here block deletion of their dj row. The key is required, so each row must
            // point at one.
            modelBuilder.Entity(lc.ol.dJ(), b =>
            {
                b.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation(lc.ol.Io());
            });

            // The last section registers collection navigations on principal entities. Each name
            // here was already passed to WithMany above; for example, lc.ol.IW() is the collection
            // named in the @do-to-dB relationship.
            modelBuilder.Entity(lc.ol.dB(), b =>
            {
                b.Navigation(lc.ol.IW());
            });

            // Two collections: the self-referencing one from lc.ol.@is() and the dE rows from
            // lc.ol.ck().
            modelBuilder.Entity(lc.ol.ex(), b =>
            {
                b.Navigation(lc.ol.@is());

                b.Navigation(lc.ol.ck());
            });

            // The three collections match the WithMany names in the Fd, dC and dc relationships.
            modelBuilder.Entity(lc.ol.db(), b =>
            {
                b.Navigation(lc.ol.ez());

                b.Navigation(lc.ol.cR());

                b.Navigation(lc.ol.cP());
            });

            modelBuilder.Entity(lc.ol.FW(), b =>
            {
                b.Navigation(lc.ol.Jg());
            });

            // Three collections, for FN, dD and dd. dc's other dependents (@do, dC, dx) were
            // declared with an empty WithMany, so they have no collection here.
            modelBuilder.Entity(lc.ol.dc(), b =>
            {
                b.Navigation(lc.ol.iy());

                b.Navigation(lc.ol.IQ());

                b.Navigation(lc.ol.Ir());
            });

            // The collection of child rows from the table Up creates, matching lc.ol.Jj() in the
            // fA relationship above.
            modelBuilder.Entity(lc.ol.Fz(), b =>
            {
                b.Navigation(lc.ol.Jj());
            });

            // Six collections on dE, for de, dD, Ex, df, dI and dF. dg and dH reference dE without
            // a collection.
            modelBuilder.Entity(lc.ol.dE(), b =>
            {
                b.Navigation(lc.ol.Is());

                b.Navigation(lc.ol.cr());

                b.Navigation(lc.ol.il());

                b.Navigation(lc.ol.cO());

                b.Navigation(lc.ol.cQ());

                b.Navigation(lc.ol.IT());
            });

            modelBuilder.Entity(lc.ol.dG(), b =>
            {
                b.Navigation(lc.ol.iJ());

                b.Navigation(lc.ol.IQ());
            });

            modelBuilder.Entity(lc.ol.Fp(), b =>
            {
                b.Navigation(lc.ol.IQ());
            });

            // Collections for dG, FE and dV, the three dependents whose keys come from lc.ol.Ds().
            modelBuilder.Entity(lc.ol.di(), b =>
            {
                b.Navigation(lc.ol.cp());

                b.Navigation(lc.ol.FA());

                b.Navigation(lc.ol.dT());
            });

            // Three collections on dj, matching the WithMany names in the dB, dc and dI
            // relationships. Its other dependents were declared with an empty WithMany.
            modelBuilder.Entity(lc.ol.dj(), b =>
            {
                b.Navigation(lc.ol.co());

                b.Navigation(lc.ol.cP());

                b.Navigation(lc.ol.cQ());
            });
        }
    }
}
